// Stands in for RegistryUtils.RegistryMonitor (a third-party registry watcher): watches a key given as
// "HKEY_...\sub\key" with RegNotifyChangeKeyValue on a background thread and raises RegChanged with a
// StringEventArgs holding the data of the value that changed (empty when it was removed).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;

namespace RegistryUtils
{
    public class RegistryMonitor : IDisposable
    {
        public class StringEventArgs : EventArgs
        {
            public string value;

            public StringEventArgs(string value)
            {
                this.value = value;
            }
        }

        public event EventHandler RegChanged;
        public event ErrorEventHandler Error;

        private const int REG_NOTIFY_CHANGE_NAME = 1, REG_NOTIFY_CHANGE_LAST_SET = 4;

        [DllImport("advapi32.dll")]
        private static extern int RegNotifyChangeKeyValue(SafeRegistryHandle hKey, bool bWatchSubtree, int dwNotifyFilter, SafeWaitHandle hEvent, bool fAsynchronous);

        private readonly RegistryHive hive;
        private readonly string subKey;
        private readonly ManualResetEvent terminate = new ManualResetEvent(false);
        private Thread thread;

        public RegistryMonitor(string name)
        {
            int i = name.IndexOf('\\');
            string root = i < 0 ? name : name.Substring(0, i);
            subKey = i < 0 ? "" : name.Substring(i + 1).TrimEnd('\\');
            switch (root.ToUpperInvariant())
            {
                case "HKEY_CLASSES_ROOT": hive = RegistryHive.ClassesRoot; break;
                case "HKEY_CURRENT_USER": hive = RegistryHive.CurrentUser; break;
                case "HKEY_LOCAL_MACHINE": hive = RegistryHive.LocalMachine; break;
                case "HKEY_USERS": hive = RegistryHive.Users; break;
                case "HKEY_CURRENT_CONFIG": hive = RegistryHive.CurrentConfig; break;
                default: throw new ArgumentException("Invalid registry root: " + root);
            }
        }

        public void Start()
        {
            if (thread != null)
                return;
            terminate.Reset();
            thread = new Thread(Monitor) { IsBackground = true, Name = "RegistryMonitor" };
            thread.Start();
        }

        public void Stop()
        {
            terminate.Set();
            if (thread != Thread.CurrentThread)
                thread?.Join();
            thread = null;
        }

        public void Dispose()
        {
            Stop();
        }

        private static Dictionary<string, string> ReadValues(RegistryKey key)
        {
            return key.GetValueNames().ToDictionary(n => n, n => Convert.ToString(key.GetValue(n)));
        }

        private void Monitor()
        {
            try
            {
                using (RegistryKey key = RegistryKey.OpenBaseKey(hive, RegistryView.Default).OpenSubKey(subKey))
                using (AutoResetEvent changed = new AutoResetEvent(false))
                {
                    if (key == null)
                        throw new IOException("Registry key not found: " + subKey);
                    Dictionary<string, string> values = ReadValues(key);
                    while (true)
                    {
                        int result = RegNotifyChangeKeyValue(key.Handle, true, REG_NOTIFY_CHANGE_NAME | REG_NOTIFY_CHANGE_LAST_SET, changed.SafeWaitHandle, true);
                        if (result != 0)
                            throw new System.ComponentModel.Win32Exception(result);
                        if (WaitHandle.WaitAny(new WaitHandle[] { changed, terminate }) == 1)
                            return;
                        Dictionary<string, string> now = ReadValues(key);
                        string name = now.Keys.FirstOrDefault(n => !values.TryGetValue(n, out string old) || old != now[n]);
                        values = now;
                        RegChanged?.Invoke(this, new StringEventArgs(name != null ? now[name] : string.Empty));
                    }
                }
            }
            catch (Exception ex)
            {
                Error?.Invoke(this, new ErrorEventArgs(ex));
            }
        }
    }
}
