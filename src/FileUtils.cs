/*
 * Helpers for file system work: creating a directory when it is absent, comparing write times, and
 * replacing a destination file by move or copy. TryFileMove and TryFileCopy both route to one
 * private worker. The worker renames any existing destination to a ".bak" backup, then moves or
 * copies the source into place. Its finally block then either retries through the non-throwing
 * helpers and restores the backup, or deletes the backup once the destination exists. Failures are
 * logged and turned into return values, never thrown to the caller.
 */
using System;
using System.Security.Cryptography;
using System.IO;

using weldaVo.Utilities;

namespace iwZipHttpServer
{
    public static class FileUtils
    {
        public static void EnsureDirectoryExists(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Returns true when the source is strictly newer than the destination, or when the source
        /// exists and the destination does not. A missing source gives false, and equal timestamps
        /// give false because DateTime.Compare returns 0 for them.
        /// </summary>
        public static bool IsSourceFileNewer(string sourceFile, string destFile)
        {
            Log.TraceEnter();
            bool bRet = false;

            if (File.Exists(sourceFile) && File.Exists(destFile))
            {
                IFileInfo sourceInfo = GetFileInfo(sourceFile);
                IFileInfo destInfo = GetFileInfo(destFile);

                bRet = (DateTime.Compare(sourceInfo.LastWriteTime, destInfo.LastWriteTime) > 0);
            }
            else
            {
                bRet = File.Exists(sourceFile);
            }

            Log.TraceExit();

            return bRet;
        }

        /// <summary>
        /// Wraps the path in WFileInfo behind IFileInfo; IsSourceFileNewer reads LastWriteTime
        /// through it.
        /// </summary>
        public static IFileInfo GetFileInfo(string path)
        {
            return new WFileInfo(path);
        }

        public static bool TryFileMove(string sourceFile, string destFile)
        {
            return _TryFileMoveOrCopy(sourceFile, destFile, true);
        }

        public static bool TryFileCopy(string sourceFile, string destFile)
        {
            return _TryFileMoveOrCopy(sourceFile, destFile, false);
        }

        /// <summary>
        /// When the source is missing, nothing is touched and false is returned. Otherwise the
        /// destination is replaced, with the old file kept as a backup until the new one is known
        /// to exist.
        /// </summary>
        private static bool _TryFileMoveOrCopy(string sourceFile, string destFile, bool DoMove)
        {
            Log.TraceEnter();
            bool bRet = false;
            // For a destFile of "cache.bin" the backup is "cache.bin.bak".
            string sBackupFile = destFile + ".bak";

            if (File.Exists(sourceFile))
            {
                try
                {
                    // An old backup is removed only when a current destination is about to take
                    // its place, because File.Move throws if the backup name is already taken.
                    if (File.Exists(sBackupFile) && File.Exists(destFile))
                    {
                        File.Delete(sBackupFile);
                    }

                    if (File.Exists(destFile))
                    {
                        File.Move(destFile, sBackupFile);
                    }

                    // File.Copy is called without overwrite and would throw on an existing target,
                    // so the destination has to be moved aside first.
                    if (DoMove)
                    {
                        File.Move(sourceFile, destFile);
                    }
                    else
                    {
                        File.Copy(sourceFile, destFile);
                    }

                    bRet = true;
                }
                catch (Exception ex)
                {
                    Log.Error("TryCopyFile file error: ", ex);
                }
                finally
                {
                    // This runs whether or not the try succeeded. If the destination is still
                    // missing, the operation is retried once through the helpers; if that also
                    // fails, the backup is moved back to keep the previous file. bRet is forced to
                    // false only when both the retry and the restore fail.
                    if (!File.Exists(destFile))
                    {
                        if (!_SafeFileMoveOrCopy(sourceFile, destFile, DoMove))
                        {
                            /* Last ditch to save something */
                            if (!_SafeFileMove(sBackupFile, destFile))
                            {
                                Log.Error("Severe Caching error: Unable to recover cache file");
                                bRet = false;
                            }
                        }
                    }
                    else
                    {
                        // The destination exists, so the backup is dropped; a failed delete is
                        // only logged.
                        if (File.Exists(sBackupFile))
                        {
                            TryFileDelete(sBackupFile);
                        }
                    }
                }
            }

            Log.TraceExit();
            return bRet;
        }

        /// <summary>
        /// Exceptions are logged and swallowed, so callers never see a failed delete.
        /// </summary>
        public static void TryFileDelete(string file)
        {
            try
            {
                File.Delete(file);
            }
            catch (Exception ex)
            {
                Log.Error("Delete file error: " + file, ex);
            }
        }

        private static bool _SafeFileMoveOrCopy(string sourceFile, string destFile, bool DoMove)
        {
            return DoMove ? _SafeFileMove(sourceFile, destFile) : _SafeFileCopy(sourceFile, destFile);
        }

        /// <summary>
        /// Reports success only if the destination exists after the move; any exception is logged
        /// and yields false.
        /// </summary>
        private static bool _SafeFileMove(string sourceFile, string destinationFile)
        {
            bool bRet = false;
            try
            {
                File.Move(sourceFile, destinationFile);
                bRet = File.Exists(destinationFile);
            }
            catch (Exception ex)
            {
                Log.Error("Move file error: ", ex);
            }
            return bRet;
        }

        /// <summary>
        /// Same contract as _SafeFileMove, but copies and leaves the source in place.
        /// </summary>
        private static bool _SafeFileCopy(string sourceFile, string destinationFile)
        {
            bool bRet = false;
            try
            {
                File.Copy(sourceFile, destinationFile);
                bRet = File.Exists(destinationFile);
            }
            catch (Exception ex)
            {
                Log.Error("Copy file error: ", ex);
            }

            return bRet;
        }
    }
}
