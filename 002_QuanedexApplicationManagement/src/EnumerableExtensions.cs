/*
 * Intersects any number of sequences into one set.
 */
using System.Collections.Generic;

namespace Quanedex.ApplicationManagement
{
    internal static class EnumerableExtensions
    {
        /// <summary>
        /// The first sequence seeds the set and each later one narrows it; no sequences give an
        /// empty set. Example: {1,2,3}, {2,3,4} and {3,2} give {2,3}, with duplicates dropped and
        /// order not kept.
        /// </summary>
        public static IEnumerable<T> Intersect2d<T>(this IEnumerable<IEnumerable<T>> enumerable)
        {
            var result = new HashSet<T>();
            var isFirst = true;

            foreach (var items in enumerable)
            {
                if (isFirst)
                {
                    foreach (var item in items)
                    {
                        result.Add(item);
                    }

                    isFirst = false;
                }
                else
                {
                    result.IntersectWith(items);
                }
            }

            return result;
        }
    }
}
