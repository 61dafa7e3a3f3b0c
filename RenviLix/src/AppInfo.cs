/*
 * Holds the program's fixed settings and a native message bridge. AppInfo computes registry
 * subkeys, file and folder paths, command-line switches, window defaults and thresholds once, as
 * static values. Every file path is built from BaseDir. ACNotify hooks a WPF window's message loop
 * in init. It turns WM_COPYDATA JSON payloads, display-state and suspend/resume power broadcasts
 * and one custom message into calls on its three public handler delegates. It must be paired with
 * Uninitialize to release its two power registrations. dllCheck separately decides whether to copy
 * a signed DLL into a shared data folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace RenviLix
{
    /// <summary>
    /// Static readonly fields are initialized in the order they are declared. BaseDir must
    /// therefore stay above every field that combines it; a path field moved above it would pass
    /// null to Path.Combine and fail type initialization.
    /// </summary>
    class AppInfo
    {
        internal const string AppName = "Virtual Pet";
        /// <summary>
        /// App reads the InstalledDir value from this subkey under HKLM to decide where logs go.
        /// </summary>
        internal readonly static string ProgramRegSubKey = string.Format(@"SOFTWARE\BRIVERIA\{0}", AppName);
        internal readonly static string DiagnosisRegSubKey = string.Format(@"SOFTWARE\BRIVERIA\{0} Diagnosis", AppName);
        /// <summary>
        /// The uninstall entry is keyed by the same GUID as AppGUID, so the two must change
        /// together.
        /// </summary>
        internal readonly static string MSI_RegistryPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B9B6590E-885B-4856-B123-A6CB814ADB1B}";
        /// <summary>
        /// Per-user DirectX GPU preference key. App.CheckGpuPreference uses the full process path
        /// (BaseExe) as the value name here.
        /// </summary>
        internal readonly static string UserGpuPreferencesRegSubKey = @"Software\Microsoft\DirectX\UserGpuPreferences";
        internal readonly static string RLS_RegPath = @"SOFTWARE\WOW6432Node\BRIVERIA\ROG Live Service";
        internal readonly static string RLS_Info_RegPath = string.Format(@"SOFTWARE\BRIVERIA\RLSInfo\Clients\{0}", AppName);
        /// <summary>
        /// Value data that CheckGpuPreference writes, only when no value exists yet for BaseExe.
        /// </summary>
        internal readonly static string GpuPreferencesMode = "GpuPreference=1;";

        // WPF應用程式的執行路徑 (測試使用: 開啟專案，將該目錄暴露給相關執行檔)
        // If the executing assembly does not end in ".exe" (a case-sensitive test), the entry
        // assembly is used instead. This is what lets a host process supply the base folder.
        internal readonly static string BaseDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location.EndsWith(@".exe") ? Assembly.GetExecutingAssembly().Location : Assembly.GetEntryAssembly().Location);
        /// <summary>
        /// The running program itself: on .NET 8 the assembly is a .dll beside the .exe.
        /// </summary>
        internal readonly static string BaseExe = Environment.ProcessPath;

        // ATK相關應用程式的資料存放目錄(執行檔&設定檔)
        // $CSIDL_LOCAL_APPDATA/BRIVERIA/Virtual Pet
        internal readonly static string ConfigDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BRIVERIA", AppName);

        /// <summary>
        /// Data files resolve against BaseDir rather than the working directory, so they follow the
        /// executable wherever it runs from.
        /// </summary>
        internal readonly static string Path_CustomizeConfig = Path.Combine(BaseDir, "CustomizeConfig.json");
        /// <summary>
        /// Default dialog-content file. The en, zh-tw and zh-cn variants below sit beside it in the
        /// same Data folder.
        /// </summary>
        internal readonly static string Path_DialogContentConfig_Default = Path.Combine(BaseDir, "Data", "DialogContentConfig.json");
        internal readonly static string Path_DialogContentConfig_en = Path.Combine(BaseDir, "Data", "DialogContentConfig_en.json");
        internal readonly static string Path_DialogContentConfig_zh_tw = Path.Combine(BaseDir, "Data", "DialogContentConfig_zh-tw.json");
        internal readonly static string Path_DialogContentConfig_zh_cn = Path.Combine(BaseDir, "Data", "DialogContentConfig_zh-cn.json");
        internal readonly static string Path_DataCollectionConfig = Path.Combine(BaseDir, "Data", "DCConfig.json");

        /// <summary>
        /// These pass a backslash inside a single Path.Combine segment, while the Data file paths
        /// above pass each segment separately.
        /// </summary>
        internal readonly static string Dir_DialogContent_Xaml_Default = Path.Combine(BaseDir, @"Data\DialogContent");
        internal readonly static string Dir_DialogContent_Xaml_en = Path.Combine(BaseDir, @"Data\DialogContent\en");
        internal readonly static string Dir_DialogContent_Xaml_zh_tw = Path.Combine(BaseDir, @"Data\DialogContent\zh-tw");
        internal readonly static string Dir_DialogContent_Xaml_zh_cn = Path.Combine(BaseDir, @"Data\DialogContent\zh-cn");

        internal readonly static string Decrypt_Key = @"ROG_Key";

        // Briveria Mascot路徑
        internal readonly static string Path_RootIcon = string.Format(@"{0}\{1}.ico", BaseDir, AppName);
        internal const string AppTitle = "BRIVERIAMascot";
        /// <summary>
        /// Same GUID as the one embedded in MSI_RegistryPath.
        /// </summary>
        internal const string AppGUID = "{B9B6590E-885B-4856-B123-A6CB814ADB1B}";
        internal const string DefaultFontFamily = "Microsoft JhengHei UI";

        // Briveria CommonName list
        internal readonly static List<string> CN_BRIVERIA_List = new List<string> { "ObroDor Computer Inc.", "OBRODOR COMPUTER INCORPORATION" };
        // 其他CommonName
        // Json
        internal readonly static string CN_Json = @"Json.NET";

        // 程式要驗證的DLL (以"Mascot MSI"為基準)
        internal readonly static string DllName_AlarmClock_Chime = Path.Combine(BaseDir, @"AlarmClock_Chime.dll");
        /// <summary>
        /// Absolute paths beside BaseDir. App.CheckDllSign checks several of them by signature, and
        /// ACNotify.dllCheck uses DllName_TXControl as its copy source.
        /// </summary>
        internal readonly static string DllName_ATK = Path.Combine(BaseDir, @"ATK.dll");
        internal readonly static string DllName_AutoMapper = Path.Combine(BaseDir, @"AutoMapper.dll");
        internal readonly static string DllName_CIPModule = Path.Combine(BaseDir, @"CIPModule.dll");
        internal readonly static string DllName_FanSpeed = Path.Combine(BaseDir, @"FanSpeed.dll");
        internal readonly static string DllName_Newtonsoft = Path.Combine(BaseDir, @"Newtonsoft.Json.dll");
        internal readonly static string DllName_PowerNotifyLibrary = Path.Combine(BaseDir, @"PowerNotifyLibrary.dll");
        internal readonly static string DllName_XamlAnimatedGif = Path.Combine(BaseDir, @"XamlAnimatedGif.dll");
        internal readonly static string DllName_WpfAnimatedGif = Path.Combine(BaseDir, @"WpfAnimatedGif.dll");
        /// <summary>
        /// Source file for dllCheck, which copies it into the common application data folder when
        /// the copy there is missing, older or unsigned.
        /// </summary>
        internal readonly static string DllName_TXControl = Path.Combine(BaseDir, @"TXControl.dll");

        // 資料夾名稱
        internal readonly static string FolderName_StaticImage = @"StaticImage";

        // command arg
        internal readonly static string Command_startup = @"/startup";
        /// <summary>
        /// App compares args[1] with this switch. A second instance started with it keeps running
        /// even though another instance holds the mutex.
        /// </summary>
        internal readonly static string Command_duplicate = @"/duplicate";
        /// <summary>
        /// Unlike the other switch strings, this one carries no leading slash.
        /// </summary>
        internal readonly static string Command_SimpleMode = @"SimpleMode";
        internal readonly static string Command_ManualUpdate = @"/ManualUpdate";

        internal readonly static int FanSpeedThreshold_U = 3900;
        internal readonly static int FanSpeedThreshold_D = 3500;

        // 低電量panel的閥值
        internal readonly static List<int> LowPowerList = new List<int> { 20, 15, 10, 7, 5 };

        internal readonly static int DefaultWidth = 300;
        internal readonly static int DefaultHeight = 300;
        internal readonly static double DefaultScale = 0.4;
        internal readonly static double DefaultSimpleScale = 0.55;
        internal readonly static int DefaultLocation_Left = 300;
        internal readonly static int DefaultLocation_Top = 300;

        internal readonly static double SimpleModeDefaul_MaxScale = 0.5;
        internal readonly static double SimpleModeDefaul_MinScale = 0.4;

        internal readonly static int AnimationLevel_1 = 100;
        internal readonly static int AnimationLevel_2 = 200;
        internal readonly static int AnimationLevel_3 = 300;
        internal readonly static int AnimationLevel_4 = 400;
        internal readonly static int AnimationLevel_5 = 500;
    }

    /// <summary>
    /// Bridges native window messages to managed handlers. The handler fields are plain delegates
    /// invoked without a null check, so all three should be assigned before init. A message
    /// reaching an unassigned one throws, and the surrounding catch only logs it.
    /// </summary>
    public class ACNotify
    {
        #region public event
        #region ACNotifyEventArgs

        /// <summary>
        /// Only one field is meaningful per raise. Display-state changes set monitorPowerState and
        /// leave powerModes at its default. Suspend and resume set powerModes and leave
        /// monitorPowerState at none.
        /// </summary>
        public class PowerBroadcastEventArgs
        {
            public MonitorPowerState monitorPowerState = MonitorPowerState.none;
            public Microsoft.Win32.PowerModes powerModes;
        }

        /// <summary>
        /// Filled from a WM_COPYDATA payload: sender is the JSON "Sender" property, jsonString the
        /// raw text and jObject the parsed object.
        /// </summary>
        public class ACNotifyEventArgs
        {
            public string sender;
            public string jsonString;
            public Newtonsoft.Json.Linq.JObject jObject;
        }

        public class MascotMessageEventArgs
        {
            public string arg = "";
        }

        public class GameLibraryNotifyArg
        {
            public string Sender;
            public string GameName;
            public string GameID;
            public string GameStatus;
        }

        public class DuplicateProcessNotifyArg
        {
            public string sender;
        }
        #endregion
        #region matching event handler type
        public EventHandler<ACNotifyEventArgs> ACNotifyEventHandler;
        public EventHandler<PowerBroadcastEventArgs> PowerBroadcastEventHandler;
        public EventHandler<MascotMessageEventArgs> MascotMessageEventHandler;
        #endregion
        #endregion
        #region private

        Window hookedWindow;

        #region WndProc
        const int WM_COPYDATA = 0x004A;
        const int WM_POWERBROADCAST = 0x0218;
        /// <summary>
        /// Private message number. Run_ChangeWindowMessageFilterEx lets it through the window's
        /// message filter, and WndProc answers it by calling MascotMessageEventHandler.
        /// </summary>
        const int WM_FINDTX = 0x1221;
        #endregion
        /// <summary>
        /// Handles returned by the two registrations in init and released in Uninitialize. They
        /// stay IntPtr.Zero if init fails before registering.
        /// </summary>
        IntPtr _hMonitorPower = IntPtr.Zero;
        IntPtr _hModernStandby = IntPtr.Zero;

        #region WndProc Struct
        /// <summary>
        /// Expected layout of a WM_COPYDATA payload: an int sender followed by a 65536-character
        /// inline buffer. With CharSet.Auto the characters are UTF-16 on Windows, so Marshal.SizeOf
        /// is 4 + 65536 × 2 = 131076 bytes. Any payload of another size is rejected, and the
        /// buffer's null terminator leaves room for at most 65535 characters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct CommandStruct
        {
            public int sender;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 65536)]
            public string data;
        }

        /// <summary>
        /// Managed mirror of the Win32 COPYDATASTRUCT: dwData is pointer-sized, cbData is the
        /// payload byte count and lpData points to the payload.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct CopyDataStruct
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        /// <summary>
        /// These numbers do not match the raw display-state values, where raw 0 becomes Off here.
        /// none marks a raw value outside 0 to 2.
        /// </summary>
        public enum MonitorPowerState
        {
            none = 0,
            On = 1,
            Off = 2,
            Dimmed = 3
        }

        /// <summary>
        /// Data is declared as a single byte, so only the lowest byte of the setting value is read.
        /// That is enough for the small display-state values compared in OnPowerBroadcast.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POWERBROADCAST_SETTING
        {
            public Guid PowerSetting;
            public uint DataLength;
            public byte Data;
        }

        /// <summary>
        /// wParam codes of WM_POWERBROADCAST that OnPowerBroadcast tells apart; other codes fall
        /// through silently.
        /// </summary>
        const int PBT_POWERSETTINGCHANGE = 0x8013;
        const int PBT_APMSUSPEND = 0x4;
        const int PBT_APMRESUMEAUTOMATIC = 0x12;
        const int PBT_APMRESUMESUSPEND = 0x7;

        //Flags can be either DEVICE_NOTIFY_WINDOW_HANDLE or DEVICE_NOTIFY_SERVICE_HANDLE.
        public const int DEVICE_NOTIFY_WINDOW_HANDLE = 0x00000000;

        /// <summary>
        /// The power setting init registers for, also used to filter PBT_POWERSETTINGCHANGE
        /// payloads.
        /// </summary>
        Guid GUID_CONSOLE_DISPLAY_STATE = new Guid("6FE69556-704A-47A0-8F24-C28D936FDA47");
        #endregion

        private DuplicateProcessNotifyArg arg;

        #endregion
        /// <summary>
        /// The window must already have a native handle, for example after SourceInitialized.
        /// Otherwise HwndSource.FromHwnd yields null and AddHook throws, so init logs the exception
        /// and returns false. The message filter change and both power registrations then do not
        /// happen.
        /// </summary>
        public bool init(Window window)
        {
            try
            {
                hookedWindow = window;
                WindowInteropHelper helper = new WindowInteropHelper(window);
                HwndSource source = HwndSource.FromHwnd(helper.Handle);
                source.AddHook(WndProc);
                Run_ChangeWindowMessageFilterEx(helper);
                _hMonitorPower = WinApiHelper.RegisterPowerSettingNotification(source.Handle, ref GUID_CONSOLE_DISPLAY_STATE, DEVICE_NOTIFY_WINDOW_HANDLE);
                _hModernStandby = WinApiHelper.RegisterSuspendResumeNotification(source.Handle, DEVICE_NOTIFY_WINDOW_HANDLE);
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Both unregister calls share one try, so an exception in the first skips the second. The
        /// WndProc hook added in init is not removed here.
        /// </summary>
        public void Uninitialize()
        {
            try
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Start UnregisterPowerSettingNotification");
                WinApiHelper.UnregisterPowerSettingNotification(_hMonitorPower);

                Logger.WriteLog(LogType.DEBUG_LOG, "Start UnregisterSuspendResumeNotification");
                WinApiHelper.UnregisterSuspendResumeNotification(_hModernStandby);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

        }

        /// <summary>
        /// Returns IntPtr.Zero for every message. handled becomes true only after a correctly sized
        /// WM_COPYDATA is parsed and dispatched, so power broadcasts, WM_FINDTX and rejected
        /// payloads continue to default processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            try
            {
                switch (msg)
                {
                    #region copy data
                    case WM_COPYDATA:
                        try
                        {
                            CopyDataStruct cds = (CopyDataStruct)Marshal.PtrToStructure(lParam, typeof(CopyDataStruct));
                            CommandStruct cs = new CommandStruct();

                            // The size check keeps the read below from going past the sender's
                            // buffer. A payload of any other size is ignored without logging.
                            if (cds.cbData == Marshal.SizeOf(cs))
                            {
                                cs = (CommandStruct)Marshal.PtrToStructure(cds.lpData, typeof(CommandStruct));
                                // The logged text is capped: data over 1000 characters is cut to
                                // its first 1000 plus "...". For example, a 2500-character payload
                                // logs Size: 2500 and 1000 characters.
                                string command = string.Format("Sender: {0:X} Size: {1} Data: {2}\n", cs.sender, cs.data.Length, cs.data.Length <= 1000 ? cs.data : string.Format("{0}...", cs.data.Substring(0, 1000)));
                                Logger.WriteLog(LogType.DEBUG_LOG, command);

                                // Invalid JSON throws here and is logged by the inner catch,
                                // leaving handled false.
                                Newtonsoft.Json.Linq.JObject json = Newtonsoft.Json.Linq.JObject.Parse(cs.data);
                                ACNotifyEventArgs arg = new ACNotifyEventArgs
                                {
                                    sender = (string)json.GetValue("Sender"),
                                    jsonString = cs.data,
                                    jObject = json
                                };

                                // The sender argument is the same "Sender" value stored in
                                // arg.sender. A missing property gives null for both.
                                ACNotifyEventHandler(((string)json.GetValue("Sender")), arg);

                                handled = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
                        }
                        break;
                    #endregion
                    #region power broadcast
                    case WM_POWERBROADCAST:
                        OnPowerBroadcast(wParam, lParam);
                        break;
                    #endregion
                    case WM_FINDTX:
                        // The message carries no data, so the handler gets a fresh argument whose
                        // arg is empty and sender "FindMascot".
                        MascotMessageEventHandler("FindMascot", new MascotMessageEventArgs());
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Maps wParam codes to PowerBroadcastEventHandler calls whose sender names the kind:
        /// "GUID_CONSOLE_DISPLAY_STATE" for display changes, "SUSPEND_RESUME" for suspend and
        /// resume. PBT_APMRESUMEAUTOMATIC is only logged, so listeners see Resume only from
        /// PBT_APMRESUMESUSPEND.
        /// </summary>
        private void OnPowerBroadcast(IntPtr wParam, IntPtr lParam)
        {
            try
            {
                if (wParam.ToInt32() == PBT_POWERSETTINGCHANGE)
                {
                    POWERBROADCAST_SETTING ps = new POWERBROADCAST_SETTING();
                    // lParam points to a POWERBROADCAST_SETTING only for PBT_POWERSETTINGCHANGE,
                    // so this read stays inside that branch.
                    ps = (POWERBROADCAST_SETTING)Marshal.PtrToStructure(lParam, typeof(POWERBROADCAST_SETTING));

                    // Changes to any other power setting GUID are ignored without raising the
                    // handler.
                    if (ps.PowerSetting == GUID_CONSOLE_DISPLAY_STATE)
                    {
                        PowerBroadcastEventArgs powerBroadcastEventArgs = new PowerBroadcastEventArgs();
                        // Raw values 0, 1 and 2 map to Off, On and Dimmed. Any other value still
                        // raises the handler, with monitorPowerState left at none.
                        if (ps.Data.Equals(0))
                        {
                            Logger.WriteLog(LogType.INFO_LOG, "The display is off. ({0})", ps.Data);
                            powerBroadcastEventArgs.monitorPowerState = MonitorPowerState.Off;
                        }
                        else if (ps.Data.Equals(1))
                        {
                            Logger.WriteLog(LogType.INFO_LOG, "The display is on. ({0})", ps.Data);
                            powerBroadcastEventArgs.monitorPowerState = MonitorPowerState.On;
                        }
                        else if (ps.Data.Equals(2))
                        {
                            Logger.WriteLog(LogType.INFO_LOG, "The display is dimmed. ({0})", ps.Data);
                            powerBroadcastEventArgs.monitorPowerState = MonitorPowerState.Dimmed;
                        }
                        else
                        {
                            Logger.WriteLog(LogType.INFO_LOG, "Other status");
                        }
                        PowerBroadcastEventHandler("GUID_CONSOLE_DISPLAY_STATE", powerBroadcastEventArgs);
                    }
                }
                else if (wParam.ToInt32() == PBT_APMSUSPEND)
                {
                    // https://docs.microsoft.com/en-us/windows/win32/power/power-management-events
                    Logger.WriteLog(LogType.INFO_LOG, "PBT_APMSUSPEND");
                    // A fresh argument is built here, so monitorPowerState stays none for suspend.
                    PowerBroadcastEventArgs powerBroadcastEventArgs = new PowerBroadcastEventArgs();
                    powerBroadcastEventArgs.powerModes = Microsoft.Win32.PowerModes.Suspend;
                    PowerBroadcastEventHandler("SUSPEND_RESUME", powerBroadcastEventArgs);
                }
                else if (wParam.ToInt32() == PBT_APMRESUMEAUTOMATIC)
                {
                    Logger.WriteLog(LogType.INFO_LOG, "PBT_APMRESUMEAUTOMATIC");
                }
                else if (wParam.ToInt32() == PBT_APMRESUMESUSPEND)
                {
                    Logger.WriteLog(LogType.INFO_LOG, "PBT_APMRESUMESUSPEND");
                    PowerBroadcastEventArgs powerBroadcastEventArgs = new PowerBroadcastEventArgs();
                    powerBroadcastEventArgs.powerModes = Microsoft.Win32.PowerModes.Resume;
                    PowerBroadcastEventHandler("SUSPEND_RESUME", powerBroadcastEventArgs);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// 比較GamingCenter的目標路徑和現行路徑的dll檔版本號
        /// </summary>
        /// <returns></returns>
        public bool dllCheck()
        {
            try
            {
                // Outcomes: if the target is missing, copy. If the target is signed, copy only
                // when the source exists, is newer and is signed; a newer unsigned source returns
                // false. If the target is unsigned, copy when the source is signed, else return
                // false. True means no copy was needed or the copy succeeded. Any exception
                // returns false.
                bool needCopy = false;
                string targetPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BRIVERIA", "GamingCenterLib", @"TXControl.dll");
                string sourcePath = AppInfo.DllName_TXControl;

                if (File.Exists(targetPath)) // 目標路徑的DLL檔若不存在就直接使用掛載的DLL檔
                {
                    if (CertificatesHelper.IsSignLegal(targetPath, AppInfo.CN_BRIVERIA_List)) // 先驗證簽章
                    {
                        if (File.Exists(sourcePath))
                        {
                            var targetVersion = new Version(FileVersionInfo.GetVersionInfo(targetPath).FileVersion);
                            var sourceVersion = new Version(FileVersionInfo.GetVersionInfo(sourcePath).FileVersion);

                            if (sourceVersion > targetVersion) // 比較版本號
                            {
                                if (CertificatesHelper.IsSignLegal(sourcePath, AppInfo.CN_BRIVERIA_List))
                                {
                                    Logger.WriteLog(LogType.DEBUG_LOG, "The version of the target TXControl.dll file is old. Copy the dll from the source folder.");
                                    needCopy = true;
                                }
                                else
                                {
                                    Logger.WriteLog(LogType.DEBUG_LOG, "The sign of the TXControl.dll file in the source folder is not legal. Keep the old dll in the target folder");
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            Logger.WriteLog(LogType.DEBUG_LOG, "The the source TXControl.dll file is not exsit. Do nothing.");
                        }
                    }
                    else
                    {
                        if (CertificatesHelper.IsSignLegal(sourcePath, AppInfo.CN_BRIVERIA_List))
                        {
                            Logger.WriteLog(LogType.DEBUG_LOG, "The sign of the target TXControl.dll file is not legal. Copy the dll from the source folder.");
                            needCopy = true;
                        }
                        else
                        {
                            Logger.WriteLog(LogType.DEBUG_LOG, "The sign of the TXControl.dll file in both the source path and the target path are not legal");
                            return false;
                        }
                    }
                }
                else
                {
                    Logger.WriteLog(LogType.DEBUG_LOG, "The the target TXControl.dll file is not exsit. Copy the dll from the source folder.");
                    needCopy = true;
                }

                if (needCopy)
                {
                    // Overwrite true replaces an older or unsigned target. If the GamingCenterLib
                    // folder does not exist, Copy throws and the method returns false.
                    File.Copy(sourcePath, targetPath, true);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Allows WM_FINDTX through the window's message filter so it can arrive from processes at
        /// a lower integrity level. A failure is logged with the Win32 error code, and init still
        /// continues.
        /// </summary>
        private void Run_ChangeWindowMessageFilterEx(WindowInteropHelper helper)
        {
            try
            {
                WinApiHelper.CHANGEFILTERSTRUCT cfs;
                cfs = new WinApiHelper.CHANGEFILTERSTRUCT();
                // The API requires size to hold the marshalled struct size before the call.
                cfs.size = (uint)Marshal.SizeOf(cfs);
                cfs.info = WinApiHelper.MessageFilterInfo.None;
                if (WinApiHelper.ChangeWindowMessageFilterEx(helper.Handle, WM_FINDTX, WinApiHelper.ChangeWindowMessageFilterExAction.Allow, ref cfs) == false)
                {
                    var lastError = Marshal.GetLastWin32Error(); // MSDN建議使用GetLastWin32Error取得錯誤訊息
                    Logger.WriteLog(LogType.ERROR_LOG, "Error : {0} occurred", lastError);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private const int S_ARMOURYCRATE = 12975880;
    }
}
