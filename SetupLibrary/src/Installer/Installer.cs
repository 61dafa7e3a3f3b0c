/*
 * Entry point of the setup executable. It points Registry at the program key, opens the log and
 * parses key=value arguments. Then it either relaunches itself elevated or runs Install. Install
 * extracts the embedded MSI and batch scripts into a temporary folder, picks a script through
 * Invoke.Object from the "job" argument and registry state, and deletes the folder afterwards. The
 * exit code is 1 when the chosen path succeeds, 0 when it fails, and -2 when arguments cannot be
 * parsed.
 */
using SetupLibrary;
using System;
using System.Reflection;

namespace Installer
{
    internal class Installer
    {
        private static int Main(string[] args)
        {
            int result = -1;

            // Assigned before anything touches Registry, including the Registry.DebugEnable reads
            // inside Logger.
            Registry.ProgramRegSubKey = Parameters.ProgramRegSubKey;

            // Logging is turned on here and off by Logger.Close at the end; WriteLine calls before
            // Open or after Close are dropped.
            Logger.Open(true, Parameters.AppName, "Installer");
            Logger.WriteLine(Logger.Loglevel.INFO, "----------------------------Installer Start: {0}----------------------------", Parameters.AppName);
            Logger.WriteLine(Logger.Loglevel.INFO, "Enable Debug Mode: {0}", Registry.DebugEnable);

            if (Arguments.Parse(args) == false)
            {
                Logger.WriteLine(Logger.Loglevel.INFO, "Parse Arguments Fail");
                result = -2;
            }
            else
            {
                Logger.WriteLine(Logger.Loglevel.INFO, "Parsed Arguments: {0}", Arguments.Print());
                if (Admin.IsAdmin() == false)
                {
                    // Without administrator rights this same executable is started again elevated
                    // and this process waits for it; true (child exit code 0) becomes 1, false
                    // becomes 0.
                    result = Convert.ToInt32(Admin.ExecuteAs(FileSystem.GetExePath(null)));
                }
                else
                {
                    // Missing job or launch arguments come back as null; a null job falls to the
                    // default branch of Install.
                    result = Convert.ToInt32(Install(Arguments.Get("job"), Arguments.Get("launch")));
                    Logger.WriteLine(Logger.Loglevel.INFO, "Install Result: {0}", result);
                }
            }

            Logger.WriteLine(Logger.Loglevel.INFO, "----------------------------Installer End: {0}----------------------------", Parameters.AppName);
            Logger.Close();
            return result;
        }

        /// <summary>
        /// Returns false if the temp folder cannot be recreated or any embedded file fails to
        /// extract. Otherwise it returns the result of the selected script run or runs, and the
        /// temp folder is deleted after the switch whatever that result is.
        /// </summary>
        private static bool Install(string job, string launch)
        {
            // deleteExist true wipes leftovers of an earlier run before extracting.
            if (FileSystem.CreateFolder(Parameters.ProgramTempDir, true) == false)
            {
                return false;
            }

            if (Resources.CopyAll(Parameters.ProgramTempDir, Parameters.EmbeddedPrefix, Parameters.EmbeddedFiles) == false)
            {
                return false;
            }

            bool result = false;

            switch (job)
            {
                case "install":
                    // launch is true only for the exact, case-sensitive text "true"; a missing
                    // argument (null) compares unequal, so the app is not launched.
                    result = Invoke.Object(Parameters.ProgramTempDir, InvokeType.SilentInstall, Parameters.EmbeddedFiles, String.Compare(launch, "true") == 0);
                    break;
                case "uninstall":
                    result = Invoke.Object(Parameters.ProgramTempDir, InvokeType.SilentUninstall, Parameters.EmbeddedFiles);
                    break;
                case "update":
                    // Update runs the silent reinstall script first and only on success runs
                    // silent install with launch forced on; a failed reinstall leaves result
                    // false.
                    if (Invoke.Object(Parameters.ProgramTempDir, InvokeType.SilentReinstall, Parameters.EmbeddedFiles) == true)
                    {
                        result = Invoke.Object(Parameters.ProgramTempDir, InvokeType.SilentInstall, Parameters.EmbeddedFiles, true);
                    }
                    break;
                // Any other job, including none, picks an interactive script from registry state.
                // Installed and older than this build gives update; installed but not older gives
                // install after restoring the cached package; not installed gives install.
                default:
                    var exist = Registry.Exist(Parameters.ProgramRegSubKey);
                    // Computed even when the program key is missing; in that case it is not used.
                    var updatable = IsUpdatable(new Registry.Version("ProgramUninstallSubKey", Parameters.ProgramUninstallSubKey), Parameters.DisplayVersionSubKey, Parameters.VersionFieldCount);
                    if (exist == true)
                    {
                        if (updatable == true)
                        {
                            result = Invoke.Object(Parameters.ProgramTempDir, InvokeType.InteractiveUpdate, Parameters.EmbeddedFiles);
                        }
                        else
                        {
                            // TempMsiPath is the same file the MSI was extracted to, so this
                            // replaces it with the cached package; the result is ignored, so a
                            // failed copy keeps the embedded MSI.
                            CopyLocalPackage();
                            result = Invoke.Object(Parameters.ProgramTempDir, InvokeType.InteractiveInstall, Parameters.EmbeddedFiles);
                        }
                    }
                    else
                    {
                        result = Invoke.Object(Parameters.ProgramTempDir, InvokeType.InteractiveInstall, Parameters.EmbeddedFiles);
                    }
                    break;
            }

            FileSystem.DeleteFolder(Parameters.ProgramTempDir);

            return result;
        }

        /// <summary>
        /// Reads the LocalPackage value from the product's InstallProperties key and copies that
        /// file over TempMsiPath. A missing value is turned into an exception so it is logged by
        /// the same catch, and every failure returns false.
        /// </summary>
        private static bool CopyLocalPackage()
        {
            try
            {
                object localPackageValue = Registry.Get(Parameters.ProgramInstallerSubKey, Parameters.LocalPackageSubKey);
                if (localPackageValue == null)
                {
                    throw new Exception("Get Path Fail");
                }

                var result = FileSystem.CopyFile((string)localPackageValue, Parameters.TempMsiPath, true);
                Logger.WriteLine(Logger.Loglevel.INFO, "Copy Local Package, Path, {0}, Result: {1}", localPackageValue, result);
                return result;
            }
            catch (Exception exc)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Copy Local Package Path Exception, Reason:\n{0}", exc.ToString());
            }

            return false;
        }

        internal static bool IsUpdatable(Registry.Version packageRegSubKey, string versionField, int versionFieldCount)
        {
            try
            {
                string updateVersionString = (string)Registry.Get(packageRegSubKey.SubKey, versionField);
                if (updateVersionString == null)
                {
                    return false;
                }

                Version oldVersion = Version.Parse(updateVersionString);
                Version currentVersion = Version.Parse(Assembly.GetExecutingAssembly().GetName().Version.ToString(versionFieldCount));
                Logger.WriteLine(Logger.Loglevel.INFO, "Check Package Version, Reg: {0}, Old Version: {1}, New Version: {2}", packageRegSubKey.Name, oldVersion, currentVersion);

                // System.Version treats an absent field as lower than 0, so a stored "1.4" counts
                // as older than 1.4.0.
                return oldVersion < currentVersion;
            }
            catch (Exception exc)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Check Package Version Exception, Reg: {0}, Reason:\n{1}", packageRegSubKey.Name, exc.ToString());
            }

            return false;
        }
    }
}
