/*
 * Sorts application names case-insensitively under the invariant culture. Any name that
 * CommonApplications.IsApplicationManagement accepts is placed ahead of the others; the single
 * instance is shared via Instance.
 */
using System;
using System.Collections.Generic;

namespace Quanedex.ApplicationManagement
{
    public class ApplicationPrioritizingNameComparer : IComparer<string>
    {
        private ApplicationPrioritizingNameComparer()
        {
        }

        public int Compare(string x, string y)
        {
            // Ordinal equality is checked first, so identical names compare as 0 before the
            // priority checks.
            if (x == y) return 0;
            if (CommonApplications.IsApplicationManagement(x)) return -1;
            if (CommonApplications.IsApplicationManagement(y)) return 1;

            return StringComparer.InvariantCultureIgnoreCase.Compare(x, y);
        }

        public static readonly ApplicationPrioritizingNameComparer Instance = new();
    }
}
