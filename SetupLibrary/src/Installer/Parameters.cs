/*
 * Holds the fixed settings for the product chosen by MainApp: display name, package GUID, derived
 * names, registry paths and the embedded files to extract. Static fields are initialized in
 * textual order and read the computed properties, so those properties must stay computable from
 * MainApp alone. Property setters are empty, so assignments have no effect.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Installer
{
    internal class Parameters
    {
        enum App
        {
            TxMascot,
            VirtualPet
        }

        /// <summary>
        /// Changing this value changes AppName, PackageId and every name and path built from them.
        /// </summary>
        private static readonly App MainApp = App.VirtualPet;

        internal static string AppName
        {
            get
            {
                switch (MainApp)
                {
                    case App.TxMascot: return "TX Mascot";
                    case App.VirtualPet: return "Virtual Pet";
                    default: return String.Empty;
                }
            }

            set
            {
            }
        }

        internal static string MsiName
        {
            get
            {
                return String.Format("{0} Installer.msi", AppName);
            }

            set { }
        }

        internal static string PackageId
        {
            get
            {
                switch (MainApp)
                {
                    case App.TxMascot: return "{3CBE43CB-C5F5-4F58-90A3-9504AED3EAA1}";
                    case App.VirtualPet: return "{B9B6590E-885B-4856-B123-A6CB814ADB1B}";
                    default: return String.Empty;
                }
            }

            set { }
        }

        internal static string ProductCode
        {
            get
            {
                // Builds a 32-character string by taking PackageId characters at the listed
                // indices in this order; each index must be below PackageId's length, so an empty
                // PackageId would throw IndexOutOfRangeException.
                var mapping = new int[] {
                8, 7, 6, 5, 4, 3, 2, 1,
                13, 12, 11, 10, 18, 17, 16, 15,
                21, 20, 23, 22, 26, 25, 28, 27,
                30, 29, 32, 31, 34, 33, 36, 35 };

                var temp = new char[mapping.Length];
                for (int i = 0; i < mapping.Length; i++)
                {
                    temp[i] = PackageId[mapping[i]];
                }

                return new string(temp);
            }

            set { }
        }

        /// <summary>
        /// If %ProgramW6432% is not defined, ExpandEnvironmentVariables returns the text unchanged.
        /// </summary>
        internal static readonly string ProgramFileDir = Environment.ExpandEnvironmentVariables("%ProgramW6432%");
        internal static readonly string ProgramDataDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        /// <summary>
        /// Ends with a separator; Install recreates this folder and deletes it after each run.
        /// </summary>
        internal static readonly string ProgramTempDir = Path.Combine(Path.GetTempPath(), String.Format("{0} Installer\\", AppName));
        /// <summary>
        /// Same path that Resources.CopyAll writes the MainMsi entry to, so copying a file here
        /// replaces the extracted MSI.
        /// </summary>
        internal static readonly string TempMsiPath = Path.Combine(ProgramTempDir, MsiName);
        internal static readonly string ProgramRegSubKey = String.Format("SOFTWARE\\BRIVERIA\\{0}", AppName);
        /// <summary>
        /// Windows Installer product data under the S-1-5-18 SID; this key segment uses
        /// ProductCode, not PackageId.
        /// </summary>
        internal static readonly string ProgramInstallerSubKey = string.Format("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\{0}\\InstallProperties", ProductCode);
        /// <summary>
        /// Uninstall entry keyed by the braced GUID; IsUpdatable reads its DisplayVersion value.
        /// </summary>
        internal static readonly string ProgramUninstallSubKey = string.Format("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{0}", PackageId);
        internal static readonly string LocalPackageSubKey = "LocalPackage";
        internal static readonly string DisplayVersionSubKey = "DisplayVersion";
        /// <summary>
        /// Number of assembly version fields compared in IsUpdatable, e.g. 1.4.2 out of 1.4.2.7.
        /// </summary>
        internal static readonly int VersionFieldCount = 3;

        internal static int timeOutInstall = 30000;
        internal static int timeOutUninstall = 30000;
        internal static int timeOutUpdate = 60000;

        /// <summary>
        /// Embedded resource names are this prefix, a dot and the file name, e.g.
        /// Installer.Source.silentinstall.bat.
        /// </summary>
        internal static readonly string EmbeddedPrefix = "Installer.Source";
        /// <summary>
        /// One entry per InvokeType; Invoke.Object picks the first match by type, and
        /// Resources.CopyAll extracts all of them in this order, MSI first.
        /// </summary>
        internal static readonly List<InvokeObject> EmbeddedFiles = new List<InvokeObject>
        {
            new InvokeObject(MsiName, InvokeType.MainMsi),
            new InvokeObject("interactiveinstall.bat", InvokeType.InteractiveInstall),
            new InvokeObject("interactiveupdate.bat", InvokeType.InteractiveUpdate),
            new InvokeObject("silentinstall.bat", InvokeType.SilentInstall),
            new InvokeObject("silentreinstall.bat", InvokeType.SilentReinstall),
            new InvokeObject("silentuninstall.bat", InvokeType.SilentUninstall),
        };
    }
}
