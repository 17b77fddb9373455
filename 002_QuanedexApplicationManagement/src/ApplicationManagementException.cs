/*
 * Carries an ErrorCode together with a message that already includes the inner exception's type
 * and text, and can turn itself into an ErrorType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanedex.ApplicationManagement.Ipc;

namespace Quanedex.ApplicationManagement
{
    public class ApplicationManagementException : Exception
    {
        public ApplicationManagementException(ErrorCode code, string message, Exception innerException = null)
            : base(MergeMessages(message, innerException), innerException)
        {
            Code = code;
        }

        public ErrorCode Code { get; }

        public ErrorType ToError()
        {
            // The code travels as its numeric value written as text, so a code whose value is 3
            // becomes "3".
            return new ErrorType(((int)Code).ToString(), Message);
        }

        /// <summary>
        /// The reverse of ToError: a code that is no known ErrorCode becomes Unknown.
        /// </summary>
        public static ApplicationManagementException FromError(string code, string message)
        {
            return new ApplicationManagementException(
                int.TryParse(code, out var value) && Enum.IsDefined(typeof(ErrorCode), value) ? (ErrorCode)value : ErrorCode.Unknown, message);
        }

        public static IEnumerable<ApplicationManagementException> Unwrap(Exception ex)
        {
            return ExceptionUtils.Unwrap<ApplicationManagementException>(ex);
        }

        /// <summary>
        /// Unwraps inner regular ApplicationManagementException instances.
        /// If not found, creates a new instance from any exception.
        /// </summary>
        public static ApplicationManagementException Create(Exception exception)
        {
            // Unknown is used only when no ApplicationManagementException is found inside; its
            // message then comes from the innermost non-aggregate exception.
            return Unwrap(exception).FirstOrDefault()
                ?? new ApplicationManagementException(ErrorCode.Unknown, exception.UnwrapAggregateException().Message, exception);
        }

        private static string MergeMessages(string message, Exception inner)
        {
            if (inner == null)
            {
                return message;
            }

            inner = inner.UnwrapAggregateException();

            // Example: the message Download failed with an inner IOException saying Disk full
            // gives Download failed (IOException: Disk full).
            return message + " (" + inner.GetType().Name + ": " + inner.Message + ")";
        }
    }
}
