/*
 * Runs a small always-available WPF window with four quick-swap slots, each showing a looping
 * preview of a character action taken from appConfig.FastSwapInfowindowData.DisplayPetActionList
 * and tied by position to one AnimationHandler_FastSwap. The constructor must run in order: the
 * view model is read from the main window, AnimationInit builds the four handlers on a shared
 * AnimationHelper, and FastSwapRecInit then loads each slot's representative frame. Clicking a
 * slot, or pressing 1 to 4, sends that slot's action to the main view model's ContextMenuAction,
 * while the edit button opens a FastSwapDialog placed beside the slot. Slot numbers come from the
 * last character of XAML element names, so slot N always maps to list index N - 1.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenviLix
{
    /// <summary>
    /// FastSwapWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class FastSwapWindow : Window, System.ComponentModel.INotifyPropertyChanged
    {
        //メインウィンドウのメンバを取得
        public MainWindow mainWindow;
        /// <summary>
        /// Read from the main window's DataContext in the constructor; every animation and action
        /// call in this class reads appConfig through it.
        /// </summary>
        public MainWindowViewModel mainWindowViewModel;

        /// <summary>
        /// Button of the slot most recently clicked or hovered.
        /// </summary>
        public Button recent_settingkey;
        public FastSwapDialog fastSwapDialog;
        /// <summary>
        /// One-based slot number parsed from a button name, for example 3 from "FastSwapSetting3",
        /// used as index Keynum - 1.
        /// </summary>
        public int Keynum;
        public AnimationHelper AnimationLibraryHandler;
        /// <summary>
        /// Exactly four handlers, index 0 to 3, matching slots 1 to 4 and the first four
        /// DisplayPetActionList entries.
        /// </summary>
        public List<AnimationHandler_FastSwap> AnimationHandlerList_FS { set; get; }


        /// <summary>
        /// Slot whose edit dialog was last opened, or -1 when none is recorded;
        /// FastSwapSetting_Edit_Click uses it to toggle.
        /// </summary>
        public int previousKeynum = -1;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FastSwapWindow(MainWindow main_window)
        {
            // Any exception is only logged, so a failure in one step leaves the later steps undone
            // and the window partly set up.
            try
            {
                InitializeComponent();

                this.mainWindow = main_window;
                this.fastSwapDialog = new FastSwapDialog(this.mainWindow, this);
                // Must be assigned before AnimationInit, which passes the view model to
                // AnimationHelper, and before FastSwapRecInit, which reads appConfig from it.
                this.mainWindowViewModel = (MainWindowViewModel)main_window.DataContext;

                AnimationInit();
                // Set once AnimationInit has filled AnimationHandlerList_FS, which raises no
                // change, so the slot previews bind to the filled list.
                DataContext = this;
                FastSwapRecInit();


                //言語欄OFF
                InputMethod.SetIsInputMethodEnabled(this, false);
                InputMethod.SetPreferredImeState(this, InputMethodState.Off);

            }
            catch (Exception e)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
        }


        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// An empty name, the default, tells WPF bindings that all properties of this object may
        /// have changed.
        /// </summary>
        private void OnPropertyChanged(string propertyName = "")
        {
            if (this.PropertyChanged != null)
            {
                var args = new System.ComponentModel.PropertyChangedEventArgs(propertyName);
                this.PropertyChanged(this, args);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// アニメーション初期化
        /// </summary>
        public void AnimationInit()
        {
            try
            {
                // All four slot handlers share this one helper and its single "Character" queue,
                // which is added before Init_Animation runs.
                AnimationLibraryHandler = new AnimationHelper(mainWindowViewModel);
                AnimationLibraryHandler.AnimationQueue.Add("Character", new List<Animation_CombinedData>());
                AnimationHandlerList_FS = new List<AnimationHandler_FastSwap>()
                {
                    new AnimationHandler_FastSwap(AnimationLayer.Character, AnimationLibraryHandler),
                    new AnimationHandler_FastSwap(AnimationLayer.Character, AnimationLibraryHandler),
                    new AnimationHandler_FastSwap(AnimationLayer.Character, AnimationLibraryHandler),
                    new AnimationHandler_FastSwap(AnimationLayer.Character, AnimationLibraryHandler),
                };

                AnimationLibraryHandler.Init_Animation(AppInfo.BaseDir);
            }
            catch (Exception e)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
        }

        /// <summary>
        /// ファストスワップウィンドウの待機アニメーションを選択されているアニメーションで初期化して再生
        /// </summary>
        public void FastSwapRecInit()
        {
            try
            {
                // Assumes DisplayPetActionList has at least four entries; with fewer, the
                // exception leaves the loop, so the remaining slots get no preview.
                for (int i = 0; i < 4; i++)
                {
                    AnimationHandlerList_FS[i].isDisplayDelegateFrame = true;

                    var param = new EventParameter()
                    {

                        AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, mainWindowViewModel.appConfig.FastSwapInfowindowData.DisplayPetActionList[i].action, 0),
                        DelegatedSelectedIndex = mainWindowViewModel.appConfig.FastSwapInfowindowData.DisplayPetActionList[i].animation_represent
                    };

                    // Plays nothing yet: the slot only shows the frame chosen by
                    // animation_represent until hovered or clicked.
                    AnimationHandlerList_FS[i].UpdateAnimationImmediately(param, true);
                    // Written again after the update so that, whatever that call does to the flag,
                    // the slot ends showing its representative frame.
                    AnimationHandlerList_FS[i].isDisplayDelegateFrame = true;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
        }

        /// <summary>
        /// ファストスワップ操作
        /// </summary>
        private void FastSwapSetting_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.recent_settingkey = sender as Button;
                // Takes only the last character of the name, so slots above 9 cannot be told
                // apart; a non-digit ending throws FormatException, which is logged.
                Keynum = System.Convert.ToInt32(recent_settingkey.Name.ToString().Substring(recent_settingkey.Name.ToString().Length - 1, 1));

                // The clicked slot plays its action twice in its own preview, then the same action
                // is sent to the main window's view model.
                var param = new EventParameter()
                {
                    Repeat_Count = 2,
                    AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, mainWindowViewModel.appConfig.FastSwapInfowindowData.DisplayPetActionList[Keynum - 1].action, 0),
                    DelegatedSelectedIndex = mainWindowViewModel.appConfig.FastSwapInfowindowData.DisplayPetActionList[Keynum - 1].animation_represent
                };

                // Turned off before the update so the preview plays frames instead of holding the
                // representative one.
                AnimationHandlerList_FS[Keynum - 1].isDisplayDelegateFrame = false;
                AnimationHandlerList_FS[Keynum - 1].UpdateAnimationImmediately(param, false);
                mainWindowViewModel.ContextMenuAction(mainWindowViewModel.appConfig.FastSwapInfowindowData.DisplayPetActionList[Keynum - 1].action, 2);



            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

        }

        /// <summary>
        /// ファストスワップダイアログ
        /// </summary>
        private void FastSwapSetting_Edit_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                this.recent_settingkey = sender as Button;
                Keynum = System.Convert.ToInt32(recent_settingkey.Name.ToString().Substring(recent_settingkey.Name.ToString().Length - 1, 1));
                bool isShowDialog = false;

                // Toggle: a second click on the same slot's edit button clears the record and
                // opens nothing; a click on another slot, or after a reset, opens a dialog. For
                // example clicks on 2, 2, 2 open, skip, then open again.
                if (previousKeynum == Keynum)
                {
                    previousKeynum = -1;
                }

                else
                {
                    isShowDialog = true;
                }

                if (isShowDialog == true)
                {
                    previousKeynum = Keynum;
                    // A new dialog replaces the one held in fastSwapDialog; any earlier instance
                    // is not closed here.
                    fastSwapDialog = new FastSwapDialog(this.mainWindow, this);
                    fastSwapDialog.Update_displayPetActionList();
                    // The dialog's own GetDefaultWindowPosition picks a spot near this window for
                    // the slot; SetPosition leaves the dialog where it is if that is Rect.Empty.
                    fastSwapDialog.SetPosition(fastSwapDialog.GetDefaultWindowPosition(this, Keynum, mainWindowViewModel.appConfig));
                    fastSwapDialog.Show();
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// マウスホバー開始時の動作
        /// </summary>
        private void FastSwapSetting_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                Grid recent = sender as Grid;
                // The hovered Grid's name ends with the slot digit, which finds the matching
                // "FastSwapSetting_Edit" and "FastSwapSetting" buttons inside it.
                int Keynum = System.Convert.ToInt32(recent.Name.ToString().Substring(recent.Name.ToString().Length - 1, 1));

                ((Button)recent.FindName(string.Format("{0}{1}", "FastSwapSetting_Edit", Keynum))).Visibility = Visibility.Visible;
                Button recent_settingkey = (Button)recent.FindName(string.Format("{0}{1}", "FastSwapSetting", Keynum));
                this.recent_settingkey = recent_settingkey;
                this.Keynum = System.Convert.ToInt32(recent_settingkey.Name.ToString().Substring(recent_settingkey.Name.ToString().Length - 1, 1));
                // While hovered the slot's preview loops without stopping instead of showing the
                // representative frame.
                AnimationHandlerList_FS[this.Keynum - 1].isRepeatForever = true;
                AnimationHandlerList_FS[this.Keynum - 1].isDisplayDelegateFrame = false;

            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// マウスホバー離脱時の動作
        /// </summary>
        private void FastSwapSetting_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                Grid recent = sender as Grid;
                // The local Keynum picks the edit button to hide, while the handler reset below is
                // indexed by the field this.Keynum, last set by MouseEnter, click or edit click.
                int Keynum = System.Convert.ToInt32(recent.Name.ToString().Substring(recent.Name.ToString().Length - 1, 1));
                ((Button)recent.FindName(string.Format("{0}{1}", "FastSwapSetting_Edit", Keynum))).Visibility = Visibility.Collapsed;
                AnimationHandlerList_FS[this.Keynum - 1].isDisplayDelegateFrame = true;
                AnimationHandlerList_FS[this.Keynum - 1].isRepeatForever = false;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }


        /// <summary>
        /// ImageAreaクリック時のドラッグ移動
        /// </summary>
        private void Root_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove needs the left button held, so other buttons are ignored here.
                if (e.ChangedButton == MouseButton.Left)
                    this.DragMove();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// ファストスワップキーを再生
        /// </summary>
        public void FastSwapKeySetting(int SettingKey)
        {
            try
            {
                // Called from outside with a zero-based index, unlike the click handlers, which
                // subtract one from a one-based number.
                var param = new EventParameter()
                {
                    Repeat_Count = 2,
                    AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, mainWindowViewModel.appConfig.FastSwapInfowindowData.DisplayPetActionList[SettingKey].action, 0),
                    DelegatedSelectedIndex = mainWindowViewModel.appConfig.FastSwapInfowindowData.DisplayPetActionList[SettingKey].animation_represent
                };

                AnimationHandlerList_FS[SettingKey].isDisplayDelegateFrame = false;
                // Passes true as the second argument, as FastSwapRecInit does, while
                // FastSwapSetting_Click and FastSwapVisibleChange pass false.
                AnimationHandlerList_FS[SettingKey].UpdateAnimationImmediately(param, true);
            }
            catch (Exception e)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
        }

        /// <summary>
        /// 動作変化時にアニメーションを再生
        /// </summary>
        public void FastSwapVisibleChange(DisplayPetAction displayPetAction, int SettingKey, int repeatCount)
        {
            try
            {
                // Plays the given action rather than the one stored for the slot, with a
                // caller-chosen repeat count, leaving the stored list as it is.
                var param = new EventParameter()
                {
                    Repeat_Count = repeatCount,
                    AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, displayPetAction.action, 0),
                    DelegatedSelectedIndex = displayPetAction.animation_represent
                };

                AnimationHandlerList_FS[SettingKey].isDisplayDelegateFrame = false;
                AnimationHandlerList_FS[SettingKey].UpdateAnimationImmediately(param, false);
            }
            catch (Exception e)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
        }


        /// <summary>
        /// ウィンドウの初期配置を求める（デフォルトではメインウィンドウの左・上・右・下の順に評価する）
        /// </summary>
        /// <param name="width">配置を求めるウィンドウの幅</param>
        /// <param name="height">配置を求めるウィンドウの高さ</param>
        /// <param name="appConfig">アプリケーション設定情報</param>
        /// <param name="window">位置を求める基準となるウィンドウ（デフォルトはMainWindow）</param>
        public Rect GetDefaultWindowPosition(double width, double height, AppConfig appConfig, Window window)
        {
            // Stays Rect.Empty if no candidate is on screen or an exception is caught, which
            // SetPosition treats as "do not move".
            Rect rect = Rect.Empty;
            try
            {
                Rect windowRect = new Rect(window.Left, window.Top, window.Width, window.Height);
                int padding = 5;
                // Candidates in order: left of, above, right of and below the reference window,
                // each 5 units apart. For a window at Left 100, Top 200, Width 300, Height 400 and
                // a width of 150, the first candidate starts at x = 100 - 150 - 5 = -55.
                List<Rect> positionCandidateList = new List<Rect>() {
                new Rect(windowRect.Left - width - padding, windowRect.Top, width, height),
                new Rect(windowRect.Left, windowRect.Top - height - padding, width, height),
                new Rect(windowRect.Left + windowRect.Width + padding, windowRect.Top, width, height),
                new Rect(windowRect.Left, windowRect.Top + windowRect.Height + padding, width, height) };

                // The first candidate that DpiHelper reports as on screen wins, so the order above
                // sets the priority.
                foreach (Rect winRect in positionCandidateList)
                {
                    bool isOnScreen = DpiHelper.IsOnScreen(winRect, true, appConfig.mDpiScale);
                    if (isOnScreen)
                    {
                        rect = winRect;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
            return rect;
        }

        /// <summary>
        /// ウィンドウの位置を指定の位置に変更する
        /// </summary>
        /// <param name="rect">基準位置</param>
        public void SetPosition(Rect rect)
        {
            try
            {
                // Rect.Empty means no position was found, so the window keeps its current place.
                if (rect != Rect.Empty)
                {
                    this.Top = rect.Top;
                    this.Left = rect.Left;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
        }


        //ウィンドウを閉じる
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Timers are stopped before hiding so hidden slots stop advancing frames; the
                // window is hidden, not closed, so this instance and its handlers stay alive.
                foreach (AnimationHandler_FastSwap handler in AnimationHandlerList_FS)
                {
                    handler.PlayAnimationFrameTimer.Stop();
                }
                this.Hide();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }


        /// <summary>
        /// ファストスワップウィンドウ以外の画面がクリックされたら実行
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            try
            {
                // While the edit dialog is open, focus moving to it leaves the title at full
                // opacity and keeps the toggle record; otherwise the title dims and the next edit
                // click always opens a dialog.
                if (fastSwapDialog.IsVisible == false)
                {
                    TitleBorder.Opacity = 0.7;
                    previousKeynum = -1;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// ファストスワップがクリックされたら実行
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            try
            {
                TitleBorder.Opacity = 1;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// キーが押された時の操作追加
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                KeyDownAction(e.Key);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// ホットキー押した際にアクションを再生する処理
        /// </summary>
        public void KeyDownAction(Key key)
        {
            try
            {
                // Digit keys 1 to 4 map to list indices 0 to 3 and pass 0 as the second argument,
                // where FastSwapSetting_Click passes 2; unlike a click, no preview animation is
                // played here. Other keys do nothing.
                switch (key)
                {
                    case Key.D1:
                        mainWindowViewModel.ContextMenuAction(mainWindowViewModel.appConfig.FastSwapInfowindowData.DisplayPetActionList[0].action, 0);
                        break;
                    case Key.D2:
                        mainWindowViewModel.ContextMenuAction(mainWindowViewModel.appConfig.FastSwapInfowindowData.DisplayPetActionList[1].action, 0);
                        break;
                    case Key.D3:
                        mainWindowViewModel.ContextMenuAction(mainWindowViewModel.appConfig.FastSwapInfowindowData.DisplayPetActionList[2].action, 0);
                        break;
                    case Key.D4:
                        mainWindowViewModel.ContextMenuAction(mainWindowViewModel.appConfig.FastSwapInfowindowData.DisplayPetActionList[3].action, 0);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
    }
}
