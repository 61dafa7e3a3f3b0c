/*
 * Writes timestamped log lines to a versioned file under the common application data folder, and
 * to Trace when debugging is enabled in the registry. Open sets the app name and prefix that form
 * the path and prunes old logs. WriteLine queues each file append on a background task, and Close
 * stops further lines. A single-count semaphore serializes Open, Close and each file write, so
 * appends run one at a time and Close waits for the last pending write.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace SetupLibrary
{
    class Logger
    {
        public enum Loglevel
        {
            ERROR,
            INFO,
            DEBUG
        }

        /// <summary>
        /// False until Open, so lines logged before Open are dropped.
        /// </summary>
        private static bool EnableLog = false;
        private static string AppName;
        private static string LogPrefix;
        private static SemaphoreSlim SemaphoreSlim = new SemaphoreSlim(1);

        public static void Open(bool enableLog, string appName, string logPrefix)
        {
            // Held through the whole setup, so nothing here may call WriteLine, which waits on the
            // same non-reentrant semaphore; failures go to Trace only.
            SemaphoreSlim.Wait();

            // AppName is assigned before LogFolder is read, since the folder path contains it.
            EnableLog = enableLog;
            AppName = appName;
            LogPrefix = logPrefix;

            if (Directory.Exists(LogFolder))
            {
                // Removes files whose last write is more than 90 days old, e.g. one written 91
                // days ago.
                if (DeleteDeprecatedLog(LogFolder, 90) == false)
                {
                    WriteTraceLog(String.Format("{0} Delete Deprecated Logs Fail", Time()));
                }
            }
            else
            {
                if (CreateLogFolder(LogFolder, false) == false)
                {
                    WriteTraceLog(String.Format("{0} Create Log Folder Fail", Time()));
                }
            }

            SemaphoreSlim.Release();
        }

        public static void Close()
        {
            // Waiting here blocks until a pending file write releases the semaphore, so that line
            // reaches the file before logging is turned off.
            SemaphoreSlim.Wait();
            EnableLog = false;
            SemaphoreSlim.Release();
        }

        internal static void WriteLine(Loglevel level, string log)
        {
            if (EnableLog == false)
            {
                return;
            }

            // DEBUG lines need Registry.DebugEnable; ERROR and INFO lines always pass once logging
            // is open.
            if ((level == Loglevel.DEBUG) && (Registry.DebugEnable == false))
            {
                return;
            }

            // Prefix looks like [time with offset][pid][INFO] before the message.
            var front = String.Format("{0}{1}[{2}] ", Time(), Pid(), level.ToString());
            var value = String.Format("{0}{1}", front, log);

            WriteTraceLog(value);

            // Released in WriteLogFile's finally, so each append holds the semaphore until done
            // and the next WriteLine waits for it; the caller does not wait for its own append.
            SemaphoreSlim.Wait();
            Task.Run(() => { WriteLogFile(value); });
        }

        internal static void WriteLine(Loglevel level, string log, params object[] arg)
        {
            // Placeholders must match the arguments, or String.Format throws back to the caller.
            WriteLine(level, String.Format(log, arg));
        }

        private static string Time()
        {
            return string.Format("[{0}]", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz"));
        }

        private static string Pid()
        {
            return string.Format("[{0}]", Process.GetCurrentProcess().Id.ToString());
        }

        /// <summary>
        /// Trace output needs debug enabled in the registry or force set; Trace errors are
        /// swallowed.
        /// </summary>
        static void WriteTraceLog(string value, bool force = false)
        {
            if ((Registry.DebugEnable == false) && (force == false))
            {
                return;
            }

            try
            {
                Trace.WriteLine(value);
            }
            catch { }
        }

        private static string LogFolder
        {
            get
            {
                return Path.Combine(new string[]
                {
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "BRIVERIA",
                    AppName,
                    "Log",
                    "Installer",
                });
            }
        }

        private static string LogPath
        {
            get
            {
                // File name is prefix and assembly version, e.g. Installer_1.2.3.4.log, so each
                // installer version writes its own file.
                return Path.Combine(LogFolder, string.Format("{0}_{1}.log", LogPrefix, Assembly.GetExecutingAssembly().GetName().Version));
            }
        }

        private static void WriteLogFile(string value)
        {
            try
            {
                File.AppendAllText(LogPath, string.Format("{0}{1}", value, Environment.NewLine));
            }
            catch (Exception exc)
            {
                WriteTraceLog(String.Format("{0} Write Log File Fail, Reason:\n{1}", Time(), exc.ToString()));
            }
            finally
            {
                SemaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Reports to Trace rather than through FileSystem.CreateFolder, whose WriteLine would
        /// block on the semaphore Open is holding.
        /// </summary>
        internal static bool CreateLogFolder(string folder, bool deleteExist)
        {
            try
            {
                if ((Directory.Exists(folder)) && (deleteExist))
                {
                    Directory.Delete(folder, true);
                }

                Directory.CreateDirectory(folder);
                return true;
            }
            catch (Exception exc)
            {
                WriteTraceLog(String.Format("Create Folder Exception, Reason:\n{0}", exc.ToString()));
            }

            return false;
        }

        /// <summary>
        /// Checks only files directly in folder; one failed delete stops the loop and returns
        /// false.
        /// </summary>
        private static bool DeleteDeprecatedLog(string folder, int days)
        {
            try
            {
                string[] files = Directory.GetFiles(folder);

                foreach (string file in files)
                {
                    FileInfo fi = new FileInfo(file);
                    if (fi.LastWriteTime < DateTime.Now.AddDays(-days))
                    {
                        fi.Delete();
                    }
                }

                return true;
            }
            catch (Exception exc)
            {
                WriteTraceLog(String.Format("Delete Files Exception, Reason:\n{0}", exc.ToString()));
            }

            return false;
        }
    }
}
