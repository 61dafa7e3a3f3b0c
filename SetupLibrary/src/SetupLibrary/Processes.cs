/*
 * Finds, starts, stops and kills operating-system processes for setup code, logging failures
 * instead of throwing them. Find selects running processes by id, or by name and executable path,
 * where a null filter acts as a wildcard. Stop and Kill act on those matches: Stop closes windows
 * through WindowHelper, falls back to Kill when a process does not exit in time, and tallies
 * outcomes in StopResult. The Run methods start a program, optionally after a signature check,
 * either directly or through explorer.exe. They can confirm start-up by polling WaitForStart for a
 * window, or wait for the program to exit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace SetupLibrary
{
    /// <summary>
    /// Tallies Stop outcomes per process: exited after its windows were closed, exited after being
    /// killed, or neither.
    /// </summary>
    public class StopResult
    {
        public StopResult()
        {
            Close = 0;
            Kill = 0;
            Fail = 0;
        }

        public int Close { get; set; }
        public int Kill { get; set; }
        public int Fail { get; set; }

        public override string ToString()
        {
            return String.Format("Close: {0}, Kill: {1}, Fail: {2}", Close, Kill, Fail);
        }
    }

    class Processes
    {
        #region Find
        /// <summary>
        /// Walks the full process list. A process whose Id cannot be read is logged and skipped,
        /// and null is returned when nothing matches.
        /// </summary>
        internal static Process Find(int processID)
        {
            foreach (var proc in Process.GetProcesses())
            {
                try
                {
                    if (proc != null && proc.Id == processID)
                    {
                        return proc;
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteLine(Logger.Loglevel.ERROR, "Find Process By Id Exception, Reason:\n{0}", e.ToString());
                }
            }

            return null;
        }

        /// <summary>
        /// With both filters null the search would match everything, so that case returns an empty
        /// array instead.
        /// </summary>
        internal static Process[] Find(string processName, string processPath)
        {
            if (processName == null && processPath == null)
            {
                return new Process[] { };
            }

            List<Process> process = new List<Process>();

            foreach (var proc in Process.GetProcesses())
            {
                // A process is added only when each non-null filter matches: the name exactly and
                // case-sensitively, the path case-insensitively against the main module's file
                // name. Reading MainModule can throw for processes this one cannot inspect; the
                // catch logs it and moves to the next process.
                try
                {
                    // Skip Process if The Parameter is NULL
                    if (proc != null)
                    {
                        // Process Name
                        if (processName == null || (proc.ProcessName != null && proc.ProcessName == processName))
                        {
                            // Process Path
                            if (processPath == null || (proc.MainModule != null && proc.MainModule.FileName != null && String.Compare(proc.MainModule.FileName, processPath, StringComparison.InvariantCultureIgnoreCase) == 0))
                            {
                                process.Add(proc);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteLine(Logger.Loglevel.ERROR, "Find Process By Path Exception, Reason:\n{0}", e.ToString());
                }
            }

            return process.ToArray();
        }

        /// <summary>
        /// True when at least one process matches; both arguments null gives false.
        /// </summary>
        internal static bool Exist(string processName, string processPath)
        {
            return Find(processName, processPath).Length > 0;
        }
        #endregion

        #region Stop
        /// <summary>
        /// For each process, looks for its windows through WindowHelper.FindWindowRetry, asks each
        /// window to close, then waits up to timeoutExitProcess ms. An exit in time counts as
        /// Close. A timeout or any exception falls through to Kill, counted as Kill if that
        /// succeeds, else Fail. Each process adds one to exactly one counter, so the three sum to
        /// the array length.
        /// </summary>
        internal static StopResult Stop(Process[] processes, int timeoutCloseWindow, int timeoutExitProcess, string windowName, int windowNameCount, int findInterval, int findRetry)
        {
            StopResult result = new StopResult();

            foreach (var process in processes)
            {
                try
                {
                    Logger.WriteLine(Logger.Loglevel.DEBUG, "Try To Close Process: {0}.", process.Id);
                    // A failure to close one window is logged, and the remaining windows are still
                    // tried.
                    foreach (var window in WindowHelper.FindWindowRetry(process, windowName, windowNameCount, findInterval, findRetry))
                    {
                        // Close Window
                        try
                        {
                            WindowHelper.CloseWindow(window, timeoutCloseWindow);
                            Logger.WriteLine(Logger.Loglevel.INFO, "Close Window, Process: {0}, Window: {1}.", process.Id, window.ToInt64());
                        }
                        catch (Exception e)
                        {
                            Logger.WriteLine(Logger.Loglevel.ERROR, "Close Window Exception, Process: {0}, Window: {1}, Reason:\n{2}", process.Id, window.ToInt64(), e.ToString());
                        }
                    }

                    if (process.WaitForExit(timeoutExitProcess))
                    {
                        Logger.WriteLine(Logger.Loglevel.INFO, "Close Process: {0}", process.Id);
                        result.Close += 1;
                    }
                    else
                    {
                        // Sends the timed-out process to the Kill fallback in the catch below.
                        throw new Exception("Wait For Exit Timeout");
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteLine(Logger.Loglevel.ERROR, "Close Process Exception, Reason:\n{0}", e.ToString());
                    if (Kill(new[] { process }, timeoutExitProcess) > 0)
                    {
                        result.Kill += 1;
                    }
                    else
                    {
                        result.Fail += 1;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Finds the matches and stops them. With no matches, or if the search throws, all returned
        /// counts are zero.
        /// </summary>
        internal static StopResult Stop(string processName, string processPath, int timeoutCloseWindow, int timeoutExitProcess, string windowName, int windowNameCount, int findInterval, int findRetry)
        {
            StopResult result = new StopResult();

            try
            {
                Process[] process = Find(processName, processPath);
                Logger.WriteLine(Logger.Loglevel.INFO, "Running Processes Number: {0}", process.Length);
                if (process.Length > 0)
                {
                    result = Stop(process, timeoutCloseWindow, timeoutExitProcess, windowName, windowNameCount, findInterval, findRetry);
                    Logger.WriteLine(Logger.Loglevel.INFO, "Stop Processes Number: {{ {0} }}", result.ToString());
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Stop Process Exception, Reason:\n{0}", e.ToString());
            }

            return result;
        }

        /// <summary>
        /// Returns how many processes exited within timeoutExitProcess ms after Kill. A process
        /// that was killed but is still running at the timeout is not counted, and errors are
        /// logged per process.
        /// </summary>
        internal static int Kill(Process[] processes, int timeoutExitProcess)
        {
            int killed = 0;

            foreach (var process in processes)
            {
                try
                {
                    process.Kill();
                    if (process.WaitForExit(timeoutExitProcess))
                    {
                        killed++;
                        Logger.WriteLine(Logger.Loglevel.INFO, "Kill Process: {0}", process.Id);

                    }
                    else
                    {
                        throw new Exception("Wait For Exit Timeout");
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteLine(Logger.Loglevel.ERROR, "Kill Process Exception, Reason:\n{0}", e.ToString());
                }
            }

            return killed;
        }

        /// <summary>
        /// Kills every process matching the name and path filters and returns the count; no matches
        /// or an exception returns 0.
        /// </summary>
        internal static int Kill(string processName, string processPath, int timeoutExitProcess)
        {
            int killed = 0;

            try
            {
                Process[] process = Find(processName, processPath);
                Logger.WriteLine(Logger.Loglevel.INFO, "Running Processes Number: {0}", process.Length);
                if (process.Length > 0)
                {
                    killed = Kill(process, timeoutExitProcess);
                    Logger.WriteLine(Logger.Loglevel.INFO, "Kill Processes Number: {0}", killed);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Kill Process Exception, Reason:\n{0}", e.ToString());
            }

            return killed;
        }
        #endregion

        #region Start
        /// <summary>
        /// Starts processPath directly with UseShellExecute false. If windowName is given, success
        /// means WaitForStart saw a window for the new process id within startRetry polls, so with
        /// the default startRetry of 0 the result is false. Without windowName the result is true
        /// once the process has started. A failed signature check returns false without starting
        /// anything.
        /// </summary>
        internal static bool Run(string processPath, bool verifySign, string processArgs, int startInterval = 0, int startRetry = 0, string windowName = null, int windowNameCount = 0)
        {
            if (verifySign && !CertificatesHelper.IsSignLegal(processPath))
            {
                return false;
            }

            bool result = false;

            try
            {
                int? processId = null;

                // Run Process
                using (var process = new Process())
                {
                    // Setup Process
                    var startInfo = new ProcessStartInfo
                    {
                        FileName = processPath,
                        Arguments = processArgs,
                        UseShellExecute = false, // DeElevation
                    };
                    process.StartInfo = startInfo;

                    // Start Process
                    process.Start();

                    // The id is copied before the Process object is disposed. Disposing releases
                    // the handle only, and later checks look the process up again by this id.
                    processId = process.Id;
                }

                // Wait For Process Start
                if (processId != null && windowName != null)
                {
                    // Search Window By Process ID
                    result = WaitForStart((int)processId, startInterval, startRetry, windowName, windowNameCount);
                }
                else
                {
                    result = true;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Run Process Exception, Reason:\n{0}", e.ToString());
            }

            return result;
        }

        /// <summary>
        /// Blocks with no timeout until the program exits. Returns true only for exit code 0, and
        /// false on a start failure or failed signature check.
        /// </summary>
        internal static bool RunAndWaitExit(string processPath, bool verifySign, string processArgs, bool createNoWindow = false)
        {
            if (verifySign && !CertificatesHelper.IsSignLegal(processPath))
            {
                return false;
            }

            bool result = false;

            try
            {
                // Run Process
                using (var process = new Process())
                {
                    // Setup Process
                    var startInfo = new ProcessStartInfo
                    {
                        FileName = processPath,
                        Arguments = processArgs,
                        CreateNoWindow = createNoWindow,
                        UseShellExecute = false, // DeElevation
                    };
                    process.StartInfo = startInfo;

                    // Start Process
                    process.Start();
                    process.WaitForExit();
                    result = (process.ExitCode == 0);
                }

            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "RunAndWaitExit Process Exception, Reason:\n{0}", e.ToString());
            }

            return result;
        }

        /// <summary>
        /// Hands processPath to explorer.exe instead of starting it, so the Process object here is
        /// explorer, not the target. Start-up can therefore be confirmed only by searching by
        /// processName and processPath. WaitForStart does that when both processName and windowName
        /// are given; otherwise the result is true as soon as explorer has started.
        /// </summary>
        internal static bool RunDeElevate(string processPath, bool verifySign, string processName = null, int startInterval = 0, int startRetry = 0, string windowName = null, int windowNameCount = 0)
        {
            if (verifySign && !CertificatesHelper.IsSignLegal(processPath))
            {
                return false;
            }

            bool result = false;

            try
            {
                // Run By Explorer
                using (var process = new Process())
                {
                    // Setup Process
                    var startInfo = new ProcessStartInfo
                    {
                        FileName = "explorer.exe",
                        Arguments = processPath,
                        UseShellExecute = false, // DeElevation
                    };
                    process.StartInfo = startInfo;

                    // Start Process
                    process.Start();
                }

                // Wait For Process Start
                if (processName != null && windowName != null)
                {
                    // Search Window By Process Path and Process Name
                    result = WaitForStart(processPath, processName, startInterval, startRetry, windowName, windowNameCount);
                }
                else
                {
                    result = true;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Run De-elevate Process Exception, Reason:\n{0}", e.ToString());
            }

            return result;
        }

        /// <summary>
        /// Starts the program through explorer.exe, waits up to timeOutExitProcess ms for that
        /// explorer process, then stops any process still matching processName and processPath
        /// except the current one. Returns true only when every such process exited after its
        /// windows were closed, or none was left. Any process that needed Kill or could not be
        /// stopped makes the result false.
        /// </summary>
        internal static bool RunDeElevateAndWaitExit(string processPath, bool verifySign, string processName = null, int timeOutExitProcess = 0)
        {
            if (verifySign && !CertificatesHelper.IsSignLegal(processPath))
            {
                return false;
            }

            bool result = false;

            try
            {
                // Run By Explorer
                using (var process = new Process())
                {
                    // Setup Process
                    var startInfo = new ProcessStartInfo
                    {
                        FileName = "explorer.exe",
                        Arguments = processPath,
                        UseShellExecute = false, // DeElevation
                    };
                    process.StartInfo = startInfo;

                    // Start Process
                    process.Start();
                    // This waits on explorer, not the target; with the default timeout of 0 it
                    // returns immediately.
                    process.WaitForExit(timeOutExitProcess);
                }

                // Excluding the current process id keeps this code from stopping itself when it
                // matches the filters. Stop gets a close-window timeout of 0, no window name, and
                // a find interval and retry of 0.
                StopResult stopResult = Stop(Find(processName, processPath).Where(proc => proc.Id != Process.GetCurrentProcess().Id).ToArray(), 0, timeOutExitProcess, null, 0, 0, 0);
                result = (stopResult.Fail == 0 && stopResult.Kill == 0);
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "RunDeElevateAndWaitExit Process Exception, Reason:\n{0}", e.ToString());
            }

            return result;
        }

        /// <summary>
        /// Polls up to startRetry times; each pass finds the process by id and makes one window
        /// search (interval 0, retry 1). It stops at the first pass that finds a window; otherwise
        /// it waits startInterval ms. For example, startRetry 5 and startInterval 200 can take
        /// about one second before returning false. If the process has exited, Find returns null
        /// and that pass fails.
        /// </summary>
        internal static bool WaitForStart(int processID, int startInterval, int startRetry, string windowName, int windowNameCount)
        {
            bool result = false;

            try
            {
                for (int i = 0; i < startRetry; i++)
                {
                    Process process = Find(processID);
                    try
                    {
                        if (process != null && WindowHelper.FindWindowRetry(process, windowName, windowNameCount, 0, 1).Count > 0)
                        {
                            result = true;
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.WriteLine(Logger.Loglevel.ERROR, "Find Window Retry By Id Exception, Reason:\n{0}", e.ToString());
                    }

                    if (result)
                    {
                        break;
                    }

                    // Wait Interval
                    System.Threading.Tasks.Task.Delay(startInterval).Wait();
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Wait For Process Start By Id Exception, Reason:\n{0}", e.ToString());
            }

            return result;
        }

        /// <summary>
        /// Same polling as the id overload, but each pass checks every process matching processName
        /// and processPath, and a window found for any of them makes the result true. This is how
        /// RunDeElevate detects a program started through explorer.exe.
        /// </summary>
        internal static bool WaitForStart(string processPath, string processName, int startInterval, int startRetry, string windowName, int windowNameCount)
        {
            bool result = false;

            try
            {
                for (int i = 0; i < startRetry; i++)
                {
                    // An error while searching one process is logged, and the other processes are
                    // still checked.
                    foreach (var process in Find(processName, processPath))
                    {
                        try
                        {
                            if (WindowHelper.FindWindowRetry(process, windowName, windowNameCount, 0, 1).Count > 0)
                            {
                                result = true;
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.WriteLine(Logger.Loglevel.ERROR, "Find Window Retry By Path Exception, Reason:\n{0}", e.ToString());
                        }
                    }

                    if (result)
                    {
                        break;
                    }

                    // Wait Interval
                    System.Threading.Tasks.Task.Delay(startInterval).Wait();
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Wait For Process Start By Path Exception, Reason:\n{0}", e.ToString());
            }

            return result;
        }
        #endregion
    }
}
