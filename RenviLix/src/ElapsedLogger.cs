/*
 * Collects per-tag timings in debug mode. Callers bracket code with Start and Stop (or
 * StopAndPrint), Print records the current stopwatch reading as one sample, and PrintAvg logs the
 * mean for every tag. All tags share one static dictionary guarded by a static Mutex, and Start,
 * Stop and Print each create the entry for an unknown tag first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace RenviLix
{
    class ElapsedLogger
    {
        /// <summary>
        /// 計時範圍
        /// </summary>
        private class ElapsedStopwatch
        {
            public int Count = 0;
            public double TotalElapsed = 0.0;
            public void Add(double elapsedTime)
            {
                this.Count += 1;
                this.TotalElapsed += elapsedTime;
            }
            /// <summary>
            /// Count and TotalElapsed accumulate Print samples in milliseconds. A tag that has
            /// never been printed yields NaN, because the division is 0.0 / 0.
            /// </summary>
            public double Average()
            {
                return this.TotalElapsed / this.Count;
            }
            public Stopwatch Stopwatch = new Stopwatch();
            public ElapsedStopwatch()
            {
            }
        }
        private static Dictionary<string, ElapsedStopwatch> elapsedWatch;

        public enum Stage
        {
            /* 計時開始 */
            Start,
            /* 計時結束 */
            Stop,
            /* 紀錄計時資料 */
            Print,
            /* 計時結束並紀錄計時資料 */
            StopAndPrint,
            /* 紀錄平均計時資料 */
            PrintAvg
        }
        private static Mutex mutex = new Mutex();

        // Log Time Elapsed
        public static void Action(string tag, Stage stage, int Floor = 0, int Ceiling = 0)
        {
            // Outside debug mode, or with a null tag, nothing is timed or logged and the mutex is
            // not touched.
            if (!RegistryHelper.isDebugMode || tag == null)
            {
                return;
            }
            if (ElapsedLogger.mutex == null)
            {
                ElapsedLogger.mutex = new Mutex();
            }
            // Waits at most one second for the lock. A Mutex is re-entrant for its owning thread,
            // which lets StopAndPrint call Action recursively while already holding it. Each
            // nested call releases its own acquisition.
            ElapsedLogger.mutex?.WaitOne(1000);
            if (ElapsedLogger.elapsedWatch == null)
            {
                ElapsedLogger.elapsedWatch = new Dictionary<string, ElapsedStopwatch>();
            }

            try
            {
                switch (stage)
                {
                    case Stage.Start:
                        if (!ElapsedLogger.elapsedWatch.ContainsKey(tag))
                        {
                            ElapsedLogger.elapsedWatch[tag] = new ElapsedStopwatch();
                        }
                        ElapsedLogger.elapsedWatch[tag].Stopwatch.Restart();
                        break;
                    case Stage.Stop:
                        if (!ElapsedLogger.elapsedWatch.ContainsKey(tag))
                        {
                            ElapsedLogger.elapsedWatch[tag] = new ElapsedStopwatch();
                        }
                        ElapsedLogger.elapsedWatch[tag].Stopwatch.Stop();
                        break;
                    case Stage.Print:
                        if (!ElapsedLogger.elapsedWatch.ContainsKey(tag))
                        {
                            ElapsedLogger.elapsedWatch[tag] = new ElapsedStopwatch();
                        }
                        // Reads Elapsed without stopping the watch, so a Print after only a Start
                        // records the time so far.
                        double elapsedMs = Math.Round(ElapsedLogger.elapsedWatch[tag].Stopwatch.Elapsed.TotalMilliseconds, 5);
                        // With the default Floor and Ceiling of 0, any positive reading falls
                        // outside the range and is logged. For example, Floor 0, Ceiling 50 and a
                        // reading of 72.3 ms logs it, yet the sample is still added to the
                        // average.
                        if (Floor > elapsedMs || Ceiling < elapsedMs)
                        {
                            Logger.WriteLog(LogType.DEBUG_LOG, "[{0}] Invalid Elapsed Time: {1}", tag, elapsedMs);
                        }
                        ElapsedLogger.elapsedWatch[tag].Add(elapsedMs);

                        break;
                    case Stage.StopAndPrint:
                        Action(tag, Stage.Stop, Floor, Ceiling);
                        Action(tag, Stage.Print, Floor, Ceiling);
                        break;
                    case Stage.PrintAvg:
                        string output = string.Join(", ", ElapsedLogger.elapsedWatch.Select(kvp => string.Format("{0}: {1}", kvp.Key, kvp.Value.Average())));
                        Logger.WriteLog(LogType.DEBUG_LOG, "[{0}] Average Elapsed Time, {1}", tag, output);
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            ElapsedLogger.mutex?.ReleaseMutex();
        }

    }

}
