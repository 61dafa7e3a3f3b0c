using Microsoft.Win32;
using System;

namespace RenviLix
{
    /// <summary>
    /// Registry access. Log level ("LogLevel", LogType bits) and debug mode ("DebugMode" = 1) are read from
    /// AppInfo.DiagnosisRegSubKey. Start with Windows: the HKCU Run value launches the exe with /startup, and
    /// the on/off flag is the "StartUp" value (1 on) under the app's HKCU key.
    /// </summary>
    public static class RegistryHelper
    {
        internal const string RunRegSubKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        internal const string StartUpValueName = "StartUp";

        public static bool isDebugMode { get; } = Get(AppInfo.DiagnosisRegSubKey, RegistryHive.LocalMachine, "DebugMode") is int debug && debug == 1;

        /// <summary>The value, or null when the key or value is missing or cannot be read.</summary>
        public static object Get(string subKey, RegistryHive hive, string valueName)
        {
            try
            {
                using (RegistryKey key = RegistryKey.OpenBaseKey(hive, RegistryView.Default).OpenSubKey(subKey))
                {
                    return key?.GetValue(valueName);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.Message);
                return null;
            }
        }

        public static void Set(string subKey, RegistryHive hive, string valueName, object value)
        {
            using (RegistryKey key = RegistryKey.OpenBaseKey(hive, RegistryView.Default).CreateSubKey(subKey))
            {
                key.SetValue(valueName, value);
            }
        }

        /// <summary>Replaces the enabled log levels with the registry's, when it has a value.</summary>
        public static void SetLogLevel()
        {
            if (Get(AppInfo.DiagnosisRegSubKey, RegistryHive.LocalMachine, "LogLevel") is int level)
            {
                Logger.disable(LogType.ALL_LOG);
                Logger.enable(level);
                Logger.WriteLog(LogType.INFO_LOG, "Log level : 0x{0:X}", level);
            }
        }

        internal static string StartUpCommand => string.Format("\"{0}\" {1}", AppInfo.BaseExe, AppInfo.Command_startup);

        public static bool GetWindowsStartUp()
        {
            return Get(AppInfo.ProgramRegSubKey, RegistryHive.CurrentUser, StartUpValueName) is int flag && flag == 1;
        }

        public static void SetWindowsStartUp(bool isStartUp)
        {
            try
            {
                Set(RunRegSubKey, RegistryHive.CurrentUser, AppInfo.AppName, StartUpCommand);
                Set(AppInfo.ProgramRegSubKey, RegistryHive.CurrentUser, StartUpValueName, isStartUp ? 1 : 0);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
    }
}
