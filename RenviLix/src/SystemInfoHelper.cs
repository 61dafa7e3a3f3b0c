/*
 * Polls system load through four independent sources: GetSystemTimes for CPU, GlobalMemoryStatusEx
 * for RAM, DriveInfo of the system drive for disk, and the summed counters of all active
 * non-loopback network interfaces for network. GetValue returns a percentage for CPU, RAM and
 * DISK, and bytes per second for NET. Format then turns that number into the text a window shows.
 * CPU and NET keep their previous sample in instance fields, so one instance has to be polled
 * repeatedly to give rates, and separate instances do not share history.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace RenviLix
{
    /// <summary>
    /// Reads the values the system status windows show: CPU and RAM load and system-drive use in
    /// percent, network throughput in bytes per second. CPU and NET are rates, so each read
    /// compares with the previous one; the first read gives 0.
    /// </summary>
    public class SystemInfoHelper
    {
        /// <summary>
        /// None has no case in GetValue and so reads 0, which Format shows as "0%".
        /// </summary>
        public enum SystemInfoType { None, CPU, RAM, DISK, NET }

        /// <summary>A status window as saved in Config.json.</summary>
        public class SystemInfowindowData
        {
            public SystemInfoType systemInfoType;
            public bool isVisible;
            /// <summary>
            /// A null Left or Top means no saved position, and SystemStatusWindow then places the
            /// window at its default spot.
            /// </summary>
            public double? Left;
            public double? Top;
        }

        /// <summary>
        /// Sequential layout keeps the fields in native order, and GlobalMemoryStatusEx needs
        /// dwLength set to the marshaled size before the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MEMORYSTATUSEX
        {
            public uint dwLength, dwMemoryLoad;
            public ulong ullTotalPhys, ullAvailPhys, ullTotalPageFile, ullAvailPageFile, ullTotalVirtual, ullAvailVirtual, ullAvailExtendedVirtual;
        }

        [DllImport("kernel32.dll")]
        private static extern bool GetSystemTimes(out long idleTime, out long kernelTime, out long userTime);

        [DllImport("kernel32.dll")]
        private static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX buffer);

        /// <summary>
        /// All start at zero, and that is how CPU and NET detect their first read; because the two
        /// use separate fields, polling one never disturbs the other's rate.
        /// </summary>
        private long lastIdle, lastBusyTotal, lastBytes;
        private DateTime lastNetTime;

        public double GetValue(SystemInfoType type)
        {
            switch (type)
            {
                case SystemInfoType.CPU:
                    {
                        // Kernel time includes idle time.
                        GetSystemTimes(out long idle, out long kernel, out long user);
                        long total = kernel + user;
                        // Example: kernel plus user rose by 1000 since the last read and idle rose
                        // by 250, so busy time is 750 and the load is 75%.
                        long dTotal = total - lastBusyTotal;
                        long dIdle = idle - lastIdle;
                        bool first = lastBusyTotal == 0;
                        lastIdle = idle;
                        lastBusyTotal = total;
                        // The dTotal <= 0 test covers two reads within the same timer tick, which
                        // would otherwise divide by zero.
                        return first || dTotal <= 0 ? 0 : (dTotal - dIdle) * 100.0 / dTotal;
                    }
                case SystemInfoType.RAM:
                    {
                        MEMORYSTATUSEX status = new MEMORYSTATUSEX { dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX)) };
                        // dwMemoryLoad is already a whole percentage from 0 to 100; a failed call
                        // gives 0.
                        return GlobalMemoryStatusEx(ref status) ? status.dwMemoryLoad : 0;
                    }
                case SystemInfoType.DISK:
                    {
                        DriveInfo drive = new DriveInfo(Path.GetPathRoot(Environment.SystemDirectory));
                        // AvailableFreeSpace counts only what the current user may use, so disk
                        // quotas raise the figure. Example: 500 GB total with 125 GB available
                        // gives 75%.
                        return drive.TotalSize == 0 ? 0 : (drive.TotalSize - drive.AvailableFreeSpace) * 100.0 / drive.TotalSize;
                    }
                case SystemInfoType.NET:
                    {
                        // The counters are cumulative byte totals, so only the difference between
                        // two reads means anything.
                        long bytes = NetworkInterface.GetAllNetworkInterfaces()
                            .Where(x => x.OperationalStatus == OperationalStatus.Up && x.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                            .Select(x => x.GetIPStatistics()).Sum(x => x.BytesReceived + x.BytesSent);
                        DateTime now = DateTime.Now;
                        double seconds = (now - lastNetTime).TotalSeconds;
                        bool first = lastNetTime == default(DateTime);
                        long delta = bytes - lastBytes;
                        lastBytes = bytes;
                        lastNetTime = now;
                        // delta < 0 happens when an interface leaves the sum, and seconds <= 0
                        // happens when the clock is set back; both give 0 for that read. Example:
                        // 3,000,000 more bytes over 2 s gives 1,500,000 B/s.
                        return first || seconds <= 0 || delta < 0 ? 0 : delta / seconds;
                    }
            }
            return 0;
        }

        /// <summary>The text a status window shows for a value of GetValue.</summary>
        public static string Format(SystemInfoType type, double value)
        {
            if (type != SystemInfoType.NET)
            {
                // The number is rounded to whole percent in the current culture, for example 37.6
                // becomes "38%".
                return value.ToString("F0") + "%";
            }
            string[] units = { "B/s", "KB/s", "MB/s", "GB/s" };
            int i = 0;
            // Example: 1,500,000 is divided twice to about 1.43 and shows as "1.4 MB/s", and 512
            // stays "512 B/s". Values past GB/s are not divided further.
            while (value >= 1024 && i < units.Length - 1)
            {
                value /= 1024;
                i++;
            }
            return value.ToString(i == 0 ? "F0" : "F1") + " " + units[i];
        }
    }
}
