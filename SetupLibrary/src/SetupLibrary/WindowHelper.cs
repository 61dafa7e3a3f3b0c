/*
 * Finds and closes a process's top-level windows through user32. FindWindowRetry polls EnumWindows
 * until enough matching windows appear, and CloseWindow asks one window to close, waiting with a
 * time limit. Callers find the handles first and then close each one; nothing is kept between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace SetupLibrary
{
    class WindowHelper
    {
        private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int count);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SendMessageTimeout(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam, uint flags, uint timeout, out IntPtr result);

        private const uint WM_CLOSE = 0x0010;
        private const uint SMTO_ABORTIFHUNG = 0x0002;

        /// <summary>
        /// Up to retry searches, interval ms apart, for the process's top-level windows titled
        /// windowName (any title when null); stops once at least windowNameCount (and one) are found.
        /// </summary>
        internal static List<IntPtr> FindWindowRetry(Process process, string windowName, int windowNameCount, int interval, int retry)
        {
            var windows = new List<IntPtr>();
            for (int i = 0; i < retry; i++)
            {
                // The list is cleared each round so windows from earlier rounds are not counted
                // twice.
                windows.Clear();
                EnumWindows((hWnd, lParam) =>
                {
                    GetWindowThreadProcessId(hWnd, out uint processId);
                    if (processId == process.Id)
                    {
                        var title = new StringBuilder(256);
                        // Titles are read up to 255 characters, so a longer title cannot equal
                        // windowName.
                        GetWindowText(hWnd, title, title.Capacity);
                        if (windowName == null || title.ToString() == windowName)
                        {
                            windows.Add(hWnd);
                        }
                    }
                    // Returning true lets EnumWindows visit every top-level window.
                    return true;
                }, IntPtr.Zero);
                // Even with windowNameCount 0, at least one window is needed to stop early.
                if (windows.Count > 0 && windows.Count >= windowNameCount)
                {
                    break;
                }
                // The last round sleeps too, so a search that finds nothing takes about retry ×
                // interval ms, for example 5 × 200 = 1000 ms, and returns an empty list.
                Thread.Sleep(interval);
            }
            return windows;
        }

        /// <summary>
        /// Sends WM_CLOSE and waits up to timeout ms for the window to handle it; throws on failure.
        /// </summary>
        internal static void CloseWindow(IntPtr handle, int timeout)
        {
            // SMTO_ABORTIFHUNG returns at once for a hung window. A zero return means failure or
            // timeout, and the message's own result is ignored.
            if (SendMessageTimeout(handle, WM_CLOSE, IntPtr.Zero, IntPtr.Zero, SMTO_ABORTIFHUNG, (uint)timeout, out IntPtr _) == IntPtr.Zero)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }
    }
}
