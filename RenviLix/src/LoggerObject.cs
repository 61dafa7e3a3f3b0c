using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace RenviLix
{
    /// <summary>
    /// The log file behind Logger: "&lt;dir&gt;\&lt;module&gt;.log", written for the LogType bits set by enable.
    /// When it reaches maxMB it is moved to "&lt;module&gt;_1.log" (older ones shift up to maxFiles - 1).
    /// </summary>
    static class LoggerObject
    {
        /// <summary>
        /// Rotation size in bytes. A value of 0 or less turns rotation off, because log rotates
        /// only when this is positive.
        /// </summary>
        private static long gMaxFileSize;
        private static int gMaxLogFileNum;

        /// <summary>Returns 0, or -1 when the file cannot be opened (e.g. held by another instance).</summary>
        public static int init(string moduleName, string logDir, int maxFileSizeInMB, int maxLogFileNum)
        {
            lock (GlobalVariable.gLogLock)
            {
                // Closing first lets a second init switch to a new path without leaving the
                // previous stream open.
                CloseFile();
                GlobalVariable.gModuleName = moduleName;
                GlobalVariable.gLogDir = logDir;
                GlobalVariable.gLogFilePath = Path.Combine(logDir, moduleName + ".log");
                // The cast to long happens before the multiplies, so large sizes do not overflow
                // int. Example: 10 MB gives 10485760 bytes.
                gMaxFileSize = (long)maxFileSizeInMB * 1024 * 1024;
                gMaxLogFileNum = maxLogFileNum;
                return OpenFile() ? 0 : -1;
            }
        }

        public static void log(int type, string desc, int errCode, string className, string funcName)
        {
            // The level filter runs before formatting and outside the lock, so a disabled level
            // costs only one AND.
            if ((GlobalVariable.gFlag & type) == 0)
                return;
            // Formatted before the lock is taken, which keeps the locked section short. The error
            // code is appended only when it is non-zero, for example " (5)".
            string line = string.Format("[{0:yyyy-MM-dd HH:mm:ss.fff}][{1}][{2}][{3}] {4}.{5} : {6}{7}", DateTime.Now, Environment.ProcessId,
                Thread.CurrentThread.ManagedThreadId, LevelName(type), className, funcName, desc, errCode != 0 ? " (" + errCode + ")" : "");
            lock (GlobalVariable.gLogLock)
            {
                // gInit is false after close or after a failed open, so lines written then are
                // dropped without notice.
                if (!GlobalVariable.gInit)
                    return;
                try
                {
                    GlobalVariable.gLogWriter.WriteLine(line);
                    // Flushing each line keeps the stream Length current for the size check below.
                    GlobalVariable.gLogWriter.Flush();
                    if (gMaxFileSize > 0 && GlobalVariable.gLogStream.Length >= gMaxFileSize)
                    {
                        CloseFile();
                        // Example with maxFiles 5: _3 goes to _4, _2 to _3, _1 to _2, then the
                        // live file to _1, and the old _4 is overwritten. With maxFiles 1 or less,
                        // no copy is kept.
                        for (int i = gMaxLogFileNum - 1; i >= 1; i--)
                        {
                            string src = i == 1 ? GlobalVariable.gLogFilePath : RotatedPath(i - 1);
                            if (File.Exists(src))
                                File.Copy(src, RotatedPath(i), true);
                        }
                        // Deleting before OpenFile makes the Append open start an empty file.
                        File.Delete(GlobalVariable.gLogFilePath);
                        // If reopening fails, gInit stays false and every later line is dropped
                        // until init is called again.
                        OpenFile();
                    }
                }
                catch (Exception ex)
                {
                    // Write and rotation errors never reach the caller.
                    Trace.WriteLine("Log write failed : " + ex.Message);
                }
            }
        }

        public static void close()
        {
            lock (GlobalVariable.gLogLock)
            {
                CloseFile();
            }
        }

        public static void enable(int logType)
        {
            // enable and disable change gFlag outside gLogLock.
            GlobalVariable.gFlag |= logType;
        }

        public static void disable(int logType)
        {
            GlobalVariable.gFlag &= ~logType;
        }

        private static string RotatedPath(int i)
        {
            return Path.Combine(GlobalVariable.gLogDir, GlobalVariable.gModuleName + "_" + i + ".log");
        }

        private static bool OpenFile()
        {
            try
            {
                Directory.CreateDirectory(GlobalVariable.gLogDir);
                // FileShare.Read lets readers open the file while it is written but refuses a
                // second writer, so a second instance gets -1 from init.
                GlobalVariable.gLogStream = new FileStream(GlobalVariable.gLogFilePath, FileMode.Append, FileAccess.Write, FileShare.Read);
                GlobalVariable.gLogWriter = new StreamWriter(GlobalVariable.gLogStream);
                GlobalVariable.gInit = true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Log open failed : " + ex.Message);
                GlobalVariable.gInit = false;
            }
            return GlobalVariable.gInit;
        }

        private static void CloseFile()
        {
            GlobalVariable.gInit = false;
            // The writer is disposed first so its buffer is flushed into the still-open stream.
            GlobalVariable.gLogWriter?.Dispose();
            GlobalVariable.gLogStream?.Dispose();
            GlobalVariable.gLogWriter = null;
            GlobalVariable.gLogStream = null;
        }

        private static string LevelName(int type)
        {
            // ALL_LOG is -1 and would pass every bit test below, so it is matched by equality
            // first. The remaining checks go from FATAL down, so a combined type takes the most
            // severe name: 0x21 gives FATAL.
            if (type == LogType.ALL_LOG) return "DETAIL";
            if ((type & LogType.FATAL_LOG) != 0) return "FATAL";
            if ((type & LogType.ERROR_LOG) != 0) return "ERROR";
            if ((type & LogType.WARNING_LOG) != 0) return "WARNING";
            if ((type & LogType.INFO_LOG) != 0) return "INFO";
            if ((type & LogType.TRACE_LOG) != 0) return "TRACE";
            return "DEBUG";
        }
    }
}
