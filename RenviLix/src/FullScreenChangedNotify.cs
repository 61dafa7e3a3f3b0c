using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Interop;

namespace RenviLix
{
    /// <summary>
    /// Registers the window as an application desktop toolbar so the shell tells it when a
    /// full-screen application opens or closes (ABN_FULLSCREENAPP). The event is raised on the
    /// window's thread with the caption of the foreground window.
    /// </summary>
    public class FullScreenChangedNotify
    {
        public class FullScreenChangedNotifyEventArgs : EventArgs
        {
            public bool isFullScreen;
            public string caption;
        }

        public EventHandler<FullScreenChangedNotifyEventArgs> FullScreenChangedNotifyEventHandler;

        [StructLayout(LayoutKind.Sequential)]
        private struct APPBARDATA
        {
            public int cbSize;
            public IntPtr hWnd;
            public int uCallbackMessage, uEdge, left, top, right, bottom;
            public IntPtr lParam;
        }

        /// <summary>
        /// ABN_FULLSCREENAPP and WM_DESTROY share the value 2 but are tested against different
        /// things. The first is the wParam of the callback message, the second is a message id.
        /// </summary>
        private const int ABM_NEW = 0, ABM_REMOVE = 1, ABN_FULLSCREENAPP = 2, WM_DESTROY = 2;

        [DllImport("shell32.dll")]
        private static extern UIntPtr SHAppBarMessage(int dwMessage, ref APPBARDATA pData);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegisterWindowMessage(string lpString);

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        private APPBARDATA appBarData;

        public bool Initialize(IntPtr hwnd)
        {
            HwndSource source = HwndSource.FromHwnd(hwnd);
            if (source == null)
            {
                return false;
            }
            // cbSize must be the marshalled size for the shell to accept the struct. A registered
            // message id cannot clash with any other message reaching this window.
            appBarData = new APPBARDATA { cbSize = Marshal.SizeOf(typeof(APPBARDATA)), hWnd = hwnd, uCallbackMessage = RegisterWindowMessage("FullScreenChangedNotify") };
            // ABM_NEW returns zero on failure. No hook is added then, so no event is raised and
            // nothing is removed on destroy.
            if (SHAppBarMessage(ABM_NEW, ref appBarData) == UIntPtr.Zero)
            {
                return false;
            }
            source.AddHook(WndProc);
            return true;
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == appBarData.uCallbackMessage && wParam.ToInt32() == ABN_FULLSCREENAPP)
            {
                StringBuilder caption = new StringBuilder(256);
                // A 256-character buffer holds at most 255 characters plus the terminator, so
                // longer captions come back cut short.
                GetWindowText(GetForegroundWindow(), caption, caption.Capacity);
                // A nonzero lParam means a full-screen app opened, zero that it closed.
                FullScreenChangedNotifyEventHandler?.Invoke(this, new FullScreenChangedNotifyEventArgs { isFullScreen = lParam != IntPtr.Zero, caption = caption.ToString() });
            }
            else if (msg == WM_DESTROY)
            {
                // The appbar is unregistered when the window is destroyed. handled stays false, so
                // WPF and other hooks still see WM_DESTROY.
                SHAppBarMessage(ABM_REMOVE, ref appBarData);
            }
            return IntPtr.Zero;
        }
    }
}
