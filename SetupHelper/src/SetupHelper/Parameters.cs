/*
 * Central table of names and paths for the helper, all derived from the single MainApp choice.
 * AppName and SeriesPackageId switch on it. The folder, registry and executable paths are built
 * from AppName once, when the class is first used. The install folder comes from the registry's
 * InstalledDir value, falls back to a Program Files default, and is cached after the first read.
 */
using SetupLibrary;
using System;
using System.IO;

namespace SetupHelper
{
    class Parameters
    {
        private static readonly App MainApp = App.VirtualPet;

        /// <summary>
        /// %ProgramW6432% names the 64-bit Program Files folder even when the helper runs as a
        /// 32-bit process.
        /// </summary>
        internal static readonly string ProgramFileDir = Environment.ExpandEnvironmentVariables("%ProgramW6432%");
        internal static readonly string ProgramDataDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        internal static readonly string CommonDesktopDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
        internal static readonly string UserDesktopDir = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        internal static readonly string LocalAppDataDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        internal static readonly string CompanyName = "BRIVERIA";
        internal static readonly string IntegrateDllPath = Path.Combine(ProgramDataDir, CompanyName, "GamingCenterLib", "TXControl.dll");
        internal static readonly string AppProgramDataDir = Path.Combine(ProgramDataDir, CompanyName, string.Format("{0}\\", AppName));
        internal static readonly string AppLocalAppDataDir = Path.Combine(LocalAppDataDir, CompanyName, string.Format("{0}\\", AppName));

        internal static readonly string ProgramRegSubKey = string.Format("SOFTWARE\\{0}\\{1}", CompanyName, AppName);
        /// <summary>
        /// Cache for AppProgramFileDir; it is declared before ProcessPath, so it is already null
        /// when ProcessPath's initializer reads the property.
        /// </summary>
        private static string program_file_dir = null;

        /// <summary>
        /// Evaluated once at type initialization, so the registry is read then, and later changes
        /// to InstalledDir do not move this path.
        /// </summary>
        internal static string ProcessPath = Path.Combine(AppProgramFileDir, ExeName);
        /// <summary>
        /// Milliseconds passed to Processes.Kill by the msiupdate and uninstall jobs.
        /// </summary>
        internal static int timeOutExitProcess = 10000;

        /// <summary>
        /// Uninstall deletes both client keys built from this root, the plain one and the one with
        /// a Debug suffix.
        /// </summary>
        internal static readonly string RlsRegSubKey = "SOFTWARE\\BRIVERIA\\RLSinfo\\Clients";
        internal static readonly string RlsRegistrys = string.Format("{0}\\{1}", RlsRegSubKey, AppName);
        internal static readonly string RlsDbgRegistrys = string.Format("{0}\\{1} Debug", RlsRegSubKey, AppName);
        /// <summary>
        /// INI file name, section and key that ExtractPackage reads to find a package's executable.
        /// </summary>
        internal static readonly string RlsIniFile = "RLSSetting.ini";
        internal static readonly string RlsIniFileSec = "FileName";
        internal static readonly string RlsIniFileVal = "value";
        /// <summary>
        /// First part of the argument given to each update executable, followed by the count of
        /// packages still to run.
        /// </summary>
        internal static readonly string ManualUpdateArg = "-m";

        private enum App
        {
            TxMascot,
            VirtualPet
        }

        internal static string AppName
        {
            get
            {
                switch (MainApp)
                {
                    case App.TxMascot:
                        return "TX Mascot";
                    case App.VirtualPet:
                        return "Virtual Pet";
                    default:
                        return string.Empty;
                }
            }
            set { }
        }

        internal static string ExeName
        {
            get { return string.Format("{0}.exe", AppName); }
            set { }
        }

        internal static string SeriesPackageId
        {
            get
            {
                switch (MainApp)
                {
                    case App.TxMascot:
                        return "{B9B6590E-885B-4856-B123-A6CB814ADB1B}";
                    case App.VirtualPet:
                        return "{3CBE43CB-C5F5-4F58-90A3-9504AED3EAA1}";
                    default:
                        return string.Empty;
                }
            }
            set { }
        }

        internal static string AppProgramFileDir
        {
            get
            {
                // The default ends in AppName plus a backslash, which the suffix check in
                // Clean.ProgramFile requires; a registry value passes that check only with the
                // same ending.
                string appProgramFileDefaultDir = Path.Combine(ProgramFileDir, CompanyName, string.Format("{0}\\", AppName));
                if (program_file_dir == null)
                {
                    // Converter.ToString receives the default as its second argument; once set,
                    // the cached value is returned without reading the registry again.
                    program_file_dir = Converter.ToString(Registry.Get(ProgramRegSubKey, "InstalledDir"), appProgramFileDefaultDir);
                }
                return program_file_dir;
            }
        }
    }
}
