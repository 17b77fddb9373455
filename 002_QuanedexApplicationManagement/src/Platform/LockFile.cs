/*
 * Holds an exclusive lock file for as long as the object lives. The file is created with no
 * sharing, so other processes cannot open it, and Dispose closes and deletes it.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Quanedex.ApplicationManagement.Platform
{
    public class LockFile : IDisposable
    {
        /// <summary>
        /// Holds the paths locked within this process. A second LockFile for the same path string
        /// opens nothing and does not throw, and its Dispose does nothing.
        /// </summary>
        private static readonly HashSet<string> LockedFiles = new HashSet<string>();

        private readonly string _path;
        private readonly FileStream? _lockFileStream;
        
        public LockFile(string path)
        {
          SafeAccess.ValidatePath(path, false);
            _path = path;
            var fileLocking = false;
            lock (LockedFiles)
            {
                fileLocking = LockedFiles.Add(path);
            }

            if (fileLocking)
            {
                try
                {
                    _lockFileStream = File.Open(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    // Undoes the registration so that a later attempt on the same path can try
                    // again.
                    lock (LockedFiles)
                    {
                        LockedFiles.Remove(_path);
                    }

                    throw new ApplicationManagementException(ErrorCode.LockingFailed,
                        "Konnte Lockdatei unter " + path + " nicht erstellen", e);
                }
            }
            else
            {
                _lockFileStream = null;
            }
        }
        
        public void Dispose()
        {
            if (_lockFileStream != null)
            {
                _lockFileStream.Dispose();
                // The file is deleted only after the stream is closed, since it was opened with no
                // sharing.
                File.Delete(_path);
                lock (LockedFiles)
                {
                    LockedFiles.Remove(_path);
                }
            }
        }
    }
}
