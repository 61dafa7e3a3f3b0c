/*
 * Removes what an installed copy left on disk, one location per method, each inside its own
 * try/catch so a failure is logged instead of stopping the job. ProgramFile empties the install
 * folder that Parameters resolves. LocalAppData and ProgramData delete per-app folders outright.
 * IntegrateDll removes a shared library only when the series package is no longer reported
 * installed. The uninstall job calls ProgramFile, and the cleanup job calls the other three.
 */
using SetupLibrary;
using System;
using System.IO;
using System.Reflection;

namespace SetupHelper
{
    class Clean
    {
        internal static void ProgramFile()
        {
            try
            {
                // Cleared by any failed file or folder delete; it only decides whether the success
                // line is logged, and nothing reports the failure to the caller.
                bool allFilesCleaned = true;

                // Deletion runs only if the install folder ends with the app name between
                // backslashes, e.g. ...\Virtual Pet\ passes; a folder without the trailing
                // backslash, or under another name, leaves everything untouched.
                if (Parameters.AppProgramFileDir.EndsWith(string.Format("{0}{1}{2}", @"\", Parameters.AppName, @"\"))
                    && Directory.Exists(Parameters.AppProgramFileDir))
                {
                    // The helper's own file is skipped by an exact, case-sensitive path match, so
                    // it survives when it sits inside the folder being cleaned.
                    string setupFilePath = Assembly.GetExecutingAssembly().Location;

                    // Files in every subfolder are deleted first; the folders themselves go in the
                    // next loop.
                    foreach (string file in Directory.GetFiles(Parameters.AppProgramFileDir, "*", SearchOption.AllDirectories))
                    {
                        try
                        {
                            if (file.Equals(setupFilePath))
                            {
                                continue;
                            }
                            File.Delete(file);
                        }
                        catch (Exception e)
                        {
                            allFilesCleaned = false;
                            Logger.WriteLine(Logger.Loglevel.ERROR, "Clean File in ProgramFile Exception, File: {0}, Reason:\n{1}", new object[] { file, e.ToString() });
                        }
                    }

                    // Only top-level subfolders are listed, and the recursive delete removes their
                    // contents; the install folder itself is kept.
                    foreach (string directory in Directory.GetDirectories(Parameters.AppProgramFileDir))
                    {
                        try
                        {
                            Directory.Delete(directory, true);
                        }
                        catch (Exception e)
                        {
                            allFilesCleaned = false;
                            Logger.WriteLine(Logger.Loglevel.ERROR, "Clean Directory in ProgramFile Exception, Dir: {0}, Reason:\n{1}", new object[] { directory, e.ToString() });
                        }
                    }

                    if (allFilesCleaned)
                    {
                        Logger.WriteLine(Logger.Loglevel.INFO, "Clean ProgramFile Success");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Clean ProgramFile Exception, Reason:\n{0}", new object[] { e.ToString() });
            }
        }

        /// <summary>
        /// Deletes the app's ProgramData folder with everything below it; a missing folder is a
        /// silent no-op.
        /// </summary>
        internal static void ProgramData()
        {
            try
            {
                if (Directory.Exists(Parameters.AppProgramDataDir))
                {
                    Directory.Delete(Parameters.AppProgramDataDir, true);
                    Logger.WriteLine(Logger.Loglevel.INFO, "Clean ProgramData Success");
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Clean ProgramData Exception, Reason:\n{0}", new object[] { e.ToString() });
            }
        }

        internal static void IntegrateDll()
        {
            try
            {
                // The library stays while the package with SeriesPackageId is reported installed;
                // an empty id would make new Guid throw, which the catch below logs.
                if (!Registry.IsInstalled(new Guid(Parameters.SeriesPackageId)))
                {
                    // File.Delete does not throw for a missing file, so Success is logged even if
                    // the library was already gone.
                    File.Delete(Parameters.IntegrateDllPath);
                    Logger.WriteLine(Logger.Loglevel.INFO, "Clean IntegrateDll Success");
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Clean IntegrateDll Exception, Reason:\n{0}", new object[] { e.ToString() });
            }
        }

        internal static void LocalAppData()
        {
            try
            {
                // Same pattern as ProgramData, for the local app data folder of whichever user
                // runs the helper.
                if (Directory.Exists(Parameters.AppLocalAppDataDir))
                {
                    Directory.Delete(Parameters.AppLocalAppDataDir, true);
                    Logger.WriteLine(Logger.Loglevel.INFO, "Clean LocalAppData Success");
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Clean LocalAppData Exception, Reason:\n{0}", new object[] { e.ToString() });
            }
        }
    }
}
