/*
 * Keeps the mascot window inside the current screen's working area, in WPF units.
 * CalculateNewPosition proposes a move, clamps it and reports which edge was hit and whether the
 * target was reached. WindowPosition_Correction then snaps the view model's window flush against a
 * side. Both get the area from GetScreenRectFromScreenInfo, which converts the WinForms working
 * area in pixels through that screen's DpiScale.
 */
using System.Windows;

namespace RenviLix
{
    public static partial class WindowHelper
    {
        /// <summary>
        /// Moves the window by (dX, dY) and keeps it in the screen's working area, letting it pass the edge by
        /// allowableError. Reports the side hit and whether target.TargetPoint was reached or passed.
        /// </summary>
        public static NewWindowPostion CalculateNewPosition(double dX, double dY, Size allowableError, Window window, MainWindowViewModel.ScreenInfo screen, MoveParameters target = null)
        {
            Rect area = DpiHelper.GetScreenRectFromScreenInfo(screen);
            var pos = new NewWindowPostion { X = window.Left + dX, Y = window.Top + dY };
            // ActualWidth and ActualHeight are the rendered size, which is 0 before the first
            // layout.
            double width = window.ActualWidth;
            double height = window.ActualHeight;
            // Example: area.Left 0, allowance 10, Left 5 and dX -20 give -15, which is below -10,
            // so X becomes -10 and the side is Left. The left edge is checked first.
            if (pos.X < area.Left - allowableError.Width)
            {
                pos.X = area.Left - allowableError.Width;
                pos.WindowSide_X = WindowPosition.Left;
            }
            else if (pos.X + width > area.Right + allowableError.Width)
            {
                pos.X = area.Right + allowableError.Width - width;
                pos.WindowSide_X = WindowPosition.Right;
            }
            if (pos.Y < area.Top - allowableError.Height)
            {
                pos.Y = area.Top - allowableError.Height;
                pos.WindowSide_Y = WindowPosition.Top;
            }
            else if (pos.Y + height > area.Bottom + allowableError.Height)
            {
                pos.Y = area.Bottom + allowableError.Height - height;
                pos.WindowSide_Y = WindowPosition.Buttom;
            }
            if (target != null)
            {
                Point targetPoint = target.TargetPoint;
                // An axis counts as reached once the clamped position is at or past the target in
                // the direction of travel; an axis with no movement always counts. Example: dX 5,
                // target X 100 and new X 102 is reached on X.
                pos.isReachTarget = (dX > 0 ? pos.X >= targetPoint.X : dX < 0 ? pos.X <= targetPoint.X : true) && (dY > 0 ? pos.Y >= targetPoint.Y : dY < 0 ? pos.Y <= targetPoint.Y : true);
            }
            return pos;
        }

        /// <summary>Puts the mascot back inside the working area at the side it ran past.</summary>
        public static void WindowPosition_Correction(WindowPosition side)
        {
            // This changes the view model's Windows_* properties, not a Window. Inside matches no
            // branch and changes nothing.
            var vm = MainWindowViewModel.MainWindowViewModelHelper;
            Rect area = DpiHelper.GetScreenRectFromScreenInfo(MainWindowViewModel.currentScreen);
            if (side == WindowPosition.Left)
            {
                vm.Windows_Left = area.Left;
            }
            else if (side == WindowPosition.Right)
            {
                // No allowance is used here, so the window ends exactly at the right edge.
                vm.Windows_Left = area.Right - vm.Windows_Width;
            }
            else if (side == WindowPosition.Top)
            {
                vm.Windows_Top = area.Top;
            }
            else if (side == WindowPosition.Buttom)
            {
                vm.Windows_Top = area.Bottom - vm.Windows_Height;
            }
        }
    }

    public static partial class DpiHelper
    {
        /// <summary>The screen's working area in WPF units.</summary>
        public static Rect GetScreenRectFromScreenInfo(MainWindowViewModel.ScreenInfo screenInfo)
        {
            var workingArea = screenInfo.screen.WorkingArea;
            // Example: a working area 2880 pixels wide at scale 1.5 gives 1920 WPF units.
            return new Rect(workingArea.X / screenInfo.mDpiScale.DpiScaleX, workingArea.Y / screenInfo.mDpiScale.DpiScaleY, workingArea.Width / screenInfo.mDpiScale.DpiScaleX, workingArea.Height / screenInfo.mDpiScale.DpiScaleY);
        }
    }
}
