using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace SetupLibrary
{
    /// <summary>
    /// Static logger. Every line goes to Trace when debugging is enabled and is appended to a log
    /// file per application and version.
    /// </summary>
    class Logger
    {
        public enum Loglevel
        {
            ERROR            = 0x0000,
            INFO             = 0x0001,
            DEBUG            = 0x0002
        }

        private static bool EnableLog = false;
        private static string AppName;
        private static string LogPrefix;

        /// <summary>
        /// Count 1. WriteLine acquires it and the background WriteLogFile releases it in finally,
        /// so appends run one at a time and the next WriteLine waits for the previous write. Open
        /// and Close share it too.
        /// </summary>
        private static SemaphoreSlim SemaphoreSlim = new SemaphoreSlim(1);

        public static void Open(bool enableLog, string appName, string logPrefix)
        {
            SemaphoreSlim.Wait();

            EnableLog = enableLog;
            AppName = appName;
            LogPrefix = logPrefix;

            // Log Folder
            if (Directory.Exists(LogFolder))
            {
                // On every Open, any file in the log folder last written more than 90 days ago is
                // deleted, whatever its name.
                if (!DeleteDeprecatedLog(LogFolder, 90))
                {
                    WriteTraceLog(string.Format("{0} Delete Deprecated Logs Fail", Time()));
                }
            }
            else if (!CreateLogFolder(LogFolder, false))
            {
                WriteTraceLog(string.Format("{0} Create Log Folder Fail", Time()));
            }

            SemaphoreSlim.Release();
        }

        public static void Close()
        {
            SemaphoreSlim.Wait();
            EnableLog = false;
            SemaphoreSlim.Release();
        }

        internal static void WriteLine(Loglevel level, string log)
        {
            // Nothing is logged before Open(true, ...) or after Close.
            if (!EnableLog) { return; }
            if (level == Loglevel.DEBUG && !Registry.DebugEnable) { return; }

            // Log
            string value = string.Format("{0}{1}[{2}] {3}", Time(), Pid(), level, log);
            WriteTraceLog(value);

            // File
            SemaphoreSlim.Wait();
            Task.Run(() => WriteLogFile(value));
        }

        internal static void WriteLine(Loglevel level, string log, params object[] arg)
        {
            // log is a composite format string, so literal braces must be doubled, as in "{{ {0}
            // }}".
            WriteLine(level, String.Format(log, arg));
        }

        private static string Time()
        {
            return String.Format("[{0}]", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz"));
        }

        private static string Pid()
        {
            return String.Format("[{0}]", Process.GetCurrentProcess().Id);
        }

        #region Trace Log
        private static void WriteTraceLog(string value, bool force = false)
        {
            // Trace output happens only with DebugEnable set, unless force is passed.
            if (!Registry.DebugEnable && !force) { return; }

            try
            {
                Trace.WriteLine(value);
            }
            catch
            {
            }
        }
        #endregion

        #region Log File
        private static string LogFolder
        {
            get
            {
                // Depends on AppName, so it is only meaningful after Open.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BRIVERIA", AppName, "Log", "Installer");
            }
        }

        private static string LogPath
        {
            get
            {
                return Path.Combine(LogFolder, string.Format("{0}_{1}.log", LogPrefix, Assembly.GetExecutingAssembly().GetName().Version));
            }
        }

        private static void WriteLogFile(string value)
        {
            try
            {
                File.AppendAllText(LogPath, string.Format("{0}{1}", value, Environment.NewLine));
            }
            catch(Exception e)
            {
                // A failed append is traced only, and that log line is lost.
                WriteTraceLog(string.Format("{0} Write Log File Fail, Reason:\n{1}", Time(), e.ToString()));

            }
            finally
            {
                SemaphoreSlim.Release();
            }
        }

        internal static bool CreateLogFolder(string folder, bool deleteExist)
        {
            try
            {
                if (Directory.Exists(folder) && deleteExist)
                {
                    Directory.Delete(folder, true);
                }

                Directory.CreateDirectory(folder);
                return true;
            }
            catch (Exception e)
            {
                WriteTraceLog(string.Format("Create Folder Exception, Reason:\n{0}", e.ToString()));
            }

            return false;
        }

        private static bool DeleteDeprecatedLog(string folder, int days)
        {
            try
            {
                foreach (var file in Directory.GetFiles(folder))
                {
                    FileInfo fileInfo = new FileInfo(file);
                    if (fileInfo.LastWriteTime < DateTime.Now.AddDays(-days))
                    {
                        fileInfo.Delete();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                WriteTraceLog(string.Format("Delete Files Exception, Reason:\n{0}", e.ToString()));
            }

            return false;
        }
        #endregion
    }
}
