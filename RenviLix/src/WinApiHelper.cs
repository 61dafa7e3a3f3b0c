/*
 * Declares the user32 entry points the program calls, together with the constants, delegate, enums
 * and struct they take. The class holds no state: callers pass window handles and keep any handles
 * the register calls return.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace RenviLix
{
    /// <summary>user32 calls used by the program.</summary>
    public static class WinApiHelper
    {
        /// <summary>
        /// Index that GetWindowLong and SetWindowLong use for the extended style bits.
        /// </summary>
        public const int GWL_EXSTYLE = -20;
        public const int WS_EX_TOPMOST = 0x8;

        public delegate bool EnumThreadDelegate(IntPtr hwnd, IntPtr lParam);

        public enum MessageFilterInfo : uint { None = 0, AlreadyAllowed = 1, AlreadyDisAllowed = 2, AllowedHigher = 3 }

        public enum ChangeWindowMessageFilterExAction : uint { Reset = 0, Allow = 1, DisAllow = 2 }

        /// <summary>
        /// Before ChangeWindowMessageFilterEx is called, size must hold Marshal.SizeOf of this
        /// struct; info receives a MessageFilterInfo result.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CHANGEFILTERSTRUCT
        {
            public uint size;
            public MessageFilterInfo info;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern bool EnumThreadWindows(int dwThreadId, EnumThreadDelegate lpfn, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int GetWindowText(int hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern uint GetDoubleClickTime();

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error read the failure reason after this call and
        /// the other calls declared this way.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr RegisterPowerSettingNotification(IntPtr hRecipient, ref Guid PowerSettingGuid, int Flags);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterPowerSettingNotification(IntPtr Handle);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr RegisterSuspendResumeNotification(IntPtr hRecipient, int Flags);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterSuspendResumeNotification(IntPtr Handle);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool ChangeWindowMessageFilterEx(IntPtr hWnd, int msg, ChangeWindowMessageFilterExAction action, ref CHANGEFILTERSTRUCT changeInfo);

        [DllImport("user32.dll")]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// 32-bit user32 exports only SetWindowLong and 64-bit user32 exports SetWindowLongPtr, so
        /// WindowHelper.SetWindowLong chooses between the two by IntPtr.Size.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        internal static extern int SetWindowLong32(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
        internal static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        /// <summary>
        /// System.Drawing.Point is passed by value as two ints, matching the native POINT layout.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern IntPtr MonitorFromPoint(System.Drawing.Point pt, uint dwFlags);
    }

    /// <summary>
    /// Holds the same -20 index as WinApiHelper.GWL_EXSTYLE, here as an enum value.
    /// </summary>
    public enum WindowLongsFlags { GWL_EXSTYLE = -20 }
}
