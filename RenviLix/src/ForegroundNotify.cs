using System;

namespace RenviLix
{
    /// <summary>
    /// Foreground-window watcher. Only its event data is used: MainWindowViewModel.ForegroundNotifyEvent
    /// takes it, and nothing creates the watcher or subscribes that handler.
    /// </summary>
    public class ForegroundNotify
    {
        public class ForegroundNotifyEventArgs : EventArgs
        {
            public string path;
            public int pid;
            public int ErrorCode;
            public bool isFullScreen;
            public bool isUWP;
            public IntPtr hmonitor;
            public IntPtr hwnd;
            public int WinEvent;
        }
    }
}
