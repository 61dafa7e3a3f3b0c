/*
 * Runs the main window of a desktop mascot: it builds the window, wires its event handlers and
 * drives the view model behind it. The constructor loads the UI strings, binds the view model and
 * starts the socket setup. Window_Loaded and AfterWindow_Loaded then attach power, full-screen and
 * message notifiers, trim the context menu and load the saved config. Mouse, keyboard, menu and
 * slider handlers turn user input into view-model calls. A cached view model, a few static fields
 * (isHold, tempMainWindow) and flags such as configLoaded are shared between the UI thread and
 * worker tasks. Window_Closing saves the config, tears things down and always ends the process
 * with Environment.Exit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Toolkit.Uwp.Notifications;
using RenviLix.Helper;
using RenviLix.ManualUpdate;
using Microsoft.Win32;
using Mouse = System.Windows.Input.Mouse;
using Point = System.Windows.Point;
using WindowsFormsScreen = System.Windows.Forms.Screen;

namespace RenviLix
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Backing field for dataContext; it stays null until the property first reads the window's
        /// DataContext.
        /// </summary>
        private MainWindowViewModel _dataContext;
        #region DataContext
        /// <summary>
        /// Lazily casts and caches the window's DataContext as the view model. Once cached, a later
        /// change to DataContext is not seen here unless the setter is used. If the DataContext is
        /// not a MainWindowViewModel, the cast yields null, the next read tries again, and every
        /// caller that dereferences it throws.
        /// </summary>
        private MainWindowViewModel dataContext
        {
            get
            {
                if (_dataContext == null)
                {
                    _dataContext = this.DataContext as MainWindowViewModel;
                }
                return _dataContext;
            }
            set
            {
                // Assigns only when the reference differs, so setting the same instance again does
                // nothing.
                if (_dataContext != value)
                {
                    _dataContext = value;
                }
            }
        }

        #endregion
        /// <summary>
        /// Created in Window_Loaded. Its battery events feed the view model only when init
        /// succeeds, and Window_Closing uninitializes it.
        /// </summary>
        public PowerNotifyLibrary.PowerNotify powerNotifyHelper;
        /// <summary>
        /// Created in AfterWindow_Loaded. It delivers mascot messages, power-broadcast changes and,
        /// when its dll check passes, its own notify events.
        /// </summary>
        public ACNotify aCNotifyHelper;
        public ForegroundNotify foregroundNotifyHelper;
        /// <summary>
        /// Needs the window handle, so it is created in Window_Loaded rather than in the
        /// constructor.
        /// </summary>
        public FullScreenChangedNotify fullscreenchangedNotifyHelper;
        /// <summary>
        /// Click point relative to the character grid. It is filled on left button down, or on
        /// button up when still at (0,0), and is passed to the view model's left-click interaction.
        /// </summary>
        public Point LeftClickPosition;

        /// <summary>
        /// Window position saved at left mouse down. Window_MouseUp compares it with the current
        /// position to tell a click from a drag.
        /// </summary>
        private Point PositionBeforeMoved;

        public NotifyIconHelper myNotifyIconHelper;
        /// <summary>
        /// Context menu resource, looked up lazily by key. Both Window_Loaded and the right-click
        /// handler trim items from this one shared instance.
        /// </summary>
        public ContextMenu RightClickMenu = null;
        /// <summary>
        /// Both static window references are set in the constructor, so other code can reach this
        /// window without holding an instance.
        /// </summary>
        public static Window tempWindow;
        /// <summary>
        /// True only while DragMove is blocking inside the left-button handler; the walk-around
        /// menu option also forces it false before starting.
        /// </summary>
        public static bool isHold;
        public static MainWindow tempMainWindow;
        /// <summary>
        /// Static so the intro dialog stays reachable while it is shown modally from
        /// OpenIntroWindow.
        /// </summary>
        public static IntroWindow introWindow;
        /// <summary>
        /// Created on the first FastSwap menu click and reused afterwards.
        /// </summary>
        public FastSwapWindow fastSwapWindow = null;
        /// <summary>
        /// Set back to null by its Closed handler, so the next Menu_ApplyEffect click builds a
        /// fresh window instead of showing a closed one.
        /// </summary>
        public ApplyEffectWindow applyEffectWindow = null;
        public SocketClient socketClient;
        /// <summary>
        /// Set true on the UI thread once the app config is loaded. AcIsConnected polls it from a
        /// worker thread before applying the initial effect.
        /// </summary>
        private bool configLoaded = false;
        private DataCollectionHelper collectionHelper;

        /// <summary>
        /// Short task started after a left click in simple mode. Until it finishes, a right click
        /// does not open the context menu.
        /// </summary>
        public Task lastMouseUpTask;

        /// <summary>
        /// 暫存視窗狀態
        /// </summary>
        public struct WindowStatus
        {
            /// <summary>
            /// Whether the main window was visible when the snapshot was taken.
            /// </summary>
            public bool IsVisible;
            /// <summary>
            /// Whether simple mode was on when the snapshot was taken; together with IsVisible this
            /// lets ShowHideMainWindow restore a prior state.
            /// </summary>
            public bool IsSimpleMode;
        };
        /// <summary>
        /// 主視窗初始化
        /// </summary>
        public MainWindow()
        {

            // The string dictionary is merged before InitializeComponent so resources the XAML
            // refers to are already present. The view model is read only after
            // InitializeComponent, once the XAML has had its chance to set DataContext.
            tempWindow = this; tempMainWindow = this;
            this.Title = AppInfo.AppTitle;
            LoadMultiLanguage();
            InitializeComponent();
            myNotifyIconHelper = new NotifyIconHelper(this);
            if (dataContext == null) { dataContext = this.DataContext as MainWindowViewModel; }// Get DataContext Pointer
            // The socket client is a shared instance. It receives the view model before
            // SettingApplyEffect, which may start it on a worker thread.
            socketClient = SocketClient.GetInstance();
            socketClient.mainWindowViewModel_this = dataContext; //給傳進 SocketClient 
            // Fire-and-forget: the constructor does not wait for the registry check or the socket
            // start, and exceptions are logged inside SettingApplyEffect.
            _ = SettingApplyEffect();
            // Turning the input method off means keystrokes reach the window's key handlers as
            // plain keys rather than through IME composition.
            InputMethod.SetIsInputMethodEnabled(this, false);
            InputMethod.SetPreferredImeState(this, InputMethodState.Off);
        }

        /// <summary>
        /// 視窗初始化時的行為
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A tool-window extended style keeps the mascot window out of the taskbar and the
                // Alt+Tab list.
                WindowHelper.SetWindowExStyle(this, WindowHelper.ExtendedWindowStyles.WS_EX_TOOLWINDOW);

                #region 初始化 PowerNotify
                powerNotifyHelper = new PowerNotifyLibrary.PowerNotify();
                // Battery events are hooked only when init succeeds; on failure the view model
                // gets no battery updates and the failure is logged.
                if (powerNotifyHelper.init(this))
                {
                    powerNotifyHelper.RemainingBatteryChanged += dataContext.RemainingBatteryChanged;
                    powerNotifyHelper.RunningOnBatteryChanged += dataContext.RunningOnBatteryChanged;
                }
                else
                {
                    Logger.log_error("Init PowerNotifyLibrary or ATK fail", 0, MethodInfo.GetCurrentMethod());
                }
                #endregion
                #region 判斷 FullScreen 狀況
                fullscreenchangedNotifyHelper = new FullScreenChangedNotify();
                // The window handle exists once Loaded fires, which is why this notifier is
                // created here and not in the constructor.
                if (fullscreenchangedNotifyHelper.Initialize(new WindowInteropHelper(this).Handle))
                {
                    fullscreenchangedNotifyHelper.FullScreenChangedNotifyEventHandler += dataContext.FullScreenChangedNotifyEvent;
                }
                else
                {
                    Logger.WriteLog(LogType.ERROR_LOG, "Init fullscreenchangedNotifyHelper fail");
                }
                #endregion
                #region 右鍵菜單初始化
                if (RightClickMenu == null)
                {
                    RightClickMenu = (ContextMenu)this.FindResource("NotifyIconMenu");
                }
                // Each menu item is removed when its mode is unsupported. Because removal acts on
                // the shared menu resource, the item stays gone for the rest of the session.
                if (SupportedModeHelper.WalkAroundModeCheck())
                {
                    _ = SupportedModeHelper.WalkAroundInteractiveModeCheck();
                }
                else
                {
                    NotifyIconHelper.RemoveContextMenuItem(RightClickMenu, "Menu_isWalkAround");
                }
                _ = SupportedModeHelper.LongPressModeCheck();
                _ = SupportedModeHelper.SimpleModeCheck();
                if (!SupportedModeHelper.isSupport_WAM)
                {
                    NotifyIconHelper.RemoveContextMenuItem(RightClickMenu, "WhackAMole");
                }
                // Outside debug mode, three more items are taken out of the menu.
                if (!dataContext.isDebugMode)
                {
                    NotifyIconHelper.RemoveContextMenuItem(RightClickMenu, "Menu_isWalkAway");
                    NotifyIconHelper.RemoveContextMenuItem(RightClickMenu, "Menu_Setting"); //Test UI 暫時移除
                    NotifyIconHelper.RemoveContextMenuItem(RightClickMenu, "Menu_Version"); //Test UI 暫時移除
                }
                #endregion
                #region 設定 Version
                // The version text is set only when the registry value exists and is a string;
                // otherwise the view model's Version is left untouched.
                object regResult = RegistryHelper.Get(AppInfo.MSI_RegistryPath, RegistryHive.LocalMachine, "DisplayVersion");
                if (regResult != null && regResult.GetType() == typeof(string)) { dataContext.Version = string.Format("Version : {0}", regResult); }
                #endregion
                dataContext.Start();
                // The config load gets the window's current DPI, so saved positions can be
                // interpreted for this display.
                JsonHelper.LoadAppConfig(VisualTreeHelper.GetDpi(this));
                // Unsubscribing before subscribing keeps a single handler even if this code runs
                // again, so one settings change is not handled twice.
                dataContext.appConfig.AppConfigSettingChanged -= AppConfigHelper.OnAppConfigSettingChanged;
                dataContext.appConfig.AppConfigSettingChanged += AppConfigHelper.OnAppConfigSettingChanged;
                configLoaded = true;
                // With the intro flag set, the window stays hidden until OpenIntroWindow, called
                // from ContentRendered, decides whether to show it or close the app.
                if (dataContext.appConfig.introWindow)
                {
                    this.Hide();
                }

                #region 系統資訊視窗顯示
                // The system-info handler is built on a worker thread. RestoreWindow is marshalled
                // back to the dispatcher because it works with windows.
                _ = Task.Run(() =>
                {
                    if (dataContext.systemInfoHandler == null)
                    {
                        dataContext.systemInfoHandler = new SystemInfoHandler(this);
                        dataContext.systemInfoHandler.SystemInfoNotifyEventHandler += UpdateSystemInfo_Min;
                    }
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => { dataContext.systemInfoHandler.RestoreWindow(dataContext.appConfig); }));
                });
                #endregion
                // Saved simple mode and walk-around mode are re-applied only after the config has
                // loaded, since both flags come from it.
                if (dataContext.appConfig.isSimpleMode)
                {
                    dataContext.SimpleModeOnOff(true, false, false);
                }
                if (dataContext.appConfig.isWalkAroundMode)
                {
                    dataContext.randomAnimationHelper.UpdateChangeAnimationInterval(dataContext.randomAnimationHelper.changeAnimationInterval_WalkAround);
                }
                // Registering here means toast clicks are handled only after loading reaches this
                // point. An earlier exception skips the registration.
                ToastNotificationManagerCompat.OnActivated += ToastNotification_OnActivated;
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodInfo.GetCurrentMethod());
            }
            finally
            {
                // The finally block makes the notify setup and data collection run even when
                // loading threw part-way.
                AfterWindow_Loaded();

                collectionHelper = new DataCollectionHelper();
                collectionHelper.Initial();
            }
        }

        /// <summary>
        /// Opens the intro dialog after the first render rather than in Loaded, so the dialog's
        /// owner is already displayed.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            if (dataContext.appConfig.introWindow)
            {
                OpenIntroWindow();
            }
        }
        /// <summary>
        /// Shows the intro dialog modally. When it closes with a false result, the outcome decides
        /// between keeping and closing the app. Either way the config is saved afterwards.
        /// </summary>
        private void OpenIntroWindow()
        {
            try
            {
                introWindow = new IntroWindow();
                introWindow.Owner = tempMainWindow;
                // ShowDialog blocks until the intro window closes. A true or null result leaves
                // the config flags unchanged but still reaches the save below.
                bool? dialogResult = introWindow.ShowDialog();
                if (dialogResult == false)
                {
                    if (introWindow.isReadIntroWindow)
                    {
                        dataContext.appConfig.introWindow = false;
                        // Set here, so the save below keeps it.
                        dataContext.appConfig.isTopMost = introWindow.setTopMost;
                        // The topmost and startup choices are applied off the UI thread. The
                        // startup flag is read back from the registry, so the view model shows
                        // what was actually stored.
                        _ = Task.Run(() =>
                        {
                            MainWindowViewModel.MainWindowViewModelHelper.isTopmost = introWindow.setTopMost;
                            RegistryHelper.SetWindowsStartUp(introWindow.setStartup);
                            MainWindowViewModel.MainWindowViewModelHelper.isWindowsStartUp = RegistryHelper.GetWindowsStartUp();
                        });
                        this.Show();
                    }
                    else
                    {
                        // Declining the intro closes the main window, which runs Window_Closing
                        // and ends the process.
                        this.Close();
                    }
                }
                JsonHelper.SaveAppConfig(false);
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodInfo.GetCurrentMethod());
            }
        }
        /// <summary>
        /// 視窗初始化之後的行為
        /// </summary>
        private void AfterWindow_Loaded()
        {
            try
            {
                #region 監聽從ACNotify傳來的訊息
                aCNotifyHelper = new ACNotify();
                // The power-broadcast and mascot-message handlers are attached whenever init
                // succeeds. The general notify handler also needs dllCheck to pass.
                if (aCNotifyHelper.init(this))
                {
                    aCNotifyHelper.MascotMessageEventHandler += MascotMessageEvent;
                    aCNotifyHelper.PowerBroadcastEventHandler += dataContext.OnMonitorPowerStateChanged;

                    if (aCNotifyHelper.dllCheck())
                    {
                        aCNotifyHelper.ACNotifyEventHandler += dataContext.ACNotifyEvent;
                    }
                    else
                    {
                        Logger.WriteLog(LogType.ERROR_LOG, "ACNotify dllCheck fail");
                    }
                }
                else
                {
                    Logger.log_error("Init ACNotify fail", 0, MethodInfo.GetCurrentMethod());
                }
                #endregion
            }

            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodInfo.GetCurrentMethod());
            }
            finally
            {
                //紀錄時間
                dataContext.RecordUseTime(dataContext.userRecordIntervalTime / 2);
                //設定每n秒進行紀錄
                dataContext.userRecordTimer.Interval = dataContext.userRecordIntervalTime * 1000;
                // Usage is first recorded with half the interval, and the timer then fires every
                // full interval, converted from seconds to milliseconds. For example, an interval
                // of 60 gives RecordUseTime(30) now, then a record every 60000 ms. This sits in
                // finally, so it runs even if the notify setup failed.
                dataContext.userRecordTimer.Elapsed += dataContext.UserRecordTimer_Elapsed;
                dataContext.userRecordTimer.Start();
            }
        }

        /// <summary>
        /// 當視窗被關閉前的行為 傳進去的sender物件型態是 MainWindow
        /// </summary>
        private async void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the close keeps WPF from tearing the window down on its own. Shutdown
            // instead runs the steps below, and the finally block always ends the process with
            // Environment.Exit(0).
            Logger.WriteLog(LogType.INFO_LOG, "Start");
            try
            {
                dataContext.userRecordTimer.Stop();
                AppConfig config = dataContext.appConfig;
                e.Cancel = true;
                // In simple mode the config is saved with the true argument before
                // SimpleModeOnOff, so the save sees the state before simple mode is turned off. A
                // nullable flag that is explicitly false first rewrites isSimpleMode to false;
                // null leaves it alone.
                if (dataContext.isSimpleMode)
                {
                    if (dataContext.isSimpleModeBeforeDisplayOff != null && dataContext.isSimpleModeBeforeDisplayOff == false)
                    {
                        Logger.WriteLog(LogType.INFO_LOG, "!isSimpleModeBeforeDisplayOff => Set the isSimpleMode to false");
                        dataContext.appConfig.isSimpleMode = false;
                    }
                    JsonHelper.SaveAppConfig(true);
                    dataContext.SimpleModeOnOff(false, true, false);
                }
                else
                {
                    JsonHelper.SaveAppConfig(false);
                }
                Logger.WriteLog(LogType.INFO_LOG, "dataContext.Uninitialize");
                // View model, power notifier and tray icon are torn down before any close
                // animation plays.
                dataContext.Uninitialize();
                Logger.WriteLog(LogType.INFO_LOG, "powerNotifyHelper.Uninitialize");
                powerNotifyHelper.Uninitialize();
                Logger.WriteLog(LogType.INFO_LOG, "myNotifyIconHelper.Uninitialize");
                myNotifyIconHelper.Dispose();



                // The close animation is awaited, so the UI thread keeps running until it
                // finishes, and only then does the restart-or-stop step run.
                if (dataContext.isPlayCloseAnimation)
                {
                    await dataContext.Window_Closing(sender, e);
                    
                }

                // Restart mode closes the log first, then launches the base executable again
                // through the shell with the duplicate command argument. The current process still
                // exits in finally.
                if (dataContext.isRestartMascot)
                {
                    Logger.WriteLog(LogType.INFO_LOG, string.Format("Path of the exe : {0}", AppInfo.BaseExe));
                    Logger.WriteLog(LogType.INFO_LOG, "----------------------------Log End----------------------------");
                    Logger.close();

                    var startInfo = new ProcessStartInfo(AppInfo.BaseExe, AppInfo.Command_duplicate)
                    {
                        UseShellExecute = true
                    };

                    Process.Start(startInfo);
                }
                else
                {
                    // Without a restart, the matrix control is stopped before the log is closed.
                    dataContext.AnimationHandler_Character_Matrix.matrixHelper.StopControlMatrix();
                    Logger.WriteLog(LogType.INFO_LOG, "----------------------------Log End----------------------------");
                    Logger.close();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            finally
            {
                // The null-conditional call lets this finally run even when Window_Loaded failed
                // before creating the collection helper.
                collectionHelper?.Uninitial();
                collectionHelper = null;
                Environment.Exit(0);
            }
            Logger.WriteLog(LogType.INFO_LOG, "End");
        }

        /// <summary>
        /// On losing activation, the current topmost extended-style bit of the application's main
        /// window is logged when topmost is configured, and then the view model re-applies its
        /// topmost state.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            try
            {
                if (dataContext.appConfig.isTopMost)
                {
                    if ((WinApiHelper.GetWindowLong(new WindowInteropHelper(Application.Current.MainWindow).Handle, WinApiHelper.GWL_EXSTYLE) & WinApiHelper.WS_EX_TOPMOST) != 0)
                    {
                        Logger.WriteLog(LogType.INFO_LOG, "isTopmost");
                    }
                    else
                    {
                        Logger.WriteLog(LogType.INFO_LOG, "Not Topmost");
                    }
                }
                dataContext.UpdateAppTopmost();
                Logger.WriteLog(LogType.INFO_LOG, "Update the state of the Topmost : {0}", dataContext.isTopmost);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// 偵測視窗目前所在的螢幕
        /// </summary>
        private void RootGrid_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sets the screen and DPI once the root grid is laid out, before any move has
                // happened.
                UpdateCurrentScreen();
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodInfo.GetCurrentMethod());
            }
        }
        #region 右鍵選單
        /// <summary>
        /// 右鍵點擊菜單時的行為
        /// </summary>
        private void MenuClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem menuItem = sender as MenuItem;
                // The checked state is logged as it stands when Click fires, which for a checkable
                // item is the state after the toggle.
                Logger.WriteLog(LogType.DEBUG_LOG, "{0} clicked.", menuItem.Name);
                Logger.WriteLog(LogType.DEBUG_LOG, "Set {0} to {1}", menuItem.Name, menuItem.IsChecked);
                // Items that close the menu on click bring the mascot window to the foreground
                // first.
                if (!menuItem.StaysOpenOnClick)
                {
                    WindowHelper.SetUI2Foreground(this);
                }
                switch (menuItem.Name)
                {
                    case "Menu_SimpleMode":
                        // Passes the view model's current isSimpleMode as the target state. The
                        // menu's checked state is then stored as the saved simple-mode flag, and
                        // the window is shown and marked not hidden.
                        dataContext.SimpleModeOnOff(dataContext.isSimpleMode, false, true);
                        this.Show();
                        dataContext.isHide = false;
                        if (menuItem.IsCheckable)
                        {
                            dataContext.appConfig.isSimpleMode = menuItem.IsChecked;
                        }

                        break;
                    case "Menu_Minimize":
                        // SetWindowMinimize toggles visibility, so this item hides a visible
                        // window and shows a hidden one.
                        SetWindowMinimize();
                        break;
                    case "Menu_Topmost":
                        if (menuItem.IsCheckable)
                        {
                            dataContext.appConfig.isTopMost = menuItem.IsChecked;
                        }
                        break;
                    case "Menu_isMute":
                        if (menuItem.IsCheckable)
                        {
                            dataContext.appConfig.isMute = menuItem.IsChecked;
                        }
                        break;
                    case "FastSwap":
                        if (fastSwapWindow == null)
                        {
                            // One FastSwap window is created and reused. It is positioned and
                            // reset only when it is not already visible.
                            fastSwapWindow = new FastSwapWindow(this);
                        }

                        if (!fastSwapWindow.IsVisible)
                        {
                            fastSwapWindow.Owner = this;
                            Rect fastWindowPosition = fastSwapWindow.GetDefaultWindowPosition(fastSwapWindow.Width, fastSwapWindow.Height, dataContext.appConfig, this);
                            fastSwapWindow.SetPosition(fastWindowPosition);
                            fastSwapWindow.FastSwapRecInit();
                            fastSwapWindow.Show();
                        }
                        AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SC_FastSwitchSetting);
                        break;
                    case "Menu_ApplyEffect":
                        // The item is disabled while the effect is switched, so repeat clicks
                        // cannot start overlapping calls. If SettingApplyEffect returns false,
                        // both the check mark and isApplyEffect are flipped back; for example,
                        // checking it when the call fails leaves both false.
                        menuItem.IsEnabled = false;
                        if (!dataContext.SettingApplyEffect(menuItem.IsChecked))
                        {
                            menuItem.IsChecked = !menuItem.IsChecked;
                            dataContext.isApplyEffect = menuItem.IsChecked;
                        }
                        // The external-app message is sent, and the apply-effect window shown, only
                        // when the effect is on and ApplyEffectStatus is CAN_APPLY.
                        if (dataContext.isApplyEffect && dataContext.ApplyEffectStatus == STATUS_Renew.CAN_APPLY)
                        {
                            // The socket message is sent each time the condition holds, while the
                            // window is created at most once and reused until it closes.
                            SocketClient.GetInstance().SendToServer(SocketClient.ACMSG_TYPE.ACMSG_SWITCH_EXTERNAL_APP_ON_ACTIVATE_APP, "");
                            if (applyEffectWindow == null)
                            {
                                applyEffectWindow = new ApplyEffectWindow();
                                applyEffectWindow.Owner = this;
                                applyEffectWindow.Closed += (s, args) => applyEffectWindow = null;
                            }
                            applyEffectWindow.Show();
                        }
                        menuItem.IsEnabled = true;
                        break;
                    case "Menu_StartUp":
                        // The check state is copied before Task.Run because the MenuItem belongs
                        // to the UI thread. The registry is set to the opposite of that value,
                        // then read back into the view model.
                        bool _isChecked = menuItem.IsChecked;
                        _ = Task.Run(() =>
                        {
                            RegistryHelper.SetWindowsStartUp(!_isChecked);
                            MainWindowViewModel.MainWindowViewModelHelper.isWindowsStartUp = RegistryHelper.GetWindowsStartUp();
                        });
                        break;
                    case "Slot_Game":
                    case "PlaneShooting":
                    case "WhackAMole":
                        // The game opens after a 200 ms delay, dispatched at Send priority to run
                        // ahead of other queued dispatcher work.
                        Task.Run(async () =>
                        {
                            await Task.Delay(200);
                            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() => dataContext.OpenMiniGame(menuItem.Name)));
                        });
                        break;
                    case "Menu_Exit":
                        this.Close();
                        break;
                    case "Hard":
                    case "Normal":
                    case "Easy":
                        // CommandParameter must parse as an int; a non-numeric value throws, and
                        // the catch below logs it.
                        MainWindowViewModel.MainWindowViewModelHelper.secretKeyHelper.DifficultyDelay = int.Parse(menuItem.CommandParameter.ToString());
                        break;
                    case "FindTX":
                        FindMascot();
                        AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.CM_FindOmni);
                        break;
                    case "Menu_Achievement":
                        OpenSubWindow(menuItem.Name);
                        break;
                    case "Menu_DestroyMode":
                        // The destructible window is built once for the current screen. On-mode
                        // shows it and reactivates the mascot; off-mode closes it and clears the
                        // reference, so the next on-mode builds a new one.
                        if (dataContext.destructibleWindow == null)
                        {
                            dataContext.destructibleWindow = new DestructibleWindow(MainWindowViewModel.currentScreen);
                            dataContext.destructibleWindow.Owner = this;
                        }
                        if (dataContext.isDestroyMode)
                        {
                            if (!dataContext.destructibleWindow.IsVisible)
                            {
                                dataContext.destructibleWindow.Show();
                                Activate();
                            }
                            dataContext.TriggerDestroyMode();
                        }
                        else
                        {
                            dataContext.destructibleWindow.Close();
                            dataContext.destructibleWindow = null;
                            Activate();
                        }
                        break;
                    case "Menu_isWalkAround":
                        if (menuItem.IsCheckable)
                        {
                            // Dragging is marked as over before walking starts, so a stale hold
                            // flag cannot block the move.
                            if (menuItem.IsChecked)
                            {
                                MainWindow.isHold = false;
                                this.SetWalkAroundOnOff(true);
                            }
                            else
                            {                                
                                this.SetWalkAroundOnOff(false);
                            }
                            dataContext.appConfig.isWalkAroundMode = menuItem.IsChecked;


                        }
                        break;
                    default:
                        break;
                }
                // System-status items are matched by substring after the switch. The first of CPU,
                // Ram, Storage or Net found in the name picks the type; a name with none of them
                // passes None through.
                if (menuItem.Name.Contains("SystemStatus"))
                {
                    // Name and check state are copied on the UI thread because the worker task
                    // must not touch the MenuItem.
                    bool isChecked = menuItem.IsChecked;

                    string menuItemName = menuItem.Name;
                    _ = Task.Run(() =>
                    {

                        SystemInfoHelper.SystemInfoType infoType = SystemInfoHelper.SystemInfoType.None;
                        if (menuItemName.Contains("CPU"))
                        {
                            infoType = SystemInfoHelper.SystemInfoType.CPU;
                        }
                        else if (menuItemName.Contains("Ram"))
                        {
                            infoType = SystemInfoHelper.SystemInfoType.RAM;
                        }
                        else if (menuItemName.Contains("Storage"))
                        {
                            infoType = SystemInfoHelper.SystemInfoType.DISK;
                        }
                        else if (menuItemName.Contains("Net"))
                        {
                            infoType = SystemInfoHelper.SystemInfoType.NET;
                        }
                        if (dataContext.systemInfoHandler == null)
                        {
                            dataContext.systemInfoHandler = new SystemInfoHandler(this);
                        }
                        // Window work and the view-model flags go back through the dispatcher; the
                        // handler may have been created on the worker thread just above.
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            dataContext.systemInfoHandler.MenuItemClicked(infoType, isChecked, dataContext.appConfig);
                            dataContext.isShowSystemStatus = true;
                            dataContext.appConfig.isShowSystemInfoWindow = true;
                        }));
                    });
                }
                else if (menuItem.Name == "Menu_Setting")
                {
                    // The settings window is created once and reused. It is shown if hidden and
                    // restored if minimized, so a click always brings it back into view.
                    if (dataContext.appSettingWindow == null)
                    {
                        dataContext.appSettingWindow = new AppSettingWindow();
                        dataContext.appSettingWindow.Owner = this;
                    }
                    if (!dataContext.appSettingWindow.IsVisible)
                    {
                        dataContext.appSettingWindow.Show();
                    }
                    if (dataContext.appSettingWindow.WindowState == WindowState.Minimized)
                    {
                        dataContext.appSettingWindow.WindowState = WindowState.Normal;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }


        /// <summary>
        /// 右鍵選單的 Slider / Toggle button等等 Click的時候的行為
        /// </summary>
        private void MenuToggleButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                ToggleButton toggleButton = sender as ToggleButton;
                if (toggleButton.Name == "Menu_isShowSystemStatus")
                {
                    // IsChecked is a nullable bool, so an indeterminate toggle counts as true
                    // here.
                    dataContext.appConfig.isShowSystemInfoWindow = toggleButton.IsChecked != false;
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        #endregion

        /// <summary>
        /// 當主視窗移動時，同步移動對話框視窗
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            try
            {
                // The dialog follows the mascot only while it exists and is visible; a hidden
                // dialog is repositioned later by DragtoChangeScale.
                if (dataContext.dialogBlockWindow != null && dataContext.dialogBlockWindow.IsVisible)
                {
                    UpdateDialogBlockWindowLocation();
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodInfo.GetCurrentMethod());
            }

        }
        /// <summary>
        /// 滑桿位置改變
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                Slider slider = sender as Slider;
                // Value changes while the slider is hidden do not rescale the mascot.
                if (slider.IsVisible)
                {
                    DragtoChangeScale(slider.Value);
                }


            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// 滑動尺規置中
        /// </summary>
        private void Slider_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Slider slider = sender as Slider;
                // The slider works in percent, so a scale of 1.25 appears as 125. Assigning only
                // when different avoids a needless ValueChanged.
                double value = dataContext.Scale * 100;
                if (slider.Value != value) { slider.Value = value; }
                // The usage record is updated every time the slider loads.
                AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.CM_AdjustScale);
            }
            catch(Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        private void Slider_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                Slider slider = sender as Slider;
                // Each wheel event moves the value by exactly one, whatever the delta size. A
                // delta of 120 or 240 both add 1, and zero or negative subtracts 1.
                if (e.Delta > 0)
                {
                    slider.Value++;
                }
                else
                {
                    slider.Value--;
                }

            }
            catch(Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
           
        }


        /// <summary>
        /// 收到ACNotify訊息的行為
        /// </summary>
        public void MascotMessageEvent(object sender, ACNotify.MascotMessageEventArgs e)
        {
            try
            {
                // The message name arrives as the sender. A sender that is not a string fails the
                // cast, and the catch logs it.
                if (((string)sender).Equals("FindMascot"))
                {
                    FindMascot();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Key handling lives in the view model; this wrapper only keeps an exception from
                // escaping the event.
                dataContext.Window_KeyDown(sender, e);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                dataContext.Window_KeyUp(sender, e);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        #region move Mascot
        /// <summary>
        /// When the cursor enters the window, the mascot may react depending on its mode and
        /// current action. Each reaction is applied to the character and matrix layers together, so
        /// both play the same action.
        /// </summary>
        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                if (dataContext.isWalkAway)
                {
                    // The cursor position is converted with the current screen's DPI scale, so it
                    // shares units with Left and Width.
                    Point mousePosition = DpiHelper.MousePosition(MainWindowViewModel.currentScreen.mDpiScale);
                    AnimationTag_Action actionTag = dataContext.AnimationHandler_Character.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action;
                    // Only a standing or sitting mascot reacts. It walks away from the cursor:
                    // with Left 100 and Width 200 the centre is 200, so a cursor at 150 gives
                    // Walk_Right and one at 250 gives Walk_Left.
                    if (actionTag == AnimationTag_Action.Stand || actionTag == AnimationTag_Action.Sit)
                    {
                        double cWindowCenterX = Left + Width / 2;
                        EventParameter eventParameter = new EventParameter();
                        AnimationTag_Action anime = AnimationTag_Action.Walk_Right;
                        if (cWindowCenterX > mousePosition.X)
                        {
                            anime = AnimationTag_Action.Walk_Right;
                        }
                        else
                        {
                            anime = AnimationTag_Action.Walk_Left;
                        }
                        eventParameter.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, anime);
                        dataContext.AnimationHandler_Character.UpdateAnimationImmediately(eventParameter);
                        EventParameter eventParameterM = new EventParameter();
                        eventParameterM.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character_Matrix, anime);
                        dataContext.AnimationHandler_Character_Matrix.UpdateAnimationImmediately(eventParameterM);
                    }
                }
                else if (dataContext.isWalkAround && SupportedModeHelper.isSupport_WalkAroundInteractive)
                {
                    Point mousePosition = DpiHelper.MousePosition(MainWindowViewModel.currentScreen.mDpiScale);
                    EventParameter eventParameter = new EventParameter();
                    AnimationTag_Action actionTag = dataContext.AnimationHandler_Character.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action;
                    double cWindowCenterX = Left + Width / 2;
                    // These split the window into vertical thirds. With Top 100 and Height 300 the
                    // bands meet at 200 and 300, and the middle band is 200 to 300.
                    double cWindowCenterYHalfTop = Top + Height / 3;
                    double cWindowCenterYHalfBottom = Top + Height * 2 / 3;
                    AnimationTag_Action anime = AnimationTag_Action.none;
                    Logger.WriteLog(LogType.INFO_LOG, "Current Animation : {0}", actionTag.ToString());
                    if (actionTag == AnimationTag_Action.WalkAround_Left || actionTag == AnimationTag_Action.WalkAround_Left_Run)
                    {

                        if (cWindowCenterX < mousePosition.X)
                        {
                            if (mousePosition.Y > cWindowCenterYHalfTop && mousePosition.Y < cWindowCenterYHalfBottom)
                            {
                            }
                            else if (mousePosition.Y < cWindowCenterYHalfTop)
                            {
                            }
                            else if (mousePosition.Y > cWindowCenterYHalfBottom)
                            {
                            }
                        }
                        else
                        {
                            if (mousePosition.Y > cWindowCenterYHalfTop && mousePosition.Y < cWindowCenterYHalfBottom)
                            {
                            }
                            else if (mousePosition.Y < cWindowCenterYHalfTop && mousePosition.Y > cWindowCenterYHalfBottom)
                            {
                            }
                            else if (mousePosition.Y > cWindowCenterYHalfBottom)
                            {
                            }
                        }
                    }
                    else if (actionTag == AnimationTag_Action.WalkAround_Right || actionTag == AnimationTag_Action.WalkAround_Right_Run)
                    {
                        if (cWindowCenterX > mousePosition.X)
                        {
                            if (mousePosition.Y > cWindowCenterYHalfTop && mousePosition.Y < cWindowCenterYHalfBottom)
                            {
                            }
                            else if (mousePosition.Y < cWindowCenterYHalfTop)
                            {
                            }
                            else if (mousePosition.Y > cWindowCenterYHalfBottom)
                            {
                            }
                        }
                        else
                        {
                            if (mousePosition.Y > cWindowCenterYHalfTop && mousePosition.Y < cWindowCenterYHalfBottom)
                            {
                            }
                            else if (mousePosition.Y < cWindowCenterYHalfTop && mousePosition.Y > cWindowCenterYHalfBottom)
                            {
                            }
                            else if (mousePosition.Y > cWindowCenterYHalfBottom)
                            {
                            }
                        }
                    }

                    // An animation is pushed only when a branch chose one; with anime still none,
                    // nothing changes.
                    if (anime != AnimationTag_Action.none)
                    {
                        eventParameter.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, anime);
                        dataContext.AnimationHandler_Character.UpdateAnimationImmediately(eventParameter);
                        EventParameter eventParameterM = new EventParameter();
                        eventParameterM.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character_Matrix, anime);
                        dataContext.AnimationHandler_Character_Matrix.UpdateAnimationImmediately(eventParameterM);

                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                // A cursor other than the arrow, such as a hammer, is restored after a 500 ms
                // delay once the mouse leaves.
                if (Cursor != Cursors.Arrow)
                {
                    CursorHelper.Cursor_DelayRecovery(null, this, 500);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        #endregion

        #region 右鍵選單展開時  讓選單項目 勾選  和當前狀態符合
        /// <summary>
        /// 右鍵選單 System status 的上層 開啟時
        /// </summary>
        private void Menu_SystemStatus_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each submenu item is mapped to a system-info type by the same substring rules as
                // MenuClick. Items that match none keep their current check.
                foreach (MenuItem systemInfoMenuItem in ((MenuItem)sender).Items)
                {
                    SystemInfoHelper.SystemInfoType infoType = SystemInfoHelper.SystemInfoType.None;
                    if (systemInfoMenuItem.Name.Contains("CPU"))
                    {
                        infoType = SystemInfoHelper.SystemInfoType.CPU;
                    }
                    else if (systemInfoMenuItem.Name.Contains("Ram"))
                    {
                        infoType = SystemInfoHelper.SystemInfoType.RAM;
                    }
                    else if (systemInfoMenuItem.Name.Contains("Storage"))
                    {
                        infoType = SystemInfoHelper.SystemInfoType.DISK;
                    }
                    else if (systemInfoMenuItem.Name.Contains("Net"))
                    {
                        infoType = SystemInfoHelper.SystemInfoType.NET;
                    }
                    if (infoType != SystemInfoHelper.SystemInfoType.None)
                    {
                        // The check shows if the window is visible or saved as visible; a type
                        // without a window (closed by the user) follows its saved flag alone.
                        if (dataContext.systemInfoHandler.systemWindowList.Any(x => x.InfoType == infoType))
                        {
                            // The || short-circuits, so the saved visibility entry is read only
                            // when the window is not visible.
                            SystemStatusWindow systemStatusWindow = dataContext.systemInfoHandler.systemWindowList.FirstOrDefault(x => x.InfoType == infoType);
                            SystemInfoHelper.SystemInfowindowData systemInfowindowData = dataContext.appConfig.SystemInfowindowList.FirstOrDefault(x => x.systemInfoType == infoType);
                            if (systemStatusWindow != null)
                            {
                                systemInfoMenuItem.IsChecked = systemStatusWindow.IsVisible || systemInfowindowData.isVisible;
                            }
                            
                        }
                        else
                        {
                            systemInfoMenuItem.IsChecked = dataContext.appConfig.SystemInfowindowList.Any(x => x.systemInfoType == infoType && x.isVisible);
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        #endregion

        /// <summary>
        /// 滑桿被拉出來 隱藏對話選項
        /// </summary>
        private void ScaleSlider_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (dataContext.dialogBlockWindow != null)
                {
                    // Showing the slider blocks and closes the dialog. Hiding it re-allows
                    // dialogs, but only when a dialog object still exists.
                    if ((bool)e.NewValue)
                    {
                        dataContext.dialogBlockWindow.canShow = false;
                        dataContext.dialogBlockWindow.Close();
                        dataContext.dialogBlockWindow = null;
                    }
                    else
                    {
                        dataContext.dialogBlockWindow.canShow = true;
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// 主視窗顯示狀態改變
        /// </summary>
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // When the mascot is hidden, a visible dialog is closed and dropped; a fresh one
                // has to be created later.
                if (!(bool)e.NewValue)//主視窗隱藏
                {
                    if (dataContext.dialogBlockWindow != null && dataContext.dialogBlockWindow.IsVisible)
                    {
                        dataContext.dialogBlockWindow.Close();
                        dataContext.dialogBlockWindow = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// 透過 Toast 點擊的行為
        /// </summary>
        private void ToastNotification_OnActivated(ToastNotificationActivatedEventArgsCompat e)
        {
            try
            {
                // Toast activation may arrive off the UI thread, so opening the achievement window
                // goes through the application dispatcher, with the toast argument as the item to
                // switch to.
                Logger.WriteLog(LogType.INFO_LOG, "WasCurrentProcessToastActivated => {0}. (App is notified to open)", ToastNotificationManagerCompat.WasCurrentProcessToastActivated());
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => { OpenSubWindow("Menu_Achievement", e.Argument); }));

            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// 偵測視窗目前所在的螢幕
        /// </summary>
        public void UpdateCurrentScreen()
        {
            try
            {
                // The saved position is in device-independent units and is scaled to pixels for
                // the screen lookup: Windows_Left 500 at DpiScaleX 1.5 gives 750. Width and height
                // are passed unscaled.
                DpiScale mDpiScale = VisualTreeHelper.GetDpi(this);
                System.Drawing.Point windowPosition = new System.Drawing.Point((int)(dataContext.Windows_Left * mDpiScale.DpiScaleX), (int)(dataContext.Windows_Top * mDpiScale.DpiScaleY));
                System.Drawing.Size windowSize = new System.Drawing.Size((int)dataContext.Windows_Width, (int)dataContext.Windows_Height);
                // Screen.FromRectangle returns the display with the largest overlap, or the
                // nearest one when the rectangle touches none.
                MainWindowViewModel.currentScreen.screen = WindowsFormsScreen.FromRectangle(new Rectangle(windowPosition, windowSize));
                MainWindowViewModel.currentScreen.mDpiScale = VisualTreeHelper.GetDpi(this);
                dataContext.appConfig.mDpiScale = MainWindowViewModel.currentScreen.mDpiScale;
                Logger.log_trace($"Left : {windowPosition.X}, Top : {windowPosition.Y}, Width : {windowSize.Width}, Height : {windowSize.Height}, Screen : {MainWindowViewModel.currentScreen.screen.DeviceName}", MethodInfo.GetCurrentMethod());
                // The destructible window is moved along whenever the current screen is
                // recomputed.
                if (dataContext.destructibleWindow != null)
                {
                    dataContext.destructibleWindow.UpdateWindowLocation(MainWindowViewModel.currentScreen);
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodInfo.GetCurrentMethod());
            }
        }

        #region 多語系
        /// <summary>
        /// 載入多語系
        /// </summary>
        private void LoadMultiLanguage()
        {
            try
            {
                string CurrentCulture = MultiLanguageHelper.CurrentCulture;

                // Checks run in order and use substring tests, so the first code found anywhere in
                // the culture string wins. For example, pt-BR maps to pt_PT, and any zh culture
                // without cn or CN falls to zh-TW.
                if (CurrentCulture.Contains("cs"))
                {
                    LoadLanguageFile("cs_CZ");
                }
                else if (CurrentCulture.Contains("de"))
                {
                    LoadLanguageFile("de_DE");
                }
                else if (CurrentCulture.Contains("es"))
                {
                    LoadLanguageFile("es_ES");
                }
                else if (CurrentCulture.Contains("fi"))
                {
                    LoadLanguageFile("fi_FI");
                }
                else if (CurrentCulture.Contains("fr"))
                {
                    LoadLanguageFile("fr_FR");
                }
                else if (CurrentCulture.Contains("it"))
                {
                    LoadLanguageFile("it_IT");
                }
                else if (CurrentCulture.Contains("ja"))
                {
                    LoadLanguageFile("ja_JP");
                }
                else if (CurrentCulture.Contains("ko"))
                {
                    LoadLanguageFile("ko_KR");
                }
                else if (CurrentCulture.Contains("nb"))
                {
                    LoadLanguageFile("nb_NO");
                }
                else if (CurrentCulture.Contains("nl"))
                {
                    LoadLanguageFile("nl_NL");
                }
                else if (CurrentCulture.Contains("pt"))
                {
                    LoadLanguageFile("pt_PT");
                }
                else if (CurrentCulture.Contains("ru"))
                {
                    LoadLanguageFile("ru_RU");
                }
                else if (CurrentCulture.Contains("sv"))
                {
                    LoadLanguageFile("sv_KE");
                }
                else if (CurrentCulture.Contains("tr"))
                {
                    LoadLanguageFile("tr_TR");
                }
                else if (CurrentCulture.Contains("zh") || CurrentCulture.Contains("ZH"))
                {
                    if (CurrentCulture.Contains("cn") || CurrentCulture.Contains("CN"))
                    {
                        LoadLanguageFile("zh-CN");
                    }
                    else
                    {
                        LoadLanguageFile("zh-TW");
                    }
                }
                else
                {
                    LoadLanguageFile("en");
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodInfo.GetCurrentMethod());
                // Only the English strings ship: a language without its file falls back to them.
                LoadLanguageFile("en");
            }



        }
        /// <summary>
        /// 多語系語言切換
        /// </summary>
        /// <param name="languageCode"></param>
        internal void LoadLanguageFile(string languageCode)
        {
            // An empty or null code leaves the current strings in place.
            if (!string.IsNullOrEmpty(languageCode))
            {
                List<ResourceDictionary> languageDictionarys = new List<ResourceDictionary>();
                // 先尋找系統中的語言檔
                foreach (ResourceDictionary item in Application.Current.Resources.MergedDictionaries)
                {
                    // Dictionaries whose source contains "/Strings." count as language files. They
                    // are collected first and removed afterwards, because removing inside the loop
                    // over MergedDictionaries would change the collection while it is enumerated.
                    if (item.Source.ToString().Contains("/Strings."))
                    {
                        languageDictionarys.Add(item);
                    }
                }
                // 刪除Resource中的語言檔
                foreach (ResourceDictionary languageDictionary in languageDictionarys)
                {
                    // Old language dictionaries are removed before the new one is added, so
                    // lookups by key resolve only to the chosen language.
                    Application.Current.Resources.MergedDictionaries.Remove(languageDictionary);
                }
                //產生新的檔名
                ResourceDictionary resourceDictionary = new ResourceDictionary()
                {
                    Source = new Uri("/Strings/Strings." + languageCode + ".xaml", UriKind.Relative)
                };
                //将语言资源添加到程序的资源中
                Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);

            }
        }
        #endregion

        /// <summary>
        /// 輸出密技按鍵數量
        /// </summary>
        public void SecretKeyCount(int MaxCount, int CurrentCount, bool isOpen = false)
        {
            try
            {
                // Opening shows the counter with the maximum and current count. Closing only
                // collapses the grid and logs the last counts.
                if (isOpen)
                {
                    SecretKeyGrid.Visibility = Visibility.Visible;
                    TextBlockMax.Text = string.Format("Max : {0}", MaxCount.ToString());
                    TextBlockCount.Text = CurrentCount.ToString();
                }
                else
                {
                    Logger.log_trace(string.Format("Close SecretKeyGrid, Count:{0}, Max:{1}", CurrentCount, MaxCount), MethodInfo.GetCurrentMethod());
                    SecretKeyGrid.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodInfo.GetCurrentMethod());
            }

        }
        /// <summary>
        /// 縮小主視窗函式
        /// </summary>
        public bool SetWindowMinimize()
        {
            try
            {
                // Toggles between hidden and shown rather than a real minimize. Hiding also drops
                // the dialog and stands the mascot up if it was walking around.
                if (this.IsVisible)
                {
                    this.Hide();
                    dataContext.isHide = true;
                    if (dataContext.dialogBlockWindow != null)
                    {
                        dataContext.dialogBlockWindow.Close();
                        dataContext.dialogBlockWindow = null;
                    }
                    if (dataContext.isWalkAround
                        && dataContext.AnimationLibraryHandler.CurrentAnimationType == AnimationTag_CurrentPosture.WalkAround)
                    {
                        Logger.WriteLog(LogType.INFO_LOG, "Stop walk around. (Set to stand)");
                        dataContext.ChangeCurrentAnimationType(AnimationTag_CurrentPosture.Stand);
                    }
                }
                else
                {
                    this.Show();
                    this.Focus();
                    dataContext.isHide = false;
                }

            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodInfo.GetCurrentMethod());
                // False is returned only when an exception was logged; both toggle directions
                // otherwise return true.
                return false;
            }
            return true;
        }
        /// <summary>
        /// 切換Mascot顯示狀態
        /// </summary>
        /// <param name="windowStatus">狀態資訊</param>
        /// <param name="revert">強制還原此狀態(隱藏mascot時,需關閉simple mode時)</param>
        /// <returns></returns>
        public WindowStatus ShowHideMainWindow(WindowStatus windowStatus, bool revert)
        {
            // Accepts a snapshot from an earlier call, so a saved state can be passed straight
            // back to restore it.
            return ShowHideMainWindow(windowStatus.IsVisible, windowStatus.IsSimpleMode, revert);
        }
        /// <summary>
        /// 切換Mascot顯示狀態
        /// </summary>
        /// <param name="showMainWindow">主視窗顯示否</param>
        /// <param name="setToSimpleMode">simple mode</param>
        /// <param name="revert">強制還原此狀態(隱藏mascot時,需關閉simple mode時)</param>
        /// <returns></returns>
        public WindowStatus ShowHideMainWindow(bool showMainWindow, bool setToSimpleMode, bool revert)
        {
            // The state before any change is captured here and returned, so the caller can restore
            // it later.
            WindowStatus windowStatus = new WindowStatus() { IsSimpleMode = dataContext.isSimpleMode, IsVisible = this.IsVisible };
            // With revert, the request can only turn simple mode off or show the window. For
            // example, with the window visible and simple mode off, a call asking for hidden and
            // simple becomes shown and off, so nothing changes.
            if (revert)
            {
                if (setToSimpleMode && windowStatus.IsSimpleMode == false)
                {
                    setToSimpleMode = false;
                }
                if (!showMainWindow && windowStatus.IsVisible == true)
                {
                    showMainWindow = true;
                }
            }

            // Each part changes only when it differs from the current state. SetWindowMinimize
            // toggles visibility, which is why it runs only when the state must actually change.
            if (windowStatus.IsSimpleMode != setToSimpleMode)
            {
                dataContext.SimpleModeOnOff(setToSimpleMode, true, false);
            }
            if (windowStatus.IsVisible != showMainWindow)
            {
                SetWindowMinimize();
            }
            return windowStatus;
        }

        /// <summary>
        /// 設定Supported Mode Helper (FirstLoad)
        /// </summary>
        private async Task SettingApplyEffect()
        {
            try
            {
                var service = RegistryHelper.Get(@"SOFTWARE\WOW6432Node\BRIVERIA\AsRogAuraService", RegistryHive.LocalMachine, "Version");
                // The version string is compared part by part, so "3.10.0" is above "3.04.23". A
                // missing value returns before the socket client starts. A value that is not a
                // version throws and is logged.
                if (service != null && new Version((string)service) >= new Version("3.04.23"))
                {
                    // Both the view model and the matrix handler get the flag, since each checks
                    // it on its own.
                    dataContext.isLSVersion = true;
                    dataContext.AnimationHandler_Character_Matrix.isLSVersion = true;
                    Logger.log_trace("Lighting Service Version is greater than 3.04.23", MethodInfo.GetCurrentMethod());
                }
                else
                {
                    return;
                }

                // The socket start and the connect subscription run on a worker thread, and the
                // constructor does not wait for them.
                await Task.Run(() =>
                {
                    socketClient.Start();
                    socketClient.AcConnected += AcIsConnected;
                });
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodInfo.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Runs when the socket connects. On a worker thread it waits for both the config and the
        /// socket's two status values before applying the initial effect.
        /// </summary>
        private void AcIsConnected(object sender, EventArgs e)
        {
            Logger.WriteLog(LogType.INFO_LOG, "AC Connect Success, Initial Apply Effect");
            _ = Task.Run(() =>
            {
                // SpinUntil waits up to 2000 ms for the loaded config and both values to be
                // non-null. A timeout is logged as a warning, but the initial effect is applied in
                // either case.
                Logger.WriteLog(SpinWait.SpinUntil(() => { return configLoaded == true && socketClient.FwSupport != null && socketClient.FwStatus != null; }, 2000) != true ? LogType.WARNING_LOG : LogType.INFO_LOG,
                    "Config Loaded: {0}, FW Support: {1}, FW Status: {2}", configLoaded, socketClient.FwSupport, socketClient.FwStatus);
                dataContext.initialApplyEffect();
            });
        }

        /// <summary>
        /// 更新conversation視窗位置
        /// </summary>
        public void UpdateDialogBlockWindowLocation(double scale = 0)
        {
            try
            {
                // The offset is always zero here, so the dialog sits flush against the window
                // edge.
                double offsetX = (0 * dataContext.Scale);
                if (dataContext.dialogBlockWindow != null)
                {
                    double dialogRight = this.Left + this.Width + offsetX + dataContext.dialogBlockWindow.Width;
                    double dialogTop = this.Top + (this.Height / 2) - dataContext.dialogBlockWindow.Height;
                    Rect currentSreenRect = DpiHelper.GetScreenRectFromScreenInfo(MainWindowViewModel.currentScreen);
                    // The dialog goes to the right of the mascot when its right edge stays inside
                    // the screen, otherwise to the left. With Left 1700, Width 200 and a 300-wide
                    // dialog on a 1920-wide screen at X 0, the right edge would be 2200, so Left
                    // becomes 1400.
                    if (dialogRight < currentSreenRect.X + currentSreenRect.Width)
                    {
                        dataContext.dialogBlockWindow.Left = this.Left + this.Width + offsetX;
                    }
                    else
                    {
                        dataContext.dialogBlockWindow.Left = this.Left - dataContext.dialogBlockWindow.Width - offsetX;
                    }
                    // The dialog's bottom lines up with the mascot's vertical middle, clamped to
                    // the screen top. With Top 50, Height 200 and a 180-high dialog, the top would
                    // be -30, so it is set to the screen's Y.
                    if (dialogTop > currentSreenRect.Y)
                    {
                        dataContext.dialogBlockWindow.Top = this.Top + (this.Height / 2) - dataContext.dialogBlockWindow.Height;
                    }
                    else
                    {
                        dataContext.dialogBlockWindow.Top = currentSreenRect.Y;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodInfo.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Turns a slider percent into a scale factor (150 gives 1.5) and stores it in the config.
        /// It then updates the max window size and, in simple mode, the simple-mode UI.
        /// </summary>
        private void DragtoChangeScale(double scale)
        {
            try
            {
                double newScale = scale / 100;
                dataContext.appConfig.appScale = newScale;
                MainWindowViewModel.MainWindowViewModelHelper.UpdateWindowMaxSize(newScale);
                if (dataContext.isSimpleMode)
                {
                    MainWindowViewModel.MainWindowViewModelHelper.SimpleModeUI();
                }
                // The dialog is hidden and rescaled before it is repositioned, so it never shows
                // at the old size in the new place.
                if (dataContext.dialogBlockWindow != null)
                {
                    dataContext.dialogBlockWindow.Hide();
                    dataContext.dialogBlockWindow.UpdateScale(newScale);
                }
                UpdateDialogBlockWindowLocation(newScale);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        #region OpenSubWindow
        /// <summary>
        /// 開啟指定選單視窗
        /// </summary>
        /// <param name="windowKey">選單key名</param>
        /// <param name="parameters">功能參數(視窗各自所需功能參數)</param>
        /// <returns></returns>
        public bool OpenSubWindow(string windowKey, string parameters = "")
        {
            // Only the achievement key is handled; any other key returns false. The result is true
            // only when ShowAndSwitchToItem was called.
            bool isSwitchPage = false;
            try
            {
                switch (windowKey)
                {
                    case "Menu_Achievement":
                        // The achievement window is kept in a static field on its helper and
                        // reused. A visible window is switched again only when a target item is
                        // given; otherwise nothing happens.
                        if (AchievementHelper.achievementWindow == null)
                        {
                            AchievementHelper.achievementWindow = new AchievementWindow(this);
                            AchievementHelper.achievementWindow.Owner = this;
                        }
                        if (!AchievementHelper.achievementWindow.IsVisible)
                        {
                            AchievementHelper.achievementWindow.ShowAndSwitchToItem(parameters);
                            isSwitchPage = true;
                        }
                        else if (!string.IsNullOrEmpty(parameters))
                        {
                            AchievementHelper.achievementWindow.ShowAndSwitchToItem(parameters);
                            isSwitchPage = true;
                        }

                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return isSwitchPage;
        }
        #endregion
        #region 滑鼠點擊主視窗
        /// <summary>
        /// Any mouse-down first queues an alarm animation. Left starts a drag, right opens the
        /// context menu when allowed.
        /// </summary>
        private void RenviLix_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.Focus();       //右鍵選單PopUp 之後 無法馬上關閉的問題
                dataContext.AnimationHandler_Character.SetNextAnimation(AppInfo.AnimationLevel_3, AnimationTag_Action.Alarm);
                if (e.ChangedButton == MouseButton.Left)
                {
                    AnimationTag_Action actionTag = dataContext.AnimationHandler_Character.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action;
                    if (actionTag == AnimationTag_Action.WAM_OMNIAppear || actionTag == AnimationTag_Action.WAM_OMNIMissHit)
                    {
                        double cursorScale = CursorHelper.MascotScaleConverter(dataContext.Scale);
                        Cursor = CursorHelper.CreateCursor(CursorHelper.GetCursorImage("Hammer_Hit", cursorScale), (int)(CursorHelper.hammer_Offset_X * cursorScale), (int)(CursorHelper.hammer_Offset_Y * cursorScale));
                    }
                    // The start position is saved before dragging, so both this handler and
                    // Window_MouseUp can tell a drag from a click.
                    PositionBeforeMoved = new Point(Left, Top);
                    if (dataContext.isWalkAround
                        && dataContext.AnimationLibraryHandler.CurrentAnimationType == AnimationTag_CurrentPosture.WalkAround)
                    {
                        Logger.WriteLog(LogType.INFO_LOG, "Stop walk around");
                        dataContext.ChangeCurrentAnimationType(AnimationTag_CurrentPosture.Stand);
                    }
                    // DragMove blocks until the button is released, so isHold is true exactly for
                    // the length of the drag.
                    isHold = true;
                    DragMove();
                    isHold = false;
                    Point posionAfterMoved = new Point(Left, Top);
                    // The screen and DPI are recomputed only when the window actually moved, which
                    // may be onto another display.
                    if (PositionBeforeMoved != posionAfterMoved)
                    {
                        Logger.WriteLog(LogType.INFO_LOG, "Window moved from : {0} to {1}", PositionBeforeMoved, posionAfterMoved);
                        UpdateCurrentScreen();


                    }
                }
                else if (e.ChangedButton == MouseButton.Right)
                {
                    // The menu opens only when no double click or simple-mode info work is under
                    // way and lastMouseUpTask is null or finished. The status test covers
                    // RanToCompletion, Canceled and Faulted.
                    if (!dataContext.isMouseDoubleClicking && !dataContext.isProcessing_SimpleMode_Info
                        && (lastMouseUpTask == null || lastMouseUpTask.Status >= TaskStatus.RanToCompletion))
                    {
                        if (RightClickMenu == null)
                        {
                            RightClickMenu = (ContextMenu)this.FindResource("NotifyIconMenu");
                        }
                        // The FindTX item is removed before the menu opens from the window;
                        // removal changes the shared menu instance.
                        NotifyIconHelper.RemoveContextMenuItem(RightClickMenu, "FindTX");
                        RightClickMenu.IsOpen = true;
                    }
                    else
                    {
                        Logger.WriteLog(LogType.INFO_LOG, "isMouseDoubleClicking : {0}, isProcessing_SimpleMode_Info : {1}, lastMouseUpTask status : {2}",
                            dataContext.isMouseDoubleClicking, dataContext.isProcessing_SimpleMode_Info, lastMouseUpTask == null ? "null" : lastMouseUpTask.Status.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        #endregion




        #region Simple and Normal Mode 雙擊Mascot action

        /// <summary>
        /// A left double click toggles simple mode and stores the new state in the config. Leaving
        /// simple mode also turns off the simple-mode system info and its notifications.
        /// </summary>
        private void Layer_Character_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Marking the event handled keeps it from bubbling to other double-click handlers.
                e.Handled = true;
                if (e.ChangedButton == MouseButton.Left)
                {
                    Logger.WriteLog(LogType.INFO_LOG, "Double Click Left");

                    //simpleMode
                    if (dataContext.isSimpleMode)
                    {
                        dataContext.SimpleModeOnOff(false, true, true);
                        dataContext.isShowSimpleModeSystemInfo = false;
                        dataContext.systemInfoHandler.isSendNotify = false;
                        dataContext.appConfig.isSimpleMode = false;
                    }
                    //NormalMode
                    else
                    {
                        dataContext.SimpleModeOnOff(true, true, true);
                        dataContext.appConfig.isSimpleMode = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }


        /// <summary>
        /// Records where the press landed on the character grid, for the left-click interaction on
        /// release.
        /// </summary>
        private void Character_DataTemplate_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                LeftClickPosition = e.GetPosition(sender as Grid);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void Character_DataTemplate_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The position is taken on release only while still at (0,0), so a press recorded
                // on button down is kept. A press exactly at (0,0) also looks unset.
                if (LeftClickPosition == new Point(0, 0))
                {
                    LeftClickPosition = e.GetPosition(sender as Grid);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        #endregion

        /// <summary>
        /// On a left release, a hammer cursor is reset and restored later. A release with no
        /// movement counts as a click; a drag is only logged.
        /// </summary>
        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    AnimationTag_Action actionTag = dataContext.AnimationHandler_Character.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action;
                    // During these actions the cursor becomes the default hammer and is reset to
                    // it after 500 ms.
                    if (actionTag == AnimationTag_Action.WAM_OMNIAppear || actionTag == AnimationTag_Action.WAM_OMNIMissHit || actionTag == AnimationTag_Action.WAM_OMNIHit)
                    {
                        double cursorScale = CursorHelper.MascotScaleConverter(dataContext.Scale);
                        Cursor cs = CursorHelper.CreateCursor(CursorHelper.GetCursorImage("Hammer_Default", cursorScale), (int)(CursorHelper.hammer_Offset_X * cursorScale), (int)(CursorHelper.hammer_Offset_Y * cursorScale));
                        Cursor = cs;
                        CursorHelper.Cursor_DelayRecovery(cs, this, 500);
                    }
                    if (PositionBeforeMoved == new Point(Left, Top))
                    {

                        // In simple mode a click starts a task that waits one system double-click
                        // interval; until it ends, the right-click menu stays closed. In normal
                        // mode the click goes straight to the view model with the recorded
                        // position.
                        if (dataContext.isSimpleMode)
                        {
                            if (!dataContext.isProcessing_SimpleMode_Info)
                            {
                                if (!dataContext.isMouseDoubleClicking)
                                {
                                    lastMouseUpTask = null;
                                    lastMouseUpTask = Task.Run(async () =>
                                    {
                                        await Task.Delay((int)WinApiHelper.GetDoubleClickTime());
                                        if (!dataContext.isProcessing_SimpleMode_Info && !dataContext.isMouseDoubleClicking)
                                        {
                                        }
                                    });
                                }
                            }
                        }
                        else
                        {
                            dataContext.Layer_Character_MouseLeftInteractive(LeftClickPosition);
                        }
                    }
                    else
                    {
                        Logger.WriteLog(LogType.INFO_LOG, "Position moved. Point : {0}", PositionBeforeMoved);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void AlarmIconGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// 將遠離的Mascot抓回來
        /// </summary>
        private void FindMascot()
        {
            try
            {
                // Brings the mascot back under the cursor. The mouse position is in device pixels
                // and is divided by the DPI scale of the screen recorded before the move.
                MainWindowViewModel.MainWindowViewModelHelper.WriteWindowInfo(false);
                SetAppToForeground();
                System.Drawing.Point mousePos = System.Windows.Forms.Control.MousePosition;
                double dpiX = MainWindowViewModel.currentScreen.mDpiScale.DpiScaleX;
                double dpiY = MainWindowViewModel.currentScreen.mDpiScale.DpiScaleY;
                // This centres the window horizontally on the cursor and puts its bottom edge at
                // the cursor. At a DPI scale of 1.5 the cursor (1920, 1080) becomes (1280, 720),
                // so Left is 1280 minus half the width and Top is 720 minus the height.
                Left = mousePos.X / dpiX - dataContext.Windows_Width / 2;
                Top = mousePos.Y / dpiY - dataContext.Windows_Height;
                UpdateCurrentScreen();
                // Simple mode is turned off, and a hidden window is shown through the visibility
                // toggle.
                if (dataContext.isSimpleMode)
                {
                    dataContext.SimpleModeOnOff(false, true, false);
                }
                if (!this.IsVisible)
                {
                    SetWindowMinimize();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// 將Mascot顯示在Foreground
        /// </summary>
        public void SetAppToForeground()
        {
            try
            {
                // The flag is set on and at once back off only when the config does not ask for
                // topmost; a topmost-configured window is left as it is.
                if (dataContext.appConfig.isTopMost == false)
                {
                    dataContext.isTopmost = true;
                    dataContext.isTopmost = false;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Updates the compact reading only in simple mode with its system info shown, and only for
        /// CPU values that are doubles; other types are ignored.
        /// </summary>
        public void UpdateSystemInfo_Min(object sender, SystemInfoHandler.SystemInfoNotifyEventArgs e)
        {
            try
            {
                if (dataContext.isSimpleMode && dataContext.isShowSimpleModeSystemInfo)
                {
                    switch (e.InfoType)
                    {
                        case SystemInfoHelper.SystemInfoType.CPU:
                            if (e.Value.GetType() == typeof(double))
                            {
                                // The event may come from another thread, so the text is rebuilt
                                // on the application dispatcher.
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                                {
                                    SystemInfo_Min_Text.Text = "";
                                    int fontSize = 20;
                                    // The number is rounded with F0, and values of 100 or more use
                                    // a smaller size. For example, 99.6 prints as "100" at size
                                    // 20, since the check uses the unrounded value, while 100
                                    // prints at size 16.
                                    if ((double)e.Value >= 100)
                                    {
                                        fontSize = 16;
                                    }
                                    SystemInfo_Min_Text.Inlines.Add(new Run(((double)e.Value).ToString("F0")) { FontSize = fontSize, FontWeight = FontWeights.Bold });
                                    SystemInfo_Min_Text.Inlines.Add(new Run("%") { FontSize = 10 });
                                }));
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Maps each named menu item to a mascot action, always with 0 as the second argument. An
        /// unknown name writes to the console and does nothing else.
        /// </summary>
        private void ContextMenuMouseDown(object sender, EventArgs e)
        {
            try
            {
                MenuItem menu = sender as MenuItem;

                switch (menu.Name)
                {
                    case "brick":
                        dataContext.ContextMenuAction(AnimationTag_Action.Brick, 0);
                        break;
                    case "sit":
                        dataContext.ContextMenuAction(AnimationTag_Action.Sit, 0);
                        break;
                    case "stand2":
                        dataContext.ContextMenuAction(AnimationTag_Action.Stand_2, 0);
                        break;
                    case "dance":
                        dataContext.ContextMenuAction(AnimationTag_Action.Dance, 0);
                        break;
                    case "sprayPaint":
                        dataContext.ContextMenuAction(AnimationTag_Action.SprayPaint, 0);
                        break;
                    case "fullPower":
                        dataContext.ContextMenuAction(AnimationTag_Action.FullPower, 0);
                        break;
                    case "lowPower":
                        dataContext.ContextMenuAction(AnimationTag_Action.LowPower, 0);
                        break;
                    case "charging":
                        dataContext.ContextMenuAction(AnimationTag_Action.Charging, 0);
                        break;
                    default:
                        Console.WriteLine("Default case");
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodInfo.GetCurrentMethod());
            }
        }

        #region WalkAround
        /// <summary>
        /// Switches walk-around on or off by changing posture, random-animation interval and
        /// movement together.
        /// </summary>
        public void SetWalkAroundOnOff(bool isStartWalk)
        {
            try
            {
                if (isStartWalk)
                {
                    dataContext.AnimationHandler_Character.AnimationLibraryHandler.ChangeCurrentAnimationType(AnimationTag_CurrentPosture.WalkAround);
                    dataContext.randomAnimationHelper.UpdateChangeAnimationInterval(dataContext.randomAnimationHelper.changeAnimationInterval_WalkAround);
                    dataContext.moveHelper.StartMove(WindowHelper.WindowPosition.Inside, MoveHelper.MoveType.WalkAround);
                }
                else
                {
                    // Movement stops before the posture changes to stand. If the current action is
                    // one of the walk-around actions, the next animation is cleared with none.
                    dataContext.moveHelper.StopMove();
                    dataContext.AnimationHandler_Character.AnimationLibraryHandler.ChangeCurrentAnimationType(AnimationTag_CurrentPosture.Stand);
                    dataContext.randomAnimationHelper.UpdateChangeAnimationInterval(dataContext.randomAnimationHelper.changeAnimationInterval_Default);
                    AnimationTag_Action actionTag = dataContext.AnimationHandler_Character.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action;

                    if (dataContext.moveHelper.WalkAroundList.Contains(actionTag))
                    {
                        dataContext.AnimationHandler_Character.SetNextAnimation(0, AnimationTag_Action.none);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        #endregion

        #region Update
        /// <summary>
        /// 当存在可用更新时触发
        /// </summary>
        /// <param name="packages">可用的更新包</param>
        private void AvailableUpdatePackages(List<Package> packages)
        {
            try
            {
                Logger.WriteLog(LogType.INFO_LOG, "Available Update Packages: [{0}]", string.Join(", ", packages.ToArray()));
                // Update results are shown in one of two ways: an empty list means up to date,
                // shown in a message box through the dispatcher, while any packages trigger a 3000
                // ms tray balloon.
                if (packages.Count == 0)
                {
                    // 当目前为最新版本时，提示用户
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        MessageBox.Show(this, this.FindResource("String_ManualUpdate_UpToDate").ToString(), this.FindResource("String_ManualUpdate_DialogTitle").ToString());
                    }));
                }
                else
                {
                    // 当有可用更新时，提示用户
                    string title = this.FindResource("String_ManualUpdate_ToastTitle").ToString();
                    string message = this.FindResource("String_ManualUpdate_ToastMessage").ToString();
                    int timeout = 3000;
                    System.Windows.Forms.ToolTipIcon tooltipIcon = System.Windows.Forms.ToolTipIcon.None;
                    myNotifyIconHelper.nIcon.ShowBalloonTip(timeout, title, message, tooltipIcon);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// 当进度改变时触发
        /// </summary>
        /// <param name="progress">当前进度</param>
        private void DownloadProgressChanged(uint progress)
        {
            try
            {
                // Progress is logged only on multiples of 10, but the tray text changes on every
                // call.
                if (progress % 10 == 0)
                {
                    Logger.WriteLog(LogType.INFO_LOG, "Download Progress Changed: {0}%", progress);
                }

                // At 100 the tray text goes back to the app name; below that it shows the updating
                // string followed by the percent.
                if (progress == 100)
                {
                    // 就绪时，显示软件名
                    myNotifyIconHelper.nIcon.Text = this.FindResource("String_Appname").ToString();
                }
                else
                {
                    // 更新中，显示更新进度
                    myNotifyIconHelper.nIcon.Text = this.FindResource("String_ManualUpdate_Updating").ToString() + $"{progress}%";
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// 在调用 <see cref="ManualUpdateHelper.Install(string)"/> 之前触发
        /// </summary>
        private void BeforePackageUpdating()
        {
            // Only logs that installation is about to start.
            Logger.WriteLog(LogType.INFO_LOG, "Ready To Invoke Update Packages");
        }
        #endregion
    }
}
