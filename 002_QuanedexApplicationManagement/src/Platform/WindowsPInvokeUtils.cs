/*
 * Windows API calls the platform layer needs.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Quanedex.ApplicationManagement.Platform
{
    public static class WindowsPInvokeUtils
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern uint GetModuleFileName(IntPtr hModule, StringBuilder lpFilename, uint nSize);

        [DllImport("shell32.dll")]
        public static extern void SHChangeNotify(int wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

        /// <summary>
        /// The full path of the module's file (IntPtr.Zero: the program), also beyond MAX_PATH.
        /// </summary>
        public static string GetModuleFileNameLongPath(IntPtr module)
        {
            for (var size = 260u; size <= 32768u; size *= 2)
            {
                var buffer = new StringBuilder((int)size);
                var length = GetModuleFileName(module, buffer, size);
                if (length == 0)
                {
                    throw new System.ComponentModel.Win32Exception();
                }

                // A full buffer means the path was cut off.
                if (length < size)
                {
                    return buffer.ToString(0, (int)length);
                }
            }

            throw new System.IO.PathTooLongException();
        }
    }
}
