/*
 * Defines log levels as bit flags and a static Logger facade that forwards every write, enable,
 * disable and close call to LoggerObject. PlugInLog_init sets up logging once per process. It
 * chooses a Log folder under common application data when the running executable lies inside the
 * installed directory read from the registry, and a Log folder beside the executable otherwise.
 * WriteLog finds its caller's class and method from the stack, so callers pass only the level and
 * text. GlobalVariable holds shared mutable logging state as public static fields.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace RenviLix
{
    /// <summary>
    /// Each level is a distinct bit so levels can be combined with OR: ERROR_LOG | INFO_LOG is
    /// 0x05. ALL_LOG, ~0, is -1 with every bit set.
    /// </summary>
    class LogType
    { 
        public const int ERROR_LOG  = 0x01;
        public const int WARNING_LOG = 0x02;
        public const int INFO_LOG   = 0x04;
        public const int TRACE_LOG  = 0x08;
        public const int DEBUG_LOG  = 0x10;
        public const int FATAL_LOG  = 0x20;
        public const int ALL_LOG    = ~0;
    }
    static class Logger
    {
        /// <summary>
        /// The isInit flag makes a second call only write a trace line instead of reinitializing.
        /// </summary>
        public static void PlugInLog_init(string pluginName, string folderName)
        {
            if (!isInit)
            {
                isInit = true;

                var logOutputpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BRIVERIA", "Virtual Pet", "Log");
                string Ins_Dir = (string)RegistryHelper.Get(AppInfo.ProgramRegSubKey, Microsoft.Win32.RegistryHive.LocalMachine, "InstalledDir");
                string currentpath = Assembly.GetExecutingAssembly().Location;
                // When this code runs from a dll, the entry assembly's location is used instead,
                // so paths relate to the host executable.
                if (!currentpath.EndsWith(".exe"))
                {
                    currentpath = Assembly.GetEntryAssembly().Location;
                }
                // A substring match against the registry's install directory decides the folder. A
                // missing or blank registry value always gives the folder beside the executable.
                if (!string.IsNullOrWhiteSpace(Ins_Dir) && currentpath.Contains(Ins_Dir))
                {
                    logOutputpath = Path.Combine(new string[] { Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BRIVERIA", "Virtual Pet", "Log", folderName});
                }
                else
                {
                    logOutputpath = Path.Combine(Path.GetDirectoryName(currentpath), "Log", folderName);
                }

                // The module name is pluginName, an underscore and the date as eight digits, so
                // each day gets a separate name.
                init(pluginName + "_" + DateTime.Now.ToString("yyyyMMdd"), logOutputpath);
                enable(LogType.INFO_LOG);

                log_info("----------------------------Log Start----------------------------", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name);

                log_info("Version : " + Assembly.GetExecutingAssembly().GetName().Version.ToString(), MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name);

                RegistryHelper.SetLogLevel();
            }
            else
            {
                log_trace("Log is inited", MethodBase.GetCurrentMethod());
            }
        }
        public static int init(string _moduleName, string _logDir)
        {
            // Defaults are a 10 MB size limit and 5 log files.
            return init(_moduleName, _logDir, /*default*/10, /*default*/5);
        }
        public static int init(string _moduleName, string _logDir, int _maxFileSizeInMB, int _maxLogFileNum)
        {
            return LoggerObject.init(_moduleName, _logDir, _maxFileSizeInMB, _maxLogFileNum);
        }

        public static void log_error(string _desc, int _errCode, string _className, string _funcName)
        {
            LoggerObject.log(LogType.ERROR_LOG, _desc, _errCode, _className, _funcName);
        }
        public static void log_error(string _desc, int _errCode, MethodBase _methodInfo)
        {
            LoggerObject.log(LogType.ERROR_LOG, _desc, _errCode, _methodInfo.DeclaringType.FullName, _methodInfo.Name);
        }
        public static void log_debug(string _desc, int _errCode, string _className, string _funcName)
        {
            LoggerObject.log(LogType.DEBUG_LOG, _desc, _errCode, _className, _funcName);
        }
        public static void log_fatal(string _desc, int _errCode, string _className, string _funcName)
        {
            LoggerObject.log(LogType.FATAL_LOG, _desc, _errCode, _className, _funcName);
        }
        public static void log_info(string _desc, string _className, string _funcName)
        {
            LoggerObject.log(LogType.INFO_LOG, _desc, /*default*/0, _className, _funcName);
        }
        public static void log_warning(string _desc, string _className, string _funcName)
        {
            LoggerObject.log(LogType.WARNING_LOG, _desc, /*default*/0, _className, _funcName);
        }
        public static void log_trace(string _desc, string _className, string _funcName)
        {
            LoggerObject.log(LogType.TRACE_LOG, _desc, /*default*/0, _className, _funcName);
        }
        public static void log_trace(string _desc, MethodBase _methodInfo)
        {
            LoggerObject.log(LogType.TRACE_LOG, _desc, /*default*/0, _methodInfo.DeclaringType.FullName, _methodInfo.Name);
        }
        public static void WriteLog(int level, string log)
        {
            // Both lookups are made directly inside WriteLog, so stack frame 2 is WriteLog's
            // caller.
            string methodName = GetPreviousLevelName("Method");
            string className = GetPreviousLevelName("Class");

            LoggerObject.log(level, log, /*default*/0, className, methodName);
        }
        public static void WriteLog(int level, string log, params object[] arg)
        {
            string methodName = GetPreviousLevelName("Method");
            string className = GetPreviousLevelName("Class");

            // string.Format throws FormatException when a placeholder index exceeds the argument
            // count, for example "{1}" with one argument.
            LoggerObject.log(level, string.Format(log, arg), /*default*/0, className, methodName);
        }


        public static void close()
        {
            LoggerObject.close();
        }
        public static void enable(int _logType)
        {
            LoggerObject.enable(_logType);
        }
        public static void disable(int _logType)
        {
            LoggerObject.disable(_logType);
        }


        /// <summary>
        /// Frame 0 is this method, frame 1 its caller and frame 2 the caller's caller. Calling it
        /// through an extra wrapper shifts which method is reported. An unknown type or any failure
        /// returns an empty string.
        /// </summary>
        public static string GetPreviousLevelName(string type = "Method")
        {
            string requestedName = string.Empty;
            try
            {
                StackTrace st = new StackTrace();
                StackFrame sf = st.GetFrame(2);
                MethodBase mb = sf.GetMethod();
                switch (type)
                {
                    case "Method":
                        requestedName = mb.Name;
                        break;
                    case "Class":
                        requestedName = mb.DeclaringType.FullName;
                        break;
                }
            }
            catch (Exception)
            {
                //ignore
            }
            return requestedName;
        }

        /// <summary>
        /// Guards PlugInLog_init so initialization runs once per process.
        /// </summary>
        static private bool isInit = false;
    }
    /// <summary>
    /// Shared logging state: the init flags, a lock object, the open stream and writer, and the
    /// module name, folder and file path, all public and mutable.
    /// </summary>
    static class GlobalVariable
    {
        public static bool gInit = false;
        public static int gFlag = 0;

        public static object gLogLock = new Object();
        public static FileStream gLogStream = null;
        public static StreamWriter gLogWriter = null;

        // logging settings
        public static string gModuleName = string.Empty;
        public static string gLogDir = string.Empty;
        public static string gLogFilePath = string.Empty;
    }
}
