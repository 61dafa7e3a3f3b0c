using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Interop;

namespace RenviLix
{
    /// <summary>
    /// Owns the system status windows. A timer reads the values once a second on a pool thread;
    /// the windows are updated on the owner's dispatcher, and with isSendNotify the values are
    /// also sent through SystemInfoNotifyEventHandler. The constructor creates no WPF object,
    /// so it may run on any thread; the other methods are for the UI thread.
    /// </summary>
    public class SystemInfoHandler
    {
        public class SystemInfoNotifyEventArgs : EventArgs
        {
            public SystemInfoHelper.SystemInfoType InfoType;
            public object Value;
        }

        public EventHandler<SystemInfoNotifyEventArgs> SystemInfoNotifyEventHandler;
        public List<SystemStatusWindow> systemWindowList = new List<SystemStatusWindow>();
        public bool isSendNotify;

        private static readonly SystemInfoHelper.SystemInfoType[] InfoTypes = { SystemInfoHelper.SystemInfoType.CPU, SystemInfoHelper.SystemInfoType.RAM, SystemInfoHelper.SystemInfoType.DISK, SystemInfoHelper.SystemInfoType.NET };
        private readonly Window owner;
        private readonly SystemInfoHelper systemInfoHelper = new SystemInfoHelper();
        private readonly Timer timer;

        public SystemInfoHandler(Window window)
        {
            owner = window;
            timer = new Timer(_ => Update(), null, 0, 1000);
        }

        private void Update()
        {
            try
            {
                // Nothing shows or receives the values: skip reading them.
                if (!isSendNotify && systemWindowList.Count == 0)
                {
                    return;
                }
                Dictionary<SystemInfoHelper.SystemInfoType, double> values = InfoTypes.ToDictionary(x => x, x => systemInfoHelper.GetValue(x));
                if (isSendNotify)
                {
                    foreach (KeyValuePair<SystemInfoHelper.SystemInfoType, double> value in values)
                    {
                        SystemInfoNotifyEventHandler?.Invoke(this, new SystemInfoNotifyEventArgs { InfoType = value.Key, Value = value.Value });
                    }
                }
                owner.Dispatcher.BeginInvoke(new Action(() => systemWindowList.ForEach(x => x.UIData.InfoValue = SystemInfoHelper.Format(x.InfoType, values[x.InfoType]))));
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private SystemInfoHelper.SystemInfowindowData GetWindowData(SystemInfoHelper.SystemInfoType type, AppConfig appConfig)
        {
            SystemInfoHelper.SystemInfowindowData data = appConfig.SystemInfowindowList.FirstOrDefault(x => x.systemInfoType == type);
            if (data == null)
            {
                data = new SystemInfoHelper.SystemInfowindowData { systemInfoType = type };
                appConfig.SystemInfowindowList.Add(data);
            }
            return data;
        }

        private void ShowWindow(SystemInfoHelper.SystemInfowindowData data, bool show)
        {
            SystemStatusWindow window = systemWindowList.FirstOrDefault(x => x.InfoType == data.systemInfoType);
            if (show && window == null)
            {
                window = new SystemStatusWindow(data);
                // A window closed by the user (Alt+F4) is dropped, no longer visible, and built
                // again when next shown. Uninitialize empties the list first, so its windows
                // keep isVisible.
                window.Closed += (s, e) =>
                {
                    if (systemWindowList.Remove((SystemStatusWindow)s))
                    {
                        data.isVisible = false;
                    }
                };
                systemWindowList.Add(window);
            }
            if (show)
            {
                window.Show();
            }
            else
            {
                window?.Hide();
            }
        }

        /// <summary>Opens the windows saved as visible, if the saved switch shows them.</summary>
        public void RestoreWindow(AppConfig appConfig)
        {
            MainWindowViewModel.MainWindowViewModelHelper.isShowSystemStatus = appConfig.isShowSystemInfoWindow;
            FullWindowHandle_AllWindow(!appConfig.isShowSystemInfoWindow, appConfig);
        }

        public void MenuItemClicked(SystemInfoHelper.SystemInfoType infoType, bool isChecked, AppConfig appConfig)
        {
            if (infoType == SystemInfoHelper.SystemInfoType.None)
            {
                return;
            }
            SystemInfoHelper.SystemInfowindowData data = GetWindowData(infoType, appConfig);
            data.isVisible = isChecked;
            ShowWindow(data, isChecked);
            // All four status windows open at once counts toward the Synchronized achievement.
            if (isChecked && InfoTypes.All(x => GetWindowData(x, appConfig).isVisible))
            {
                AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SysInfo_OpenAllSystemStatus);
            }
        }

        /// <summary>Hides the windows on the monitor of a full-screen window, or shows them again.</summary>
        public void FullWindowHandle(IntPtr hmonitor, bool isFullScreen, AppConfig appConfig)
        {
            owner.Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (SystemStatusWindow window in systemWindowList.ToList())
                {
                    if (DpiHelper.GethmonitorFromScreen(System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(window).Handle)) == hmonitor)
                    {
                        SystemInfoHelper.SystemInfowindowData data = GetWindowData(window.InfoType, appConfig);
                        ShowWindow(data, !isFullScreen && data.isVisible && MainWindowViewModel.MainWindowViewModelHelper.isShowSystemStatus);
                    }
                }
            }));
        }

        /// <summary>Hides every window, or shows again the ones marked visible while the switch is on.</summary>
        public void FullWindowHandle_AllWindow(bool isFullScreen, AppConfig appConfig)
        {
            owner.Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (SystemInfoHelper.SystemInfowindowData data in appConfig.SystemInfowindowList.ToList())
                {
                    ShowWindow(data, !isFullScreen && data.isVisible && MainWindowViewModel.MainWindowViewModelHelper.isShowSystemStatus);
                }
            }));
        }

        public void Uninitialize()
        {
            timer.Dispose();
            List<SystemStatusWindow> windows = systemWindowList.ToList();
            systemWindowList.Clear();
            owner.Dispatcher.Invoke(() => windows.ForEach(x => x.Close()));
        }
    }
}
