/*
 * Exception carrying an ErrorCode. Its message is extended with the type and message of the
 * unwrapped inner exception. It can be turned into an IPC ErrorType and recovered from wrapped
 * exceptions.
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

        /// <summary>
        /// The code travels as its integer value in decimal text, so an enum member with value 3
        /// becomes "3".
        /// </summary>
        public ErrorType ToError() => new((int) Code + string.Empty, Message);

        public static IEnumerable<ApplicationManagementException> Unwrap(Exception ex) =>
            ExceptionUtils.Unwrap<ApplicationManagementException>(ex);

        /// <summary>
        /// Prefers an ApplicationManagementException already inside the chain. Otherwise it wraps
        /// the exception under ErrorCode.Unknown with the message taken after aggregate unwrapping.
        /// </summary>
        public static ApplicationManagementException Create(Exception exception) =>
            Unwrap(exception).FirstOrDefault() ?? new(ErrorCode.Unknown, ExceptionUtils.UnwrapAggregateException(exception).Message, exception);

        /// <summary>
        /// With no inner exception the message is unchanged. Otherwise, if unwrapping yields an
        /// IOException "Disk full", "Download failed" becomes "Download failed (IOException: Disk
        /// full)".
        /// </summary>
        private static string MergeMessages(string message, Exception inner) =>
            inner == null ? message : $"{message} ({(inner = ExceptionUtils.UnwrapAggregateException(inner)).GetType().Name}: {inner.Message})";
    }
}
