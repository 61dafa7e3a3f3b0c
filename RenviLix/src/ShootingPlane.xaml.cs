/*
 * Runs a side-scrolling shooter in a WPF window: monsters enter at the left edge and drift right
 * toward the player's plane, which sits near the right edge, moves only up and down, and fires
 * bullets leftwards. A 32 ms System.Timers.Timer drives the main loop on the thread pool. Each
 * pass spawns, moves and collides the monster, bullet, explosion and life lists, then snapshots
 * them and hands them to the dispatcher, which draws a colour frame for the matrix display and a
 * single-colour frame for the window. Smaller timers handle the shot cooldown, the spread-shot
 * countdown after a type-3 kill, and held-key movement. A round runs from the start GIF to the
 * ready GIF to Playing, and ends when the last life's explosion finishes; it then records score
 * and play time and shows the score board, while pause, restart, close and the tutorial stop or
 * resume timers, animations and sound and hide or restore the main window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WpfAnimatedGif;
using RenviLix.Helper.ReaderWriterList;
using RenviLix.Helper.BitmapImageExtensions;
using RenviLix.Model;

namespace RenviLix
{
    /// <summary>
    /// ShootingPlane.xaml 的互動邏輯
    /// </summary>
    public partial class ShootingPlane : MiniGameWindow
    {
        #region Fields

        /// <summary>
        /// Measures the current round. It feeds the on-screen minutes and seconds, the boss spawn
        /// seconds and the auto-move direction, and its total becomes the recorded play time. It
        /// restarts when the status turns Playing and is reset once that time has been recorded.
        /// </summary>
        private readonly Stopwatch currentPlayingStopwatch = new Stopwatch();
        /// <summary>
        /// Points taken away when the plane loses a life or a monster escapes past the right edge;
        /// both places clamp the score at zero afterwards, so a score of 5 becomes 0 rather than
        /// -5.
        /// </summary>
        private readonly int deduction = 10;
        /// <summary>
        /// Latch that lets only one boss spawn during a qualifying second, since the main loop runs
        /// about thirty times per second. It starts true and is cleared on the first tick outside a
        /// qualifying second.
        /// </summary>
        private bool isBossAppearing = true;
        /// <summary>
        /// Holds the main window state returned when this window hides it, so the same state can be
        /// handed back on unload or pause.
        /// </summary>
        private MainWindow.WindowStatus windowStatus = new MainWindow.WindowStatus()
        {
            IsSimpleMode = false,
            IsVisible = true
        };

        /// <summary>
        /// Main frame timer; its interval is setDisplayDelayTime (32 ms), and each Elapsed hands
        /// one pass of the game loop to the thread pool.
        /// </summary>
        private Timer playingTimer = new Timer();

        // 射平角度與射擊間隔 ( 單位：毫秒 )
        private Timer bulletShootingTimer = new Timer();

        /// <summary>
        /// Ticks every slopShootingInterval (30 ms) while the spread shot is active, shrinking the
        /// progress bar until setBulletSlopShootingTime is used up.
        /// </summary>
        private Timer bulletSlopShootingTimer = new Timer();

        /// <summary>
        /// Repeats movement every airplaneMoveDelay while an arrow key is held; it is started by
        /// UpdateInputKey and stopped when no movement key remains pressed or the window loses
        /// focus.
        /// </summary>
        private Timer airplaneMoveTimer = new Timer();
        /// <summary>
        /// Milliseconds between held-key steps; each step moves keyboardUserMovingStep (3) units,
        /// so holding a key moves about 150 units per second.
        /// </summary>
        private int airplaneMoveDelay = 20;
        /// <summary>
        /// Direction the held-key timer uses; the most recently pressed arrow wins, and on release
        /// it falls back to the other arrow if that one is still held.
        /// </summary>
        private Key lastInputKey = Key.None;
        /// <summary>
        /// Arrow keys currently held, without duplicates, so auto-repeat KeyDown events do not pile
        /// up and a release can fall back to a key that is still down.
        /// </summary>
        private List<Key> inputKeyList = new List<Key>();

        // 玩家飛機位置
        private int currentUserPositionY;

        /// <summary>
        /// Set once from the matrix width and the plane image width and never changed afterwards;
        /// only the Y position follows player input.
        /// </summary>
        private int currentUserPositionX;

        // 讀寫鎖 - 守住 monsterList ，使用 Sort、ToArray、FindAll時需要使用到
        private ReaderWriterList<MovingItem> monsterList = new ReaderWriterList<MovingItem>();

        // 讀寫鎖 - 守護 bulletList
        private ReaderWriterList<MovingItem> bulletList = new ReaderWriterList<MovingItem>();

        // 讀寫鎖 - 守護 bombList
        private ReaderWriterList<MovingItem> bombList = new ReaderWriterList<MovingItem>();

        // 讀寫鎖 - 守護 lifeList
        private ReaderWriterList<MovingItem> lifeList = new ReaderWriterList<MovingItem>();

        // 怪物屬性樣板
        private List<MonsterAttribute> monsterAttributes;

        // 射擊射平
        private bool bulletIsSloping;

        // 射擊射平-偵測變化
        private bool bulletSlopChanged;

        // 射擊射平-進度條的寬度
        private double bulletSlopBarWidth;

        // 射擊射平-進度條的間距
        private Thickness bulletSlopBarMargin;

        // 射擊是否能發射 & 設定發射相關
        private bool bulletIsEnabled = true;

        /// <summary>
        /// Counts bulletShootingTimer ticks since a shot; the timer re-enables firing on its second
        /// tick, so the cooldown is two 150 ms intervals.
        /// </summary>
        private int bulletIsEnabledTime;
        /// <summary>
        /// Milliseconds of spread shot already used, increased by 30 per tick; it is reset to 0
        /// whenever a type-3 monster dies.
        /// </summary>
        private int bulletIsSlopingTime;

        // 引爆動畫時間(到多少上限為止)
        private int planeExplosionProgress;

        // 戰機是否受傷
        private bool planeIsHit;

        // 改變遊戲外框顏色的動態
        private GameBoxBackgroundStyle gameBoxBackgroundStyle;

        // 示範 - 自動控制
        private bool isAutoMoving = false;

        // 示範 - 無敵
        private bool isPlaneInvincible = false;

        // 記錄玩家分數
        private int playerScore;

        // 設定每過多少星分數星星會等級提升
        private int starLevel = 10000000;

        // 遊戲結束顯示堆疊
        private List<int> scoreBoard;

        // 圖片
        private BitmapImage userPlaneImage = new BitmapImage();

        /// <summary>
        /// Images shared by every bullet and explosion item; InitItemsImage replaces these
        /// placeholders with the source images.
        /// </summary>
        private BitmapImage bulletImage = new BitmapImage();
        private BitmapImage explosionImage = new BitmapImage();

        // 設定NPC出現次數
        private readonly List<int> nPCAppearTimes = new List<int>() { 0, 0, 0, 0 };

        // 設定NPC命中次數
        private readonly List<int> nPCHitTimes = new List<int>() { 0, 0, 0, 0 };

        // 設定畫面的延遲時間
        private int setDisplayDelayTime = 32;

        // 設定子彈發射的延遲時間
        private int setBulletShootingTime = 150;

        // 設定子彈特殊射擊的延遲時間(2000毫秒?)
        private int setBulletSlopShootingTime = 2000;

        /// <summary>
        /// Both the slop timer interval and the amount added to bulletIsSlopingTime per tick, so
        /// the bar tracks real time: 2000 / 30 means the countdown ends on the 67th tick.
        /// </summary>
        private int slopShootingInterval = 30;
        /// <summary>
        /// Full width of the spread-shot progress bar, used for the shrink calculation and restored
        /// when the bar is hidden.
        /// </summary>
        private int slopShootingBarWidth = 465;

        // 設定子彈的X軸間隔位置(移動間隔位置)
        private double setBulletX = 20;

        // 設定子彈的Y軸間隔位置
        private double setBulletY = 3.5;

        // 設定敵機輛數
        private int monsterCount = basicMonsterAmount;

        // 設定敵機類型的出現機率
        private int monsterA1Rate = 50;

        /// <summary>
        /// Spawn odds out of the 1 to 99 range drawn in MonsterGenerating: values below 50 give the
        /// first type (49 values), 50 to 94 give the second (45 values), and 95 to 99 give the
        /// third (5 values).
        /// </summary>
        private int monsterA2Rate = 45;

        // 設定boss出現的秒數(單位:秒)
        private int bossAppearTime = 10;

        /// <summary>
        /// Holds every image, point list and sound path the game uses; each item and drawing method
        /// reads from this single instance.
        /// </summary>
        private ShootingPlaneSource shootingPlaneSource = new ShootingPlaneSource();

        /// <summary>
        /// Plays character animations on the matrix layer for debut, leave and game-over; it is
        /// disposed when the window closes.
        /// </summary>
        private AnimationHandler_ShootingPlane AnimationHandler_ShootingPlane_Matrix { get; set; }

        /// <summary>
        /// GIF controllers created lazily the first time each GIF is played, so the completion
        /// handler is attached only once; later plays rewind to frame 0.
        /// </summary>
        private ImageAnimationController readyGoAnimationController;
        private ImageAnimationController startGameAnimationController;
        private ImageAnimationController endGameAnimationController;
        /// <summary>
        /// Animation library built in InitAnimation; the matrix animation handler is constructed on
        /// top of it.
        /// </summary>
        private AnimationHelper animationLibraryHandler;

        #endregion Fields

        #region 建構子

        /// <summary>
        /// Takes the main window only to read its view model. It sets up timers, images, positions
        /// and animations, and loads the saved score board, mute flag and sounds. Any exception is
        /// logged, and the remaining setup steps are skipped.
        /// </summary>
        public ShootingPlane(Window main_window)
        {
            try
            {
                InitializeComponent();
                this.Focus();
                // Focus is requested again once the window is loaded, because keyboard input
                // (arrows, space, escape) only reaches InputKeyDown and InputKeyUp while this
                // window has focus.
                this.Loaded += delegate { Keyboard.Focus(this); };
                DataContext = this;

                //取得MainWindow的DataContext
                mainWindowViewModel = (MainWindowViewModel)main_window.DataContext;

                // Order matters: InitItemsImage must assign userPlaneImage before
                // InitUserPlanePosition reads its pixel width. InitImagesSize runs before anything
                // reads GetPixelWidth or GetPixelHeight from these source images. The First call
                // on the score board below throws if no entry has the tag, which lands in the
                // catch and skips the mute, IME and sound setup.
                InitTimerSetting();
                InitImagesSize();
                InitItemsImage();
                InitUserPlanePosition();
                InitMonsterAttribute();
                InitAnimation();

                // 檢查白眉非法的背景
                CheckAchievementForPlayingBackground();

                // 抓取設定檔中的分數板，ScoreBoard為五筆數據
                scoreBoard = AchievementHelper.UserRecord.ScoreBoard.First(x => x.Key == UserScoreRecord_Tag.SP_ScoreBoard).Value;

                // 遊戲聲音
                Menu_isMute.IsChecked = isMute = mainWindowViewModel.appConfig.isMuteShootingPlane;

                // Disable input method editor(IME) on this window
                InputMethod.SetIsInputMethodEnabled(this, false);
                // With the IME off, the space bar arrives as Key.Space; InputKeyUp still also
                // accepts Key.ImeProcessed for the case where an IME intercepts it.
                InputMethod.SetPreferredImeState(this, InputMethodState.Off);

                //讀取聲音檔
                sounds_path = shootingPlaneSource.shooterSoundsPath; // 讀取Source.cs的檔案
                // sounds_path must be set before LoadSoundPlayers, which loads the players used by
                // SoundPlay, SoundPause and SoundMute.
                LoadSoundPlayers();
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        ~ShootingPlane()
        {
            try
            {
                this.Loaded -= delegate { Keyboard.Focus(this); };
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        #endregion 建構子

        #region UIs - XAML元件觸發內容

        /// <summary>
        /// Fires a shot off the UI thread; BulletShooting itself enforces the Playing state, the
        /// explosion check and the cooldown, so extra clicks are simply ignored.
        /// </summary>
        private void LeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            Task.Run(() => BulletShooting());
        }

        private void MouseWheelMove(object sender, MouseWheelEventArgs e)
        {
            try
            {
                // When called on the UI thread, the handler re-runs itself on the thread pool and
                // returns. The position update therefore happens off the dispatcher, just as in
                // the key handlers and the main loop.
                if (this.Dispatcher.CheckAccess())
                {
                    Task.Run(() => MouseWheelMove(sender, e));
                    return;
                }

                //依照滑鼠移動的方向改變飛機的位置
                if (e.Delta < 0)
                {
                    // Wheel toward the user (negative Delta) moves down 6 units, away moves up.
                    // Each bound leaves room for one more step, so the plane stops short of the
                    // bottom by the step size; going up from 70 in steps of 6 stops at 4.
                    if (currentUserPositionY < (shootingGroundHeight - (userPlaneImage.Height / 1.8)) - mouseUserMovingStep)
                    {
                        currentUserPositionY += mouseUserMovingStep;
                    }
                }
                else if (e.Delta > 0)
                {
                    if (currentUserPositionY > 0 + mouseUserMovingStep)
                    {
                        currentUserPositionY -= mouseUserMovingStep;
                    }
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        private void StartGameClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Resets score, lives, lists and counters, and replays the start sequence through
                // GetReady.
                InitializeGame();
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        private void CloseGameClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        private void ExitGameClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Leaving the game plays the end GIF first; EndGame_Gif_AnimationCompleted closes
                // the window when it finishes, so the leave animation on the matrix runs alongside
                // it.
                TotalScoreBoard.Visibility = Visibility.Hidden;
                EndGame.Visibility = Visibility.Visible;
                // The controller and its completion handler are created on first use only; later
                // exits reuse them and rewind to frame 0.
                if (endGameAnimationController == null)
                {
                    ImageBehavior.AddAnimationCompletedHandler(EndGame_Gif, EndGame_Gif_AnimationCompleted);
                    endGameAnimationController = ImageBehavior.GetAnimationController(EndGame_Gif);
                }
                endGameAnimationController.GotoFrame(0);
                endGameAnimationController.Play();
                EventParameter parameter = new EventParameter();
                parameter.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character_Matrix, AnimationTag_Action.ShootingPlaneLeave);
                AnimationHandler_ShootingPlane_Matrix.UpdateAnimationImmediately(parameter);
                //該視窗是在主執行緒創造出來的，請小心謹慎
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        // 按鍵事件 - 飛機動作
        private void InputKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Same thread hop as MouseWheelMove: the UI-thread call re-queues the handler on
                // the thread pool and returns, so the body below never runs on the dispatcher.
                if (this.Dispatcher.CheckAccess())
                {
                    Task.Run(() => InputKeyDown(sender, e));
                    return;
                }

                //上下鍵可以控制飛機的移動
                if (e.Key == Key.Down)
                {
                    // A key is recorded only if a step is possible right now. AirplaneMoveTicker
                    // re-checks the bound on every step, so holding a key against an edge does
                    // nothing.
                    if (CheckUserPlaneCanMoveDown())
                    {
                        UpdateInputKey(e.Key);
                    }
                }
                else if (e.Key == Key.Up)
                {
                    if (CheckUserPlaneCanMoveUp())
                    {
                        UpdateInputKey(e.Key);
                    }
                }
                else if (e.Key == Key.Escape)
                {
                    // Close must run on the UI thread, and this code is on a pool thread after the
                    // hop above, so the close is marshalled back through the dispatcher.
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    (Action)delegate ()
                    {
                        CloseGameClick(null, null);
                    });
                }
                else if (e.Key == Key.D)
                {
                    // ElapsedLogger, 計算統計結果
                    ElapsedLogger.Action("ShootingPlane Average", ElapsedLogger.Stage.PrintAvg);
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        // 按鍵事件 - 子彈
        private void InputKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    Task.Run(() => InputKeyUp(sender, e));
                    return;
                }

                //空白鍵發射子彈
                if ((e.Key == Key.Down) || (e.Key == Key.Up))
                {
                    // Drops the released arrow. If the other arrow is still held, movement
                    // switches to it; otherwise the move timer stops and the plane halts.
                    inputKeyList.RemoveAll(x => x == e.Key);
                    if (inputKeyList.Count > 0)
                    {
                        lastInputKey = inputKeyList.Last();
                    }
                    else
                    {
                        airplaneMoveTimer.Stop();
                    }
                }
                //2021.05.26 改為大小寫(SPACE)都能發射
                else if (e.Key == Key.Space || e.Key == Key.ImeProcessed)
                {
                    // Firing happens on key release, so holding space fires once; the cooldown in
                    // BulletShooting still applies.
                    BulletShooting();
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        //自動移動
        private void AutoMoveClick(object sender, RoutedEventArgs e)
        {
            // Demo toggle: when on, the main loop calls AutoMovingTest every tick, and
            // GameoverDisplay restarts the game automatically.
            isAutoMoving = !isAutoMoving;
        }

        //無敵
        private void InvincibleClick(object sender, RoutedEventArgs e)
        {
            // Demo toggle read by UserPlaneHitting: collisions still flash the plane but no life
            // or points are lost.
            isPlaneInvincible = !isPlaneInvincible;
        }

        //開啟教學
        private void OpenTutorial(object sender, RoutedEventArgs e)
        {
            try
            {
                // The sprite hiding and GIF rewinds are queued to the dispatcher from a pool
                // thread; the window itself is hidden synchronously below.
                Task.Run(() =>
                {
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    (Action)delegate ()
                    {
                        //消失遊玩飛機
                        ShootingPlaneImage.Visibility = Visibility.Hidden;
                        ShootingPlaneImage.Source = null;
                        if (startGameAnimationController != null)
                        {
                            startGameAnimationController.Pause();
                            startGameAnimationController.GotoFrame(0);
                        }
                        if (readyGoAnimationController != null)
                        {
                            readyGoAnimationController.Pause();
                            readyGoAnimationController.GotoFrame(0);
                        }
                    });
                });

                // Setting GameOverDisplay stops the frame timer through GameStatusChanged, so the
                // game does not keep running behind the tutorial.
                gameStatus = GameStatus.GameOverDisplay;
                Hide();
                Tutorial_PlaneShooting tutorial = new Tutorial_PlaneShooting(this);
                // The tutorial gets this window as its owner argument, and its Closed event goes
                // to the main view model's MiniGameClosed handler rather than back to this window.
                tutorial.Closed += new EventHandler(mainWindowViewModel.MiniGameClosed);
                tutorial.Show();
                tutorial.Topmost = true;
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        // 視窗大小改變時，改變隱藏按鈕依圖示
        private void ShootingPlane_WindowStateChanged(object sender, EventArgs e)
        {
            try
            {
                // Keeps the close button variant and the full-screen menu check in step with the
                // actual window state, including maximizing done by other means.
                WindowState state = ((ShootingPlane)sender).WindowState;
                if (state == WindowState.Normal)
                {
                    CloseGameCircleButton.Visibility = Visibility.Visible;
                    CloseGameCircleButtonFullScreen.Visibility = Visibility.Collapsed;
                    // Setting IsChecked here raises FullScreen_CheckedChanged, but that handler
                    // only changes WindowState when it differs, so the two handlers do not loop.
                    FullScreen_MenuItem.IsChecked = false;
                }
                else if (state == WindowState.Maximized)
                {
                    CloseGameCircleButton.Visibility = Visibility.Collapsed;
                    CloseGameCircleButtonFullScreen.Visibility = Visibility.Visible;
                    FullScreen_MenuItem.IsChecked = true;
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        //右鍵選單
        private void FullScreen_CheckedChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // One handler serves both Checked and Unchecked; the routed event name tells them
                // apart.
                if (e.RoutedEvent.Name.Equals("Checked"))
                {
                    if (WindowState == WindowState.Normal)
                    {
                        WindowState = WindowState.Maximized;
                    }
                }
                else if (e.RoutedEvent.Name.Equals("Unchecked"))
                {
                    if (WindowState == WindowState.Maximized)
                    {
                        WindowState = WindowState.Normal;
                    }
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        //右鍵消音
        private void Mute_CheckedChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // The new mute state is saved into the app config so the next session starts with
                // the same setting, and it is applied to the loaded players at once.
                isMute = (bool)Menu_isMute.IsChecked;
                mainWindowViewModel.appConfig.isMuteShootingPlane = isMute;
                SoundMute(isMute);
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        // 初戰待命遊戲動畫
        private void ReadyBoard_Gif_AnimationCompleted(object sender, RoutedEventArgs e)
        {
            try
            {
                // Last step of the start sequence: once the ready board is hidden and the plane
                // shown on the UI thread, setting Playing starts the frame timer and the stopwatch
                // through GameStatusChanged.
                Task.Run(async () =>
                {
                    await Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                             (Action)delegate ()
                             {
                                 ReadyBoard.Visibility = Visibility.Hidden;
                                 ShootingPlaneImage.Visibility = Visibility.Visible;
                             });

                    // 初戰待命遊戲動畫, 給遊戲狀態
                    gameStatus = GameStatus.Playing;
                    SoundPlay("Shooter_Background");
                });
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        // 開始遊戲動畫
        private void StartGame_Gif_AnimationCompleted(object sender, RoutedEventArgs e)
        {
            // Skips the ready countdown if the window was hidden (for example, by the tutorial)
            // while the start GIF was still finishing.
            if (!this.IsVisible)
            {
                return;
            }
            StartGame.Visibility = Visibility.Hidden;
            ReadyGoGifDisPlay();
        }

        // 遊戲結束動畫
        private void EndGame_Gif_AnimationCompleted(object sender, RoutedEventArgs e)
        {
            //該視窗是在主執行緒創造出來的，請小心謹慎
            EndGame.Visibility = Visibility.Hidden;
            // Closing here raises ShootingPlaneWindowClosing and ShootingPlaneWindowClosed, which
            // record the round and release timers and animations.
            Close();
        }

        // 初戰倒數動畫
        private async void ReadyGoGifDisPlay()
        {
            try
            {
                // Middle step of the start sequence, reached from
                // StartGame_Gif_AnimationCompleted. The ready GIF's completion leads to
                // ReadyBoard_Gif_AnimationCompleted, which starts play.
                ReadyBoard.Visibility = Visibility.Visible;
                if (readyGoAnimationController == null)
                {
                    ImageBehavior.AddAnimationCompletedHandler(ReadyBoard_Gif, ReadyBoard_Gif_AnimationCompleted);
                    readyGoAnimationController = ImageBehavior.GetAnimationController(ReadyBoard_Gif);
                }
                readyGoAnimationController.GotoFrame(0);
                readyGoAnimationController.Play();

                // The get-ready sound plays 1.5 s into the GIF. If the window was hidden in the
                // meantime, it is skipped.
                await Task.Delay(1500);
                if (!this.IsVisible)
                {
                    return;
                }
                SoundPlay("Shooter_GetReady");
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        //保護層切換 - 改變外框顏色
        private void ChangeGameBackgroundClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Flips between the basic and red frame by swapping both close-button styles and
                // all eight frame pieces from the window resources; gameBoxBackgroundStyle records
                // which set is showing.
                if (gameBoxBackgroundStyle == GameBoxBackgroundStyle.Basic)
                {
                    gameBoxBackgroundStyle = GameBoxBackgroundStyle.Red;

                    CloseGameCircleButton.Style = (Style)Resources["ShootingPlaneCloseButtonStyle_R"];
                    CloseGameCircleButtonFullScreen.Style = (Style)Resources["ShootingPlaneTipCloseButtonStyle_R"];
                    GameBoxBackgroundLT.Source = (BitmapImage)Resources["briveria_gb_frame_R_LT"];
                    GameBoxBackgroundMT.Source = (BitmapImage)Resources["briveria_gb_frame_R_MT"];
                    GameBoxBackgroundRT.Source = (BitmapImage)Resources["briveria_gb_frame_R_RT"];
                    GameBoxBackgroundML.Source = (BitmapImage)Resources["briveria_gb_frame_R_ML"];
                    GameBoxBackgroundMR.Source = (BitmapImage)Resources["briveria_gb_frame_R_MR"];
                    GameBoxBackgroundLB.Source = (BitmapImage)Resources["briveria_gb_frame_R_LB"];
                    GameBoxBackgroundMB.Source = (BitmapImage)Resources["briveria_gb_frame_R_MB"];
                    GameBoxBackgroundRB.Source = (BitmapImage)Resources["briveria_gb_frame_R_RB"];
                }
                else
                {
                    gameBoxBackgroundStyle = GameBoxBackgroundStyle.Basic;

                    CloseGameCircleButton.Style = (Style)Resources["ShootingPlaneCloseButtonStyle"];
                    CloseGameCircleButtonFullScreen.Style = (Style)Resources["ShootingPlaneTipCloseButtonStyle"];
                    GameBoxBackgroundLT.Source = (BitmapImage)Resources["briveria_gb_frame_LT"];
                    GameBoxBackgroundMT.Source = (BitmapImage)Resources["briveria_gb_frame_MT"];
                    GameBoxBackgroundRT.Source = (BitmapImage)Resources["briveria_gb_frame_RT"];
                    GameBoxBackgroundML.Source = (BitmapImage)Resources["briveria_gb_frame_ML"];
                    GameBoxBackgroundMR.Source = (BitmapImage)Resources["briveria_gb_frame_MR"];
                    GameBoxBackgroundLB.Source = (BitmapImage)Resources["briveria_gb_frame_LB"];
                    GameBoxBackgroundMB.Source = (BitmapImage)Resources["briveria_gb_frame_MB"];
                    GameBoxBackgroundRB.Source = (BitmapImage)Resources["briveria_gb_frame_RB"];
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        //拖曳機制
        private void Root_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A left press only starts a drag if the button is still down after 10 ms, so a
                // quick click is not turned into a window move.
                if (e.ChangedButton == MouseButton.Left)
                {
                    Task.Delay(10).ContinueWith(_ =>
                    {
                        Dispatcher.BeginInvoke(
                            DispatcherPriority.Normal,
                            (Action)delegate ()
                            {
                                if (Mouse.LeftButton == MouseButtonState.Pressed)
                                {
                                    // DragMove returns only after the button is released. The
                                    // synthetic MouseLeftButtonUp that follows gives handlers
                                    // waiting for a release the event the drag consumed.
                                    DragMove();

                                    // 再觸發 Left Mouse Up，避免滑鼠釋放時事件的誤觸
                                    RaiseEvent(
                                        new MouseButtonEventArgs(
                                            e.MouseDevice,
                                            e.Timestamp,
                                            MouseButton.Left
                                        )
                                        { RoutedEvent = UIElement.MouseLeftButtonUpEvent }
                                    );
                                }
                            }
                        );
                    });
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        // 視窗啟動跟關閉時，調整遊戲畫面陰影
        private void Window_Activated(object sender, EventArgs e)
        {
            try
            {
                // Active windows get a wider blur and tighter bottom corners; see
                // ChangePlayGroundShadow for the values.
                ChangePlayGroundShadow(true);
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            try
            {
                ChangePlayGroundShadow(false);

                //失焦時清空按鍵紀錄
                airplaneMoveTimer.Stop();
                // Key-up events can be lost once focus leaves, so the held-key state is cleared
                // here to stop the plane from moving on its own after reactivation.
                lastInputKey = Key.None;
                inputKeyList.Clear();
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        /// <summary>
        /// Hides the main window while the game shows and keeps the returned state for restoring it
        /// on unload or pause.
        /// </summary>
        private void ShootingPlane_Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 隱藏主視窗
            windowStatus = MainWindow.tempMainWindow.ShowHideMainWindow(false, true, false);
        }

        private void ShootingPlane_Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // 恢復主視窗
            MainWindow.tempMainWindow.ShowHideMainWindow(windowStatus, true);
        }

        // 視窗關閉
        private void ShootingPlaneWindowClosing(object sender, CancelEventArgs e)
        {
            // Order matters: audio is released first, then a paused window is activated so threads
            // blocked by the pause can run to completion before the round is recorded.
            isClosing = true;
            try
            {
                // 釋放聲音
                if (mediaPlayers != null)
                {
                    mediaPlayers.UnLoadAudio();
                }
                // isPaused comes from the base window; activating it is what lets the threads
                // blocked by Pause() continue while the window closes.
                if (isPaused)
                {
                    // 視窗關閉期間，喚醒被 Pause() 暫停的 Thread
                    Activate();
                }

                // 關卡紀錄
                GameUserRecord(true);
                // Passing true skips the score board update, so only play time is added when
                // closing mid-round. The GameOverDisplay status then stops the frame timer and
                // makes DrawPlayingImage return early.
                gameStatus = GameStatus.GameOverDisplay;
                AnimationHandler_ShootingPlane_Matrix.PlayAnimationFrameTimer.Stop();
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
            finally
            {
                // Runs even if the steps above threw, so the base exit handling for this game
                // always happens.
                ExitGame("ShootingPlane");
            }
        }

        private void ShootingPlaneWindowClosed(object sender, EventArgs e)
        {
            try
            {
                //停止計時
                playingTimer.Stop();
                // Each timer is stopped, unhooked and nulled. Unhooking uses a new delegate
                // instance for the same method, which the event removes by target and method
                // equality.
                playingTimer.Elapsed -= new ElapsedEventHandler(PlayingGameTicker);
                playingTimer = null;
                bulletShootingTimer.Stop();
                bulletShootingTimer.Elapsed -= new ElapsedEventHandler(BulletShootingTicker);
                bulletShootingTimer = null;
                bulletSlopShootingTimer.Stop();
                bulletSlopShootingTimer.Elapsed -= new ElapsedEventHandler(BulletSlopShootingTicker);
                bulletSlopShootingTimer = null;
                airplaneMoveTimer.Stop();
                airplaneMoveTimer.Elapsed -= new ElapsedEventHandler(AirplaneMoveTicker);
                airplaneMoveTimer = null;

                // 釋放 InfinityAnimation
                AnimationHandler_ShootingPlane_Matrix.Dispose();
                // The animation handler is disposed and the library released before the cached
                // image sizes are cleared and the monster templates dropped.
                animationLibraryHandler = null;

                // 清除 Bitmap
                BitmapImageExtensions.ClearImagesSize();
                if (monsterAttributes != null)
                {
                    monsterAttributes.Clear();
                }
                monsterAttributes = null;

                // 釋放動畫
                ImageBehavior.RemoveAnimationCompletedHandler(ReadyBoard_Gif, ReadyBoard_Gif_AnimationCompleted);
                // Each GIF handler is removed even if its controller was never created; the
                // controllers are disposed only when they exist.
                readyGoAnimationController?.Dispose();
                readyGoAnimationController = null;

                ImageBehavior.RemoveAnimationCompletedHandler(StartGame_Gif, StartGame_Gif_AnimationCompleted);
                startGameAnimationController?.Dispose();
                startGameAnimationController = null;

                ImageBehavior.RemoveAnimationCompletedHandler(EndGame_Gif, EndGame_Gif_AnimationCompleted);
                endGameAnimationController?.Dispose();
                endGameAnimationController = null;
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        #endregion UIs - XAML元件觸發內容

        #region Methods - 用戶創建的函式

        // 遊戲進行中的計時器
        private void PlayingGameTicker(object sender, EventArgs e)
        {
            // ElapsedLogger, 開始計時
            ElapsedLogger.Action("ShootingPlane Ticker", ElapsedLogger.Stage.StopAndPrint, Convert.ToInt32(setDisplayDelayTime * 0.8), Convert.ToInt32(setDisplayDelayTime * 1.6));
            // Runs on a pool thread on every Elapsed event. The tick timer is closed and reopened
            // here, so each measurement spans one interval; the bounds 26 and 51 ms are 0.8 and
            // 1.6 times the 32 ms interval, rounded by Convert.ToInt32.
            ElapsedLogger.Action("ShootingPlane Ticker", ElapsedLogger.Stage.Start);

            // The game pass runs as a separate task, so a slow frame does not hold the timer
            // thread; overlapping passes are possible if one takes longer than 32 ms.
            Task.Run(() => PlayingGameTicker());
        }

        // 遊戲進行中的主運行
        private void PlayingGameTicker()
        {
            // ElapsedLogger, 開始計時
            ElapsedLogger.Action("ShootingPlane MainLoop", ElapsedLogger.Stage.Start);

            try
            {
                // Order per frame: spawn, move monsters, advance the plane's death explosion, move
                // bullets, resolve hits and escapes on the new positions, grow explosions, then
                // draw the result. Moving collision before movement would test last frame's
                // positions.
                MonsterGenerating();
                MonsterMoving();
                // Once the last life is gone, this call runs every frame to advance
                // planeExplosionProgress until the game ends.
                if (planeExplosionProgress > 0)
                {
                    UserPlaneHitting();
                }

                BulletMoving();
                MonsterExistingCheck();
                BombExplosion();

                // Drawing comes after all state changes of this frame, so the snapshot taken
                // inside shows the frame's final positions.
                DrawPlayingImage();
                if (isAutoMoving)
                {
                    // Demo movement runs after drawing, so its changes appear in the next frame.
                    AutoMovingTest();
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }

            // ElapsedLogger, 停止計時
            ElapsedLogger.Action("ShootingPlane MainLoop", ElapsedLogger.Stage.StopAndPrint, 0, 10);
        }

        // 子彈射擊計時器
        private void BulletShootingTicker(object sender, EventArgs e)
        {
            try
            {
                // 子彈間隔計時
                if (bulletIsEnabledTime == 0)
                {
                    // The first tick after a shot only counts; the second re-enables firing and
                    // stops the timer, giving a cooldown of about 300 ms at the 150 ms interval.
                    bulletIsEnabledTime++;
                }
                else
                {
                    // Stopping here means the timer only runs during a cooldown; BulletShooting
                    // starts it again with the next shot.
                    bulletShootingTimer.Stop();
                    bulletIsEnabledTime = 0;
                    bulletIsEnabled = true;
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        // 子彈射擊射平計時器 - 總秒數為setBulletSlopShootingTime
        private void BulletSlopShootingTicker(object sender, EventArgs e)
        {
            try
            {
                // 射平子彈間隔計時
                if (bulletIsSlopingTime < setBulletSlopShootingTime && playingTimer.Enabled)
                {
                    // Tells DisplaySlopProgressBar that there is something to redraw. The
                    // countdown advances only while the frame timer is enabled, so a pause or game
                    // over freezes it, and the else branch ends the spread shot.
                    bulletSlopChanged = true;
                    bulletIsSlopingTime += slopShootingInterval;
                    // Remaining fraction times the full bar width: at 1000 of 2000 ms used, (1 -
                    // 0.5) × 465 = 232.5.
                    double newSlopTiming = (1 - ((double)bulletIsSlopingTime / setBulletSlopShootingTime)) * slopShootingBarWidth;
                    // Widths under 16 are snapped to 0, so the bar vanishes instead of drawing a
                    // sliver in the final ticks.
                    bulletSlopBarWidth = newSlopTiming < 16 ? 0 : newSlopTiming;
                    // The bar shifts right by one third of the width it lost: at width 232.5 the
                    // left margin is 166 + (465 - 232.5) / 3 = 243.5; at full width it is 166.
                    bulletSlopBarMargin = new Thickness(166 + ((slopShootingBarWidth - bulletSlopBarWidth) / 3), 0, 0, 87);
                }
                else
                {
                    // Ending the spread shot lets DisplaySlopProgressBar hide the bar on its next
                    // call and clear the change flag.
                    bulletIsSloping = false;
                    bulletSlopShootingTimer.Stop();
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        // 飛機操作間隔計時器
        private void AirplaneMoveTicker(object sender, EventArgs e)
        {
            try
            {
                // 飛機移動
                if (lastInputKey == Key.Down)
                {
                    // Each step re-checks the bound, so holding a key stops the plane at the edge
                    // rather than passing it.
                    if (CheckUserPlaneCanMoveDown())
                    {
                        currentUserPositionY += keyboardUserMovingStep;
                    }
                }
                else if (lastInputKey == Key.Up)
                {
                    if (CheckUserPlaneCanMoveUp())
                    {
                        currentUserPositionY -= keyboardUserMovingStep;
                    }
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        //白名單-外框變更為preview
        private void CheckAchievementForPlayingBackground()
        {
            try
            {
                // The frame-change menu item is added only when the Blast_Off achievement exists,
                // is accomplished and is unlocked.
                if (AchievementHelper.UserAchievementData.UserAchievementItemList.Any(x => x.AchievementName == Achievement_Tag.Blast_Off))
                {
                    AchievementItem blastOffItem = AchievementHelper.UserAchievementData.UserAchievementItemList.FirstOrDefault(x => x.AchievementName == Achievement_Tag.Blast_Off);
                    // FirstOrDefault cannot return null here, because the Any check above already
                    // found a matching item.
                    if (blastOffItem.Accomplished && blastOffItem.IsUnlocked)
                    {
                        NotifyIconHelper.AddContextMenuItem(RightClickMenu, "ChangeFrame", 2, this);
                    }
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        // 防止飛機移出範圍 - 往下
        private bool CheckUserPlaneCanMoveDown()
        {
            bool retVal = false;
            try
            {
                // The bottom limit uses the image's Height divided by 1.8 rather than its pixel
                // height, and keeps one 3-unit step of margin so the next step stays inside.
                if (currentUserPositionY < (shootingGroundHeight - (userPlaneImage.Height / 1.8)) - keyboardUserMovingStep)
                {
                    retVal = true;
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
            return retVal;
        }

        // 防止飛機移出範圍 - 往上
        private bool CheckUserPlaneCanMoveUp()
        {
            bool retVal = false;
            try
            {
                // Keeps one step of margin at the top: going up from the start position 70 in
                // steps of 3 stops at 1.
                if (currentUserPositionY > 0 + keyboardUserMovingStep)
                {
                    retVal = true;
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
            return retVal;
        }

        // 自動移動
        private void AutoMovingTest()
        {
            try
            {
                // Elapsed.Seconds is the seconds component (0 to 59), so the plane moves down
                // during even seconds and up during odd ones; the two branches cover every value.
                if (currentPlayingStopwatch.Elapsed.Seconds % 2 == 0)
                {
                    if (CheckUserPlaneCanMoveDown())
                    {
                        currentUserPositionY += keyboardUserMovingStep;
                    }
                }
                else if (currentPlayingStopwatch.Elapsed.Seconds % 2 == 1)
                {
                    if (CheckUserPlaneCanMoveUp())
                    {
                        currentUserPositionY -= keyboardUserMovingStep;
                    }
                }
                // Tries to fire on every frame; only BulletShooting's cooldown limits the rate.
                BulletShooting();
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        /// <summary>GameStatus有變化時會刺發此介面</summary>
        public override void GameStatusChanged()
        {
            try
            {
                // Only Playing and GameOverDisplay act; other statuses leave the timer as it is.
                switch (gameStatus)
                {
                    case GameStatus.Playing:
                        // When not paused, entering Playing starts the frame timer and restarts
                        // the stopwatch from zero, so each round's time begins at the moment play
                        // starts.
                        if (!isPaused)
                        {
                            playingTimer.Enabled = true;
                            currentPlayingStopwatch.Restart();
                        }
                        break;

                    // Disabling the timer stops new frames. GameoverDisplay disables it again and,
                    // in auto-move mode, starts a new round.
                    case GameStatus.GameOverDisplay:
                        playingTimer.Enabled = false;
                        GameoverDisplay();
                        break;
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        //宇宙璀璨絢爛的畫面出現(遊戲開始)
        public void ShootingPlaneShow()
        {
            try
            {
                // Registers this game in the main view model's recent-display list; GamePause
                // removes the entry and GameRestart adds it back.
                mainWindowViewModel.RecentMatrixDisplay.Add("ShootingPlane");
                // One frame is drawn off the UI thread before the window shows, so the matrix and
                // the window have an image right away.
                Task.Run(() => DrawPlayingImage());
                InitializeGame();
                if (RegistryHelper.isDebugMode)
                {
                    MonsterAccount.Visibility = Visibility.Visible;
                }
                Show();
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        public override void GamePause()
        {
            // The base pause runs first; then the frame timer, stopwatch, spread-shot countdown,
            // GIFs and sound are all stopped, and the main window is restored.
            base.GamePause();

            if (mainWindowViewModel != null)
            {
                mainWindowViewModel.RecentMatrixDisplay.Remove("ShootingPlane");
            }

            playingTimer.Stop();
            currentPlayingStopwatch.Stop();
            bulletSlopShootingTimer.Stop();
            startGameAnimationController?.Pause();
            readyGoAnimationController?.Pause();
            endGameAnimationController?.Pause();
            SoundPause(true);

            // 恢復主視窗
            MainWindow.tempMainWindow.ShowHideMainWindow(windowStatus, true);
        }

        public override void GameRestart()
        {
            base.GameRestart();

            mainWindowViewModel.RecentMatrixDisplay.Add("ShootingPlane");

            // The timers and stopwatch resume only if a round was in progress; GIFs resume only if
            // they had not finished, and the main window is hidden again.
            if (gameStatus == GameStatus.Playing)
            {
                playingTimer.Start();
                currentPlayingStopwatch.Start();
                bulletSlopShootingTimer.Start();
            }
            if (startGameAnimationController?.IsComplete == false)
            {
                startGameAnimationController?.Play();
            }
            if (readyGoAnimationController?.IsComplete == false)
            {
                readyGoAnimationController?.Play();
            }
            if (endGameAnimationController?.IsComplete == false)
            {
                endGameAnimationController?.Play();
            }
            SoundPause(false);

            // 隱藏主視窗
            windowStatus = MainWindow.tempMainWindow.ShowHideMainWindow(false, true, false);
        }

        // 計時器初始設定
        private void InitTimerSetting()
        {
            try
            {
                // Intervals are in milliseconds. Each timer's Elapsed runs on a thread-pool
                // thread, because no synchronizing object is set.
                playingTimer.Interval = setDisplayDelayTime;
                playingTimer.Elapsed += new ElapsedEventHandler(PlayingGameTicker);

                bulletShootingTimer.Interval = setBulletShootingTime;
                bulletShootingTimer.Elapsed += new ElapsedEventHandler(BulletShootingTicker);

                bulletSlopShootingTimer.Interval = slopShootingInterval;
                bulletSlopShootingTimer.Elapsed += new ElapsedEventHandler(BulletSlopShootingTicker);

                airplaneMoveTimer.Interval = airplaneMoveDelay;
                airplaneMoveTimer.Elapsed += new ElapsedEventHandler(AirplaneMoveTicker);
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        //縮放圖片大小
        private void InitImagesSize()
        {
            try
            {
                // Every image whose pixel size is read later through GetPixelWidth or
                // GetPixelHeight gets SetPixelSize called once here; the temporary list is dropped
                // afterwards.
                List<BitmapImage> pixel_list = new List<BitmapImage>()
                {
                    //怪物
                    shootingPlaneSource.MonsterImageV1,
                    shootingPlaneSource.MonsterImageV2,
                    shootingPlaneSource.MonsterImageV3,
                    shootingPlaneSource.MonsterImageV4,

                    //炸彈
                    shootingPlaneSource.BombImageV1,

                    //子彈
                    shootingPlaneSource.LaserImageV4,

                    //飛機
                    shootingPlaneSource.PlaneImageSmallV11,
                    shootingPlaneSource.PlaneImageSmallV231,

                    //血量條
                    shootingPlaneSource.LifeB
                };
                foreach (var item in pixel_list)
                {
                    item.SetPixelSize();
                }
                pixel_list.Clear();
                pixel_list = null;
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        //item設定圖片
        private void InitItemsImage()
        {
            // One image is shared by the player plane, every bullet and every explosion. The
            // plane's pixel size also sets the bullet spawn point and the collision box.
            userPlaneImage = shootingPlaneSource.PlaneImageSmallV231;
            bulletImage = shootingPlaneSource.LaserImageV4;
            explosionImage = shootingPlaneSource.BombImageV1;
        }

        //初始化 飛機 位置 & 四周範圍
        private void InitUserPlanePosition()
        {
            // The plane starts at Y 70 and sits 10 units in from the right edge of the matrix.
            // This runs again for every new round.
            currentUserPositionY = 70;
            currentUserPositionX = matrix_width - userPlaneImage.GetPixelWidth() - 10;
        }

        //怪物-enemy的外觀
        private void InitMonsterAttribute()
        {
            // Template per monster type, as (number, health, score, image, speed levels). Types 1
            // and 2 die in one hit and types 3 and 4 in two; type 4 is the boss. Spawns clone
            // these, so each monster has its own health.
            monsterAttributes = new List<MonsterAttribute>()
            {
                new MonsterAttribute(1, 1, 300, shootingPlaneSource.MonsterImageV3, shootingPlaneSource.NPC03Points),
                new MonsterAttribute(2, 1, 500, shootingPlaneSource.MonsterImageV2, shootingPlaneSource.NPC02Points),
                new MonsterAttribute(3, 2, 700, shootingPlaneSource.MonsterImageV1, shootingPlaneSource.NPC01Points),
                new MonsterAttribute(4, 2, 1000, shootingPlaneSource.MonsterImageV4, shootingPlaneSource.NPCBOSSPoints),
            };
        }

        //遊戲初始化
        private void InitializeGame()
        {
            try
            {
                // Resets everything a round changes; the lists are cleared after GetReady queues
                // its background work.
                planeExplosionProgress = 0;
                planeIsHit = false;
                monsterCount = basicMonsterAmount;
                playerScore = 0;
                InitUserPlanePosition();

                //開始就緒(英雄啟程!)按鈕觸發遊戲運作
                GetReady();

                // 清除敵人、子彈、爆炸
                monsterList.Clear();
                bulletList.Clear();
                bombList.Clear();
                lifeList.Clear();

                // 初始化飛機血條
                lifeList.Add(new MovingItem(200, 141, 0, 0, shootingPlaneSource.PlaneImageSmallV11));
                // Three life icons, 24 units apart at Y 141, inside the 28-unit strip below the
                // 140-unit playfield. UserPlaneHitting removes the leftmost first.
                lifeList.Add(new MovingItem(224, 141, 0, 0, shootingPlaneSource.PlaneImageSmallV11));
                lifeList.Add(new MovingItem(248, 141, 0, 0, shootingPlaneSource.PlaneImageSmallV11));

                // Index i counts monster number i + 1, so index 3 is the boss; these counters feed
                // the end-of-round table, the achievements and the monster limit.
                for (int i = 0; i < 4; i++)
                {
                    nPCAppearTimes[i] = 0;
                    nPCHitTimes[i] = 0;
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        //初始化動畫
        private void InitAnimation()
        {
            try
            {
                // A fresh library is loaded from the app base directory, and an empty queue is
                // registered under the Character_Matrix key before the handler for that layer is
                // built on it.
                animationLibraryHandler = new AnimationHelper(mainWindowViewModel);
                animationLibraryHandler.Init_Animation(AppInfo.BaseDir);
                animationLibraryHandler.AnimationQueue.Add("Character_Matrix", new List<Animation_CombinedData>());
                AnimationHandler_ShootingPlane_Matrix = new AnimationHandler_ShootingPlane(AnimationLayer.Character_Matrix, animationLibraryHandler);
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        //怪物的結算畫面  中的怪物顯示
        private void DisplayCalculateMonster()
        {
            try
            {
                // The labels show kills and appearances per monster type; index 3 is the boss.
                // Called every frame from the draw dispatch.
                NPC01_hittimes.Content = nPCHitTimes[0].ToString();
                NPC02_hittimes.Content = nPCHitTimes[1].ToString();
                NPC03_hittimes.Content = nPCHitTimes[2].ToString();
                NPCBOSS_hittimes.Content = nPCHitTimes[3].ToString();

                NPC01_appeartimes.Content = nPCAppearTimes[0].ToString();
                NPC02_appeartimes.Content = nPCAppearTimes[1].ToString();
                NPC03_appeartimes.Content = nPCAppearTimes[2].ToString();
                NPCBOSS_appeartimes.Content = nPCAppearTimes[3].ToString();
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        // 控制第三種怪物死亡後的射平狀態
        private void DisplaySlopProgressBar()
        {
            // Skips UI work unless the slop ticker changed something since the bar was last
            // hidden.
            if (!bulletSlopChanged)
            {
                return;
            }
            try
            {
                // While the spread shot is active, the bar copies the width and margin last
                // computed by BulletSlopShootingTicker.
                if (bulletIsSloping)
                {
                    SlopBulletProgress.Visibility = Visibility.Visible;
                    SlopBulletProgressBar.Visibility = Visibility.Visible;
                    SlopBulletProgressBar.Width = bulletSlopBarWidth;
                    SlopBulletProgressBar.Margin = bulletSlopBarMargin;
                }
                else
                {
                    // On the first frame after the countdown ends, the bar is hidden, reset to
                    // full width and the change flag cleared, so later frames return at once.
                    bulletSlopChanged = false;
                    SlopBulletProgress.Visibility = Visibility.Hidden;
                    SlopBulletProgressBar.Visibility = Visibility.Hidden;
                    SlopBulletProgressBar.Width = slopShootingBarWidth;
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        // 等待指令遊戲觸發開啟畫面
        private void GetReady()
        {
            try
            {
                // The start counter is bumped and a frame drawn on a pool thread, and the UI reset
                // and start GIF are queued to the dispatcher; the caller returns before any of
                // this completes.
                Task.Run(async () =>
                {
                    // 戰機啟程 - 飛機已啟動的次數
                    AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SP_AccStartTimes, 1);

                    DrawPlayingImage();
                    // Stops the matrix frame timer before the debut animation is pushed below with
                    // UpdateAnimationImmediately.
                    AnimationHandler_ShootingPlane_Matrix.PlayAnimationFrameTimer.Stop();

                    await Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                 (Action)delegate ()
                                 {
                                     // The clock reads 00:00, the score board is hidden, the
                                     // current score is shown and the life icons are synced to the
                                     // list before the start GIF plays.
                                     TotalScoreBoard.Visibility = Visibility.Hidden;

                                     //初始時間
                                     GameTimerSec.Text = 0.ToString().PadLeft(2, '0');
                                     GameTimerMin.Text = 0.ToString().PadLeft(2, '0');

                                     //顯示分數
                                     PlayerScore.Text = playerScore.ToString();

                                     // 視窗載入時，畫出飛機血條
                                     DrawLifeImage();

                                     //一入場， 出現準備要遊戲的按鈕
                                     StartGame.Visibility = Visibility.Visible;
                                     // First step of the start sequence: when this GIF completes,
                                     // StartGame_Gif_AnimationCompleted plays the ready countdown.
                                     if (startGameAnimationController == null)
                                     {
                                         ImageBehavior.AddAnimationCompletedHandler(StartGame_Gif, StartGame_Gif_AnimationCompleted);
                                         startGameAnimationController = ImageBehavior.GetAnimationController(StartGame_Gif);
                                     }
                                     startGameAnimationController.GotoFrame(0);
                                     startGameAnimationController.Play();

                                     // 戰機啟程動畫
                                     EventParameter parameter = new EventParameter();
                                     parameter.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character_Matrix, AnimationTag_Action.ShootingPlaneDebut);
                                     AnimationHandler_ShootingPlane_Matrix.UpdateAnimationImmediately(parameter);
                                 });
                });
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        //遊戲結束
        private void GameoverDisplay()
        {
            try
            {
                //遊戲結束關閉畫面，並而呈現結束後相關記分畫面
                playingTimer.Enabled = false;

                // In auto-move mode a finished round immediately starts the next one through
                // InitializeGame and GetReady.
                if (isAutoMoving)
                {
                    InitializeGame();
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        // 播放遊戲結束聲音
        private void GameOverStopGame()
        {
            try
            {
                // Records the score first, so the score board and matrix shown below can include
                // it.
                GameUserRecord(false);
                Task.Run(() =>
                {
                    // The score board, the result animation, hiding the plane and the leaderboard
                    // sound are queued to the dispatcher, because this runs on a pool thread from
                    // the main loop.
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    (Action)delegate ()
                    {
                        // 設定遊戲結束時的分數板
                        SetScoreBoard();

                        // 設定戰機Matrix上的總分
                        SetResultMatrix();

                        //消失遊玩飛機
                        ShootingPlaneImage.Visibility = Visibility.Hidden;
                        ShootingPlaneImage.Source = null;
                        TotalScoreBoard.Visibility = Visibility.Visible;
                        SoundPlay("SFX_UI_Leaderboard");
                    });
                });
                // GameOverDisplay stops the frame timer and blocks further drawing, so the final
                // frame stays put while the score board shows.
                gameStatus = GameStatus.GameOverDisplay;
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        //遊戲結束後，儲存至用戶紀錄
        private void GameUserRecord(bool isCloseGame)
        {
            try
            {
                // 紀錄飛機分數
                if (!isCloseGame)
                {
                    // Only finished rounds enter the top-five score board; closing mid-round
                    // records play time only.
                    AchievementHelper.UserRecord.UpdateScoreBoard(UserScoreRecord_Tag.SP_ScoreBoard, playerScore, 5);
                }

                // 戰機操演 - 飛行時間(每局)
                currentPlayingStopwatch.Stop();
                // Both the per-round maximum (the third argument set to true) and the running
                // total receive the whole seconds of this round.
                double currentTimes = currentPlayingStopwatch.Elapsed.TotalSeconds;
                AchievementHelper.UserRecord.UpdateItem(
                    UserUsageRecord_Tag.SP_PlayingMaxTime,
                    (int)currentTimes,
                    true
                );

                AchievementHelper.UserRecord.UpdateItem(
                    UserUsageRecord_Tag.SP_AccPlayingTime,
                    (int)currentTimes
                );
                // Cleared once recorded, so closing the window after a finished round adds no
                // time a second time.
                currentPlayingStopwatch.Reset();
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        /// <summary>依據玩家分數顯示Matrix資訊</summary>
        private DrawingGroup DrawScoreOnMatrix()
        {
            try
            {
                DrawingGroup bitmapDrawingGroup = new DrawingGroup();
                // Shows only the part of the score below starLevel (10,000,000). The loop walks
                // from the highest digit down, and digit i is (s % 10^i) / 10^(i-1); for 1234, i =
                // 4 gives 1 and i = 1 gives 4. A score of 0 draws a single 0.
                for (int i = (playerScore % starLevel).ToString().Length; i > 0; i--)
                {
                    // Each digit is drawn at the position point for index i - 1, so the ones digit
                    // uses point 0 and the higher digits use the points after it.
                    BitmapSource source = shootingPlaneSource.NumShootingPlaneMatrixImageList[(((playerScore % starLevel) % Convert.ToInt32(Math.Pow(10, i))) / Convert.ToInt32(Math.Pow(10, i - 1)))];
                    bitmapDrawingGroup.Children.Add(new ImageDrawing(source, new Rect(ShootingPlaneScorePositionPoints[i - 1].X, ShootingPlaneScorePositionPoints[i - 1].Y, source.PixelWidth, source.PixelHeight)));
                }
                // The returned group is passed with the game-over animation in SetResultMatrix; on
                // failure null is returned after logging.
                return bitmapDrawingGroup;
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
                return null;
            }
        }

        // 怪物產生區域
        private void MonsterGenerating()
        {
            // ElapsedLogger, 開始計時
            ElapsedLogger.Action("ShootingPlane MonsterGenerating", ElapsedLogger.Stage.Start);

            try
            {
                // The limit on regular monsters rises by one for every three bosses that have
                // appeared: after 6 bosses it is 6 / 3 + 2 = 4. Bosses are excluded from the
                // count, and at most one regular monster is added per frame.
                Random random = new Random();
                // 怪物出沒頻率
                // 總數不得超過monsterCount
                monsterCount = (nPCAppearTimes[3] / 3) + basicMonsterAmount;

                //敵方方塊不超過 monsterCount 顆
                if (monsterList.FindAll(x => x.MonsterAttribute.Monster_number <= 3).Count < monsterCount)
                {
                    // 怪物類型 ( 類型對應到 1~3 )
                    int monster_type = random.Next(1, 100);

                    // 怪物方向
                    int monster_direction = random.Next(-1, 2);

                    // 怪物類型
                    int monster_index;
                    // Picks the type by the rate bands and spawns it at X 0 with a random Y that
                    // keeps the image inside the 140-unit height. The direction -1, 0 or 1 sets
                    // whether it drifts up, straight or down.
                    switch (monster_type)
                    {
                        case int n when (n < monsterA1Rate):
                            monster_index = 0;
                            break;

                        case int n when (n >= monsterA1Rate && n < monsterA1Rate + monsterA2Rate):
                            monster_index = 1;
                            break;

                        case int n when (n >= monsterA1Rate + monsterA2Rate):
                            monster_index = 2;
                            break;

                        default:
                            monster_index = 0;
                            break;
                    }

                    // 怪物出現點
                    int monster_y = random.Next(0, shootingGroundHeight - monsterAttributes[monster_index].Monster_Image.GetPixelHeight());

                    // 怪物出現地方 & 移動方向(上下左右)
                    var monsterItem = new MovingItem(0, monster_y, new MonsterAttribute(monsterAttributes[monster_index]), monster_direction, shootingPlaneSource.NPC01Points.Count(), nPCAppearTimes[3]);

                    //確認敵人位置比例，防止碰撞過多，一次只加一筆
                    if (!CheckMonsterOverlapping(monsterItem))
                    {
                        // A monster that would overlap one already on screen is dropped for this
                        // frame; another attempt happens on the next frame.
                        monsterList.Add(monsterItem);
                        if (monster_index < nPCAppearTimes.Count)
                        {
                            nPCAppearTimes[monster_index]++;
                        }
                        Logger.WriteLog(LogType.DEBUG_LOG, "Monster {0}: x:{1} y:{2}", monster_index.ToString(), monsterItem.Moving_X.ToString(), monsterItem.Moving_Y.ToString());
                    }
                }

                // 特定時間產生Boss - 此為每一秒就會判別是否出發條件的檢查
                if (currentPlayingStopwatch.Elapsed.Seconds >= bossAppearTime)      //觸發秒數爲10秒
                {
                    // Elapsed.Seconds is the seconds component (0 to 59), so bosses come at 10,
                    // 20, 30, 40 and 50 seconds into each minute, and not at whole minutes.
                    if (currentPlayingStopwatch.Elapsed.Seconds % bossAppearTime == 0)
                    {
                        // The main loop runs about thirty times during a qualifying second; the
                        // latch lets only the first pass spawn, and bosses skip the overlap check.
                        if (!isBossAppearing)
                        {
                            isBossAppearing = true;

                            // 怪物出現點
                            int monster_y = random.Next(0, shootingGroundHeight - monsterAttributes[3].Monster_Image.GetPixelHeight());

                            // 怪物方向
                            int monster_direction = random.Next(-1, 2);

                            // 怪物出現地方 & 移動方向(上下左右)
                            var monsterItem = new MovingItem(0, monster_y, new MonsterAttribute(monsterAttributes[3]), monster_direction, shootingPlaneSource.NPC01Points.Count(), nPCAppearTimes[3]);

                            // monsterList += new MonsterBOSS
                            monsterList.Add(monsterItem);
                            nPCAppearTimes[3]++;
                            Logger.WriteLog(LogType.TRACE_LOG, "BossAppear:" + nPCAppearTimes[3].ToString());
                        }
                    }
                    else
                    {
                        // Clearing the latch outside qualifying seconds arms it for the next
                        // multiple of bossAppearTime.
                        isBossAppearing = false;
                    }
                }
                else
                {
                    // Also clears the latch during the first 10 seconds of each minute, when
                    // Seconds is below bossAppearTime.
                    isBossAppearing = false;
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }

            // ElapsedLogger, 停止計時
            ElapsedLogger.Action("ShootingPlane MonsterGenerating", ElapsedLogger.Stage.StopAndPrint, 0, 5);
        }

        //確認敵人的位置比例，防止怪物碰撞撞擊
        private bool CheckMonsterOverlapping(MovingItem newMonster)
        {
            bool retVal = false;
            try
            {
                // The check uses a snapshot of the list and each image's pixel size; any
                // intersection counts, even a one-unit overlap.
                foreach (var item in monsterList.ToArray())
                {
                    Rect item_rect = new Rect(item.Position_X, item.Position_Y, item.Image.GetPixelWidth(), item.Image.GetPixelHeight());
                    Rect new_monster_rect = new Rect(newMonster.Position_X, newMonster.Position_Y, newMonster.Image.GetPixelWidth(), newMonster.Image.GetPixelHeight());
                    if (item_rect.IntersectsWith(new_monster_rect))
                    {
                        retVal = true;
                        break;
                    }
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
            return retVal;
        }

        // 怪物方向改變
        private void MonsterMoving()
        {
            // ElapsedLogger, 開始計時
            ElapsedLogger.Action("ShootingPlane MonsterMoving", ElapsedLogger.Stage.Start);

            try
            {
                // Monsters move right by Moving_X each frame, while Moving_Y bounces between the
                // top and bottom edges.
                foreach (var item in monsterList.ToArray())
                {
                    // movingType是怪物二的獨有屬性
                    if (item.MonsterAttribute.Monster_number == 2)
                    {
                        // 移動方向的Y若與User Y方塊位移超過10則退後
                        if (((item.Position_Y > (currentUserPositionY + 10)) && item.Moving_Y > 0) ||
                            ((item.Position_Y < (currentUserPositionY - 10)) && item.Moving_Y < 0))
                        {
                            // Type 2 tracks the plane: once it is more than 10 units past the
                            // plane's Y and still moving away, its vertical direction flips.
                            // Example: plane at 30, monster at 50 moving +1 flips to -1. Monsters
                            // with Moving_Y 0 never flip.
                            item.Moving_Y = -item.Moving_Y;      //往下(如果角色在上方)
                        }
                    }

                    //移動方向的Y若移動到邊界，退後
                    if (((item.Position_Y + item.Image.GetPixelHeight()) > shootingGroundHeight && item.Moving_Y > 0) ||
                        ((item.Position_Y + item.Moving_Y) < 0 && item.Moving_Y < 0))
                    {
                        //碰到邊緣則往反方向移動
                        item.Moving_Y = -item.Moving_Y;
                    }

                    // The bottom bounce fires once the lower edge passes 140 while moving down;
                    // the top bounce fires when the next step would go above 0 while moving up.
                    item.Position_X += item.Moving_X;
                    item.Position_Y += item.Moving_Y;
                }
                // Sorts by X, largest first, so the monster nearest the plane comes first;
                // later-drawn monsters further left paint over it, and collision checks visit
                // monsters in this order.
                monsterList.Sort(new Comparison<MovingItem>(
                    (x, y) => -x.Position_X.CompareTo(y.Position_X)));      //可能跟怪物圖層有關，快到畫面上方的會被檯住
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }

            // ElapsedLogger, 停止計時
            ElapsedLogger.Action("ShootingPlane MonsterMoving", ElapsedLogger.Stage.StopAndPrint, 0, 5);
        }

        // 確認怪物存在 或 是 被幹掉
        private void MonsterExistingCheck()
        {
            // ElapsedLogger, 開始計時
            ElapsedLogger.Action("ShootingPlane MonsterExistingCheck", ElapsedLogger.Stage.Start);

            try
            {
                // For each monster, bullets are tested first. If no bullet hit, the plane box
                // (inset by 5 and 3 units) is tested, and a collision costs a life and removes the
                // monster. Otherwise, a monster within one step of the right edge escapes, costing
                // 10 points and being removed, except while the plane is exploding.
                List<MovingItem> deleteList = new List<MovingItem>();
                foreach (var monster in monsterList.ToArray())
                {
                    // 用monster本身來判斷碰撞區域大小
                    Rect monster_rect = new Rect(monster.Position_X, monster.Position_Y, monster.Image.GetPixelWidth(), monster.Image.GetPixelHeight());
                    MovingItem monster_bullet = null;
                    // All bullets share the same X speed, so the list runs from the furthest left
                    // (oldest) to the furthest right (newest); the break below relies on this.
                    foreach (var bullet in bulletList.ToArray())
                    {
                        // 進行子彈爆破怪物處理
                        if (
                            monster.Position_X + monster.Image.GetPixelWidth() < bullet.Position_X
                        )
                        {
                            // This bullet starts past the monster's right edge, and every later
                            // bullet is further right, so none can hit this monster.
                            break;
                        }

                        // The box is widened by setBulletX, the bullet's per-frame travel, so a
                        // bullet that jumps 20 units in one frame cannot skip over a thin monster.
                        Rect bullet_react = new Rect(bullet.Position_X, bullet.Position_Y, bullet.Image.GetPixelWidth() + setBulletX, bullet.Image.GetPixelHeight());
                        if (monster_rect.IntersectsWith(bullet_react) == true)
                        {
                            // 怪物生命扣除1，表示子彈碰撞到怪物
                            monster.MonsterAttribute.Monster_health -= 1;
                            monster_bullet = bullet;
                            monster.Is_monster_hit = true;

                            // Hit bullets are removed after the inner loop. A kill counts toward
                            // the type's hit counter, adds the template's score and starts an
                            // explosion at the monster's position.
                            if (monster.MonsterAttribute.Monster_health <= 0)
                            {
                                // 怪物生命小於等於0，表示此個子彈打爆後排除
                                deleteList.Add(monster);
                                nPCHitTimes[monster.MonsterAttribute.Monster_number - 1]++;
                                if (monster.MonsterAttribute.Monster_number == 3)
                                {
                                    // Killing a type-3 monster restarts the full spread-shot
                                    // countdown, even if one is already running.
                                    bulletIsSloping = true;
                                    bulletIsSlopingTime = 0;
                                    bulletSlopShootingTimer.Start();
                                }
                                //遊戲-怪物被射爆，紀錄玩家獲得多少分
                                playerScore += monster.MonsterAttribute.Monster_score;
                                Logger.WriteLog(LogType.TRACE_LOG, "UserGetScore:" + playerScore.ToString());
                                MovingItem new_bomb = new MovingItem(monster.Position_X, monster.Position_Y, 0, 0, explosionImage);
                                bombList.Add(new_bomb);

                                // 播放爆炸聲
                                SoundPlay("Shooter_Explosion");
                                // A killed monster stops testing bullets, so one bullet per frame
                                // accounts for its death.
                                break;
                            }
                        }
                    }

                    // 檢查怪物是否有被射中
                    if (monster_bullet != null)
                    {
                        // 有射中
                        // 子彈碰撞怪物後，此為將此個子彈碰撞之後清空
                        bulletList.Remove(monster_bullet);
                    }
                    else
                    {
                        //user 有無受傷 (與怪物相撞)
                        Rect user_react = new Rect(currentUserPositionX + 5, currentUserPositionY + 3, userPlaneImage.GetPixelWidth() - 5, userPlaneImage.GetPixelHeight() - 6);

                        // 玩家與怪物有無相撞?
                        if (monster_rect.IntersectsWith(user_react) == true)
                        {
                            // 飛機爆破
                            UserPlaneHitting();

                            // 刪除此次被銷毀的怪物
                            deleteList.Add(monster);
                        }
                        else if (matrix_width - monster.Position_X < monster.Moving_X && planeExplosionProgress == 0)
                        {
                            // 讓怪物逃跑
                            playerScore -= deduction;

                            // 讓玩家分數不要遞減過頭
                            playerScore = Math.Max(playerScore, 0);

                            // 刪除此次被銷毀的怪物
                            deleteList.Add(monster);
                        }
                    }
                }

                // Removals wait until every monster has been checked, because the loop above walks
                // a snapshot and should not change the list mid-pass.
                foreach (var item in deleteList)
                {
                    monsterList.Remove(item);
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }

            // ElapsedLogger, 停止計時
            ElapsedLogger.Action("ShootingPlane MonsterExistingCheck", ElapsedLogger.Stage.StopAndPrint, 0, 5);
        }

        //玩家扣血
        private void UserPlaneHitting()
        {
            try
            {
                // Called from a plane collision and, once the lives are gone, on every frame;
                // planeIsHit makes the next single-colour frame draw the hit sprite.
                planeIsHit = true;
                // With invincibility on, the life and the 10 points are kept, but the flash still
                // shows.
                if (lifeList.Count() > 0 && !isPlaneInvincible)
                {
                    playerScore -= deduction;
                    //讓玩家分數不要遞減過頭
                    playerScore = Math.Max(playerScore, 0);
                    // Removes the leftmost icon first, and DrawLifeImage hides icons from the
                    // right as the count drops.
                    lifeList.RemoveAt(0);
                    SoundPlay("Shooter_Damaged");
                }

                //结束游戏
                if (lifeList.Count() == 0)
                {
                    //第一次進入引爆狀態是 0
                    //開始將引爆底部 +1
                    if (planeExplosionProgress == 0)
                    {
                        // The first call with no lives left starts a plane explosion slightly left
                        // of the plane; drawing of the plane stops once progress is above 0.
                        MovingItem new_bomb = new MovingItem(currentUserPositionX - 5, currentUserPositionY, 0, 0, explosionImage);
                        bombList.Add(new_bomb);

                        // 播放爆炸聲
                        SoundPlay("Shooter_Explosion");
                    }
                    else if (planeExplosionProgress > 10)
                    {
                        //引爆底部到 10進位之後遊戲結束
                        playingTimer.Stop();
                        // Game over arrives when progress is past 10: the first call adds the
                        // explosion and sets it to 1, ten more frames count it up to 11, and the
                        // next call ends the game, about 12 frames (near 0.4 s) after the last
                        // life.
                        GameOverStopGame();
                        // 戰機游玩 - 遊戲結束次數
                        AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SP_AccPlayTimes, 1);

                        // 戰機操演 - 射落飛機總數
                        int hitCounts = 0;
                        // Adds the kills of all four types together; this total feeds both the
                        // running count and the single-round maximum.
                        foreach (var nPCHitTime in nPCHitTimes)
                        {
                            hitCounts += nPCHitTime;
                        }
                        // 射落飛機總數
                        AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SP_HitCounts, hitCounts);

                        // 戰機操演 - 射落飛機最大瞬間量 - 飛機踢爆最大量
                        AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SP_HitMaxCounts, hitCounts, true);

                        // Returning skips the increment below, so progress stays at 11 after game
                        // over.
                        return;
                    }

                    // 引爆底部 +1
                    planeExplosionProgress++;
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        // 子彈移動
        private void BulletMoving()
        {
            // ElapsedLogger, 開始計時
            ElapsedLogger.Action("ShootingPlane BulletMoving", ElapsedLogger.Stage.Start);

            try
            {
                List<MovingItem> deleteList = new List<MovingItem>();
                foreach (var bullet in bulletList.ToArray())
                {
                    // A bullet is kept while it is more than one step from the left edge and its
                    // next Y stays inside 0 to 140. Example: at X 35 it moves to 15, and on the
                    // next frame 15 - 20 fails the test and it is removed.
                    if (bullet.Position_X - setBulletX > 0 &&
                        (bullet.Position_Y + bullet.Moving_Y) > 0 &&
                        (bullet.Position_Y + bullet.Moving_Y) < shootingGroundHeight)
                    {
                        // Bullets travel leftwards, so Moving_X is subtracted. Spread bullets also
                        // move 3.5 units up or down per frame.
                        bullet.Position_X -= bullet.Moving_X;
                        bullet.Position_Y += bullet.Moving_Y;
                    }
                    else
                    {
                        deleteList.Add(bullet);
                    }
                }

                // Removal happens after the pass, because the loop iterates a snapshot.
                foreach (var item in deleteList)
                {
                    bulletList.Remove(item);
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }

            // ElapsedLogger, 停止計時
            ElapsedLogger.Action("ShootingPlane BulletMoving", ElapsedLogger.Stage.StopAndPrint, 0, 5);
        }

        // 子彈爆煤
        private void BombExplosion()
        {
            // ElapsedLogger, 開始計時
            ElapsedLogger.Action("ShootingPlane BombExplosion", ElapsedLogger.Stage.Start);

            try
            {
                List<MovingItem> deleteList = new List<MovingItem>();
                foreach (var bomb in bombList.ToArray())
                {
                    // Explosions start at 5 and grow 4 per frame until both sides reach 40: 5, 9,
                    // ..., 37, 41. A bomb at 41 is removed on the next frame, so it is drawn at
                    // the sizes 9 to 41.
                    if (bomb.Width < maxExplosionScope || bomb.Height < maxExplosionScope)
                    {
                        if (bomb.Width <= maxExplosionScope)
                        {
                            // A side that is already 40 or more stops growing while the other
                            // catches up; because both grow in step from 5, they reach 41
                            // together.
                            bomb.Width += explosionInterval;
                        }
                        if (bomb.Height <= maxExplosionScope)
                        {
                            bomb.Height += explosionInterval;
                        }
                    }
                    else
                    {
                        deleteList.Add(bomb);
                    }
                }

                // Removed after the pass, since the loop walks a snapshot of the list.
                foreach (var item in deleteList)
                {
                    bombList.Remove(item);
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }

            // ElapsedLogger, 停止計時
            ElapsedLogger.Action("ShootingPlane BombExplosion", ElapsedLogger.Stage.StopAndPrint, 0, 5);

        }

        #region 繪製飛機射平遊戲部分

        //繪製遊戲中的畫面到matrix上
        private void DrawPlayingImage()
        {
            // ElapsedLogger, 開始計時
            ElapsedLogger.Action("ShootingPlane DrawPlayingImage", ElapsedLogger.Stage.Start);

            try
            {
                // Once the round is in game-over display no frames are drawn, so the score board
                // and the result animation are not overwritten.
                if (gameStatus == GameStatus.GameOverDisplay)
                {
                    return;
                }

                // The lists are copied on the calling pool thread so the dispatcher draws one
                // consistent frame while the next pass may already be changing the lists.
                MovingItem[] monster_array = monsterList.ToArray();
                MovingItem[] bullet_array = bulletList.ToArray();
                MovingItem[] bomb_array = bombList.ToArray();
                MovingItem[] life_array = lifeList.ToArray();

                // ElapsedLogger, StartCounting
                ElapsedLogger.Action("ShootingPlane Dispatcher", ElapsedLogger.Stage.Start);

                // Send is the highest dispatcher priority, so the frame is drawn ahead of other
                // queued UI work.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Send,
                    (Action)delegate ()
                    {
                        // ElapsedLogger, StopCounting
                        ElapsedLogger.Action("ShootingPlane Dispatcher", ElapsedLogger.Stage.Stop);

                        //先畫右邊矩陣
                        DrawPlayingImage_B(monster_array, bullet_array, bomb_array, life_array);
                        //再畫左邊矩陣
                        DrawPlayingImage_A(monster_array, bullet_array, bomb_array, life_array);

                        // The clock shows the stopwatch's minutes and seconds components, padded
                        // to two digits.
                        GameTimerSec.Text = currentPlayingStopwatch.Elapsed.Seconds.ToString().PadLeft(2, '0');
                        GameTimerMin.Text = currentPlayingStopwatch.Elapsed.Minutes.ToString().PadLeft(2, '0');
                        PlayerScore.Text = playerScore.ToString();

                        //怪物的結算畫面  中的怪物顯示
                        DisplayCalculateMonster();

                        //顯示射平的進度條
                        DisplaySlopProgressBar();
                        // ElapsedLogger, 停止計時
                        ElapsedLogger.Action("ShootingPlane Dispatcher", ElapsedLogger.Stage.Print, 0, 10);
                    });
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }

            // ElapsedLogger, 停止計時
            ElapsedLogger.Action("ShootingPlane DrawPlayingImage", ElapsedLogger.Stage.StopAndPrint, 0, 5);
        }

        //繪製遊戲中的畫面到matrix上A -雙色 (畫的方式很蠢，因為是直接重畫不是拿之前的畫面)
        private void DrawPlayingImage_A(MovingItem[] monster_array, MovingItem[] bullet_array, MovingItem[] bomb_array, MovingItem[] lift_array)
        {
            try
            {
                // Rebuilds the colour frame from scratch in layers: background, monsters,
                // explosions, bullets, the plane, then life icons. Each is clipped to the 140-unit
                // playfield plus the 28-unit strip below it.
                DrawingGroup bitmapDrawingGroup = new DrawingGroup();

                // 建立背景
                bitmapDrawingGroup.Children.Add(new ImageDrawing(shootingPlaneSource.BackgroundImage, new Rect(0, 0, matrix_width, shootingGroundHeight + 28)));

                //建立 monsterList 怪物
                foreach (var item in monster_array)
                {
                    // Monsters and bullets use the pixel sizes cached in each item, while
                    // explosions use their growing Width and Height.
                    bitmapDrawingGroup.Children.Add(new ImageDrawing(item.Image, new Rect(item.Position_X, item.Position_Y, item.PixelWidth, item.PixelHeight)));
                }

                //建立 爆炸
                foreach (var item in bomb_array)
                {
                    bitmapDrawingGroup.Children.Add(new ImageDrawing(item.Image, new Rect(item.Position_X, item.Position_Y, item.Width, item.Height)));
                }

                //建立 bulletList 子彈
                foreach (var item in bullet_array)
                {
                    bitmapDrawingGroup.Children.Add(new ImageDrawing(item.Image, new Rect(item.Position_X, item.Position_Y, item.PixelWidth, item.PixelHeight)));
                }

                //建立 使用者1號飛機  中途碰到怪物將扣分，會閃爍
                if (planeExplosionProgress == 0)
                {
                    // The plane is left out once its death explosion has started.
                    bitmapDrawingGroup.Children.Add(new ImageDrawing(userPlaneImage, new Rect(currentUserPositionX, currentUserPositionY, userPlaneImage.GetPixelWidth(), userPlaneImage.GetPixelHeight())));
                }

                //建立 飛機血條
                foreach (var item in lift_array)
                {
                    // In this frame the life icons are drawn as images; the single-colour frame
                    // uses the Life1 to Life3 controls instead.
                    bitmapDrawingGroup.Children.Add(new ImageDrawing(item.Image, new Rect(item.Position_X, item.Position_Y, item.PixelWidth, item.PixelHeight)));
                }

                // 畫成matrix
                DrawingImage drawingImage = new DrawingImage(
                    new DrawingGroup()
                    {
                        Children = { bitmapDrawingGroup },
                        ClipGeometry = new RectangleGeometry(
                            new Rect(0, 0, matrix_width, shootingGroundHeight + 28)
                        )
                    }
                );

                // 遊戲繪製矩陣顯示
                matrixHelper?.ShowMatrix(TranslateToBitmap(drawingImage), "ShootingPlane");

                drawingImage.Freeze();
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        //繪製遊戲中的畫面到matrix上B -單色
        private void DrawPlayingImage_B(MovingItem[] monster_array, MovingItem[] bullet_array, MovingItem[] bomb_array, MovingItem[] lift_array)
        {
            try
            {
                DrawingGroup bitmapDrawingGroup = new DrawingGroup();

                // 建立背景
                bitmapDrawingGroup.Children.Add(new ImageDrawing(shootingPlaneSource.BackgroundImageEmpty, new Rect(0, 0, matrix_width, shootingGroundHeight + 28)));

                //建立 monsterList 怪物
                foreach (var item in monster_array)
                {
                    // A monster hit in this frame is drawn with the hit variant of its type's
                    // sprite, chosen by Monster_number - 1.
                    if (item.Is_monster_hit == false)
                    {
                        bitmapDrawingGroup.Children.Add(new ImageDrawing(shootingPlaneSource.NPCPartBList[item.MonsterAttribute.Monster_number - 1], new Rect(item.Position_X, item.Position_Y, item.Image.GetPixelWidth(), item.Image.GetPixelHeight())));
                    }
                    else
                    {
                        bitmapDrawingGroup.Children.Add(new ImageDrawing(shootingPlaneSource.NPCPartBHitList[item.MonsterAttribute.Monster_number - 1], new Rect(item.Position_X, item.Position_Y, item.Image.GetPixelWidth(), item.Image.GetPixelHeight())));
                        // Clearing the flag after drawing makes the hit sprite last for one frame
                        // only. This frame is built before the colour one, which does not read the
                        // flag.
                        item.Is_monster_hit = false;
                    }
                }

                //建立 爆炸
                foreach (var item in bomb_array)
                {
                    // Explosions here are fixed at 30 by 30, with the sprite chosen by size:
                    // (Width - 10) / 6 - 1, with integer division, clamped at 0. The drawn widths
                    // 9, 13, 17, 21, 25, 29, 33, 37, 41 select sprites 0, 0, 0, 0, 1, 2, 2, 3, 4.
                    bitmapDrawingGroup.Children.Add(new ImageDrawing(shootingPlaneSource.ExplosionPartBList[((item.Width - 10) / 6 - 1 >= 0 ? ((item.Width - 10) / 6 - 1) : 0)], new Rect(item.Position_X, item.Position_Y, 30, 30)));

                    //建立 爆炸造成飛機變色
                    if (planeExplosionProgress > 0)
                    {
                        // During the plane's death explosion, each explosion also gets an overlay
                        // from the plane-explosion sprite list, using the same index.
                        bitmapDrawingGroup.Children.Add(new ImageDrawing(shootingPlaneSource.ExplosionPlanePartBList[((item.Width - 10) / 6 - 1 >= 0 ? ((item.Width - 10) / 6 - 1) : 0)], new Rect(item.Position_X, item.Position_Y, 30, 30)));
                    }
                }

                //建立 bulletList 子彈
                foreach (var item in bullet_array)
                {
                    bitmapDrawingGroup.Children.Add(new ImageDrawing(shootingPlaneSource.BulletB, new Rect(item.Position_X, item.Position_Y, item.PixelWidth, item.PixelHeight)));
                }

                //建立 使用者1號飛機  中途碰到怪物將扣分，會閃爍
                if (planeExplosionProgress == 0)
                {
                    // The hit flag from UserPlaneHitting swaps in the hit sprite for one frame and
                    // is then cleared.
                    if (planeIsHit == false)
                    {
                        bitmapDrawingGroup.Children.Add(new ImageDrawing(shootingPlaneSource.UserPlaneB, new Rect(currentUserPositionX, currentUserPositionY, userPlaneImage.GetPixelWidth(), userPlaneImage.GetPixelHeight())));
                    }
                    else
                    {
                        //碰撞後的動畫狀態-重複畫一次飛機但有字動畫
                        bitmapDrawingGroup.Children.Add(new ImageDrawing(shootingPlaneSource.UserPlaneBHit, new Rect(currentUserPositionX, currentUserPositionY, userPlaneImage.GetPixelWidth(), userPlaneImage.GetPixelHeight())));
                        planeIsHit = false;
                    }
                }

                //建立 飛機血條
                DrawLifeImage();

                // 畫成matrix
                DrawingImage drawingImage = new DrawingImage(
                    new DrawingGroup()
                    {
                        Children = { bitmapDrawingGroup },
                        ClipGeometry = new RectangleGeometry(
                            new Rect(0, 0, matrix_width, shootingGroundHeight + 28)
                        )
                    }
                );

                // 圖示出現在遊戲視窗
                ShootingPlaneImage.Source = drawingImage;

                drawingImage.Freeze();
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        //繪製飛機血條
        private void DrawLifeImage()
        {
            try
            {
                // Shows one control per remaining life: with 2 lives, Life1 and Life2 are visible
                // and Life3 is hidden.
                for (int i = 0; i < 3; i++)
                {
                    //如果生命次數超過 i=1，那就+2
                    if (i < lifeList.Count())
                    {
                        switch (i)
                        {
                            case 0:
                                Life1.Visibility = Visibility.Visible;
                                break;

                            case 1:
                                Life2.Visibility = Visibility.Visible;
                                break;

                            case 2:
                                Life3.Visibility = Visibility.Visible;
                                break;
                        }
                    }
                    else
                    {
                        switch (i)
                        {
                            case 0:
                                Life1.Visibility = Visibility.Hidden;
                                break;

                            case 1:
                                Life2.Visibility = Visibility.Hidden;
                                break;

                            case 2:
                                Life3.Visibility = Visibility.Hidden;
                                break;
                        }
                    }
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        // 飛機射擊更新位置
        private void BulletShooting()
        {
            try
            {
                //遊戲進行中 & 子彈有啟動顯示
                if (gameStatus == GameStatus.Playing && planeExplosionProgress == 0)
                {
                    // 檢查子彈發射是否有間隔
                    if (bulletIsEnabled)
                    {
                        //先進入等待發射狀態(false) 開啟間隔時間
                        bulletIsEnabled = false;
                        // The cooldown starts before the bullet is created. The bullet appears at
                        // the plane's left edge, 5 units above its vertical centre, moving
                        // setBulletX units left per frame.
                        bulletShootingTimer.Start();

                        //取的本體+圖呈大小 的參數
                        MovingItem new_bullet = new MovingItem(matrix_width - userPlaneImage.GetPixelWidth(), currentUserPositionY + (userPlaneImage.GetPixelHeight() / 2) - 5, setBulletX, 0, bulletImage);
                        bulletList.Add(new_bullet);
                        // During the spread shot, two more bullets leave from the same point,
                        // moving 3.5 units up and 3.5 units down per frame.
                        if (bulletIsSloping)
                        {
                            new_bullet = new MovingItem(matrix_width - userPlaneImage.GetPixelWidth(), currentUserPositionY + (userPlaneImage.GetPixelHeight() / 2) - 5, setBulletX, -setBulletY, bulletImage);
                            bulletList.Add(new_bullet);
                            new_bullet = new MovingItem(matrix_width - userPlaneImage.GetPixelWidth(), currentUserPositionY + (userPlaneImage.GetPixelHeight() / 2) - 5, setBulletX, setBulletY, bulletImage);
                            bulletList.Add(new_bullet);
                        }

                        //發射子彈的聲音
                        SoundPlay("Shooter_Fire");
                    }
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        private void UpdateInputKey(Key inputKey)
        {
            try
            {
                // The most recent key wins even if it is already in the list.
                lastInputKey = inputKey;
                // Auto-repeat KeyDown events for a held key do not add duplicates, so one release
                // fully removes the key in InputKeyUp.
                if (!inputKeyList.Any(x => x == inputKey))
                {
                    inputKeyList.Add(inputKey);
                }
                // Starts the repeat timer only when it is idle.
                if (!airplaneMoveTimer.Enabled)
                {
                    airplaneMoveTimer.Start();
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        // 綁定 scoreBoard 至 ScoreBoardStackPanel 上
        private void SetScoreBoard()
        {
            try
            {
                TotalScoreTitleDisplay.Text = playerScore.ToString();

                int index = 0;
                // Fills at most five labels in list order; any entries after the fifth are
                // ignored.
                foreach (int score in scoreBoard)
                {
                    switch (index)
                    {
                        case 0:
                            Score_1.Text = score.ToString();
                            break;

                        case 1:
                            Score_2.Text = score.ToString();
                            break;

                        case 2:
                            Score_3.Text = score.ToString();
                            break;

                        case 3:
                            Score_4.Text = score.ToString();
                            break;

                        case 4:
                            Score_5.Text = score.ToString();
                            break;
                    }

                    index++;
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        //遊戲結束後，在conan上結算得分的部分
        private void SetResultMatrix()
        {
            try
            {
                EventParameter parameter = new EventParameter();
                parameter.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character_Matrix, AnimationTag_Action.ShootingPlaneGameOver_01);
                // Plays the game-over animation on the matrix with the score digits from
                // DrawScoreOnMatrix laid over it.
                AnimationHandler_ShootingPlane_Matrix.UpdateAnimationImmediately(parameter, DrawScoreOnMatrix());
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        #endregion 繪製飛機射平遊戲部分

        //遊戲區-變更陰影
        private void ChangePlayGroundShadow(bool windowActive)
        {
            try
            {
                // The active window gets a blur radius of 36 and bottom corners of 50, the
                // inactive one 15 and 70; the top corners stay 130.
                if (windowActive)
                {
                    ShootingPlaneBlurEffect.Radius = 36;
                    ShootingPlaneBGBorder.CornerRadius = new CornerRadius(130, 130, 50, 50);
                }
                else
                {
                    ShootingPlaneBlurEffect.Radius = 15;
                    ShootingPlaneBGBorder.CornerRadius = new CornerRadius(130, 130, 70, 70);
                }
            }
            catch (Exception message)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
            }
        }

        #endregion Methods - 用戶創建的函式
    }
}

#region 類別

namespace RenviLix
{
    //整個遊戲介面的主要特定屬性設定
    public partial class ShootingPlane : MiniGameWindow
    {
        //移動物件的參數
        public class MovingItem
        {
            public MovingItem()
            {
            }

            //for Bullet Set
            public MovingItem(double x, double y, double moveX, double moveY, BitmapImage image)
            {
                // Used for bullets, explosions and life icons. Width and Height start at the
                // minimum explosion size (5) and only matter for explosions. The image pixel size
                // is cached at construction.
                Position_X = x;
                Position_Y = y;
                Moving_X = moveX;
                Moving_Y = moveY;
                Width = minExplosionScope;
                Height = minExplosionScope;
                Is_monster_hit = false;
                Image = image;
                PixelHeight = image.GetPixelHeight();
                PixelWidth = image.GetPixelWidth();
            }

            //for Bullet Clone
            public MovingItem(MovingItem movingItem)
            {
                // Copies the position, motion, image, hit flag and monster template reference;
                // Width and Height are not copied.
                Position_X = movingItem.Position_X;
                Position_Y = movingItem.Position_Y;
                Moving_X = movingItem.Moving_X;
                Moving_Y = movingItem.Moving_Y;
                Image = movingItem.Image;
                Is_monster_hit = movingItem.Is_monster_hit;
                MonsterAttribute = movingItem.MonsterAttribute;
                PixelHeight = movingItem.PixelHeight;
                PixelWidth = movingItem.PixelWidth;
            }

            //for Monster Set
            public MovingItem(double x, double y, MonsterAttribute attributes, int monster_direction, int npc01_points_count, int monster_level_speed)
            {
                // Monster constructor: the speed comes from the template's level list, using the
                // boss count so far as the level, and the image and pixel size come from the
                // template.
                Position_X = x;
                Position_Y = y;
                MonsterAttribute = attributes;

                //讓 moving 動態移動(x,y)
                SettingMonsterLevelPoint(monster_direction, npc01_points_count, monster_level_speed);
                // The image is taken from the attributes after SettingMonsterLevelPoint has set
                // the motion.
                Image = attributes.Monster_Image;
                PixelHeight = Image.GetPixelHeight();
                PixelWidth = Image.GetPixelWidth();
            }

            /// <summary>
            /// The cached pixel sizes are used when drawing; the collision code reads the image's
            /// size directly.
            /// </summary>
            public BitmapImage Image { get; set; }
            public int PixelHeight { get; set; }
            public int PixelWidth { get; set; }

            // X座標
            public double Position_X { get; set; }

            // Y座標
            public double Position_Y { get; set; }

            // X移動方向
            public double Moving_X { get; set; }

            // Y移動方向
            public double Moving_Y { get; set; }

            // 爆炸寬度
            public int Width { get; set; }

            // 爆炸高度
            public int Height { get; set; }

            // 怪物屬性
            public MonsterAttribute MonsterAttribute { get; set; }

            // 怪物是否被子彈擊中?
            public bool Is_monster_hit { get; set; }

            //Monster by Level
            public void SettingMonsterLevelPoint(int monster_direction, int npc01_points_count, int BossCount)
            {
                try
                {
                    // Picks the speed level from the monster's point list and adds a random
                    // tenth-step extra to the vertical speed.
                    Random random = new Random();

                    //影響X Y 多少分比
                    int extraSpeedTenths = 0;
                    // The level is the boss count, capped at one less than the size of the NPC01
                    // point list. For example, with 5 points, 2 bosses give index 2 and 7 bosses
                    // give index 4.
                    int levelIndex = Math.Min(npc01_points_count - 1, BossCount);
                    Moving_X = MonsterAttribute.Monster_level[levelIndex].X;
                    // The random extra is added only for levels with some vertical speed, so a
                    // level with Y 0 keeps monsters level for every direction.
                    if (MonsterAttribute.Monster_level[levelIndex].Y != 0)
                    {
                        extraSpeedTenths = random.Next(0, 10);
                    }

                    // The extra is 0.0 to 0.9, and the direction -1, 0 or 1 sets the sign.
                    // Example: Y 1 with a draw of 3 and direction -1 gives -1.3; direction 0
                    // always gives 0.
                    Moving_Y = (MonsterAttribute.Monster_level[levelIndex].Y + (extraSpeedTenths / 10d)) * monster_direction;
                }
                catch (Exception message)
                {
                    Logger.WriteLog(LogType.ERROR_LOG, $"Error : {message.ToString()}");
                }
            }
        }

        // 怪物屬性
        public class MonsterAttribute
        {
            public MonsterAttribute(int number, int health, int score, BitmapImage bitmap, List<Point> points)
            {
                // Copies the point list, so the templates built in InitMonsterAttribute do not
                // share the source's list.
                Monster_number = number;
                Monster_health = health;
                Monster_score = score;
                Monster_Image = bitmap;
                Monster_level = new List<Point>(points);
            }

            //for Monster Clone
            public MonsterAttribute(MonsterAttribute monsterAttribute)
            {
                // Clone for each spawn: health and score are per monster, so damage to one monster
                // leaves the template and other monsters unchanged.
                Monster_number = monsterAttribute.Monster_number;
                Monster_health = monsterAttribute.Monster_health;
                Monster_score = monsterAttribute.Monster_score;
                Monster_Image = monsterAttribute.Monster_Image;
                // The level list is shared with the template, not copied; it is only read, to set
                // speeds.
                Monster_level = monsterAttribute.Monster_level;
            }

            // 怪物編號
            public int Monster_number { get; set; }

            // 怪物生命值
            public int Monster_health { get; set; }

            // 得到的分數
            public int Monster_score { get; set; }

            // 怪物外觀
            public BitmapImage Monster_Image { get; set; }

            // 怪物轉向
            public List<Point> Monster_level { get; set; }
        }

        // 炸彈爆炸最大範圍
        private const int maxExplosionScope = 40;

        // 炸彈一開始的爆炸範圍
        private const int minExplosionScope = 5;

        // 炸彈爆炸範圍顯示間隔時間
        private const int explosionInterval = 4;

        //射擊遊戲面高度
        private const int shootingGroundHeight = 140;

        //滑鼠可移動
        private const int mouseUserMovingStep = 6;

        //鍵盤可移動
        private const int keyboardUserMovingStep = 3;

        //基本怪物數量
        private const int basicMonsterAmount = 2;

        #region enumerations

        /// <summary>
        /// Which frame set ChangeGameBackgroundClick currently shows: Basic, the default, or Red.
        /// </summary>
        private enum GameBoxBackgroundStyle
        {
            Basic,
            Red
        }

        #endregion enumerations
    }
}

#endregion 類別
