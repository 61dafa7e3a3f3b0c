/*
 * Works on WPF windows at the Win32 level: it adds extended styles, brings windows to the front,
 * and checks positions against monitors. WPF units become physical pixels when multiplied by a
 * DpiScale and go back when divided by it. The screen checks compare against the working area of
 * every WinForms Screen and return true on the first match. These DpiHelper parts are combined
 * with WindowHelper_WorkingArea into single static classes.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace RenviLix
{
    public static partial class WindowHelper
    {
        /// <summary>
        /// The values equal the native extended-style bits, so they can be ORed straight into
        /// GWL_EXSTYLE.
        /// </summary>
        public enum ExtendedWindowStyles { WS_EX_TOPMOST = 0x8, WS_EX_TRANSPARENT = 0x20, WS_EX_TOOLWINDOW = 0x80 }

        /// <summary>Side of the screen the window touched; Inside when none.</summary>
        public enum WindowPosition { Inside, Left, Right, Top, Buttom }

        /// <summary>
        /// Result of CalculateNewPosition: the clamped X and Y and the side hit on each axis.
        /// isReachTarget stays false unless a target is given.
        /// </summary>
        public class NewWindowPostion
        {
            public double X;
            public double Y;
            public WindowPosition WindowSide_X = WindowPosition.Inside;
            public WindowPosition WindowSide_Y = WindowPosition.Inside;
            public bool isReachTarget;
        }

        /// <summary>Adds an extended style to the window.</summary>
        public static void SetWindowExStyle(Window window, ExtendedWindowStyles style)
        {
            // EnsureHandle creates the HWND if the window has not been shown yet, so a style can
            // be set before Show.
            IntPtr hwnd = new WindowInteropHelper(window).EnsureHandle();
            // The current bits are read, the style is ORed in and the result is written back, so
            // this can only add bits. Example: 0x100 | WS_EX_TOOLWINDOW 0x80 gives 0x180.
            SetWindowLong(hwnd, WinApiHelper.GWL_EXSTYLE, (IntPtr)(WinApiHelper.GetWindowLong(hwnd, WinApiHelper.GWL_EXSTYLE) | (int)style));
        }

        public static IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
        {
            // Returns the previous value. In a 32-bit process the new value is cut to its low 32
            // bits by ToInt32.
            return IntPtr.Size == 8 ? WinApiHelper.SetWindowLongPtr64(hWnd, nIndex, dwNewLong) : (IntPtr)WinApiHelper.SetWindowLong32(hWnd, nIndex, dwNewLong.ToInt32());
        }

        /// <summary>Brings the window (or popup) holding the element to the foreground.</summary>
        public static void SetUI2Foreground(Visual visual)
        {
            // A visual that is not connected has no PresentationSource, and then nothing happens.
            // A popup has its own HwndSource, so that popup is the window brought forward.
            if (PresentationSource.FromVisual(visual) is HwndSource source)
                WinApiHelper.SetForegroundWindow(source.Handle);
        }

        /// <summary>True when the rectangle (WPF units) lies on a screen: inside its working area when limitInBounds, else touching it.</summary>
        public static bool IsOnScreen(System.Drawing.Rectangle rect, bool limitInBounds, DpiScale dpiScale)
        {
            return DpiHelper.IsOnScreen(new Rect(rect.X, rect.Y, rect.Width, rect.Height), limitInBounds, dpiScale);
        }
    }

    public static partial class DpiHelper
    {
        private static System.Drawing.Rectangle ToPixels(Rect rect, DpiScale dpiScale)
        {
            // Each value is rounded to the nearest pixel. Example: X = 100 at scale 1.5 becomes
            // 150.
            return new System.Drawing.Rectangle((int)Math.Round(rect.X * dpiScale.DpiScaleX), (int)Math.Round(rect.Y * dpiScale.DpiScaleY),
                (int)Math.Round(rect.Width * dpiScale.DpiScaleX), (int)Math.Round(rect.Height * dpiScale.DpiScaleY));
        }

        public static bool IsOnScreen(Rect rect, bool limitInBounds, DpiScale dpiScale)
        {
            var pixelRect = ToPixels(rect, dpiScale);
            foreach (var screen in System.Windows.Forms.Screen.AllScreens)
            {
                // Contains needs the whole rectangle inside one working area, so a window spanning
                // two monitors fails with limitInBounds even when both monitors together cover it.
                if (limitInBounds ? screen.WorkingArea.Contains(pixelRect) : screen.WorkingArea.IntersectsWith(pixelRect))
                    return true;
            }
            return false;
        }

        /// <summary>Like IsOnScreen but only the vertical extent is checked, on a screen the rectangle overlaps.</summary>
        public static bool IsOnUpDownScreen(Rect rect, bool limitInBounds, DpiScale dpiScale)
        {
            var pixelRect = ToPixels(rect, dpiScale);
            foreach (var screen in System.Windows.Forms.Screen.AllScreens)
            {
                var workingArea = screen.WorkingArea;
                // It first requires horizontal overlap with the screen, using strict comparisons
                // so a rectangle that only touches the edge does not count. Only then is the
                // vertical check made, either containment or overlap.
                if (pixelRect.Right > workingArea.Left && pixelRect.Left < workingArea.Right && (limitInBounds ? pixelRect.Top >= workingArea.Top && pixelRect.Bottom <= workingArea.Bottom : pixelRect.Bottom > workingArea.Top && pixelRect.Top < workingArea.Bottom))
                    return true;
            }
            return false;
        }

        /// <summary>Mouse position in WPF units.</summary>
        public static Point MousePosition(DpiScale dpiScale)
        {
            var cursorPosition = System.Windows.Forms.Control.MousePosition;
            // Control.MousePosition is in physical pixels. Example: 300 px at scale 1.5 gives 200.
            return new Point(cursorPosition.X / dpiScale.DpiScaleX, cursorPosition.Y / dpiScale.DpiScaleY);
        }

        public static IntPtr GethmonitorFromScreen(System.Windows.Forms.Screen screen)
        {
            const uint MONITOR_DEFAULTTONEAREST = 2;
            var bounds = screen.Bounds;
            // Uses the center of the screen's bounds, for example (960, 540) for 1920×1080 at the
            // origin. Nearest-monitor mode always gives a monitor handle.
            return WinApiHelper.MonitorFromPoint(new System.Drawing.Point(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2), MONITOR_DEFAULTTONEAREST);
        }

        public static System.Windows.Forms.Screen GetScreenFromWindow(Window window)
        {
            // Handle is read without EnsureHandle, so no HWND is created here.
            return System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(window).Handle);
        }
    }
}
