/*
 * Finds the ApplicationManagement executable next to an already located verctl executable, or in
 * one given root folder. The configured-path override of the base class still applies.
 */
using System.Collections.Generic;
using System.IO;
using Quanedex.ApplicationManagement.Platform;

namespace Quanedex.ApplicationManagement.Platform
{
    /// <summary>
    /// Versucht, den zugehörigen GUI-Fernwartungsausrolltool zu finden.
    /// </summary>
    public class GuiToolFinder : ApplicationFinder
    {
        public const string GuiToolName = "ApplicationManagement";
        
        public GuiToolFinder(VerctlFinder verctlFinder)
            : base(GuiToolName, GetDefaultSearchPaths(verctlFinder))
        {
        }

        public GuiToolFinder(string rootPath) : base(GuiToolName, new string[] { rootPath })
        {
        }

        /// <summary>
        /// Yields the verctl folder only when verctl was found; otherwise the list is empty and
        /// only a Path_ApplicationManagement setting can give a result. As an iterator, it triggers
        /// verctl's own search only when this finder's search enumerates it.
        /// </summary>
        private static IEnumerable<string> GetDefaultSearchPaths(VerctlFinder verctlFinder)
        {
            if (verctlFinder.Found)
            {
                var dirName = System.IO.Path.GetDirectoryName(verctlFinder.Path);
                if (dirName != null)
                {
                    yield return dirName;
                }
            }
        }
    }
}
