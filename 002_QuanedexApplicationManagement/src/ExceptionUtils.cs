/*
 * Helpers for reaching the meaningful exception inside wrapper exceptions.
 */
using System;
using System.Linq;

namespace Quanedex.ApplicationManagement
{
    public static partial class ExceptionUtils
    {
        /// <summary>
        /// Follows InnerException through nested AggregateExceptions until it reaches a
        /// non-aggregate exception or an aggregate without an inner one.
        /// </summary>
        public static Exception UnwrapAggregateException(this Exception ex)
        {
            if (ex is AggregateException aggregate && aggregate.InnerException != null)
            {
                return UnwrapAggregateException(aggregate.InnerException);
            }

            return ex;
        }

        public static bool TryUnwrap<T>(Exception ex, out T result) where T : class
        {
            // Takes the first match Unwrap finds; false means there was none, and result is left
            // null.
            result = Unwrap<T>(ex).FirstOrDefault();
            return result != null;
        }
    }
}
