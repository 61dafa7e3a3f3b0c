/*
 * Runs a full-screen whack-a-mole mini-game in which thread-pool timers marshal every game step
 * onto the WPF dispatcher. StartGame resets the game state and starts Cursor_timer, which plays
 * the hammer-debut animation frame by frame as the mouse cursor. When those frames run out while
 * Cursor_timer_isStart is true, it starts three game timers: one spawns a normal mole every 800
 * ms, one spawns a bonus mole on selected 1600 ms ticks from a precomputed random list, and one
 * counts down the time once a second. Clicks on a mole score a hit, and a release that hit no mole
 * costs points. Once the time is up, the normal timer ends the game, records achievements, shows
 * the scoreboard and plays the hammer-leave cursor animation with Cursor_timer_isStart false,
 * which puts the arrow cursor back. Sound players are registered in batches spread across startup
 * and game start.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Threading;

namespace RenviLix {
    public partial class WhackAMole : MiniGameWindow {

        /// <summary>
        /// Lets one Elapsed handler serve both game timers: Playing_Game_Ticker tells them apart by
        /// Name, which is "Normal" or "Bonus".
        /// </summary>
        public class NamedTimer : System.Timers.Timer {
            public readonly string Name;
            public NamedTimer(double interval, string name) {
                Interval = interval;
                Name = name;
            }
        }
        #region Properties define
        /// <summary>
        /// Main-window state returned by ShowHideMainWindow when this window hides the main window;
        /// it is passed back on pause and unload to restore that window.
        /// </summary>
        MainWindow.WindowStatus windowStatus = new MainWindow.WindowStatus() { IsSimpleMode = false, IsVisible = true };
        /// <summary>
        /// Normal-mole spawner that ticks every mole_change_time ms. Its Enabled flag also tells
        /// the mouse handlers whether a game is running.
        /// </summary>
        NamedTimer playing_timer_NoUI;
        /// <summary>
        /// Bonus spawner that ticks every Bonus_change_time ms. Each tick uses one entry of
        /// bonusMoleList.
        /// </summary>
        NamedTimer playing_timer_NoUI_Bonus;
        System.Timers.Timer RemainingTime_timer;
        /// <summary>
        /// Reset on every window mouse-down and set by a successful mole hit. The mouse-up handler
        /// reads it to decide whether the click missed.
        /// </summary>
        bool isHit;
        Window current_main_window;
        private const int mole_change_time = 800;
        private const int Bonus_change_time = 1600;
        bool isMoneyTimeTriggered = false;
        AnimationHandler_WAM AnimationHandler_WAM_Matrix;
        private int SingleGameHitCounts = 0;
        /// <summary>
        /// One entry per bonus tick; a true entry spawns a bonus mole on that tick. It is rebuilt
        /// in Initialize_Game.
        /// </summary>
        private List<bool> bonusMoleList;
        /// <summary>
        /// Index of the next bonus tick. It keeps increasing past the end of the list, and ticks
        /// past the end spawn nothing.
        /// </summary>
        private int bonusMoleList_Index;
        private const int Desire_Bonus_Mole_Count = 8;
        /// <summary>
        /// Reference screen area in pixels, equal to 1280 by 720. GetMoneyTime_MoleNumber scales
        /// its count by the screen's area relative to this.
        /// </summary>
        private const int baseWindowArea = 921600;
        private const int moneyTimeTriggerTime = 4000;
        private const int moneyTime_MaxNumber = 80;
        private const int moneyTime_DefaultNumber = 20;
        private const int BasePlayTime = 20000;
        /// <summary>
        /// Grace time in ms after the countdown reaches zero. Once the time has gone more than this
        /// far below zero, the game ends even if moles are still on screen.
        /// </summary>
        private const int WaitToEndTime = 4000;
        private const int TotalPalyTime = BasePlayTime;
        /// <summary>
        /// Points for hitting a normal mole. Point_WAM_OMNIMissHit is the value of a bonus mole,
        /// and Point_HitConsume is the deduction for a click that hits nothing.
        /// </summary>
        private const int Point_WAM_OMNIAppear = 25;
        private const int Point_WAM_OMNIMissHit = 45;
        private const int Point_HitConsume = 5;
        /// <summary>
        /// Frame delay in ms for mole animations. It starts at HitAnimation_Delay_Default and drops
        /// by HitAnimation_Delay_Decrease on each hit, down to HitAnimation_Delay_Min, so moles
        /// speed up as the player scores.
        /// </summary>
        private int HitAnimation_Delay = HitAnimation_Delay_Default;
        /// <summary>
        /// Number of sound entries at which the batched loading stops. Each batch checks
        /// sounds_path.Count against this, so a batch that has already been added is not added
        /// again on a later game.
        /// </summary>
        private int audioCount = 10;

        Tutorial_WhackAMole tutorial_WhackAMole;
        #region Cursor
        /// <summary>
        /// Steps through CursorAnimationFrameList at HitAnimation_Delay_Min ms per frame and
        /// applies each frame as the cursor.
        /// </summary>
        System.Timers.Timer Cursor_timer;
        /// <summary>
        /// Chooses what happens when the cursor animation finishes: true starts the game timers,
        /// false restores the arrow cursor.
        /// </summary>
        bool Cursor_timer_isStart;
        /// <summary>
        /// Current frame position in CursorAnimationFrameList. It is reset to 0 whenever the cursor
        /// animation stops.
        /// </summary>
        int Cursor_timer_index;
        /// <summary>
        /// Cursor hotspot in pixels for both hammer cursors. The miss animation also uses the X
        /// offset to line up with the hammer head.
        /// </summary>
        private const int hammer_Offset_X = 68;
        private const int hammer_Offset_Y = 32;
        private const int HitAnimation_Delay_Default = 84;
        private const int HitAnimation_Delay_Min = 42;
        private const int HitAnimation_Delay_Decrease = 4;
        Cursor hammer_Default = null;
        Cursor hammer_Hit = null;
        Animation_CombinedData CursorAnimationFrameList;
        #endregion Cursor

        #region BindWithUI
        private int _TotalMole;
        private int _Player_Score;
        private int _Current_playing_time;
        /// <summary>
        /// These setters raise OnPropertyChanged only when the value actually changes. The
        /// countdown display, score display and TotalMole display bind to them.
        /// </summary>
        public int TotalMole { get => _TotalMole; set { if (_TotalMole != value) { _TotalMole = value; OnPropertyChanged("TotalMole"); } } }
        public int Player_Score { get => _Player_Score; set { if (_Player_Score != value) { _Player_Score = value; OnPropertyChanged("Player_Score"); } } }
        public int Current_playing_time { get => _Current_playing_time; set { if (_Current_playing_time != value) { _Current_playing_time = value; OnPropertyChanged("Current_playing_time"); } } }
        #endregion BindWithUI

        /// <summary>
        /// Set once by ClearAllMole. After that, AnimationEnd no longer removes controls from
        /// MoleArea, because that clear has already emptied it.
        /// </summary>
        private bool isClearAll = false;
        #region Animation holder

        /// <summary>
        /// Cache for each animation, filled lazily by GetAnimation so that each one is requested
        /// from the library at most once while it is non-null.
        /// </summary>
        Animation_CombinedData Animation_CombinedData_WAM_HammerDebut = null;
        Animation_CombinedData Animation_CombinedData_WAM_HammerLeave = null;
        Animation_CombinedData Animation_CombinedData_WAM_HammerHit = null;
        Animation_CombinedData Animation_CombinedData_WAM_HammerHitMiss = null;
        Animation_CombinedData Animation_CombinedData_WAM_OMNIAppear = null;
        Animation_CombinedData Animation_CombinedData_WAM_OMNIHit = null;
        Animation_CombinedData Animation_CombinedData_WAM_OMNIMissHit = null;
        #endregion Animation holder

        #endregion Properties define

        #region Method define
        /// <summary>
        /// Builds the window for the given main window, whose DataContext must be a
        /// MainWindowViewModel. Any failure during setup is logged and not rethrown, so the window
        /// can still open half-initialised.
        /// </summary>
        public WhackAMole(Window mainwindow) {
            try {
                this.InitializeComponent();

                current_main_window = mainwindow;
                mainWindowViewModel = (MainWindowViewModel)current_main_window.DataContext;
                //設置範圍(依螢幕)
                GetPlayBound();
                //初始畫滑鼠鼠同時得到畫素大小
                InitCursor();
                // The matrix animation handler uses the view model's animation library, so it has
                // to be created after mainWindowViewModel is assigned.
                AnimationHandler_WAM_Matrix = new AnimationHandler_WAM(AnimationLayer.Character_Matrix, mainWindowViewModel.AnimationLibraryHandler, matrixHelper);

                // Restores the saved mute setting into both the menu check box and the isMute
                // flag.
                Menu_isMute.IsChecked = isMute = mainWindowViewModel.appConfig.isMuteWAM;
                // Both spawn timers share Playing_Game_Ticker, and NamedTimer's Name is what
                // separates their behaviour in that handler.
                playing_timer_NoUI = new NamedTimer(mole_change_time, "Normal");
                playing_timer_NoUI.Elapsed += Playing_Game_Ticker;
                playing_timer_NoUI_Bonus = new NamedTimer(Bonus_change_time, "Bonus");
                playing_timer_NoUI_Bonus.Elapsed += Playing_Game_Ticker;
                RemainingTime_timer = new System.Timers.Timer(1000);
                RemainingTime_timer.Elapsed += RemainingTime_Ticker;
                // The cursor animation timer runs at the minimum hit-animation delay (42 ms per
                // frame).
                Cursor_timer = new System.Timers.Timer(HitAnimation_Delay_Min);
                Cursor_timer.Elapsed += Cursor_Ticker;

                // Turns the input method editor off, so key presses such as Escape reach
                // InputKeyDown directly.
                InputMethod.SetIsInputMethodEnabled(this, false);
                InputMethod.SetPreferredImeState(this, InputMethodState.Off);
                sounds_path.Add(new AudioPlayerSetting() { AudioName = "WAM_HammerStart", Path = "SFX_WhackAMole_Hammer Start.mp3", SupportPlayers = 1 });
                sounds_path.Add(new AudioPlayerSetting() { AudioName = "SFX_UI_Click", Path = "SFX_UI_Click.mp3", SupportPlayers = 2 });
                sounds_path.Add(new AudioPlayerSetting() { AudioName = "SFX_UI_Hover", Path = "SFX_UI_Hover.mp3", SupportPlayers = 2 });

                //分批載入，加快啟動速度
                LoadSoundPlayers();
            } catch (Exception e) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
        }
        /// <summary>
        /// Runs on a timer thread and queues its work on the dispatcher. Each tick shows the next
        /// frame as the cursor; after the last frame it stops itself and either starts the game or
        /// restores the arrow cursor.
        /// </summary>
        private void Cursor_Ticker(object sender, System.Timers.ElapsedEventArgs e) {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() => {
                try {
                    // Frames whose first image is null are skipped, but they still advance the
                    // index.
                    if (CursorAnimationFrameList != null && Cursor_timer_index < CursorAnimationFrameList.Frames.Count) {
                        if (CursorAnimationFrameList.Frames[Cursor_timer_index][0].ImageSource != null) {
                            AnimationFrame tempFrame = CursorAnimationFrameList.Frames[Cursor_timer_index][0];
                            Image tempImage = new Image() { Source = tempFrame.ImageSource };
                            // The hotspot is set at the centre of the frame image.
                            this.Cursor = CursorHelper.CreateCursor(tempImage, (int)(tempFrame.ImageSource.Width / 2), (int)(tempFrame.ImageSource.Height / 2));
                        }
                        Cursor_timer_index++;
                    } else if (Cursor_timer != null) {
                        Cursor_timer.Stop();
                        Cursor_timer_index = 0;
                        // True only after StartGame; Playing_Game_Ticker sets it false for the
                        // hammer-leave animation at game end.
                        if (Cursor_timer_isStart) {
                            this.Cursor = hammer_Default;

                            ReadyBoard.Visibility = Visibility.Hidden;
                            // Adds the hit sound effects before the first round if they are not
                            // loaded yet. The one-second sleep blocks the dispatcher thread before
                            // the timers start.
                            if (sounds_path.Count < audioCount) {
                                sounds_path.Add(new AudioPlayerSetting() { AudioName = "WAM_HitFailed", Path = "SFX_WhackAMole_HitFailed.mp3", SupportPlayers = 2 });
                                sounds_path.Add(new AudioPlayerSetting() { AudioName = "WAM_HitSuccess", Path = "SFX_WhackAMole_HitSuccess.mp3", SupportPlayers = 2 });
                                LoadSoundPlayers();
                                Thread.Sleep(1000);
                            }
                            if (sounds_path.Count < audioCount) {
                                sounds_path.Add(new AudioPlayerSetting() { AudioName = "SFX_UI_Leaderboard", Path = "SFX_UI_Leaderboard.mp3", SupportPlayers = 1 });
                                LoadSoundPlayers();
                            }
                            // The game clock and both spawners start only after the debut
                            // animation has finished, so moles never appear while the hammer is
                            // still entering.
                            playing_timer_NoUI.Start();
                            playing_timer_NoUI_Bonus.Start();
                            RemainingTime_timer.Start();
                        } else {
                            // End of the leave animation: the arrow cursor is shown again over the
                            // scoreboard.
                            this.Cursor = Cursors.Arrow;
                        }
                    }
                } catch (Exception ex) {
                    Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
                }
            }));
        }
        /// <summary>
        /// Shared handler for both spawn timers, running on a timer thread. While time remains it
        /// queues a mole spawn; once time is up, the Normal timer ends the game and the Bonus timer
        /// stops itself.
        /// </summary>
        private void Playing_Game_Ticker(object sender, System.Timers.ElapsedEventArgs e) {
            try {
                // The cast assumes only NamedTimer instances are subscribed. Any other sender
                // would throw here, and the exception would be caught and logged below.
                string name = (sender as NamedTimer).Name;
                // Current_playing_time is decremented by RemainingTime_Ticker on another timer
                // thread and read here without synchronisation.
                if (Current_playing_time > 0) { //還在玩時間內

                    // No moles spawn while isMoneyTimeTriggered is true.
                    if (!isMoneyTimeTriggered) { //沒有超過總時間-錢時間，就會噴

                        if (name == "Normal") {
                            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() => {
                                Generate_Mole(AnimationTag_Action.WAM_OMNIAppear, HitAnimation_Delay);
                            }));
                        } else if (name == "Bonus") {
                            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() => {
                                // The bounds check stops a read past the end of the list. The
                                // index still advances on every bonus tick, so the list is used
                                // one entry per tick.
                                if (bonusMoleList_Index < bonusMoleList.Count) {
                                    if (bonusMoleList[bonusMoleList_Index]) {
                                        Generate_Mole(AnimationTag_Action.WAM_OMNIMissHit, HitAnimation_Delay);
                                    }
                                }
                                bonusMoleList_Index++;
                            }));
                        }

                    }

                } else {//不在時間內了，而且已經沒有鼴鼠再動了，結束
                    // The Normal timer keeps ticking after time runs out, so this check repeats
                    // every 800 ms until the ending condition is met.
                    if (name == "Normal") {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() => {
                            // The game ends when no controls are left in MoleArea, or when time is
                            // more than WaitToEndTime past zero. For example, at -5000 ms the
                            // absolute value 5000 exceeds 4000, so leftover moles no longer delay
                            // the end.
                            if (MoleArea.Children.Count <= 0 || (Current_playing_time < 0 && Math.Abs(Current_playing_time) > WaitToEndTime)) {
                                //成就程式
                                AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.WAM_HitMaxCounts, SingleGameHitCounts, true);
                                AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.WAM_AccPlayTimes, 1);

                                Stop_Game();
                                SoundPlay("WAM_TimeUp");
                                SetScoreBoard();

                                // Swaps the cursor frames to the leave animation, so the same
                                // Cursor_timer plays it.
                                CursorAnimationFrameList = GetAnimation(AnimationTag_Action.WAM_HammerLeave);
                                SoundPlay("WAM_HammerLeave");

                                //開啟鼠標動畫
                                Cursor_timer_isStart = false;
                                // With Cursor_timer_isStart false, Cursor_Ticker restores the
                                // arrow cursor when these frames finish, instead of starting a new
                                // round.
                                Cursor_timer.Start();
                            }
                        }));

                    } else if (name == "Bonus") {
                        // The Bonus timer has no ending role, so it simply stops once time is up.
                        playing_timer_NoUI_Bonus.Stop();
                    }
                }
            } catch (Exception ex) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        /// <summary>
        /// Game clock tick on a timer thread: removes one second from the countdown and adds one
        /// second to the accumulated playing-time record.
        /// </summary>
        private void RemainingTime_Ticker(object sender, System.Timers.ElapsedEventArgs e) {
            try {
                // The value keeps going negative after zero while the timer runs.
                // Playing_Game_Ticker uses that negative value to measure the grace period.
                Current_playing_time -= 1000;
                AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.WAM_AccPlayingTime, 1);
            } catch (Exception ex) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        /// <summary>
        /// Starts a round: resets state, shows the ready board, loads a sound batch if needed, then
        /// starts the cursor debut animation. The game timers start when that animation ends.
        /// </summary>
        private void StartGame() {
            try {

                //成就相關
                AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.WAM_AccStartTimes, 1);

                // Initialize_Game is async void and is not awaited here, but its body has no
                // await, so it finishes before the next line runs.
                Initialize_Game();
                ReadyBoard.Visibility = Visibility.Visible;

                // Loads the background music and appear sounds only on the first start. On later
                // rounds the count check skips both this block and its 1.5-second dispatcher
                // sleep.
                if (sounds_path.Count < audioCount) { //預防開始就可以在叫，那會提前放音樂所以判斷
                    sounds_path.Add(new AudioPlayerSetting() { AudioName = "WAM_Background", Path = "Music_WhackAMole_Background.mp3", SupportPlayers = 1, isRepeatly = true });
                    sounds_path.Add(new AudioPlayerSetting() { AudioName = "WAM_OMNIAppear", Path = "SFX_WhackAMole_OMNI Appear.mp3", SupportPlayers = 2 });
                    LoadSoundPlayers();
                    Thread.Sleep(1500);
                }
                //開啟鼠標動畫
                Cursor_timer_isStart = true;
                // The ready board stays visible until Cursor_Ticker hides it at the end of this
                // animation.
                Cursor_timer.Start();

                // Loads the time-up and hammer-leave sounds while the debut animation is playing;
                // the game needs them only at the end.
                if (sounds_path.Count < audioCount) {
                    sounds_path.Add(new AudioPlayerSetting() { AudioName = "WAM_TimeUp", Path = "SFX_WhackAMole_TimeUp.mp3", SupportPlayers = 1 });
                    sounds_path.Add(new AudioPlayerSetting() { AudioName = "WAM_HammerLeave", Path = "SFX_WhackAMole_Hammer Leave.mp3", SupportPlayers = 1 });
                    LoadSoundPlayers();
                }
            } catch (Exception e) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
        }
        /// <summary>
        /// After the base pause, removes this game's "WAM" marker from the view model's recent
        /// matrix display and restores the main window state that was saved when this window
        /// appeared.
        /// </summary>
        public override void GamePause() {
            base.GamePause();
            try {
                mainWindowViewModel?.RecentMatrixDisplay.RemoveAll((x) => { return x == "WAM"; });
                MainWindow.tempMainWindow.ShowHideMainWindow(windowStatus, true);
            } catch (Exception e) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
        }
        /// <summary>
        /// Reverses GamePause: puts the "WAM" marker back and hides the main window again, saving
        /// its state for the next restore.
        /// </summary>
        public override void GameRestart() {
            base.GameRestart();
            try {
                mainWindowViewModel?.RecentMatrixDisplay.Add("WAM");
                windowStatus = MainWindow.tempMainWindow.ShowHideMainWindow(false, true, false);
            } catch (Exception e) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
        }
        #region Event
        /// <summary>
        /// Also used by the tutorial's start button, which passes a null event argument that this
        /// handler does not read.
        /// </summary>
        private void Start_Game_Click(object sender, RoutedEventArgs e) {
            try {
                StartGame();
            } catch (Exception ex) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        private void CloseBTN_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            try {
                this.Close();
            } catch (Exception ex) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        /// <summary>
        /// On load, hides the main window while saving its state, starts the matrix animation, then
        /// starts the first round automatically.
        /// </summary>
        private void WhackAMoleWindow_loaded(object sender, RoutedEventArgs e) {
            try {
                windowStatus = MainWindow.tempMainWindow.ShowHideMainWindow(false, true, false);
                mainWindowViewModel?.RecentMatrixDisplay.Add("WAM");

                AnimationHandler_WAM_Matrix.StartPlay();

                StartGame();
            } catch (Exception ex) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        /// <summary>
        /// Restores the main window to the state saved when this window loaded or was restarted.
        /// </summary>
        private void WhackAMoleWindow_Unloaded(object sender, RoutedEventArgs e) {
            try {
                MainWindow.tempMainWindow.ShowHideMainWindow(windowStatus, true);
            } catch (Exception ex) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Clearing isHit here happens synchronously, before the mole control's own
        /// MouseLeftButtonDown handler can set it. The cursor change is then queued on the
        /// dispatcher.
        /// </summary>
        private void Window_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            isHit = false;
            Task.Run(() => {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() => {
                    try {
                        // The hammer-hit cursor is shown only when the cursor animation is idle
                        // and the normal spawner is running, which means a round is in progress.
                        if ((Cursor_timer != null && !Cursor_timer.Enabled) && (playing_timer_NoUI != null && playing_timer_NoUI.Enabled)) {
                            this.Cursor = hammer_Hit;
                            //重寫，讓手槌換地動
                            Mouse.Capture((WhackAMole)sender);
                        }
                    } catch (Exception ex) {
                        Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
                    }
                }));
            });
        }
        /// <summary>
        /// Mouse-up counterpart of the mouse-down handler. It releases capture and, during a round,
        /// treats a release with isHit still false as a miss.
        /// </summary>
        private void Window_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            Task.Run(() => {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() => {
                    try {
                        // Capture is released before any check, so it ends even when no round is
                        // running.
                        Mouse.Capture(null);

                        if ((Cursor_timer != null && !Cursor_timer.Enabled) && (playing_timer_NoUI != null && playing_timer_NoUI.Enabled)) {
                            this.Cursor = hammer_Default;

                            // The miss result depends on a mole hit's queued work having set isHit
                            // before this queued action runs.
                            if (!isHit) {
                                if (!isMoneyTimeTriggered) {
                                    UpdateScore(AnimationTag_Action.none);
                                }
                                Size tempsize = new Size(200, 200);
                                Point clickPos = Mouse.GetPosition(this);
                                // Places the 200 by 200 miss animation so the hammer lands near
                                // the click. For a click at (500, 400), the top-left corner is 500
                                // - 80 - 68 = 352 and 400 - 104 = 296.
                                Point hitMissPosition = new Point(clickPos.X - tempsize.Width * 0.4 - hammer_Offset_X, clickPos.Y - tempsize.Height * 0.52);
                                AnimationUserControl hamerUc = GetAnimationUserControl(tempsize, GetAnimation(AnimationTag_Action.WAM_HammerHitMiss), hitMissPosition, false);
                                hamerUc.IsHitTestVisible = false;
                                // Hammer animations always play at the minimum delay, unlike
                                // moles, whose delay shrinks as the player hits them.
                                hamerUc.frameDelay = HitAnimation_Delay_Min;
                                MoleArea.Children.Add(hamerUc);
                                hamerUc.Start();

                                SoundPlay("WAM_HitFailed");
                            }
                        }
                    } catch (Exception ex) {
                        Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
                    }
                }));
            });
        }
        /// <summary>
        /// Closing order: mark the window as closing, unload the audio, stop the timers and
        /// animation, and clear the moles. The finally block then always resets the cursor and
        /// calls ExitGame, even if an earlier step fails.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e) {
            isClosing = true;

            try {
                if (mediaPlayers != null) {
                    mediaPlayers.UnLoadAudio();
                }
                // A paused window is activated first before it is torn down.
                if (isPaused) {
                    this.Activate();
                }
                Stop_Game();
                AnimationHandler_WAM_Matrix.PlayAnimationFrameTimer.Stop();
                ClearAllMole();
            } catch (Exception ex) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            } finally {

                this.Cursor = Cursors.Arrow;
                ExitGame("WAM");
            }
        }
        /// <summary>
        /// After closing, stops, unsubscribes, disposes and nulls every timer, then drops the
        /// cached animation data. Timer callbacks that are already queued can still run and will
        /// see these nulls.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e) {
            try {
                RemainingTime_timer.Stop();
                Cursor_timer.Stop();
                playing_timer_NoUI.Stop();
                playing_timer_NoUI_Bonus.Stop();
                RemainingTime_timer.Elapsed -= RemainingTime_Ticker;
                Cursor_timer.Elapsed -= Cursor_Ticker;
                playing_timer_NoUI.Elapsed -= Playing_Game_Ticker;
                playing_timer_NoUI_Bonus.Elapsed -= Playing_Game_Ticker;
                // Every timer is nulled after disposal. Other handlers check Cursor_timer and
                // playing_timer_NoUI for null before reading Enabled.
                Cursor_timer.Dispose();
                Cursor_timer = null;
                RemainingTime_timer.Dispose();
                RemainingTime_timer = null;
                playing_timer_NoUI.Dispose();
                playing_timer_NoUI = null;
                playing_timer_NoUI_Bonus.Dispose();
                playing_timer_NoUI_Bonus = null;

                CursorAnimationFrameList = null;

                AnimationHandler_WAM_Matrix.Dispose();
                AnimationHandler_WAM_Matrix = null;
                Animation_CombinedData_WAM_HammerDebut = null;
                Animation_CombinedData_WAM_HammerLeave = null;
                Animation_CombinedData_WAM_HammerHit = null;
                Animation_CombinedData_WAM_HammerHitMiss = null;
                Animation_CombinedData_WAM_OMNIAppear = null;
                Animation_CombinedData_WAM_OMNIHit = null;
                Animation_CombinedData_WAM_OMNIMissHit = null;

                ClearAllMole();
                tutorial_WhackAMole?.Close();
            } catch (Exception ex) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        /// <summary>
        /// Mole click handler. If the click falls in the mole's body area, the control switches to
        /// the hit animation, the score is updated, and a hammer-hit animation is added above it.
        /// </summary>
        private void Animation_UC_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            Task.Run(() => {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() => {
                    try {
                        AnimationUserControl clickUc = (AnimationUserControl)sender;
                        Point clickPos = e.GetPosition(clickUc);
                        // The position is relative to the clicked control, so the hit zone scales
                        // with the control's size.
                        if (isHitTheWAM(clickPos, new Size(clickUc.Width, clickUc.Height))) {
                            isHit = true;

                            // The tag is read before AnimationData is replaced, so the score uses
                            // the original mole type (normal or bonus).
                            var hitMoleTag = clickUc.AnimationTag;
                            clickUc.Stop();
                            // The control no longer receives clicks, so the same mole cannot score
                            // twice.
                            clickUc.IsHitTestVisible = false;
                            clickUc.AnimationData = GetAnimation(AnimationTag_Action.WAM_OMNIHit);
                            clickUc.frameDelay = HitAnimation_Delay;

                            UpdateScore(hitMoleTag);

                            // Restart plays the swapped-in hit animation. Its AnimationEnd will
                            // then dispose and remove the control.
                            clickUc.Restart();

                            SoundPlay("WAM_HitSuccess");

                            //打擊動畫
                            Size tempsize = new Size(clickUc.Width, clickUc.Height);
                            // The hammer is drawn 80 pixels above the mole, with the same size and
                            // left edge.
                            Point playPos = new Point(clickUc.Margin.Left, clickUc.Margin.Top - 80);
                            AnimationUserControl hamerUc = GetAnimationUserControl(tempsize, GetAnimation(AnimationTag_Action.WAM_HammerHit), playPos, false);
                            hamerUc.IsHitTestVisible = false;
                            hamerUc.frameDelay = HitAnimation_Delay_Min;
                            MoleArea.Children.Add(hamerUc);
                            hamerUc.Start();

                            // Each hit makes later moles animate faster. Starting from 84 ms,
                            // eleven hits bring the delay to the 42 ms floor: 84 - 11×4 = 40,
                            // which is clamped to 42.
                            HitAnimation_Delay = Math.Max(HitAnimation_Delay - HitAnimation_Delay_Decrease, HitAnimation_Delay_Min);
                        }
                    } catch (Exception ex) {
                        Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
                    }
                }));
            });
        }
        /// <summary>
        /// Every control made by GetAnimationUserControl raises this once its one-time animation
        /// finishes. It unsubscribes the click handler, disposes the control, and removes it from
        /// MoleArea.
        /// </summary>
        private void AnimationEnd(object sender, EventArgs e) {
            try {
                AnimationUserControl temp_uc = (AnimationUserControl)sender;
                temp_uc.MouseLeftButtonDown -= Animation_UC_MouseLeftButtonDown;
                temp_uc.Dispose();
                // Skipped after ClearAllMole has run, because that method has already disposed and
                // removed every control.
                if (!isClearAll) {
                    MoleArea.Children.Remove(temp_uc);
                }
            } catch (Exception ex) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        /// <summary>
        /// Opens the tutorial: stops the cursor animation and the game, then shows a single
        /// tutorial window owned by this one. Its start button starts a new round.
        /// </summary>
        private void TutorialClick(object sender, RoutedEventArgs e) {
            try {
                // Turning Cursor_timer off here stops a debut animation that is in progress from
                // starting the game timers.
                Cursor_timer.Enabled = false;
                Cursor_timer_index = 0;
                this.Cursor = Cursors.Arrow;
                Stop_Game();
                if (tutorial_WhackAMole == null) {
                    tutorial_WhackAMole = new Tutorial_WhackAMole();
                    tutorial_WhackAMole.Owner = this;
                    // The lambda passes this handler's sender on, not the tutorial's sender.
                    tutorial_WhackAMole.StartButtonClick += (_sender, _e) => {
                        Start_Game_Click(sender, null);
                    };
                    tutorial_WhackAMole.Closed += TutorialClosed;
                }
                tutorial_WhackAMole.Show();
                tutorial_WhackAMole.Topmost = true;
            } catch (Exception ex) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        /// <summary>
        /// Forwards the close to the view model and drops the reference, so the next TutorialClick
        /// creates a new tutorial window.
        /// </summary>
        private void TutorialClosed(object sender, EventArgs e) {
            mainWindowViewModel.MiniGameClosed(sender, e);
            tutorial_WhackAMole = null;
        }
        /// <summary>
        /// Applies the menu's mute state to playback and saves it in the app config, so the next
        /// window opened reads it back in its constructor.
        /// </summary>
        private void Mute_CheckedChanged(object sender, RoutedEventArgs e) {
            try {
                isMute = Menu_isMute.IsChecked;
                mainWindowViewModel.appConfig.isMuteWAM = isMute;
                SoundMute(isMute);
            } catch (Exception ex) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        /// <summary>
        /// Escape closes the window, which runs the same Window_Closing path as the close button.
        /// </summary>
        private void InputKeyDown(object sender, KeyEventArgs e) {
            try {
                if (e.Key == Key.Escape) {
                    this.Close();
                }
            } catch (Exception ex) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        #endregion Event
        /// <summary>
        /// 初始化遊戲參數
        /// </summary>
        private async void Initialize_Game() {
            // Resets the score, counters, countdown, hit-animation speed and cursor frames for a
            // new round, and builds the bonus schedule.
            try {
                ScoreBoard.Visibility = Visibility.Hidden;
                WhackAMolePlayInfo.Visibility = Visibility.Visible;
                Current_playing_time = TotalPalyTime;
                HitAnimation_Delay = HitAnimation_Delay_Default;//打擊動畫時間初始化
                isMoneyTimeTriggered = false;
                Player_Score = 0;
                SingleGameHitCounts = 0;
                TotalMole = 0;
                CursorAnimationFrameList = GetAnimation(AnimationTag_Action.WAM_HammerDebut);

                bonusMoleList_Index = 0;
                // Number of bonus ticks in one round: 20000 / 1600 = 12.5, floored to 12. The list
                // is then built from 8 and 12.
                int bonusTickCount = (int)Math.Floor((double)TotalPalyTime / Bonus_change_time);
                bonusMoleList = MathExtension.GenerateRandomBoolList(Desire_Bonus_Mole_Count, bonusTickCount);

                SoundPlay("WAM_HammerStart");
            } catch (Exception ex) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        /// <summary>
        /// Stops all three game timers but leaves Cursor_timer alone, so a cursor animation that is
        /// playing can finish. It also hides the in-game info panel.
        /// </summary>
        private void Stop_Game() {
            try {
                playing_timer_NoUI.Stop();
                playing_timer_NoUI_Bonus.Stop();
                RemainingTime_timer.Stop();
                WhackAMolePlayInfo.Visibility = Visibility.Hidden;
            } catch (Exception ex) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        /// <summary>
        /// Submits the round's score to the stored scoreboard, shows it as the headline, and fills
        /// the five score slots in the order returned by the scoreboard.
        /// </summary>
        private void SetScoreBoard() {
            try {
                // The final argument is 5, matching the five score text boxes filled below. Any
                // entries after the fifth fall into the default case and are ignored.
                AchievementHelper.UserRecord.UpdateScoreBoard(UserScoreRecord_Tag.WAM_ScoreBoard, Player_Score, 5);
                TotalScoreTitleDisplay.Text = Player_Score.ToString();
                int count = 0;
                foreach (int score in AchievementHelper.UserRecord.ScoreBoard[UserScoreRecord_Tag.WAM_ScoreBoard]) {
                    switch (count) {
                        case 0:
                            Score_1.Text = score.ToString(); break;
                        case 1:
                            Score_2.Text = score.ToString(); break;
                        case 2:
                            Score_3.Text = score.ToString(); break;
                        case 3:
                            Score_4.Text = score.ToString(); break;
                        case 4:
                            Score_5.Text = score.ToString(); break;
                        default: break;
                    }
                    count++;
                }
                ScoreBoard.Visibility = Visibility.Visible;

                SoundPlay("SFX_UI_Leaderboard");
            } catch (Exception e) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
        }
        //Window初始大小調整
        private void GetPlayBound() {
            // Sizes the window, background and mole area to the rectangle DpiHelper returns for
            // the current screen. GetRandomPosition and the mole area depend on these sizes.
            try {
                var screenRect = DpiHelper.GetScreenRectFromScreenInfo(MainWindowViewModel.currentScreen);
                this.Width = screenRect.Width;
                this.Height = screenRect.Height;
                WhackAMoleBackground.Width = this.Width;
                WhackAMoleBackground.Height = this.Height;
                MoleArea.Width = this.Width;
                MoleArea.Height = this.Height;
            } catch (Exception e) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
        }
        /// <summary>
        /// Loads the hammer-debut frames and builds the two hammer cursors from the window's image
        /// resources, using the same hotspot offsets.
        /// </summary>
        private void InitCursor() {
            CursorAnimationFrameList = GetAnimation(AnimationTag_Action.WAM_HammerDebut);
            hammer_Default = CursorHelper.CreateCursor((Image)Resources["CursorImage_Default"], hammer_Offset_X, hammer_Offset_Y);
            hammer_Hit = CursorHelper.CreateCursor((Image)Resources["CursorImage_Hit"], hammer_Offset_X, hammer_Offset_Y);
        }
        /// <summary>
        /// 生成動畫，並存入MoleArea
        /// </summary>
        /// <param name="moleType"></param>
        /// <param name="animation_FrameDelay"></param>
        private void Generate_Mole(AnimationTag_Action moleType, int animation_FrameDelay = 0) {
            // Spawns one 200 by 200 mole of the given type at a random position. It plays the
            // appear and background sounds and adds the mole's points to TotalMole.
            try {
                Size animationSizeMiddle = new Size(200, 200);
                AnimationUserControl A_UC = GetAnimationUserControl(animationSizeMiddle, GetAnimation(moleType), GetRandomPosition(animationSizeMiddle), false);
                // A delay of 0 or less keeps the control's own default frame delay.
                if (animation_FrameDelay > 0) {
                    A_UC.frameDelay = animation_FrameDelay;
                }

                MoleArea.Children.Add(A_UC);
                A_UC.Start();
                SoundPlay("WAM_OMNIAppear");
                SoundPlay("WAM_Background");
                // TotalMole adds up the points of every mole spawned, whether or not it is hit.
                UpdateTotalScore(moleType);
            } catch (Exception e) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
        }
        /// <summary>
        /// 清除已生成的動畫
        /// </summary>
        private void ClearAllMole() {
            // Disposes every animation control in MoleArea and empties it. The isClearAll flag
            // limits this to the first call.
            try {
                if (!isClearAll) {
                    isClearAll = true;
                    foreach (var UC in MoleArea.Children) {
                        // The exact type is compared, so only controls of exactly
                        // AnimationUserControl type are unsubscribed and disposed. Clear still
                        // removes all children.
                        if (UC.GetType() == typeof(AnimationUserControl)) {
                            AnimationUserControl tempUC = (AnimationUserControl)UC;
                            tempUC.MouseLeftButtonDown -= Animation_UC_MouseLeftButtonDown;
                            tempUC.Dispose();
                        }
                    }
                    MoleArea.Children.Clear();
                }
            } catch (Exception e) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
        }
        /// <summary>
        /// 增減分數
        /// </summary>
        /// <param name="animationTag_Action"></param>
        private void UpdateScore(AnimationTag_Action animationTag_Action) {
            // Changes the score by click result: none means a miss, and the two mole tags add
            // their points and count toward the hit achievements.
            try {
                if (animationTag_Action == AnimationTag_Action.none) {
                    // The deduction applies only while the score is positive, so a score of 0
                    // stays 0 after a miss.
                    if (Player_Score > 0) {
                        Player_Score -= Point_HitConsume;
                    }
                } else if (animationTag_Action == AnimationTag_Action.WAM_OMNIAppear) {
                    Player_Score += Point_WAM_OMNIAppear;

                    //成就用
                    AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.WAM_AccHitCounts, 1);
                    SingleGameHitCounts++;
                } else if (animationTag_Action == AnimationTag_Action.WAM_OMNIMissHit) {
                    Player_Score += Point_WAM_OMNIMissHit;

                    //成就用
                    AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.WAM_AccHitCounts, 1);
                    SingleGameHitCounts++;
                }
            } catch (Exception ex) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        /// <summary>
        /// Adds to TotalMole the points the given mole type would be worth if hit. Tags other than
        /// the two mole types add nothing.
        /// </summary>
        private void UpdateTotalScore(AnimationTag_Action animationTag_Action) {
            try {
                if (animationTag_Action == AnimationTag_Action.WAM_OMNIAppear) {
                    TotalMole += Point_WAM_OMNIAppear;
                } else if (animationTag_Action == AnimationTag_Action.WAM_OMNIMissHit) {
                    TotalMole += Point_WAM_OMNIMissHit;
                }
            } catch (Exception ex) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        /// <summary>
        /// 根據系統解析度取得會出現的數量
        /// </summary>
        /// <returns></returns>
        private int GetMoneyTime_MoleNumber() {
            // Scales the default count of 20 by screen area relative to 1280 by 720, times 0.8,
            // capped at 80. A 1280 by 720 screen gives 16, and a 2560 by 1440 screen gives 20 × 4
            // × 0.8 = 64. On error the default of 20 is returned.
            int changeNumber = moneyTime_DefaultNumber;
            try {
                var screenRect = DpiHelper.GetScreenRectFromScreenInfo(MainWindowViewModel.currentScreen);
                double rate = (screenRect.Height * screenRect.Width) / baseWindowArea;
                changeNumber = Math.Min((int)Math.Floor(changeNumber * rate * 0.8), moneyTime_MaxNumber);
            } catch (Exception e) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
            return changeNumber;
        }
        /// <summary>
        /// 判斷鼠標點擊的位置是否在補正過的打擊範圍內
        /// </summary>
        /// <param name="clickPosition"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        private bool isHitTheWAM(Point clickPosition, Size size) {
            bool outResult = false;
            try {
                // The hit zone is the part of the control below the top eighth, above the bottom
                // quarter, and right of the left third. For a 200 by 200 mole, that means Y
                // between 25 and 150 and X above about 66.7, both exclusive.
                if ((clickPosition.Y < size.Height * 0.75) && (clickPosition.Y > size.Height * 0.125) && (clickPosition.X > size.Width * (1d / 3))) {
                    outResult = true;
                }
            } catch (Exception e) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
            return outResult;

        }
        /// <summary>
        /// Returns the cached animation for the tag, loading it from the animation library on first
        /// use. All seven tags follow the same pattern, building an AnimationGroup on the Character
        /// layer with index 0.
        /// </summary>
        private Animation_CombinedData GetAnimation(AnimationTag_Action animationTag) {
            // Tags not listed in the switch, and failed loads, return this new empty instance.
            Animation_CombinedData animation_Combined = new Animation_CombinedData();
            try {
                switch (animationTag) {
                    case AnimationTag_Action.WAM_HammerDebut:
                        if (Animation_CombinedData_WAM_HammerDebut == null) {
                            Animation_CombinedData temp_Animation_Combined = new Animation_CombinedData(new EventParameter() { AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.WAM_HammerDebut, 0) });
                            Animation_CombinedData_WAM_HammerDebut = mainWindowViewModel.AnimationLibraryHandler.GetAnimation_Combined(temp_Animation_Combined);
                        }
                        animation_Combined = Animation_CombinedData_WAM_HammerDebut;
                        break;
                    case AnimationTag_Action.WAM_HammerLeave:
                        if (Animation_CombinedData_WAM_HammerLeave == null) {
                            Animation_CombinedData temp_Animation_Combined = new Animation_CombinedData(new EventParameter() { AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.WAM_HammerLeave, 0) });
                            Animation_CombinedData_WAM_HammerLeave = mainWindowViewModel.AnimationLibraryHandler.GetAnimation_Combined(temp_Animation_Combined);
                        }
                        animation_Combined = Animation_CombinedData_WAM_HammerLeave;
                        break;
                    case AnimationTag_Action.WAM_HammerHit:
                        if (Animation_CombinedData_WAM_HammerHit == null) {
                            Animation_CombinedData temp_Animation_Combined = new Animation_CombinedData(new EventParameter() { AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.WAM_HammerHit, 0) });
                            Animation_CombinedData_WAM_HammerHit = mainWindowViewModel.AnimationLibraryHandler.GetAnimation_Combined(temp_Animation_Combined);
                        }
                        animation_Combined = Animation_CombinedData_WAM_HammerHit;
                        break;
                    case AnimationTag_Action.WAM_HammerHitMiss:
                        if (Animation_CombinedData_WAM_HammerHitMiss == null) {
                            Animation_CombinedData temp_Animation_Combined = new Animation_CombinedData(new EventParameter() { AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.WAM_HammerHitMiss, 0) });
                            Animation_CombinedData_WAM_HammerHitMiss = mainWindowViewModel.AnimationLibraryHandler.GetAnimation_Combined(temp_Animation_Combined);
                        }
                        animation_Combined = Animation_CombinedData_WAM_HammerHitMiss;
                        break;
                    case AnimationTag_Action.WAM_OMNIAppear:
                        if (Animation_CombinedData_WAM_OMNIAppear == null) {
                            Animation_CombinedData temp_Animation_Combined = new Animation_CombinedData(new EventParameter() { AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.WAM_OMNIAppear, 0) });
                            Animation_CombinedData_WAM_OMNIAppear = mainWindowViewModel.AnimationLibraryHandler.GetAnimation_Combined(temp_Animation_Combined);
                        }
                        animation_Combined = Animation_CombinedData_WAM_OMNIAppear;
                        break;
                    case AnimationTag_Action.WAM_OMNIHit:
                        if (Animation_CombinedData_WAM_OMNIHit == null) {
                            Animation_CombinedData temp_Animation_Combined = new Animation_CombinedData(new EventParameter() { AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.WAM_OMNIHit, 0) });
                            Animation_CombinedData_WAM_OMNIHit = mainWindowViewModel.AnimationLibraryHandler.GetAnimation_Combined(temp_Animation_Combined);
                        }
                        animation_Combined = Animation_CombinedData_WAM_OMNIHit;
                        break;
                    case AnimationTag_Action.WAM_OMNIMissHit:
                        if (Animation_CombinedData_WAM_OMNIMissHit == null) {
                            Animation_CombinedData temp_Animation_Combined = new Animation_CombinedData(new EventParameter() { AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.WAM_OMNIMissHit, 0) });
                            Animation_CombinedData_WAM_OMNIMissHit = mainWindowViewModel.AnimationLibraryHandler.GetAnimation_Combined(temp_Animation_Combined);
                        }
                        animation_Combined = Animation_CombinedData_WAM_OMNIMissHit;
                        break;
                }
            } catch (Exception ex) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return animation_Combined;
        }
        /// <summary>
        /// Creates a one-time, top-left-aligned animation control of the given size, placed by
        /// margin at the given point. It wires up the click handler and AnimationEnd so the control
        /// cleans itself up.
        /// </summary>
        private AnimationUserControl GetAnimationUserControl(Size size, Animation_CombinedData animation_CombinedData, Point point, bool isAutoStart) {
            AnimationUserControl outUC = new AnimationUserControl(isAutoStart);
            try {
                outUC.AnimationData = animation_CombinedData;
                outUC.PlayType = AnimationUserControl.AnimationPlayType.OneTime;
                outUC.Width = size.Width;//count of Pixel
                outUC.Height = size.Height;//count of Pixel
                outUC.VerticalAlignment = VerticalAlignment.Top;
                outUC.HorizontalAlignment = HorizontalAlignment.Left;
                outUC.Margin = new Thickness(point.X, point.Y, 0, 0);
                outUC.MouseLeftButtonDown += Animation_UC_MouseLeftButtonDown;
                outUC.AnimationEndEventHandler += AnimationEnd;
            } catch (Exception e) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
                // On failure the method returns null, so callers that use the result straight away
                // would throw inside their own try block.
                outUC = null;
            }
            return outUC;
        }

        /// <summary>
        /// Picks a random top-left corner that keeps a control of the given size inside the window
        /// horizontally. Vertically, it starts below the bottom edge of the play info panel.
        /// </summary>
        private Point GetRandomPosition(Size size) {
            double x = MathExtension.GetRandomValue(0, (int)(this.Width - size.Width));
            double y = MathExtension.GetRandomValue((int)WhackAMolePlayInfo.Height + (int)WhackAMolePlayInfo.Margin.Top, (int)(this.Height - size.Height));
            return new Point(x, y);
        }
        #endregion Method define
    }
}
