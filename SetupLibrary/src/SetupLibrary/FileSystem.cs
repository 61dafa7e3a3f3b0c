/*
 * File and folder helpers that catch exceptions, log them through Logger and return false or an
 * empty string instead of throwing. Paths of the running executable come from the current
 * process's main module and the executing assembly's location. BackupFiles mirrors a directory
 * tree into another by path substitution, and RollbackFiles runs it in the opposite direction.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace SetupLibrary
{
    class FileSystem
    {
        internal static string GetExeName()
        {
            return Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
        }

        internal static string GetExePureName()
        {
            return Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule.FileName);
        }

        internal static string GetExePath(string exeName)
        {
            try
            {
                // Directory of the executing assembly; with a null exeName the result points at
                // this same executable, which Main relaunches elevated.
                var currentFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                if (exeName == null)
                {
                    return Path.Combine(currentFolder, GetExeName());
                }
                return Path.Combine(currentFolder, exeName);
            }
            catch (Exception exc)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Get Executable Path Exception, Reason:\n{0}", exc.ToString());
            }

            // Callers get an empty string, not null, on failure.
            return string.Empty;
        }

        internal static bool CopyFile(string source, string dest, bool overwrite)
        {
            try
            {
                // With overwrite false an existing dest makes File.Copy throw, which returns
                // false.
                File.Copy(source, dest, overwrite);
                return true;
            }
            catch (Exception exc)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Copy File Exception, Reason:\n{0}", exc.ToString());
            }
            return false;
        }

        internal static bool ExistFolder(string folder)
        {
            try
            {
                return Directory.Exists(folder);
            }
            catch (Exception exc)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Check Folder Existence Exception, Reason:\n{0}", exc.ToString());
            }

            return false;
        }

        internal static bool CreateFolder(string folder, bool deleteExist)
        {
            try
            {
                // deleteExist true removes the folder with all its contents first; with false,
                // CreateDirectory leaves an existing folder and its files untouched.
                if ((Directory.Exists(folder)) && (deleteExist))
                {
                    Directory.Delete(folder, true);
                }

                Directory.CreateDirectory(folder);
                return true;
            }
            catch (Exception exc)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Create Folder Exception, Reason:\n{0}", exc.ToString());
            }

            return false;
        }

        internal static bool DeleteFolder(string folder)
        {
            try
            {
                // Deletes recursively; a folder that does not exist throws
                // DirectoryNotFoundException and returns false.
                Directory.Delete(folder, true);
                return true;
            }
            catch (Exception exc)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Delete Folder Exception, Reason:\n{0}", exc.ToString());
            }
            return false;
        }

        /// <summary>
        /// Deletes the contents but keeps the folder itself; a failure on one item stops the rest
        /// and returns false.
        /// </summary>
        internal static bool EmptyFolder(string folder)
        {
            try
            {
                DirectoryInfo directory = new DirectoryInfo(folder);

                foreach (FileInfo file in directory.EnumerateFiles())
                {
                    file.Delete();
                }

                foreach (DirectoryInfo subfolder in directory.EnumerateDirectories())
                {
                    subfolder.Delete(true);
                }

                return true;
            }
            catch (Exception exc)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Empty Folder Exception, Reason:\n{0}", exc.ToString());
            }

            return false;
        }

        /// <summary>
        /// Copies every subfolder and file of sourceFolder into targetFolder, overwriting
        /// same-named files. Failures of single items are logged and skipped, so true means only
        /// that enumeration worked; just an enumeration failure returns false.
        /// </summary>
        internal static bool BackupFiles(string sourceFolder, string targetFolder)
        {
            try
            {
                //Now Create all of the directories
                foreach (string dirPath in Directory.GetDirectories(sourceFolder, "*", SearchOption.AllDirectories))
                {
                    try
                    {
                        // The target path replaces the sourceFolder text inside the full path,
                        // e.g. C:\A\sub becomes C:\B\sub for source C:\A and target C:\B. Only
                        // subfolders are created, so top-level files need targetFolder itself to
                        // exist already.
                        Directory.CreateDirectory(dirPath.Replace(sourceFolder, targetFolder));
                    }
                    catch (Exception exc)
                    {
                        Logger.WriteLine(Logger.Loglevel.ERROR, "Backup Directory Exception, Directory: {0} Reason:\n{1}", dirPath, exc.ToString());
                    }
                }

                //Copy all the files & Replaces any files with the same name
                foreach (string newPath in Directory.GetFiles(sourceFolder, "*.*", SearchOption.AllDirectories))
                {
                    try
                    {
                        // Runs after all directories exist, so nested files find their folders.
                        File.Copy(newPath, newPath.Replace(sourceFolder, targetFolder), true);
                    }
                    catch (Exception exc)
                    {
                        Logger.WriteLine(Logger.Loglevel.ERROR, "Backup File Exception, File: {0}, Reason:\n{1}", newPath, exc.ToString());
                    }
                }
                return true;
            }
            catch (Exception exc)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Backup Files Exception, Reason:\n{0}", exc.ToString());
            }

            return false;
        }

        internal static bool RollbackFiles(string sourceFolder, string targetFolder)
        {
            // Same copy with the folders swapped: contents of targetFolder go back into
            // sourceFolder.
            return BackupFiles(targetFolder, sourceFolder);
        }
    }
}
