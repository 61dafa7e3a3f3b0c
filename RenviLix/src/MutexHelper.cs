/*
 * Finds another running copy of the same executable and sends a window message to its window,
 * identified by title. RunningInstance matches on process name and executable path, excluding the
 * current process. HandleRunningInstance walks each thread's windows until a title equals
 * AppInfo.AppTitle, and FindMascot chains the two.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;

namespace RenviLix
{
    public class MutexHelper
    {
        public static void FindMascot()
        {
            try
            {

                Process instance = RunningInstance();

                if (instance != null)
                {

                    IntPtr hwnd = HandleRunningInstance(instance);



                    WinApiHelper.SendMessage(hwnd, 4641u, IntPtr.Zero, IntPtr.Zero);

                }
            }
            catch(Exception ex) 
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        public static Process RunningInstance()
        {
            Process result = null;
            try
            {
                Process current = Process.GetCurrentProcess();
                // A name match alone could hit unrelated programs, so the full module path is
                // compared below; an exception from any process ends the whole search, and null is
                // returned.
                Process[] processes = Process.GetProcessesByName(current.ProcessName);

                foreach (Process process in processes)
                {

                    if (process.Id != current.Id)
                    {

                        if (process.MainModule.FileName == current.MainModule.FileName)
                        {

                            result = process;
                            break;

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return result;
        }

        [STAThread]
        public static IntPtr HandleRunningInstance(Process instance)
        {
            IntPtr hWnd = new IntPtr();

            try
            {

                // The callback always returns true, so enumeration continues; after a match it
                // skips the remaining windows, and the outer loop stops at the next thread.
                WinApiHelper.EnumThreadDelegate EnumThreadWindow = (hwnd, lParam) =>
                {
                    if (hWnd.ToInt32() != 0)
                    {

                        return true;
                    }

                    StringBuilder sb = new StringBuilder(256);

                    // With a 256-character buffer, titles of 256 characters or more are cut off
                    // and cannot match.
                    WinApiHelper.GetWindowText(hwnd.ToInt32(), sb, 256);

                    if (sb.ToString() == AppInfo.AppTitle)
                    {

                        hWnd = hwnd;

                        return true;

                    }

                    return true;
                };


                foreach (ProcessThread thread in instance.Threads)
                {

                    if (hWnd.ToInt32() != 0)
                        break;

                    WinApiHelper.EnumThreadWindows(thread.Id, EnumThreadWindow, IntPtr.Zero);

                }
            }
            catch(Exception ex) 
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return hWnd;

        }
    }
}
