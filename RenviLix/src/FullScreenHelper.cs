using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace RenviLix
{
    public static class FullScreenHelper
    {
        private static readonly List<Window> hiddenWindows = new List<Window>();

        /// <summary>
        /// Hides the visible windows the mascot owns, or shows again the ones it hid.
        /// </summary>
        public static void SubWindowHandler(bool hide)
        {
            if (hide)
            {
                foreach (Window window in Application.Current.MainWindow.OwnedWindows.Cast<Window>().Where(x => x.IsVisible).ToList())
                {
                    window.Hide();
                    hiddenWindows.Add(window);
                }
            }
            else
            {
                // A window closed while hidden has no presentation source left and cannot be shown.
                hiddenWindows.Where(x => PresentationSource.FromVisual(x) != null).ToList().ForEach(x => x.Show());
                hiddenWindows.Clear();
            }
        }
    }
}
