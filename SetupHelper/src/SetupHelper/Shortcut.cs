/*
 * Creates and removes the app's desktop shortcut. Create writes a .lnk through the Windows Script
 * Host COM object onto the common desktop, targeting the installed executable. Remove deletes that
 * file name from both the common and the current user's desktop. Both take the name without
 * extension, append .lnk, and log failures instead of throwing.
 */
using SetupLibrary;
using System;
using System.IO;

namespace SetupHelper
{
    class Shortcut
    {
        internal static void Create(string fileName)
        {
            try
            {
                // A null name is turned into an exception so the catch below reports it like any
                // other failure.
                if (fileName == null)
                {
                    throw new Exception("File name is null");
                }

                string publicScPath = Path.Combine(Parameters.CommonDesktopDir, string.Format("{0}.lnk", fileName));
                var shell = new IWshRuntimeLibrary.WshShell();
                // CreateShortcut only builds the object in memory; the .lnk file is written when
                // Save is called.
                var publicShortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(publicScPath);
                // ProcessPath is fixed when Parameters is first used, so the target follows the
                // InstalledDir value read at that time.
                publicShortcut.TargetPath = Parameters.ProcessPath;
                publicShortcut.WorkingDirectory = Parameters.AppProgramFileDir;
                // or it will run in system32
                publicShortcut.Save();

                Logger.WriteLine(Logger.Loglevel.INFO, "Create Shortcut Success, Path: {0}, Target: {1}", new object[] { publicScPath, publicShortcut.TargetPath });
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Create Shortcut Exception, Reason:\n{0}", new object[] { e.ToString() });
            }
        }

        internal static void Remove(string fileName)
        {
            try
            {
                if (fileName == null)
                {
                    throw new Exception("File name is null");
                }

                string publicScPath = Path.Combine(Parameters.CommonDesktopDir, string.Format("{0}.lnk", fileName));
                if (File.Exists(publicScPath))
                {
                    File.Delete(publicScPath);
                    Logger.WriteLine(Logger.Loglevel.INFO, "Remove Shortcut Success, Path: {0}", new object[] { publicScPath });
                }

                // The per-user desktop is checked as well, and either location may lack the file
                // without error.
                string userScPath = Path.Combine(Parameters.UserDesktopDir, string.Format("{0}.lnk", fileName));
                if (File.Exists(userScPath))
                {
                    File.Delete(userScPath);
                    Logger.WriteLine(Logger.Loglevel.INFO, "Remove Shortcut Success, Path: {0}", new object[] { userScPath });
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Remove Shortcut Exception, Reason:\n{0}", new object[] { e.ToString() });
            }
        }
    }
}
