/*
 * Runs the program's startup gate in the App constructor, before any window exists. It picks a log
 * folder: the common data folder when the assembly path contains the registry's InstalledDir,
 * otherwise a Log folder beside the assembly. It then prunes old logs, starts the logger and seeds
 * a per-user GPU preference. It handles /startup, which may run data collection and exit. Finally
 * it takes a named mutex, and a second instance exits unless started with /duplicate.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;

namespace RenviLix
{
    /// <summary>
    /// App.xaml 的互動邏輯
    /// </summary>
    public partial class App : Application
    {
        #region Initial

        //prevent the app from running twice
        private Mutex _mutex;
        /// <summary>
        /// Also used as the folder name under common application data for the installed log
        /// location.
        /// </summary>
        public const string MutexName = "Virtual Pet";

        /// <summary>
        /// Order matters: logging is set up first so later steps can log. The /startup check runs
        /// before the mutex is taken, so a /startup launch with the flag off exits without ever
        /// holding it.
        /// </summary>
        public App()
        {
            string[] args = Environment.GetCommandLineArgs();
            try
            {
                string targetPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BRIVERIA", App.MutexName, "Log");
                string installedDir = (string)RegistryHelper.Get(AppInfo.ProgramRegSubKey, Microsoft.Win32.RegistryHive.LocalMachine, "InstalledDir");
                // Contains is a substring test on the full assembly path, so any location under
                // InstalledDir counts as installed.
                if (!string.IsNullOrWhiteSpace(installedDir) && Assembly.GetExecutingAssembly().Location.Contains(installedDir))
                {
                    targetPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BRIVERIA", App.MutexName, "Log");
                }
                else
                {
                    targetPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Log";
                }

                LogFileCheck(targetPath);

                // A nonzero result is treated as today's file being in use. A second file is then
                // opened whose name adds hours, minutes and seconds. Those names contain "-",
                // which raises LogFileCheck's limit to 30.
                if (Logger.init("Mascot_" + DateTime.Now.ToString("yyyyMMdd"), targetPath) != 0)
                {
                    Logger.init("Mascot_" + DateTime.Now.ToString("yyyyMMdd-HH-mm-ss"), targetPath);
                    Logger.enable(LogType.ALL_LOG);
                    Logger.log_info("The log file been occupied => Create new", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name);
                }

                Logger.enable(LogType.ALL_LOG);
                Logger.log_info("----------------------------Log Start----------------------------", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name);
                Logger.log_info("Version : " + Assembly.GetExecutingAssembly().GetName().Version.ToString(), MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name);
                RegistryHelper.SetLogLevel();
                
                // Logs every argument, including args[0], the program path, once any switch is
                // present.
                if (args.Count() > 1)
                {
                    foreach (var arg in args)
                    {
                        Logger.WriteLog(LogType.DEBUG_LOG, "arg : {0}", arg);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Error : " + ex.ToString());
            }

            CheckGpuPreference();

            try
            {
                // args[0] is the program path, so the switch is looked for only in args[1],
                // compared exactly and case-sensitively.
                if (args.Count() >= 2 && args[1].ToString().Equals(AppInfo.Command_startup))
                {
                    Logger.log_info("Start by the system", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name);

                    if (RegistryHelper.GetWindowsStartUp())
                    {
                        Logger.log_trace("The StartUp flag is On", MethodBase.GetCurrentMethod());
                    }
                    else
                    {
                        Logger.WriteLog(LogType.INFO_LOG, "The StartUp flag is Off, start data collection if necessary");

                        var dataCollecionHelper = new RenviLix.Helper.DataCollectionHelper();

                        dataCollecionHelper.Startup();
                        dataCollecionHelper.Uninitial();

                        Logger.WriteLog(LogType.ALL_LOG, "The StartUp flag is Off, shutdown the app");
                        // Environment.Exit(0) ends the process here instead of letting the
                        // constructor continue to the mutex.
                        Current.Shutdown();
                        Environment.Exit(0);
                    }
                }
                else if (args.Count() >= 2 && args[1].ToString().Equals(AppInfo.Command_duplicate))
                {
                    Logger.log_info("Start by the duplicate arg", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name);
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }

            try
            {
                // With initiallyOwned true, isNotDuplicate comes back false when another process
                // already created this named mutex. In that case this instance does not own it.
                _mutex = new Mutex(true, MutexName, out bool isNotDuplicate);
                if (isNotDuplicate)
                {
                    // Only the owning instance closes the mutex, when the application exits.
                    Exit += CloseMutexHandler;
                }
                else
                {
                    if (args.Count() >= 2 && args[1].ToString().Equals(AppInfo.Command_duplicate))
                    {
                        Logger.log_trace("Par duplicate.", MethodBase.GetCurrentMethod());
                    }
                    else
                    {
                        Logger.WriteLog(LogType.ALL_LOG, "The app is opened duplicate, shutdown the app");
                        MutexHelper.FindMascot();
                        Current.Shutdown();
                        Environment.Exit(0);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        protected virtual void CloseMutexHandler(object sender, EventArgs e)
        {
            _mutex?.Close();
        }

        /// <summary>
        /// Deletes at most one file per start: the oldest *.log by creation time. That happens once
        /// the folder holds 10 logs, or 30 once any log name contains "-". For example, 12 logs
        /// with no "-" lose their oldest, leaving 11. A missing folder or any I/O error is
        /// swallowed.
        /// </summary>
        private void LogFileCheck(string targetPath)
        {
            try
            {
                DirectoryInfo dir = new DirectoryInfo(targetPath);
                int limit = 10;

                var fileArray = dir.GetFiles("*.log");
                if (fileArray.Any(x => x.Name.Contains("-")))
                {
                    limit = 30;
                }

                if (fileArray.Count() >= limit)
                {
                    FileInfo oldestFile = fileArray[0];
                    foreach (var file in fileArray)
                    {
                        if (file.CreationTime < oldestFile.CreationTime)
                        {
                            oldestFile = file;
                        }
                    }
                    oldestFile.Delete();
                }
            }
            catch { }
        }

        /// <summary>
        /// Check the signature of dll
        /// </summary>
        private void CheckDllSign()
        {
            // AutoMapper
            CertificatesHelper.IsSignLegal(AppInfo.DllName_AutoMapper, AppInfo.CN_BRIVERIA_List);

            // CIPModule
            CertificatesHelper.IsSignLegal(AppInfo.DllName_CIPModule, AppInfo.CN_BRIVERIA_List);

            // Json.NET
            CertificatesHelper.IsSignLegal(AppInfo.DllName_Newtonsoft, AppInfo.CN_Json);

            // XamlAnimatedGif
            CertificatesHelper.IsSignLegal(AppInfo.DllName_XamlAnimatedGif, AppInfo.CN_BRIVERIA_List);

            // WpfAnimatedGif
            CertificatesHelper.IsSignLegal(AppInfo.DllName_WpfAnimatedGif, AppInfo.CN_BRIVERIA_List);
        }

        #endregion

        /// <summary>
        /// Expects MainWindow to carry a MainWindowViewModel DataContext; another type throws
        /// InvalidCastException, which is logged. After refreshing topmost, it routes a synthetic
        /// Left KeyUp with Source "AppDeactivated" through WPF input. It skips this when no
        /// keyboard source is active.
        /// </summary>
        private void Application_Deactivated(object sender, EventArgs e)
        {
            try
            {
                if (MainWindow.DataContext != null)
                {
                    MainWindowViewModel vm = (MainWindowViewModel)MainWindow.DataContext;
                    vm.UpdateAppTopmost();

                    Logger.WriteLog(LogType.DEBUG_LOG, "Update the state of the Topmost : {0}", vm.isTopmost);
                    if (System.Windows.Input.Keyboard.PrimaryDevice.ActiveSource != null)
                    {
                        System.Windows.Input.InputManager.Current.ProcessInput(new System.Windows.Input.KeyEventArgs(
                            System.Windows.Input.Keyboard.PrimaryDevice,
                            System.Windows.Input.Keyboard.PrimaryDevice.ActiveSource,
                            0,
                            System.Windows.Input.Key.Left)
                        { RoutedEvent = System.Windows.Input.Keyboard.KeyUpEvent, Source = "AppDeactivated" }
                        );
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// 為了於啟動時不會隨機採用獨顯/省電模式
        /// 若GpuPreference不曾設置 -> 設置為省電模式
        /// </summary>
        private void CheckGpuPreference()
        {
            try
            {
                // The value name is the full process path, so each exe location gets its own
                // entry. An existing value of any content is left unchanged.
                var gpuPreference = RegistryHelper.Get(AppInfo.UserGpuPreferencesRegSubKey, Microsoft.Win32.RegistryHive.CurrentUser, AppInfo.BaseExe);
                if (gpuPreference == null)
                {
                    Logger.WriteLog(LogType.ALL_LOG, "GpuPreference is not null. => Set GpuPreference to power saving mode.");
                    RegistryHelper.Set(AppInfo.UserGpuPreferencesRegSubKey, Microsoft.Win32.RegistryHive.CurrentUser, AppInfo.BaseExe, AppInfo.GpuPreferencesMode);
                }
                else
                {
                    Logger.WriteLog(LogType.ALL_LOG, "GpuPreference is not null. (current : {0})", (string)gpuPreference);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
    }
}
