/*
 * Shows the application's tray icon and routes clicks on it. A left click shows or raises the main
 * window, a middle click writes window info in debug mode, and a right click opens a WPF context
 * menu taken from the window's resources. The constructor wires up the menu and the icon, so it
 * needs the window's resources and DataContext to be ready. Dispose must be called explicitly to
 * remove the icon. Static helpers insert a resource MenuItem into a menu or remove one by Name,
 * and removal also searches submenus recursively.
 */
using System;
using System.Windows;

namespace RenviLix
{
    /// <summary>
    /// 系統匣圖示 (System tray icon)
    /// </summary>
    public class NotifyIconHelper
    {
        #region Fields

        /// <summary>
        /// Created and shown in the constructor; released by Dispose.
        /// </summary>
        public System.Windows.Forms.NotifyIcon nIcon;//系統匣圖示

        private Window mainWindow;

        #region NotifyIconMenu

        /// <summary>
        /// Static and overwritten by each constructor call, so the menu of the most recently
        /// constructed helper is the one every click handler opens.
        /// </summary>
        public static System.Windows.Controls.ContextMenu NotifyIconMenu;

        #endregion

        #endregion End of Fields

        #region Constructor

        public NotifyIconHelper(Window window)
        {
            mainWindow = window;

            #region Create menu

            // FindResource throws if no "NotifyIconMenu" resource is found. Sharing the window's
            // DataContext lets the menu's bindings resolve against the same data as the window.
            NotifyIconMenu = (System.Windows.Controls.ContextMenu)mainWindow.FindResource("NotifyIconMenu");
            NotifyIconMenu.DataContext = window.DataContext;

            #endregion

            nIcon = new System.Windows.Forms.NotifyIcon();
            // The tray tooltip comes from the String_Appname resource, converted with ToString.
            nIcon.Text = mainWindow.FindResource("String_Appname").ToString();
            nIcon.MouseClick += notifyIcon_MouseClick;

            using System.IO.Stream iconStream = Application.GetResourceStream(new Uri("pack://application:,,,/Resource/Icon/Omni_tray.ico")).Stream;
            // The using declaration disposes the pack-resource stream when the constructor ends,
            // after the Icon has been built from it.
            nIcon.Icon = new System.Drawing.Icon(iconStream);
            // Setting Visible is what places the icon in the tray.
            nIcon.Visible = true;
        }

        #endregion End of Constructor

        #region Method

        /// <summary>
        /// Every branch assumes the window passed to the constructor is a MainWindow. A failed cast
        /// or any other exception ends in the error log instead of leaving the handler.
        /// </summary>
        private void notifyIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Right)
                {
                    if (!MainWindowViewModel.MainWindowViewModelHelper.isMouseDoubleClicking && !MainWindowViewModel.MainWindowViewModelHelper.isProcessing_SimpleMode_Info)
                    {
                        // TaskStatus values from RanToCompletion upward are RanToCompletion,
                        // Canceled and Faulted. The menu therefore opens only when there was no
                        // earlier mouse-up task or that task has ended in any way.
                        if (((MainWindow)mainWindow).lastMouseUpTask == null || ((MainWindow)mainWindow).lastMouseUpTask.Status >= System.Threading.Tasks.TaskStatus.RanToCompletion)
                        {
                            // Puts the FindTX resource item at the top of the menu. If an earlier
                            // right click already inserted it, the call only writes a trace line.
                            AddContextMenuItem(NotifyIconMenu, "FindTX", 0, mainWindow);
                            NotifyIconMenu.IsOpen = true;
                            // Called after IsOpen is set, so the popup exists before it is brought
                            // to the foreground.
                            WindowHelper.SetUI2Foreground(NotifyIconMenu);
                            return;
                        }
                    }

                    // Reached only when one of the three checks blocked the menu, and it records
                    // which one did.
                    Logger.WriteLog(LogType.TRACE_LOG,
                        "isMouseDoubleClicking : {0}, isProcessing_SimpleMode_Info : {1}, lastMouseUpTask status : {2}",
                        MainWindowViewModel.MainWindowViewModelHelper.isMouseDoubleClicking,
                        MainWindowViewModel.MainWindowViewModelHelper.isProcessing_SimpleMode_Info,
                        ((MainWindow)mainWindow).lastMouseUpTask == null ? "null" : ((MainWindow)mainWindow).lastMouseUpTask.Status.ToString());
                }
                else if (e.Button == System.Windows.Forms.MouseButtons.Middle)
                {
                    if (RegistryHelper.isDebugMode)
                        MainWindowViewModel.MainWindowViewModelHelper.WriteWindowInfo(true);
                }
                else if (e.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    // A hidden window is passed to SetWindowMinimize, and a visible one is brought
                    // to the front.
                    if (!mainWindow.IsVisible)
                        ((MainWindow)mainWindow).SetWindowMinimize();
                    else
                        ((MainWindow)mainWindow).SetAppToForeground();
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), LogType.ERROR_LOG, System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }

        /// <summary>
        /// The class does not implement IDisposable, so a using block will not call this and the
        /// owner must call it. The icon is cleared before the NotifyIcon itself is disposed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                nIcon.Icon = null;
                nIcon.Dispose();
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), LogType.ERROR_LOG, System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }

        #region NotifyIconMenu

        /// <summary>
        /// Remove context menu's item by name
        /// </summary>
        public static void RemoveContextMenuItem(System.Windows.Controls.ContextMenu contextMenu, string itemName)
        {
            try
            {
                var collect = contextMenu.Items;
                int removePos = -1;

                // The position is found during enumeration and the removal happens after the loop,
                // because changing a collection inside foreach throws.
                foreach (var item in collect)
                {
                    // The exact type check skips non-MenuItem entries and subclasses of MenuItem.
                    // A submenu with zero or one child is not searched.
                    if (item.GetType() == typeof(System.Windows.Controls.MenuItem) && ((System.Windows.Controls.MenuItem)item).Items.Count > 1)
                    {
                        RemoveMenuItem_Item((System.Windows.Controls.MenuItem)item, itemName);
                    }

                    if (item.GetType() == typeof(System.Windows.Controls.MenuItem) && ((System.Windows.Controls.MenuItem)item).Name == itemName)
                    {
                        // The first match at this level wins and stops the scan, so submenus that
                        // come after it are not searched.
                        removePos = collect.IndexOf(item);
                        break;
                    }
                }

                if (removePos == -1)
                {
                    // This message only refers to the top level. It is logged even when a
                    // recursive call has already removed a match inside a submenu.
                    Logger.log_trace(string.Format("Item name : {0}, not found", itemName), System.Reflection.MethodInfo.GetCurrentMethod());
                }
                else
                {
                    contextMenu.Items.RemoveAt(removePos);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Add context menu's item by name
        /// </summary>
        public static void AddContextMenuItem(System.Windows.Controls.ContextMenu contextMenu, string itemName, int insertIndex, Window window)
        {
            try
            {
                var collect = contextMenu.Items;
                // FindResource returns the same instance each time, which is why Contains detects
                // an earlier insertion. An unknown name, or an insertIndex beyond the item count,
                // throws and ends in the error log.
                var addItem = (System.Windows.Controls.MenuItem)window.FindResource(itemName);

                if (collect.Contains(addItem))
                {
                    Logger.log_trace(string.Format("Item name : {0}, is exist", itemName), System.Reflection.MethodInfo.GetCurrentMethod());
                }
                else
                {
                    collect.Insert(insertIndex, addItem);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Runs the same search as RemoveContextMenuItem over one MenuItem's children, and calls
        /// itself for deeper submenus that have more than one child.
        /// </summary>
        public static void RemoveMenuItem_Item(System.Windows.Controls.MenuItem menuItem, string itemName)
        {
            try
            {
                var collect = menuItem.Items;
                int removePos = -1;

                foreach (var item in collect)
                {
                    if (item.GetType() == typeof(System.Windows.Controls.MenuItem) && ((System.Windows.Controls.MenuItem)item).Items.Count > 1)
                    {
                        RemoveMenuItem_Item((System.Windows.Controls.MenuItem)item, itemName);
                    }

                    if (item.GetType() == typeof(System.Windows.Controls.MenuItem) && ((System.Windows.Controls.MenuItem)item).Name == itemName)
                    {
                        removePos = collect.IndexOf(item);
                        break;
                    }
                }

                if (removePos == -1)
                {
                    Logger.log_trace(string.Format("Item name : {0}, not found", itemName), System.Reflection.MethodInfo.GetCurrentMethod());
                }
                else
                {
                    menuItem.Items.RemoveAt(removePos);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        #endregion

        #endregion
    }
}
