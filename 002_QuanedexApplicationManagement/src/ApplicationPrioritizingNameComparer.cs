/*
 * Sorts application names so the application management entries come ahead of all others, and
 * otherwise orders them case-insensitively in the invariant culture.
 */
using System;
using System.Collections.Generic;

namespace Quanedex.ApplicationManagement
{
    /// <summary>
    /// Comparer instance orders the application ApplicationManagement first and then compares by name.
    /// </summary>
    public class ApplicationPrioritizingNameComparer : IComparer<string>
    {
        public static readonly ApplicationPrioritizingNameComparer Instance = new ApplicationPrioritizingNameComparer();

        private ApplicationPrioritizingNameComparer()
        {
        }

        public int Compare(string x, string y)
        {
            // Equal strings, including two nulls, are handled first, so an entry compared with
            // itself gives 0 instead of -1.
            if (x == y)
            {
                return 0;
            }

            if (CommonApplications.IsApplicationManagement(x))
            {
                return -1;
            }

            if (CommonApplications.IsApplicationManagement(y))
            {
                return 1;
            }

            // Example: next-wpf against next-server compares w with s and returns a positive
            // value.
            return StringComparer.InvariantCultureIgnoreCase.Compare(x, y);
        }
    }
}
