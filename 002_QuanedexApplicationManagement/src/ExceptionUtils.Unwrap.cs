using System;
using System.Collections.Generic;

namespace Quanedex.ApplicationManagement
{
    public static partial class ExceptionUtils
    {
        /// <summary>
        /// Yields every exception of type T in the tree below ex, ex itself first, following
        /// InnerException and each inner exception of an AggregateException.
        /// </summary>
        public static IEnumerable<T> Unwrap<T>(Exception ex) where T : class
        {
            if (ex == null)
            {
                yield break;
            }

            if (ex is T match)
            {
                yield return match;
            }

            var inner = ex is AggregateException aggregate ? aggregate.InnerExceptions : (IEnumerable<Exception>)new[] { ex.InnerException };
            foreach (var child in inner)
            {
                foreach (var result in Unwrap<T>(child))
                {
                    yield return result;
                }
            }
        }
    }
}
