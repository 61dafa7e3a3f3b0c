/*
 * Runs a three-reel slot machine mini-game window. Assigning slotGameStatus starts
 * SlotGameStatusChangedAsync, which sets layer visibility and starts or stops timers, while
 * SlotActionDisplay plays the matching machine, pole, pointer, effect and matrix animations.
 * Pressing the lever measures the hold with PlayPress_timer. Releasing it charges the bet, rolls
 * the outcome in GetSlotResult, sets reel run times and starts the reels, whose SlotFrame events
 * return cropped strip images through SlotUpdate and report stops through SlotStop. Animation-end
 * events then move the status through HighLightResult, DisplayResult and Display, where the payout
 * is applied and digits and stars are redrawn in the window and on the matrix. Pause records
 * running timers and queues animations for restart, and closing plays a leave animation, records
 * statistics and releases resources.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using static RenviLix.MainWindow;
using static RenviLix.MainWindowViewModel;
using Timer = System.Timers.Timer;
namespace RenviLix
{
    /// <summary>
    /// SlotGame.xaml 的互動邏輯
    /// </summary>
    public partial class SlotGame : MiniGameWindow
    {
        /// <summary>
        /// Static cache of crops from the long UI strip, keyed by the vertical offset received in
        /// SlotUpdate. It is shared by every SlotGame instance and emptied in SlotGameWindowClose.
        /// </summary>
        public static Dictionary<int, CroppedBitmap> croppedSlotImages = new Dictionary<int, CroppedBitmap>();

        /// <summary>
        /// Same cache for the matrix strip. It is keyed by the offset as received, before the
        /// one-symbol shift applied when cropping.
        /// </summary>
        public static Dictionary<int, CroppedBitmap> croppedSlotImages_Matrix = new Dictionary<int, CroppedBitmap>();
        public AnimationHelper AnimationLibraryHandler;

        /// <summary>
        /// The machine, pointer and effect handlers report animation ends to CharacterAnimationEnd;
        /// the pole handler gets no end subscription in InitAnimation.
        /// </summary>
        public AnimationHandler_SlotGame AnimationHandler_SlotMachine { get; set; }


        public AnimationHandler_SlotGame AnimationHandler_SlotPole { get; set; }


        public AnimationHandler_SlotGame AnimationHandler_SlotPointer { get; set; }


        public AnimationHandler_SlotGame AnimationHandler_SlotEffect { get; set; }

        /// <summary>
        /// Matrix-layer handler; its end event goes to MatrixAnimationEnd, which replaces finished
        /// win, lose and debut animations with the static drawing.
        /// </summary>
        public AnimationHandler_SlotGame AnimationHandler_SlotGame_Matrix { get; set; }
        /// <summary>
        /// Ticks every matrix_Image_change_time (60) on a pool thread while the reels spin, and
        /// each tick redraws the matrix frame. While it is enabled, SlotActionDisplay drops every
        /// request.
        /// </summary>
        private Timer playing_timer = new Timer();
        /// <summary>
        /// Ticks every 30 during a lever press and adds 30 to playPressTime each time, so
        /// playPressTime tracks roughly how long the lever was held.
        /// </summary>
        public Timer PlayPress_timer = new Timer();
        /// <summary>
        /// A 30000-interval timer started by the DisplayResult status; StandByTicker needs two of
        /// its ticks before it switches to StandBy.
        /// </summary>
        public Timer StandBy_timer = new Timer();

        /// <summary>
        /// Accumulated hold time, clamped, read and then zeroed by SetSlotRotationTime.
        /// </summary>
        private int playPressTime;

        /// <summary>
        /// Set on the first StandBy_timer tick, so the second tick triggers standby. SlotPlay and
        /// GameRestart clear it so the two-tick count starts over.
        /// </summary>
        private bool isStandBy;
        /// <summary>
        /// Chosen in GetSlotResult, then read by the HighLightResult sound choice and the
        /// DisplayResult payout.
        /// </summary>
        private bool isWin;

        public ObservableCollection<SlotFrame> SlotFrameList { get; set; }

        /// <summary>
        /// SetSlotRotationTime indexes reels 0, 1 and 2 directly, and DrawImageOnMatrix puts every
        /// reel after the second at the same x, so the layout expects three reels.
        /// </summary>
        private int slot_count = 3;
        /// <summary>
        /// Symbol count. Results run from 1 to image_count, and symbolCounts has image_count + 1
        /// slots so a symbol can index it directly.
        /// </summary>
        private int image_count = 6;

        private BitmapImage BitmapImage_Source_Long = new BitmapImage();
        private BitmapImage BitmapImage_Source_Long_Matrix = new BitmapImage();
        private BitmapImage backgroundImage = new BitmapImage(new Uri("pack://application:,,,/Resource/SlotImage/dodgingGame_bg.PNG", UriKind.Absolute));
        private BitmapImage matrixStarImage = new BitmapImage(new Uri("pack://application:,,,/Resource/SlotImage/star.PNG", UriKind.Absolute));

        private int currenttime_playing_times = 0;
        private const int matrix_Image_change_time = 60;
        /// <summary>
        /// Win chance in percent: GetSlotResult wins when Next(0, 100) is below this value, and the
        /// roll then indexes patternRate, whose filled entries are 0 to 29. The value must stay at
        /// or below 30 unless that table is extended.
        /// </summary>
        private int winRate = 30;
        /// <summary>
        /// Current balance, starting at 1000. Each play lowers it by bet_money with a floor of 0,
        /// and payouts raise it.
        /// </summary>
        private double result_money = 1000;
        /// <summary>
        /// Balance currently shown. AnimationScoreImage moves it toward result_money on each
        /// score_image_timer tick.
        /// </summary>
        private double previous_result_money = 1000;
        /// <summary>
        /// Step per tick of the count-up, set to one fiftieth of the bet payout. For example, a bet
        /// of 100 at x10 gives 20 per tick, so the payout counts up over 50 ticks.
        /// </summary>
        private double animation_interval_result_money = 100;
        /// <summary>
        /// Balance restored by the leaderboard, restart and continue paths.
        /// </summary>
        private int default_result_money = 1000;
        private double bet_money = 100;
        /// <summary>
        /// Each full multiple of this value earns one star, with at most five drawn. Digits come
        /// from the remainder modulo this value, so at most seven digits are shown.
        /// </summary>
        private int star_level = 10000000;
        /// <summary>
        /// Matrix coordinates for stars 1 to 5; star n is drawn at index n - 1.
        /// </summary>
        private List<Point> StarPositionPoints;

        /// <summary>
        /// Window digit images: indexes 0 to 9 hold the digits, and index 10 holds the blank used
        /// for unused leading positions.
        /// </summary>
        private List<BitmapImage> NumImageList = new List<BitmapImage>(){
                new BitmapImage(new Uri("pack://application:,,,/Resource/SlotImage/briveria_mg_nb_0.png", UriKind.Absolute)),
                new BitmapImage(new Uri("pack://application:,,,/Resource/SlotImage/briveria_mg_nb_1.png", UriKind.Absolute)),
                new BitmapImage(new Uri("pack://application:,,,/Resource/SlotImage/briveria_mg_nb_2.png", UriKind.Absolute)),
                new BitmapImage(new Uri("pack://application:,,,/Resource/SlotImage/briveria_mg_nb_3.png", UriKind.Absolute)),
                new BitmapImage(new Uri("pack://application:,,,/Resource/SlotImage/briveria_mg_nb_4.png", UriKind.Absolute)),
                new BitmapImage(new Uri("pack://application:,,,/Resource/SlotImage/briveria_mg_nb_5.png", UriKind.Absolute)),
                new BitmapImage(new Uri("pack://application:,,,/Resource/SlotImage/briveria_mg_nb_6.png", UriKind.Absolute)),
                new BitmapImage(new Uri("pack://application:,,,/Resource/SlotImage/briveria_mg_nb_7.png", UriKind.Absolute)),
                new BitmapImage(new Uri("pack://application:,,,/Resource/SlotImage/briveria_mg_nb_8.png", UriKind.Absolute)),
                new BitmapImage(new Uri("pack://application:,,,/Resource/SlotImage/briveria_mg_nb_9.png", UriKind.Absolute)),
                new BitmapImage(new Uri("pack://application:,,,/Resource/SlotImage/briveria_mg_nb_empty.png", UriKind.Absolute)),
            };
        /// <summary>
        /// Win counts for patterns 1 to 6, stored at index pattern - 1. DisplayCalculatePattern
        /// shows them and SetScoreBoard clears them.
        /// </summary>
        private List<int> pattern_appeartimes = new List<int>(){
            0,0,0,0,0,0
        };
        /// <summary>
        /// Maps a winning 0 to 99 roll to a pattern. The constructor fills indexes 0 to 29 only: 1
        /// for index 0, 2 for 1 to 2, 3 for 3 to 6, 4 for 7 to 13, 5 for 14 to 21 and 6 for 22 to
        /// 29. Per 100 plays that gives chances of 1, 2, 4, 7, 8 and 8.
        /// </summary>
        private int[] patternRate = new int[60];
        /// <summary>
        /// When set, every Display status starts the next round by itself, without a lever press.
        /// </summary>
        private bool isCPUTest;
        /// <summary>
        /// Leaderboard list read from the user record in the constructor; SetScoreBoard shows its
        /// first five entries.
        /// </summary>
        private List<int> scoreBoard;
        private int starNum;
        private int winTimes;
        private int loseTimes;
        private Window window;
        /// <summary>
        /// Runs on the UI thread every 30 to step the score count-up. SetResultNumImage starts it,
        /// and it stops once the shown value reaches the balance.
        /// </summary>
        private DispatcherTimer score_image_timer = new DispatcherTimer();
        /// <summary>
        /// Runs from SlotGameShow to close; its seconds are added to the accumulated playing-time
        /// record.
        /// </summary>
        private Stopwatch current_playing_stopwatch = new Stopwatch();
        /// <summary>
        /// Star and digit sizes at scale 1. UpdateSlotGameSize rescales them before the images are
        /// rebuilt.
        /// </summary>
        private double star_width = 68;
        private double star_height = 56;
        private double star_margin = 4;
        private double num_width = 28;
        private double num_height = 56;
        private double num_margin = 8;
        /// <summary>
        /// Timers stopped by TimerPause. It is typed dynamic because it holds both
        /// System.Timers.Timer and DispatcherTimer, and both expose the Start called on restart.
        /// </summary>
        private List<dynamic> RestartTimerList = new List<dynamic>();
        /// <summary>
        /// Visual actions passed to SlotActionDisplay, kept separate from the game status enum
        /// below.
        /// </summary>
        public enum SlotGameAnimation
        {
            Debut,
            Operating,
            PullDown,
            HighLight,
            Win,
            Lose,
            StandBy,
            Leave
        }

        /// <summary>
        /// Game states. Each change of slotGameStatus runs the matching case in
        /// SlotGameStatusChangedAsync.
        /// </summary>
        public enum SlotGameStatus
        {
            Debut,
            StandBy,
            PullDown,
            PullRelease,
            Display,
            Operating,
            HighLightResult,
            DisplayResult,
            Leave,
            Pause,
            Restart,
            Reset
        }

        /// <summary>
        /// Status saved by GamePause and written back to the backing field by GameRestart.
        /// </summary>
        private SlotGameStatus prevSlotGameStatus;

        private Tutorial_SlotGame tutorial_SlotGame;

        private SlotGameStatus _slotGameStatus;
        /// <summary>
        /// Target size of sounds_path. This class adds four settings in the constructor, two in
        /// Debut and two in the first Operating display, and the Operating case adds its pair only
        /// while the count is below this value.
        /// </summary>
        private int slotGameSoundCount = 8;
        /// <summary>
        /// Animations requested while paused, with their repeat counts; the Restart case replays
        /// them in order.
        /// </summary>
        private Queue<(SlotGameAnimation, int)> PausedAnimationQueue = new Queue<(SlotGameAnimation, int)>();

        /// <summary>
        /// The setter acts only on a real change. It starts SlotGameStatusChangedAsync without
        /// awaiting it, so each case runs up to its first await before the property notification;
        /// only HighLightResult awaits. A case may set the status again, which runs the handler
        /// recursively.
        /// </summary>
        public SlotGameStatus slotGameStatus
        {
            get
            {
                return _slotGameStatus;
            }
            set
            {
                // Assigning the current value does nothing. That is why ContinueBtn_Click passes
                // through Reset before StandBy.
                if (_slotGameStatus != value)
                {
                    _slotGameStatus = value;
                    _ = SlotGameStatusChangedAsync();
                    OnPropertyChanged("slotGameStatus");
                }
            }
        }


        #region ==========  Constructor  ==========
        /// <summary>
        /// SlotGame 建構子
        /// </summary>
        public SlotGame(Window main_window)
        {
            // All setup sits in one try, so an exception stops construction at that step and is
            // only logged, leaving later members at their defaults.
            try
            {
                InitializeComponent();
                DataContext = this;
                window = main_window;
                mainWindowViewModel = (MainWindowViewModel)main_window.DataContext;
                // First throws when the user record has no slot machine scoreboard entry; the
                // catch below then logs it.
                scoreBoard = AchievementHelper.UserRecord.ScoreBoard.First(x => x.Key == UserScoreRecord_Tag.SM_ScoreBoard).Value;
                // Copies the saved mute setting into both the menu check and the isMute flag.
                Menu_isMute.IsChecked = isMute = mainWindowViewModel.appConfig.isMuteSlotGame;
                InitAnimation();
                BitmapImage_Source_Long = new BitmapImage(new Uri("pack://application:,,,/Resource/SlotImage/LongImage.PNG", UriKind.Absolute));
                BitmapImage_Source_Long_Matrix = new BitmapImage(new Uri("pack://application:,,,/Resource/SlotImage/LongImage_Matrix1.png", UriKind.Absolute));
                SlotFrameList = new ObservableCollection<SlotFrame>();
                for (int i = 0; i < slot_count; i++)
                {
                    // Every reel shares both strips and gets a third argument of 1600, 2400 and
                    // 3200. Each reel's stop and update events go to SlotStop and SlotUpdate.
                    SlotFrame slotFrame = new SlotFrame(BitmapImage_Source_Long, BitmapImage_Source_Long_Matrix, (i + 2) * 800);
                    slotFrame.SlotMachineStopEventHandler += SlotStop;
                    slotFrame.SlotMachineUpdateEventHandler += SlotUpdate;
                    SlotFrameList.Add(slotFrame);
                }
                // The three System.Timers timers tick on pool threads, so their handlers post UI
                // work through the Dispatcher. score_image_timer is a DispatcherTimer and ticks on
                // the UI thread.
                playing_timer.Interval = matrix_Image_change_time;
                playing_timer.Elapsed += new System.Timers.ElapsedEventHandler(DrawPlayingImage);
                StandBy_timer.Interval = 30000;
                StandBy_timer.Elapsed += new System.Timers.ElapsedEventHandler(StandByTicker);
                PlayPress_timer.Interval = 30;
                PlayPress_timer.Elapsed += new System.Timers.ElapsedEventHandler(PlayPress_Ticker);
                score_image_timer.Interval = TimeSpan.FromMilliseconds(30);
                score_image_timer.Tick += ScoreImageTicker;
                // Each successive star sits 16 further left and 12 higher than the one before,
                // starting at (228,120).
                StarPositionPoints = new List<Point>(){
                    new Point(228,120),
                    new Point(212,108),
                    new Point(196,96),
                    new Point(180,84),
                    new Point(164,72),
                };
                // The breakpoints 1, 3, 7, 14, 22 and 30 give the later patterns wider slices of
                // the roll.
                for (int pattern = 0; pattern < 30; pattern++)
                {
                    if (pattern < 1)
                        patternRate[pattern] = 1;
                    else if (pattern < 3)
                        patternRate[pattern] = 2;
                    else if (pattern < 7)
                        patternRate[pattern] = 3;
                    else if (pattern < 14)
                        patternRate[pattern] = 4;
                    else if (pattern < 22)
                        patternRate[pattern] = 5;
                    else if (pattern < 30)
                        patternRate[pattern] = 6;
                }
                InputMethod.SetIsInputMethodEnabled(this, false);
                InputMethod.SetPreferredImeState(this, InputMethodState.Off);
                // Applies the default Scale of 0.5 to every sized element, then puts the scale
                // slider at position 2 of the right-click menu.
                UpdateSlotGameSize(Scale);
                NotifyIconHelper.AddContextMenuItem(RightClickMenu, "Scale_Slider", 2, this);

                /* Init SlotGame Audios */
                sounds_path.Add(new AudioPlayerSetting()  // SFX_SlotM_MachineAppear
                {
                    AudioName = "SlotMachine_Appear",
                    Path = "SFX_SlotM_MachineAppear.mp3",
                    SupportPlayers = 1
                });
                sounds_path.Add(new AudioPlayerSetting()  // SFX_UI_Click
                {
                    AudioName = "SFX_UI_Click",
                    Path = "SFX_UI_Click.mp3",
                    SupportPlayers = 2
                });
                sounds_path.Add(new AudioPlayerSetting()  // SFX_UI_Hover
                {
                    AudioName = "SFX_UI_Hover",
                    Path = "SFX_UI_Hover.mp3",
                    SupportPlayers = 2
                });
                sounds_path.Add(new AudioPlayerSetting()  // SFX_UI_Leaderboard
                {
                    AudioName = "SFX_UI_Leaderboard",
                    Path = "SFX_UI_Leaderboard.mp3",
                    SupportPlayers = 1
                });
                
                // Loads players for the four settings just added. The working, ground, win and
                // lose sounds are appended and loaded later in SlotActionDisplay.
                LoadSoundPlayers();

            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

#endregion ==========  Constructor  ==========

        #region ==========  Animation Init  ==========
        /// <summary>
        /// Builds the shared animation library and registers an empty Character queue on it. Then
        /// it creates four Character-layer handlers and one matrix handler, and wires their end
        /// events.
        /// </summary>
        private void InitAnimation()
        {
            try
            {
                AnimationLibraryHandler = new AnimationHelper(mainWindowViewModel);
                AnimationLibraryHandler.Init_Animation(AppInfo.BaseDir);
                AnimationLibraryHandler.AnimationQueue.Add("Character", new List<Animation_CombinedData>());

                AnimationHandler_SlotMachine = new AnimationHandler_SlotGame(AnimationLayer.Character, AnimationLibraryHandler, SlotImageType.machine);
                AnimationHandler_SlotMachine.AnimationEndEventHandler += CharacterAnimationEnd;

                AnimationHandler_SlotPointer = new AnimationHandler_SlotGame(AnimationLayer.Character, AnimationLibraryHandler, SlotImageType.pointer);
                AnimationHandler_SlotPointer.AnimationEndEventHandler += CharacterAnimationEnd;

                AnimationHandler_SlotPole = new AnimationHandler_SlotGame(AnimationLayer.Character, AnimationLibraryHandler, SlotImageType.pole);

                AnimationHandler_SlotEffect = new AnimationHandler_SlotGame(AnimationLayer.Character, AnimationLibraryHandler, SlotImageType.effect);
                AnimationHandler_SlotEffect.AnimationEndEventHandler += CharacterAnimationEnd;

                AnimationHandler_SlotGame_Matrix = new AnimationHandler_SlotGame(AnimationLayer.Character_Matrix, AnimationLibraryHandler);
                AnimationHandler_SlotGame_Matrix.AnimationEndEventHandler += MatrixAnimationEnd;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        #endregion ==========  Animation Init  ==========

        /// <summary>
        /// Starts the session stopwatch, registers the SlotMachine matrix display, sets Debut and
        /// plays the debut animation. When that animation ends, CharacterAnimationEnd moves the
        /// game to StandBy. The pattern statistics panel stays visible only in debug mode.
        /// </summary>
        public void SlotGameShow()
        {
            try
            {
                current_playing_stopwatch.Restart();
                mainWindowViewModel.RecentMatrixDisplay.Add("SlotMachine");
                slotGameStatus = SlotGameStatus.Debut;
                SlotActionDisplay(SlotGameAnimation.Debut);
                SetResultNumImage();
                SetResultStar();

                if (!RegistryHelper.isDebugMode)
                {
                    PatternAccount.Visibility = Visibility.Collapsed;
                }
                Show();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        #region ==========  SlotGameStatusController  ==========

        /// <summary>
        /// Applies the side effects of the status just set. Most cases set layer visibility and
        /// start or stop timers. Operating starts every reel timer, and DisplayResult starts the
        /// standby countdown. Pause records the running timers, Restart replays what Pause held,
        /// and Reset resets the reel tickers and drops recorded timers so they stay stopped.
        /// Exceptions are only logged.
        /// </summary>
        public async Task SlotGameStatusChangedAsync()
        {
            try
            {
                switch (slotGameStatus)
                {
                    default: break;
                    case SlotGameStatus.StandBy:
                        /* Display Content */
                        SlotDataBackground.Visibility = Visibility.Hidden;
                        SlotDataBinding.Visibility = Visibility.Hidden;
                        Layer_Effect.Visibility = Visibility.Hidden;
                        PlayGame_Button.Visibility = Visibility.Visible;
                        /* Operation Content */
                        StandBy_timer.Stop();
                        playing_timer.Stop();
                        break;
                    case SlotGameStatus.PullDown:
                        /* Display Content */
                        SlotDataBackground.Visibility = Visibility.Visible;
                        SlotDataBinding.Visibility = Visibility.Visible;
                        Layer_Pole.Visibility = Visibility.Visible;
                        Layer_Pointer.Visibility = Visibility.Visible;
                        Layer_Effect.Visibility = Visibility.Visible;
                        SetResultNumImage();
                        SetResultStar();
                        /* Operation Content */
                        StandBy_timer.Stop();
                        // Hold time starts counting here and is consumed on release by
                        // SetSlotRotationTime.
                        PlayPress_timer.Start();
                        playing_timer.Stop();
                        break;
                    case SlotGameStatus.Display:
                        /* Display Content */
                        SlotDataBackground.Visibility = Visibility.Visible;
                        SlotDataBinding.Visibility = Visibility.Visible;
                        Layer_Pole.Visibility = Visibility.Visible;
                        Layer_Pointer.Visibility = Visibility.Visible;
                        /* Operation Content */
                        SlotActionDisplay(SlotGameAnimation.Operating);
                        // In CPU test mode the round plays itself: the pull animation starts, then
                        // the same steps as PlayGameButtonMouseUp run at once. PullDown status is
                        // skipped, so PlayPress_timer never runs, playPressTime stays 0, and the
                        // reels get the shortest times of 500, 1000 and 1500.
                        if (isCPUTest)
                        {
                            SlotActionDisplay(SlotGameAnimation.PullDown);
                            if (slotGameStatus == SlotGameStatus.Leave)  // fix crash 當slotGameStatus壓下跟cpu test同一時慢按而呼叫的非同步更新在關視窗後發生執行
                                return;
                            SlotPlay();
                            SetSlotRotationTime();
                            AnimationHandler_SlotPole.PullRelease();
                            // Setting Operating here reruns the handler for that case before this
                            // one finishes.
                            slotGameStatus = SlotGameStatus.Operating;
                            playing_timer.Start();
                        }
                        break;
                    case SlotGameStatus.Operating:
                        SoundPlay("SlotMachine_Working");
                        // This display call comes before playing_timer starts in this case,
                        // because SlotActionDisplay refuses requests once that timer runs.
                        SlotActionDisplay(SlotGameAnimation.Operating);
                        /* Display Content */
                        SlotDataBackground.Visibility = Visibility.Visible;
                        SlotDataBinding.Visibility = Visibility.Visible;
                        PlayGame_Button.Visibility = Visibility.Hidden;
                        /* Operation Content */
                        foreach (SlotFrame slotFrame in SlotFrameList)
                        {
                            // Each reel's own timer spins it until its Max_excution_time is
                            // reached, and SlotStop runs as each reel finishes.
                            slotFrame.SlotMachineTimer.Start();
                            ElapsedLogger.Action($"SlotGame Ticker {slotFrame.frame_id}", ElapsedLogger.Stage.Start);
                        }
                        StandBy_timer.Stop();
                        PlayPress_timer.Stop();
                        playing_timer.Start();
                        break;
                    case SlotGameStatus.HighLightResult:
                        // Stops the looping working sound before the win or lose sound. This is
                        // the only awaiting case, so the steps after it run after the setter has
                        // returned.
                        await SoundStop();
                        SoundPlay(isWin ? "SlotMachine_Win" : "SlotMachine_Lose");
                        // When the pointer result animation ends, CharacterAnimationEnd moves to
                        // DisplayResult.
                        SlotActionDisplay(SlotGameAnimation.HighLight);
                        break;
                    case SlotGameStatus.DisplayResult:
                        /* Display Content */
                        SlotDataBackground.Visibility = Visibility.Hidden;
                        SlotDataBinding.Visibility = Visibility.Hidden;
                        Layer_Pole.Visibility = Visibility.Visible;
                        Layer_Pointer.Visibility = Visibility.Hidden;
                        Layer_Effect.Visibility = Visibility.Hidden;
                        SetResultNumImage();
                        SetResultStar();
                        /* Operation Content */
                        PlayGame_Button.Visibility = Visibility.Visible;
                        // Starts the two-tick standby countdown, so idle time after a result leads
                        // back to StandBy.
                        StandBy_timer.Start();
                        PlayPress_timer.Stop();
                        playing_timer.Stop();
                        break;
                    case SlotGameStatus.Leave:
                        /* Display Content */
                        SlotDataBackground.Visibility = Visibility.Hidden;
                        SlotDataBinding.Visibility = Visibility.Hidden;
                        Layer_Pole.Visibility = Visibility.Hidden;
                        Layer_Pointer.Visibility = Visibility.Hidden;
                        Layer_Effect.Visibility = Visibility.Hidden;
                        ScoreBoard.Visibility = Visibility.Hidden;
                        /* Operation Content */
                        PlayGame_Button.Visibility = Visibility.Hidden;
                        foreach (SlotFrame slotFrame in SlotFrameList)
                        {
                            slotFrame.SlotMachineTimer.Stop();
                            ElapsedLogger.Action($"SlotGame Ticker {slotFrame.frame_id}", ElapsedLogger.Stage.Stop);
                        }
                        StandBy_timer.Stop();
                        PlayPress_timer.Stop();
                        playing_timer.Stop();
                        break;
                    case SlotGameStatus.Pause:
                        {
                            // Only timers that were running are stopped and recorded, so Restart
                            // restarts exactly those. For reel tickers the stop is also logged.
                            RestartTimerList.Clear();
                            foreach (SlotFrame slotFrame in SlotFrameList)
                            {
                                if (TimerPause(ref slotFrame.SlotMachineTimer))
                                {
                                    ElapsedLogger.Action($"SlotGame Ticker {slotFrame.frame_id}", ElapsedLogger.Stage.Stop);
                                }
                            }
                            TimerPause(ref StandBy_timer);
                            TimerPause(ref PlayPress_timer);
                            TimerPause(ref playing_timer);
                            TimerPause(ref score_image_timer);
                            TimerPause(ref AnimationHandler_SlotMachine.PlayAnimationFrameTimer);
                            TimerPause(ref AnimationHandler_SlotPole.PlayAnimationFrameTimer);
                            TimerPause(ref AnimationHandler_SlotPointer.PlayAnimationFrameTimer);
                            TimerPause(ref AnimationHandler_SlotEffect.PlayAnimationFrameTimer);
                            SoundPause(true);
                            break;
                        }
                    case SlotGameStatus.Restart:
                        // The count is taken first because each replay goes back through
                        // SlotActionDisplay, which re-queues while isPaused is set. Replays run
                        // while playing_timer is still stopped, so they are not dropped. The
                        // recorded timers restart afterward.
                        int PausedAnimationCount = PausedAnimationQueue.Count;
                        for (int i = 0; i < PausedAnimationCount; i++)
                        {
                            (SlotGameAnimation, int) anim = PausedAnimationQueue.Dequeue();
                            SlotActionDisplay(anim.Item1, anim.Item2);
                            Logger.WriteLog(LogType.INFO_LOG, "Invoke Paused Animation ({0}, {1})", anim.Item1, anim.Item2);
                        }
                        foreach (dynamic timer in RestartTimerList)
                        {
                            timer.Start();
                        }
                        RestartTimerList.Clear();
                        SoundPause(false);
                        break;
                    case SlotGameStatus.Reset:
                        // Resets every reel ticker and drops the recorded timers without starting
                        // them. ContinueBtn_Click uses this before StandBy.
                        foreach (SlotFrame slotFrame in SlotFrameList)
                        {
                            slotFrame.ResetTicker();
                        }
                        RestartTimerList.Clear();
                        break;
                    case SlotGameStatus.PullRelease: break;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        #endregion ==========  SlotGameStatusController  ==========

        #region ==========  SlotMachineDisplay  ==========
        /// <summary>
        /// Plays one visual action on the handlers, passing repeat_count to each. It is async void,
        /// so callers continue once it reaches an await; only the PullDown, Win and Lose character
        /// reactions and the Leave case await. Requests are dropped while playing_timer runs and
        /// queued while paused.
        /// </summary>
        private async void SlotActionDisplay(SlotGameAnimation slotGameAnimation, int repeat_count = 0)
        {
            try
            {

                if (playing_timer.Enabled) // 玩的過程中不切換
                    return;

                if (isPaused)
                {
                    PausedAnimationQueue.Enqueue((slotGameAnimation, repeat_count));
                    return;
                }
                // Each handler gets its own parameter object so it can carry its own animation
                // group.
                EventParameter tempEventParameter_Machine = new EventParameter() { Repeat_Count = repeat_count };
                EventParameter tempEventParameter_Pole = new EventParameter() { Repeat_Count = repeat_count };
                EventParameter tempEventParameter_Pointer = new EventParameter() { Repeat_Count = repeat_count };
                EventParameter tempEventParameter_Effect = new EventParameter() { Repeat_Count = repeat_count };
                EventParameter tempEventParameter_Matrix = new EventParameter() { Repeat_Count = repeat_count };
                switch (slotGameAnimation)
                {
                    default: break;
                    case SlotGameAnimation.Debut:
                        System.Threading.Thread.Sleep(1000);  // Delay slot machine appears
                        SoundPlay("SlotMachine_Appear");
                        tempEventParameter_Machine.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.SlotDebut, 0);
                        AnimationHandler_SlotMachine.UpdateAnimationImmediately(tempEventParameter_Machine);
                        tempEventParameter_Matrix.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character_Matrix, AnimationTag_Action.SlotDebut, 0);
                        AnimationHandler_SlotGame_Matrix.matrixAnimationPlay = true;
                        AnimationHandler_SlotGame_Matrix.UpdateAnimationImmediately(tempEventParameter_Matrix);

                        // Adds the looping working sound and the ground sound played after a
                        // window drag, then loads players for them.
                        sounds_path.Add(new AudioPlayerSetting()  // SFX_SlotM_Working
                        {
                                AudioName = "SlotMachine_Working",
                                Path = "SFX_SlotM_Working.mp3",
                                SupportPlayers = 1,
                                isRepeatly = true,
                        });
                        sounds_path.Add(new AudioPlayerSetting()  // SFX_SlotM_MachineGround
                        {
                                AudioName = "SlotMachine_Ground",
                                Path = "SFX_SlotM_MachineGround.mp3",
                                SupportPlayers = 2
                        });
                        LoadSoundPlayers();

                        break;

                    case SlotGameAnimation.Operating:
                        SlotDataBinding.Visibility = Visibility.Visible;
                        SlotDataBackground.Visibility = Visibility.Visible;
                        Layer_Pole.Visibility = Visibility.Visible;
                        Layer_Pointer.Visibility = Visibility.Visible;
                        Layer_Effect.Visibility = Visibility.Hidden;
                        tempEventParameter_Machine.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.SlotOperation_Machine, 0);
                        AnimationHandler_SlotMachine.UpdateAnimationImmediately(tempEventParameter_Machine);
                        tempEventParameter_Pole.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.SlotOperation_Pole, 0);
                        AnimationHandler_SlotPole.UpdateAnimationImmediately(tempEventParameter_Pole);
                        tempEventParameter_Pointer.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.SlotOperation_Pointer, 0);
                        AnimationHandler_SlotPointer.UpdateAnimationImmediately(tempEventParameter_Pointer);

                        // With the four constructor settings and the two from Debut, the count
                        // here is 6, so the first Operating display adds two and reaches 8, and
                        // later ones skip this block.
                        if (sounds_path.Count < slotGameSoundCount )
                        {
                            sounds_path.Add(new AudioPlayerSetting()  // SFX_SlotM_Lose
                            {
                                AudioName = "SlotMachine_Lose",
                                Path = "SFX_SlotM_Lose.mp3",
                                SupportPlayers = 1
                            });
                            sounds_path.Add(new AudioPlayerSetting()  // SFX_SlotM_Win
                            {
                                AudioName = "SlotMachine_Win",
                                Path = "SFX_SlotM_Win.mp3",
                                SupportPlayers = 1
                            });
                            LoadSoundPlayers();
                        }

                        break;
                    case SlotGameAnimation.PullDown:
                        tempEventParameter_Machine.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.SlotPullDown_Machine, 0);
                        AnimationHandler_SlotMachine.UpdateAnimationImmediately(tempEventParameter_Machine);
                        tempEventParameter_Pole.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.SlotPullDown_Pole, 0);
                        AnimationHandler_SlotPole.UpdateAnimationImmediately(tempEventParameter_Pole);
                        tempEventParameter_Pointer.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.SlotPullDown_Pointer, 0);
                        AnimationHandler_SlotPointer.UpdateAnimationImmediately(tempEventParameter_Pointer);
                        tempEventParameter_Effect.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.SlotPullDown_Effect);
                        AnimationHandler_SlotEffect.UpdateAnimationImmediately(tempEventParameter_Effect);

                        // Plays the companion character's pull reaction unless simple mode is on
                        // or the character is already running a one-shot. The character is
                        // mirrored (ScaleTransform_X -1) when the main window's center lies right
                        // of this window's center. It is restored to 1, with the default next
                        // animation, after the await.
                        if (!MainWindowViewModelHelper.isSimpleMode && !MainWindowViewModelHelper.AnimationHandler_Character.isPlayingOnce)
                        {
                            if((window.Left + window.Width / 2)> (Left + (Width / 2)))
                            {
                                MainWindowViewModelHelper.ScaleTransform_X = -1;
                            }
                            var tempEventParameter_Omni = new EventParameter() { Level = 600, AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.SlotPullDown_OMNI) };
                            await MainWindowViewModelHelper.AnimationHandler_Character.PlayOnce(tempEventParameter_Omni, System.Drawing.Size.Empty, false);
                            MainWindowViewModelHelper.ScaleTransform_X = 1;
                            MainWindowViewModelHelper.AnimationHandler_Character.SetNextAnimation(0, AnimationTag_Action.none, true);
                        }
                        break;
                    case SlotGameAnimation.HighLight:
                        tempEventParameter_Pointer.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.SlotResult_Pointer);
                        AnimationHandler_SlotPointer.UpdateAnimationImmediately(tempEventParameter_Pointer);
                        break;
                    case SlotGameAnimation.Win:
                        tempEventParameter_Machine.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.SlotWin_Machine, 0);
                        AnimationHandler_SlotMachine.UpdateAnimationImmediately(tempEventParameter_Machine);
                        tempEventParameter_Pole.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.SlotWin_Pole, 0);
                        AnimationHandler_SlotPole.UpdateAnimationImmediately(tempEventParameter_Pole);
                        tempEventParameter_Pointer.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.SlotWin_Pointer);
                        AnimationHandler_SlotPointer.UpdateAnimationImmediately(tempEventParameter_Pointer);
                        tempEventParameter_Matrix.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character_Matrix, AnimationTag_Action.SlotWin_Machine, 0);
                        AnimationHandler_SlotGame_Matrix.matrixAnimationPlay = true;
                        AnimationHandler_SlotGame_Matrix.UpdateAnimationImmediately(tempEventParameter_Matrix);

                        // Mirrors on the opposite comparison to PullDown, when the main window's
                        // center is left of this window's center, then plays Happy twice before
                        // restoring.
                        if (!MainWindowViewModelHelper.isSimpleMode)
                        {
                            if ((window.Left + window.Width / 2) < (Left + (Width / 2)))
                            {
                                MainWindowViewModelHelper.ScaleTransform_X = -1;
                            }
                            var tempEventParameter_Omni = new EventParameter() { Level = 600, Repeat_Count = 1, AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.Happy) };
                            for (int i = 0; i < 2; i++)
                            {
                                await MainWindowViewModelHelper.AnimationHandler_Character.PlayOnce(tempEventParameter_Omni, System.Drawing.Size.Empty, false);
                            }
                            MainWindowViewModelHelper.ScaleTransform_X = 1;
                            MainWindowViewModelHelper.AnimationHandler_Character.SetNextAnimation(0, AnimationTag_Action.none, true);
                        }

                        break;
                    case SlotGameAnimation.Lose:
                        tempEventParameter_Machine.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.SlotLose_Machine, 0);
                        AnimationHandler_SlotMachine.UpdateAnimationImmediately(tempEventParameter_Machine);
                        tempEventParameter_Pole.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.SlotLose_Pole, 0);
                        AnimationHandler_SlotPole.UpdateAnimationImmediately(tempEventParameter_Pole);
                        tempEventParameter_Pointer.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.SlotLose_Pointer);
                        AnimationHandler_SlotPointer.UpdateAnimationImmediately(tempEventParameter_Pointer);
                        tempEventParameter_Matrix.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character_Matrix, AnimationTag_Action.SlotLose_Machine, 0);
                        AnimationHandler_SlotGame_Matrix.matrixAnimationPlay = true;
                        AnimationHandler_SlotGame_Matrix.UpdateAnimationImmediately(tempEventParameter_Matrix);
                        // Same mirroring rule as Win, with a single Angry animation.
                        if (!MainWindowViewModelHelper.isSimpleMode)
                        {
                            if ((window.Left + window.Width / 2) < (Left + (Width / 2)))
                            {
                                MainWindowViewModelHelper.ScaleTransform_X = -1;
                            }
                            var tempEventParameter_Omni = new EventParameter() { Level = 600, Repeat_Count = 1, AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.Angry) };
                            await MainWindowViewModelHelper.AnimationHandler_Character.PlayOnce(tempEventParameter_Omni, System.Drawing.Size.Empty, false);
                            MainWindowViewModelHelper.ScaleTransform_X = 1;
                            MainWindowViewModelHelper.AnimationHandler_Character.SetNextAnimation(0, AnimationTag_Action.none, true);
                        }

                        break;
                    // Hides the reels, pointer and effect, then runs the standby machine and pole
                    // animations. Every caller passes -1 as the repeat count.
                    case SlotGameAnimation.StandBy:
                        SlotDataBinding.Visibility = Visibility.Hidden;
                        Layer_Pointer.Visibility = Visibility.Hidden;
                        Layer_Effect.Visibility = Visibility.Hidden;
                        tempEventParameter_Machine.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.SlotStandBy_Machine, 0);
                        AnimationHandler_SlotMachine.UpdateAnimationImmediately(tempEventParameter_Machine);
                        tempEventParameter_Pole.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.SlotStandBy_Pole, 0);
                        AnimationHandler_SlotPole.UpdateAnimationImmediately(tempEventParameter_Pole);
                        break;
                    // Hides all panels, starts the matrix leave animation and awaits the machine's
                    // one-shot leave animation.
                    case SlotGameAnimation.Leave:
                        SlotDataBinding.Visibility = Visibility.Hidden;
                        SlotDataBackground.Visibility = Visibility.Hidden;
                        ScoreBoard.Visibility = Visibility.Collapsed;
                        Layer_Pole.Visibility = Visibility.Hidden;
                        Layer_Pointer.Visibility = Visibility.Hidden;
                        Layer_Effect.Visibility = Visibility.Hidden;
                        tempEventParameter_Matrix.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character_Matrix, AnimationTag_Action.SlotLeave, 0);
                        AnimationHandler_SlotGame_Matrix.matrixAnimationPlay = true;
                        AnimationHandler_SlotGame_Matrix.UpdateAnimationImmediately(tempEventParameter_Matrix);
                        tempEventParameter_Machine.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.SlotLeave, 0);
                        await AnimationHandler_SlotMachine.PlayOnce(tempEventParameter_Machine, System.Drawing.Size.Empty, false);
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        #endregion ==========  SlotMachineDisplay  ==========

        #region ==========  SlotRotation  ==========
        /// <summary>
        /// Decides the outcome before the reels spin. A roll from 0 to 99 that is below winRate is
        /// a win, and every reel gets patternRate[roll]; for example, roll 10 gives pattern 4 on
        /// all reels. Otherwise, every reel but the last gets a random symbol from 1 to 6, and the
        /// last is chosen so the row cannot show one symbol on every reel.
        /// </summary>
        private void GetSlotResult()
        {
            try
            {
                Random rnd = new Random();
                int result = rnd.Next(0, 100);
                if (result < winRate)
                {
                    winTimes++;
                    isWin = true;
                    foreach (SlotFrame slotFrame in SlotFrameList)
                    {
                        slotFrame.Slot_Result = patternRate[result];
                    }
                    pattern_appeartimes[patternRate[result] - 1]++;
                }
                else
                {
                    loseTimes++;
                    isWin = false;
                    // Index 0 is unused, so symbols 1 to image_count index the array directly.
                    int[] symbolCounts = new int[image_count + 1];
                    for (int i = 0; i < SlotFrameList.Count - 1; i++)
                    {
                        SlotFrameList[i].Slot_Result = rnd.Next(1, image_count + 1);
                        symbolCounts[SlotFrameList[i].Slot_Result]++;
                    }

                    // True when every reel rolled so far shows the first reel's symbol, so the
                    // last reel must differ.
                    if (symbolCounts[SlotFrameList[0].Slot_Result] == SlotFrameList.Count - 1)
                    {
                        // Adds an offset of 1 to 5 (Next excludes its upper bound) and wraps
                        // modulo 6, turning 0 back into 6, so the result cannot equal the first
                        // symbol. For example, first 2 with offset 4 gives 6 % 6 = 0, which
                        // becomes 6; first 6 with offset 3 gives 3.
                        SlotFrameList[SlotFrameList.Count - 1].Slot_Result = (SlotFrameList[0].Slot_Result + rnd.Next(1, (image_count + 1) - 1)) % image_count;
                        if (SlotFrameList[SlotFrameList.Count - 1].Slot_Result == 0)
                        {
                            SlotFrameList[SlotFrameList.Count - 1].Slot_Result = image_count;
                        }
                    }
                    else
                    {
                        // Here the rolled reels already differ, so any last symbol keeps the row
                        // losing. Next(1, image_count + 1) yields 1 to 6.
                        SlotFrameList[SlotFrameList.Count - 1].Slot_Result = rnd.Next(1, image_count + 1);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        #endregion ==========  SlotRotatio  ==========

        #region ==========  Playing Process  ==========
        /// <summary>
        /// Runs on a pool thread for each playing_timer tick and posts the matrix redraw to the UI
        /// dispatcher, because it builds WPF drawings. When Dispatcher is null, nothing is posted.
        /// </summary>
        private void DrawPlayingImage(object sender, EventArgs e)
        {
            try
            {
                Task.Run(() =>
                {
                    Dispatcher?.BeginInvoke((Action)(() =>
                       {
                           DrawImageOnMatrix();
                       }));
                });
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Composes the matrix frame: a 276x168 background, each reel's current matrix crop, the
        /// balance digits and the stars. matrixAnimationPlay is cleared here and set true wherever
        /// a matrix animation is started.
        /// </summary>
        private void DrawImageOnMatrix()
        {
            try
            {
                AnimationHandler_SlotGame_Matrix.matrixAnimationPlay = false;
                DrawingGroup drawingGroup = new DrawingGroup();
                drawingGroup.Children.Add(new ImageDrawing(backgroundImage, new Rect(0, 0, 276, 168)));
                IEnumerable<(SlotFrame value, int i)> slotFrames =  SlotFrameList.Select((value, i) => (value, i));
                foreach ((SlotFrame slotFrame, int i) in slotFrames)
                {
                    // Reels 0 and 1 sit at x 104 and 160; every later reel is drawn at 216.
                    if (i == 0)
                    {
                        drawingGroup.Children.Add(new ImageDrawing(slotFrame.SlotImage_Matrix, new Rect(104, 5, slotFrame.SlotImage_Matrix.Width, slotFrame.SlotImage_Matrix.Height)));
                    }
                    else if (i == 1)
                    {
                        drawingGroup.Children.Add(new ImageDrawing(slotFrame.SlotImage_Matrix, new Rect(160, 5, slotFrame.SlotImage_Matrix.Width, slotFrame.SlotImage_Matrix.Height)));
                    }
                    else
                    {
                        drawingGroup.Children.Add(new ImageDrawing(slotFrame.SlotImage_Matrix, new Rect(216, 5, slotFrame.SlotImage_Matrix.Width, slotFrame.SlotImage_Matrix.Height)));
                    }
                }

                // Draws only the real digits, with the least significant at
                // ScorePositionPoints[0]. For 1234, k=4 takes 1234 % 10000 / 1000 = 1 at point 3,
                // and so on down to k=1, which takes 4 at point 0.
                for (int num_lower_count = (result_money % star_level).ToString().Length; num_lower_count > 0; num_lower_count--)
                {
                    var imageSource = NumMatrixImageList[((int)(result_money) % star_level % Convert.ToInt32(Math.Pow(10, num_lower_count)) / Convert.ToInt32(Math.Pow(10, num_lower_count - 1)))];
                    drawingGroup.Children.Add(new ImageDrawing(imageSource, new Rect(ScorePositionPoints[num_lower_count - 1].X, ScorePositionPoints[num_lower_count - 1].Y, imageSource.PixelWidth, imageSource.PixelHeight)));
                }
                // Star n is drawn for each n up to starNum, and the loop caps the count at five.
                starNum = (int)result_money / star_level;
                for (int starCount = 5; starCount > 0; starCount--)
                {
                    if (starCount <= starNum)
                    {
                        drawingGroup.Children.Add(new ImageDrawing(matrixStarImage, new Rect(StarPositionPoints[starCount - 1].X, StarPositionPoints[starCount - 1].Y, matrixStarImage.PixelWidth, matrixStarImage.PixelHeight)));
                    }
                }
                DrawingImage drawingImage = new DrawingImage(drawingGroup);
                // Kept in printDrawingImage. A bitmap of it goes to the matrix under the
                // SlotMachine name, and the drawing is frozen after that.
                printDrawingImage = drawingImage;
                matrixHelper.ShowMatrix(TranslateToBitmap(drawingImage), "SlotMachine");
                drawingImage.Freeze();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Runs on a pool thread. The first tick only sets isStandBy, and the second stops the
        /// timer, clears the flag and posts StandBy with its animation. That means about 60000 of
        /// idle time after DisplayResult, unless SlotPlay or GameRestart clears the flag in
        /// between.
        /// </summary>
        private void StandByTicker(object sender, EventArgs e)
        {
            try
            {
                if (isStandBy == false)
                {
                    isStandBy = true;
                    return;
                }
                StandBy_timer.Stop();
                isStandBy = false;
                Task.Run(() =>
                {
                    Dispatcher?.BeginInvoke((Action)(() =>
                    {
                        slotGameStatus = SlotGameStatus.StandBy;
                        SlotActionDisplay(SlotGameAnimation.StandBy, -1);
                    }));
                });
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Turns the lever hold into each reel's Max_excution_time, then zeroes the hold for the
        /// next round.
        /// </summary>
        private void SetSlotRotationTime()
        {
            try
            {
                // Holds of 2000 or more are capped at 2000; below that, the modulo leaves a
                // non-negative value unchanged.
                if (playPressTime >= 2000)
                {
                    playPressTime = 2000;
                }
                else
                {
                    playPressTime %= 2000;
                }
                // Later reels get a larger base, and the third a steeper factor, so the values
                // stay ordered for any hold. A hold of 600 gives 2300, 2800 and 3900; the cap
                // gives 6500, 7000 and 9500.
                SlotFrameList[0].Max_excution_time = 500 + (playPressTime * 3);
                SlotFrameList[1].Max_excution_time = 1000 + (playPressTime * 3);
                SlotFrameList[2].Max_excution_time = 1500 + (playPressTime * 4);
                Logger.WriteLog(LogType.DEBUG_LOG, "RotationTime:" + playPressTime.ToString());
                playPressTime = 0;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Each reel raises this when it stops. The result phase begins only when none of the reel
        /// timers is enabled.
        /// </summary>
        private async void SlotStop(object sender, EventArgs e)
        {
            try
            {
                if (SlotFrameList.All((slotFrame) => { return !slotFrame.SlotMachineTimer.Enabled; }))
                {
                    await Task.Delay(100);
                    // playing_timer must stop before HighLightResult is set, because that case
                    // calls SlotActionDisplay, which drops requests while this timer runs.
                    playing_timer.Stop();
                    Task.Run(() =>
                    {
                        Dispatcher?.BeginInvoke((Action)(() =>
                        {
                            slotGameStatus = SlotGameStatus.HighLightResult;
                        }));
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }


        /// <summary>
        /// Receives each reel's new strip offsets and sets its window and matrix images on the UI
        /// thread at Send priority. A negative offset means no update for that target, and both
        /// negative means nothing to do. Crops are cached per offset in the static dictionaries.
        /// </summary>
        private void SlotUpdate(object sender, EventArgs e)
        {
            try
            {
                SlotFrame.SlotMachineUpdateArgs args = (SlotFrame.SlotMachineUpdateArgs)e;
                if (args.UI_Position < 0 && args.Matrix_Position < 0)
                {
                    return;
                }

                SlotFrame slotFrame = (SlotFrame)sender;
                Dispatcher?.BeginInvoke(DispatcherPriority.Send, (Action)(() =>
                   {
                       if (args.UI_Position >= 0)
                       {
                           if (!croppedSlotImages.ContainsKey(args.UI_Position))
                           {
                               // The window crop is three symbols tall and starts at the offset.
                               croppedSlotImages[args.UI_Position] = new CroppedBitmap(BitmapImage_Source_Long, new Int32Rect(0, args.UI_Position, slotFrame.showImage_width, (slotFrame.showImage_height * 3)));
                           }
                           slotFrame.SlotImage = croppedSlotImages[args.UI_Position];
                       }
                       if (args.Matrix_Position >= 0)
                       {
                           if (!croppedSlotImages_Matrix.ContainsKey(args.Matrix_Position))
                           {
                               // The matrix crop is one symbol tall and starts one symbol height
                               // below the offset.
                               croppedSlotImages_Matrix[args.Matrix_Position] = new CroppedBitmap(BitmapImage_Source_Long_Matrix, new Int32Rect(0, args.Matrix_Position + slotFrame.showImage_Matrix_height, slotFrame.showImage_Matrix_width, slotFrame.showImage_Matrix_height));
                           }
                           slotFrame.SlotImage_Matrix = croppedSlotImages_Matrix[args.Matrix_Position];
                       }
                   }));
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        #endregion ==========  Playing Process  ==========

        #region ==========   BitMap  ==========
        /// <summary>
        /// Shared by the machine, pointer and effect handlers. It checks the current actions of the
        /// machine and pointer handlers, not the sender. A finished debut leads to StandBy, a
        /// finished win or lose machine animation leads to Display, and a finished pointer result
        /// leads to DisplayResult plus the payout. Nothing happens once the status is Leave.
        /// </summary>
        private void CharacterAnimationEnd(object sender, AnimationEndEventArgs e)
        {
            try
            {
                if (slotGameStatus == SlotGameStatus.Leave)
                    return;
                if (AnimationHandler_SlotMachine.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action == AnimationTag_Action.SlotDebut)
                {
                    slotGameStatus = SlotGameStatus.StandBy;
                    SlotActionDisplay(SlotGameAnimation.StandBy, -1);
                }
                if (AnimationHandler_SlotMachine.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action == AnimationTag_Action.SlotLose_Machine || AnimationHandler_SlotMachine.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action == AnimationTag_Action.SlotWin_Machine)
                {
                    slotGameStatus = SlotGameStatus.Display;
                }
                if (AnimationHandler_SlotPointer.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action == AnimationTag_Action.SlotResult_Pointer)
                {
                    slotGameStatus = SlotGameStatus.DisplayResult;
                    DisplayResult();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        /// <summary>
        /// Once a matrix win, lose or debut animation ends, it stops the matrix frame timer and
        /// draws the static frame in its place.
        /// </summary>
        private void MatrixAnimationEnd(object sender, AnimationEndEventArgs e)
        {
            try
            {
                if (AnimationHandler_SlotGame_Matrix.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action == AnimationTag_Action.SlotLose_Machine || AnimationHandler_SlotGame_Matrix.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action == AnimationTag_Action.SlotWin_Machine || AnimationHandler_SlotGame_Matrix.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action == AnimationTag_Action.SlotDebut)
                {
                    AnimationHandler_SlotGame_Matrix.PlayAnimationFrameTimer.Stop();
                    DrawImageOnMatrix();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        #endregion ==========  Animation Handler  ==========

        #region ==========  Animation Handler  ==========
        /// <summary>
        /// Applies the round's result. On a win, the pattern on reel 0 picks the multiplier: 1 is
        /// x30, 2 is x10, 3 is x1, 4 is x2, 5 is x5 and 6 is x0.5. The payout is bet times
        /// multiplier. After recording statistics, it starts the win or lose animation with repeat
        /// 2 and refreshes digits, stars and the pattern panel.
        /// </summary>
        private void DisplayResult()
        {
            try
            {
                DrawImageOnMatrix();
                if (isWin)
                {
                    AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SM_AccWinTimes, 1);
                    double result_times = 1;
                    switch (SlotFrameList[0].Slot_Result)
                    {
                        case 1:
                            result_times = 30;
                            // Pattern 1 also adds a bonus toward 5000. At 400, it adds 600*2 +
                            // 4600/2 = 3500, giving 3900, and the x30 payout brings it to 6900. At
                            // 2000, it adds 1500 for 3500, then 6500. At 5000 or above, no bonus
                            // is added.
                            if (result_money < default_result_money)
                            {
                                result_money += (default_result_money - result_money) * 2 + (5000 - result_money) / 2;
                            }
                            else if (result_money < 5000)
                            {
                                result_money += (5000 - result_money) / 2;
                            }
                            AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SM_LOGO1Times, 1);
                            break;
                        case 2:
                            result_times = 10;
                            AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SM_LOGO2Times, 1);
                            break;
                        case 3:
                            result_times = 1;
                            AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SM_LOGO3Times, 1);
                            break;
                        case 4:
                            result_times = 2;
                            AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SM_LOGO4Times, 1);
                            break;
                        case 5:
                            result_times = 5;
                            AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SM_LOGO5Times, 1);
                            break;
                        case 6:
                            result_times = 0.5;
                            AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SM_LOGO6Times, 1);
                            break;
                    }
                    // Uses only the bet payout, so 50 ticks count through the payout and any bonus
                    // above takes extra ticks.
                    animation_interval_result_money = bet_money * result_times / 50;
                    result_money += bet_money * result_times;
                    AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SM_MaxScore, (int)result_money, true);
                    SlotActionDisplay(SlotGameAnimation.Win, 2);
                }
                else
                {
                    AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SM_AccLossTimes, 1);
                    AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SM_MinScore, (int)result_money, false);
                    // A loss that leaves the balance at 0 ends the session: SetScoreBoard records
                    // it, resets the balance and pauses behind the leaderboard.
                    if (result_money == 0)
                    {
                        SetScoreBoard();
                    }
                    SlotActionDisplay(SlotGameAnimation.Lose, 2);
                }
                SetResultNumImage();
                SetResultStar();
                DisplayCalculatePattern();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        #endregion ==========  Animation Handler  ==========

        #region ==========  Click Function  ==========
        /// <summary>
        /// Resets both balances to 1000 and swaps the replay button for the play button. It does
        /// not start the counter animation itself.
        /// </summary>
        private void SlotReStart(object sender, MouseButtonEventArgs e)
        {
            RePlayGame_Button.Visibility = Visibility.Collapsed;
            PlayGame_Button.Visibility = Visibility.Visible;
            result_money = default_result_money;
            previous_result_money = default_result_money;
        }

        private void PrintImage_Click(object sender, RoutedEventArgs e)
        {
            PrintImage();
        }
        #endregion ==========  Click Function  ==========

        #region ==========  Related to ScoreBoard  ==========
        /// <summary>
        /// Only starts score_image_timer, so the digits are rebuilt on its later ticks rather than
        /// here.
        /// </summary>
        private void SetResultNumImage()
        {
            try
            {
                score_image_timer.Start();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        /// <summary>
        /// Moves the shown balance one step toward result_money and rebuilds the seven digit
        /// images, stopping the timer once they are equal.
        /// </summary>
        private void AnimationScoreImage()
        {
            try
            {
                if (previous_result_money < result_money)
                {
                    // Counts up by animation_interval_result_money without passing the balance.
                    // During Operating it jumps straight to the balance.
                    previous_result_money += animation_interval_result_money;
                    previous_result_money = Math.Min(previous_result_money, result_money);
                    if (slotGameStatus == SlotGameStatus.Operating)
                    {
                        previous_result_money = result_money;
                    }
                }
                else
                {
                    // Decreases, such as the bet charge, are shown at once.
                    previous_result_money = result_money;
                }
                ScoreNumPanel.Children.Clear();
                // Fills seven positions from most to least significant. Positions beyond the digit
                // count get the blank, so 1234 shows three blanks and then 1, 2, 3, 4.
                for (int num_lower_count = 7; num_lower_count > 0; num_lower_count--)
                {
                    var image = new Image();
                    image.Width = num_width;
                    image.Height = num_height;
                    image.Margin = new Thickness(num_margin, 0, 0, 0);
                    if (num_lower_count > (previous_result_money % star_level).ToString().Length)
                    {
                        image.Source = NumImageList[10];
                    }
                    else
                    {
                        image.Source = NumImageList[((int)(previous_result_money) % star_level % Convert.ToInt32(Math.Pow(10, num_lower_count)) / Convert.ToInt32(Math.Pow(10, num_lower_count - 1)))];
                    }
                    ScoreNumPanel.Children.Add(image);
                }
                if (previous_result_money == result_money)
                {
                    score_image_timer.Stop();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Rebuilds five star slots from the balance. Filled stars go to the slots added last, so
        /// with starNum 2 the first three slots are empty. It ends by starting the counter so the
        /// digits refresh too.
        /// </summary>
        private void SetResultStar()
        {
            try
            {
                starNum = (int)result_money / star_level;
                Score_Star.Children.Clear();
                for (int starCount = 5; starCount > 0; starCount--)
                {
                    var image = new Image();
                    image.Width = star_width;
                    image.Height = star_height;
                    image.Margin = new Thickness(star_margin, 0, 0, 0);
                    if (starCount <= starNum)
                    {
                        image.Source = new BitmapImage(new Uri("pack://application:,,,/Resource/SlotImage/briveria_mg_star.png", UriKind.Absolute));
                    }
                    Score_Star.Children.Add(image);
                }
                SetResultNumImage();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        #endregion ==========  Related to ScoreBoard  ==========

        #region ==========  Game Control  ==========
        private void SlotPlay()
        {
            try
            {
                // The bet is charged before the outcome, so a payout adds to the reduced balance:
                // 1000 drops to 900, and a x2 win brings it to 1100.
                result_money = Math.Max(result_money - bet_money, 0);
                SetResultNumImage();
                SetResultStar();
                isStandBy = false;
                GetSlotResult();
                currenttime_playing_times++;
                AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SM_AccPlayTimes, 1);
                AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SM_AccCostMoney, (int)bet_money);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Closing sequence: it clears the crop caches, switches to Leave, plays the leave
        /// animations and waits for the machine's animation to finish. Then it stops both frame
        /// timers, records the session statistics and closes the tutorial. ExitGame runs in the
        /// finally, even when a step throws.
        /// </summary>
        private async Task SlotGameWindowClose()
        {
            try
            {
                // The static caches are emptied so the next window does not reuse these crops.
                croppedSlotImages.Clear();
                croppedSlotImages_Matrix.Clear();
                // Leave stops the game timers and hides the panels; CharacterAnimationEnd and the
                // key and menu handlers ignore input from here on.
                slotGameStatus = SlotGameStatus.Leave;
                var tempEventParameter_Matrix = new EventParameter() { AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character_Matrix, AnimationTag_Action.SlotLeave, 0) };
                AnimationHandler_SlotGame_Matrix.matrixAnimationPlay = true;
                AnimationHandler_SlotGame_Matrix.UpdateAnimationImmediately(tempEventParameter_Matrix);
                var tempEventParameter_Machine = new EventParameter() { AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.SlotLeave, 0) };
                await AnimationHandler_SlotMachine.PlayOnce(tempEventParameter_Machine, System.Drawing.Size.Empty, false);
                AnimationHandler_SlotMachine.PlayAnimationFrameTimer.Stop();
                AnimationHandler_SlotGame_Matrix.PlayAnimationFrameTimer.Stop();

                current_playing_stopwatch.Stop();
                double timesecond = current_playing_stopwatch.Elapsed.TotalSeconds;
                // Records the number of rounds played this session as a maximum and adds the
                // session seconds to the total.
                AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SM_PlayingMaxTimes, currenttime_playing_times, true);
                AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SM_AccPlayingTime, (int)timesecond);

                tutorial_SlotGame?.Close();
                _ = SoundStop();

            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            finally
            {
                ExitGame("SlotMachine");
            }
        }
        /// <summary>
        /// Starts a pull from Debut, StandBy, Display or DisplayResult. Right-button presses and
        /// presses while the leaderboard is shown are ignored.
        /// </summary>
        private void PlayGameButtonMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.RightButton == MouseButtonState.Pressed || TotalScoreBoard.Visibility == Visibility.Visible)
                {
                    return;
                }
                if (slotGameStatus == SlotGameStatus.Debut || slotGameStatus == SlotGameStatus.StandBy || slotGameStatus == SlotGameStatus.DisplayResult || slotGameStatus == SlotGameStatus.Display)
                {
                    slotGameStatus = SlotGameStatus.PullDown;
                    SlotActionDisplay(SlotGameAnimation.PullDown);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void PlayGameButtonMouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Acts only on a release that follows an accepted press, so stray releases cannot
                // start a round.
                if (slotGameStatus != SlotGameStatus.PullDown)
                {
                    return;
                }
                // The order matters: SlotPlay charges the bet and picks the results,
                // SetSlotRotationTime consumes the hold, and Operating starts the reels.
                SlotPlay();
                SetSlotRotationTime();
                AnimationHandler_SlotPole.PullRelease();
                slotGameStatus = SlotGameStatus.Operating;
                playing_timer.Start();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void PlayPress_Ticker(object sender, EventArgs e)
        {
            try
            {
                // Runs on a pool thread every 30 while PullDown is active.
                playPressTime += 30;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void Root_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    // Waits 10, then drags only if the left button is still down. DragMove returns
                    // on release, so a MouseLeftButtonUp is raised afterward for the other
                    // handlers. The ground sound plays only when the window actually moved.
                    Task.Delay(10).ContinueWith(_ =>
                    { Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => { if (Mouse.LeftButton == MouseButtonState.Pressed) { Point beforePos = new Point(Left, Top); DragMove(); RaiseEvent(new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left) { RoutedEvent = MouseLeftButtonUpEvent }); if (!Point.Equals(beforePos, new Point(Left, Top))) { SoundPlay("SlotMachine_Ground"); } } })); });
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void InputKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (slotGameStatus == SlotGameStatus.Leave)
                    return;
                // Escape goes through the normal close, so the leave animation still plays.
                if (e.Key == Key.Escape)
                {
                    Close();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void Grid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The menu is blocked during Leave and while the leaderboard is shown.
                if (slotGameStatus != SlotGameStatus.Leave && TotalScoreBoard.Visibility != Visibility.Visible)
                {
                    RightClickMenu.IsOpen = true;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void DisplayScoreBoard(object sender, RoutedEventArgs e)
        {
            SetScoreBoard();
        }

        /// <summary>
        /// Ends a session: it clears the pattern and win/lose counts, submits the balance to the
        /// leaderboard with a limit of 5, and shows the final score. It resets the balance to 1000
        /// and fills Score_1 to Score_5 from the first five entries of scoreBoard. Then it pauses
        /// the game behind the board.
        /// </summary>
        private void SetScoreBoard()
        {
            try
            {
                for (int i = 0; i < 6; i++)
                {
                    pattern_appeartimes[i] = 0;
                }
                winTimes = 0;
                loseTimes = 0;
                AchievementHelper.UserRecord.UpdateScoreBoard(UserScoreRecord_Tag.SM_ScoreBoard, (int)result_money, 5);
                TotalScoreTitleDisplay.Text = result_money.ToString();
                result_money = default_result_money;
                previous_result_money = default_result_money;
                int score_count = 0;
                foreach (int score in scoreBoard)
                {
                    switch (score_count)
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
                    score_count++;
                }

                TotalScoreBoard.Visibility = Visibility.Visible;
                // Pause stops and records the running timers; ContinueBtn_Click's Reset later
                // drops them so they stay stopped.
                slotGameStatus = SlotGameStatus.Pause;
                SoundPlay("SFX_UI_Leaderboard");
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Shows the per-pattern and win/lose counts; the panel is visible only in debug mode.
        /// </summary>
        private void DisplayCalculatePattern()
        {
            try
            {
                Pattern01_times.Content = pattern_appeartimes[0].ToString();
                Pattern02_times.Content = pattern_appeartimes[1].ToString();
                Pattern03_times.Content = pattern_appeartimes[2].ToString();
                Pattern04_times.Content = pattern_appeartimes[3].ToString();
                Pattern05_times.Content = pattern_appeartimes[4].ToString();
                Pattern06_times.Content = pattern_appeartimes[5].ToString();
                Win_times.Content = winTimes.ToString();
                Lose_times.Content = loseTimes.ToString();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        private void ContinueBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reset runs the ticker reset and makes the StandBy assignment a real change, so
                // its case runs. Balances return to 1000 and the display refreshes before the
                // board hides.
                slotGameStatus = SlotGameStatus.Reset;
                slotGameStatus = SlotGameStatus.StandBy;
                SlotActionDisplay(SlotGameAnimation.StandBy, -1);
                starNum = 0;
                previous_result_money = default_result_money;
                result_money = default_result_money;
                SetResultNumImage();
                SetResultStar();
                TotalScoreBoard.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void ScoreImageTicker(object sender, EventArgs e)
        {
            try
            {
                // Stops the timer once caught up, but still redraws one final time.
                // AnimationScoreImage also stops it when the values meet.
                if (previous_result_money == result_money)
                {
                    score_image_timer.Stop();
                }
                AnimationScoreImage();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void TestScoreChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                TextBox textBox = sender as TextBox;
                if (textBox != null)
                {
                    // Non-numeric text makes int.Parse throw, which is logged, and the balance
                    // stays unchanged.
                    result_money = int.Parse(textBox.Text);
                    SetResultNumImage();
                    SetResultStar();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void CPU_Test_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = (MenuItem)sender;
            // Turning the mode off prints the average reel ticker timing gathered by
            // ElapsedLogger.
            isCPUTest = menuItem.IsChecked;
            if (!isCPUTest)
            {
                foreach (SlotFrame slotFrame in SlotFrameList)
                {
                    ElapsedLogger.Action("SlotGame Average", ElapsedLogger.Stage.PrintAvg);
                }
            }
        }

        /// <summary>
        /// The first close request is cancelled so the leave animation can play. The finally
        /// removes this handler and calls Close again, which then goes through. Requests that
        /// arrive while the status is already Leave are cancelled and ignored.
        /// </summary>
        private async void SlotGameWindow_Closing(object sender, CancelEventArgs e)
        {
            isClosing = true;
            e.Cancel = true;
            if (slotGameStatus == SlotGameStatus.Leave)
                return;
            try
            {
                if (isPaused)
                    Activate();
                TotalScoreBoard.Visibility = Visibility.Collapsed;
                await SlotGameWindowClose();
            }
            catch (Exception ex)
            {
                ExitGame("SlotMachine");
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            finally
            {
                await Task.Yield();
                Closing -= SlotGameWindow_Closing;
                Close();
            }
        }

        /// <summary>
        /// Stops and detaches the three System.Timers timers, disposes all five animation handlers,
        /// unloads audio and drops references. Removing a new delegate works because delegates to
        /// the same method and target compare equal.
        /// </summary>
        private void SlotGameWindow_Closed(object sender, EventArgs e)
        {
            try
            {
                playing_timer.Stop();
                playing_timer.Elapsed -= new System.Timers.ElapsedEventHandler(DrawPlayingImage);
                playing_timer = null;
                StandBy_timer.Stop();
                StandBy_timer.Elapsed -= new System.Timers.ElapsedEventHandler(StandByTicker);
                StandBy_timer = null;
                PlayPress_timer.Stop();
                PlayPress_timer.Elapsed -= new System.Timers.ElapsedEventHandler(PlayPress_Ticker);
                PlayPress_timer = null;
                AnimationHandler_SlotMachine.Dispose();
                AnimationHandler_SlotPole.Dispose();
                AnimationHandler_SlotPointer.Dispose();
                AnimationHandler_SlotEffect.Dispose();
                AnimationHandler_SlotGame_Matrix.Dispose();
                AnimationLibraryHandler = null;
                printDrawingImage = null;
                SlotFrameList = null;
                BitmapImage_Source_Long = null;
                BitmapImage_Source_Long_Matrix = null;
                backgroundImage = null;
                ScorePositionPoints = null;
                NumImageList = null;
                NumMatrixImageList = null;
                window = null;
                mainWindowViewModel = null;
                matrixHelper = null;

                if (mediaPlayers != null)
                {
                    mediaPlayers.UnLoadAudio();
                }
                PausedAnimationQueue?.Clear();
                PausedAnimationQueue = null;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        #endregion

        #region ==========  Game Restart/pause  ==========

        public override void GamePause()
        {
            if (slotGameStatus != SlotGameStatus.Leave)
            {
                base.GamePause();
                mainWindowViewModel?.RecentMatrixDisplay.Remove("SlotMachine");
                // The backing field is saved before the setter switches to Pause.
                prevSlotGameStatus = _slotGameStatus;
                slotGameStatus = SlotGameStatus.Pause;
            }
        }
        public override void GameRestart()
        {
            if (slotGameStatus != SlotGameStatus.Leave)
            {
                base.GameRestart();
                mainWindowViewModel.RecentMatrixDisplay.Add("SlotMachine");
                // Redraws the static matrix frame at once, before any paused timer restarts.
                DrawImageOnMatrix();
                isStandBy = false;
                slotGameStatus = SlotGameStatus.Restart;
                // Writes the backing field directly so the saved status returns without its case
                // running again, which would restart timers and animations a second time.
                _slotGameStatus = prevSlotGameStatus;
            }
        }

        /// <summary>
        /// Stops a running timer and records it for restart, returning whether it was running; a
        /// null or stopped timer is left alone. The ref parameter selects the overload, and the
        /// reference is not reassigned.
        /// </summary>
        bool TimerPause(ref Timer timer)
        {
            bool result = false;

            if (timer != null && timer.Enabled)
            {
                timer.Stop();
                RestartTimerList.Add(timer);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// DispatcherTimer variant, which checks IsEnabled instead of Enabled.
        /// </summary>
        bool TimerPause(ref DispatcherTimer timer)
        {
            bool result = false;

            if (timer != null && timer.IsEnabled)
            {
                timer.Stop();
                RestartTimerList.Add(timer);
                result = true;
            }

            return result;
        }
        #endregion ==========  Game Restart/pause  ==========

        #region ==========  Tutorial  ==========
        /// <summary>
        /// Creates the tutorial window once and reuses it. TutorialClosed clears the field, so the
        /// next click builds a new one.
        /// </summary>
        private void TutorialClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (tutorial_SlotGame == null)
                {
                    tutorial_SlotGame = new Tutorial_SlotGame(this);
                    tutorial_SlotGame.Closed += TutorialClosed;
                }

                tutorial_SlotGame.Show();
                tutorial_SlotGame.Topmost = true;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void TutorialClosed(object sender, EventArgs e)
        {
            // Reports the closed tutorial to the main view model before dropping the reference.
            mainWindowViewModel.MiniGameClosed(sender, e);
            tutorial_SlotGame = null;
        }
        #endregion ==========  Tutorial  ==========


        #region ==========  WindowState Control  ==========
        /// <summary>
        /// In the normal state, only the lever button takes press and release; when maximized, the
        /// whole window does, so a click anywhere pulls the lever. Each handler is removed before
        /// it is added, so repeated changes do not subscribe twice. The full-screen check is kept
        /// in step, and the scale slider exists only in the normal state; maximized uses a fixed
        /// scale of 0.85.
        /// </summary>
        private void SlotGame_Window_StateChanged(object sender, EventArgs e)
        {
            try
            {
                WindowState windowState = ((SlotGame)sender).WindowState;
                if (windowState == WindowState.Normal)
                {
                    PreviewMouseDown -= PlayGameButtonMouseDown;
                    PreviewMouseUp -= PlayGameButtonMouseUp;
                    PlayGame_Button.PreviewMouseDown -= PlayGameButtonMouseDown;
                    PlayGame_Button.PreviewMouseDown += PlayGameButtonMouseDown;
                    PlayGame_Button.PreviewMouseUp -= PlayGameButtonMouseUp;
                    PlayGame_Button.PreviewMouseUp += PlayGameButtonMouseUp;
                    if (MenuItem_FullScreen.IsChecked)
                    {
                        MenuItem_FullScreen.IsChecked = false;
                    }
                    UpdateSlotGameSize(Scale);
                    NotifyIconHelper.AddContextMenuItem(RightClickMenu, "Scale_Slider", 2, this);
                }
                else if (windowState == WindowState.Maximized)
                {
                    PreviewMouseDown -= PlayGameButtonMouseDown;
                    PreviewMouseDown += PlayGameButtonMouseDown;
                    PreviewMouseUp -= PlayGameButtonMouseUp;
                    PreviewMouseUp += PlayGameButtonMouseUp;
                    PlayGame_Button.PreviewMouseDown -= PlayGameButtonMouseDown;
                    PlayGame_Button.PreviewMouseUp -= PlayGameButtonMouseUp;
                    if (!MenuItem_FullScreen.IsChecked)
                    {
                        MenuItem_FullScreen.IsChecked = true;
                    }
                    UpdateSlotGameSize(0.85);
                    NotifyIconHelper.RemoveContextMenuItem(RightClickMenu, "Scale_Slider");
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Converts the full-screen check into a window state. The state checks stop the round trip
        /// with SlotGame_Window_StateChanged from looping.
        /// </summary>
        private void MenuItem_FullScreen_IsChecked_Changed(object sender, RoutedEventArgs e)
        {
            try
            {
                string routeName = e.RoutedEvent.Name;
                if (routeName.Equals("Checked"))
                {
                    if (WindowState == WindowState.Normal)
                    {
                        WindowState = WindowState.Maximized;
                    }
                }
                else if (routeName.Equals("Unchecked"))
                {
                    if (WindowState == WindowState.Maximized)
                    {
                        WindowState = WindowState.Normal;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void Mute_CheckedChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Saves the choice in the app config and applies it to the loaded players.
                isMute = Menu_isMute.IsChecked;
                mainWindowViewModel.appConfig.isMuteSlotGame = isMute;
                SoundMute(isMute);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
    }
    #endregion ==========  WindowState Control  ==========


    #region ==========  Relative Control UI ==========

    #region Scale

    private double _Scale = 0.5;

        /// <summary>
        /// Window scale factor, 0.5 by default, shown on the slider as a percent.
        /// </summary>
        public double Scale
        {
            get
            {
                return _Scale;
            }
            set
            {
                if (_Scale != value)
                {
                    _Scale = value;
                    OnPropertyChanged("Scale");
                }
            }
        }

        private void Slider_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Slider slider = sender as Slider;
                double ratio = Scale * 100;
                // Syncs the slider to Scale when it loads, so 0.5 shows as 50.
                if (slider.Value != ratio) slider.Value = ratio;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void Slider_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                Slider slider = sender as Slider;
                // Each wheel event moves the slider by 1, which is a scale step of 0.01.
                if (e.Delta > 0) slider.Value++;
                else slider.Value--;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                Slider slider = sender as Slider;
                // Applies only while the slider is visible, so value changes made while it is
                // hidden leave Scale untouched.
                if (slider.IsVisible)
                {
                    Scale = slider.Value / 100.0;
                    UpdateSlotGameSize(Scale);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void UpdateSlotGameSize(double scale)
        {
            try
            {
                // The window has floors of 300 wide and 340 tall. At 0.5 it is 400 by 400; at 0.3
                // it becomes 300 by 340 while the content shrinks to 240.
                Width = Math.Max(800 * scale, 300);
                Height = Math.Max(800 * scale, 340);
                rootStackPanel.Height = 1000 * scale;
                rootStackPanel.Width = 800 * scale;
                star_width = 68 * scale;
                star_height = 56 * scale;
                star_margin = 4 * scale;
                Score_Star.Width = 360 * scale;
                Score_Star.Height = 56 * scale;
                Score_Star.Margin = new Thickness(8 * scale, 0, 0, 0);
                Score_Number_Image.Width = 364 * scale;
                Score_Number_Image.Height = 134 * scale;
                Score_Number.Margin = new Thickness(0, 4 * scale, 0, 0);
                num_width = 28 * scale;
                num_height = 56 * scale;
                num_margin = 8 * scale;
                ScoreNumPanel.Width = 264 * scale;
                ScoreNumPanel.Height = 56 * scale;
                ScoreNumPanel.Margin = new Thickness(22 * scale, 0, 0, 0);
                rootGrid.Width = 800 * scale;
                rootGrid.Height = 800 * scale;
                SlotDataBackground.Width = 800 * scale;
                SlotDataBackground.Height = 800 * scale;
                SlotDataBinding.Width = 280 * scale;
                SlotDataBinding.Height = 174 * scale;
                SlotDataBinding.Margin = new Thickness(0, 145 * scale, 0, 0);
                ScoreBoard.Width = 800 * scale;
                ScoreBoard.Height = 460 * scale;
                ScoreBoard.Margin = new Thickness(40 * scale, 0, 0, 0);
                PlayGame_Button.Width = 100 * scale;
                PlayGame_Button.Height = 300 * scale;
                PlayGame_Button.Margin = new Thickness(0, 0, 180 * scale, 0);
                double margin = 8 * scale;
                double shift = 1.7;
                // Reels share the binding area width minus four margins, and the left offset
                // shrinks by 0.3 margin per reel (1.7, 1.4, 1.1). At scale 0.5 the margin is 4,
                // each reel is 79 tall and about 41.3 wide, and the offsets are 6.8, 5.6 and 4.4.
                foreach (SlotFrame slotFrame in SlotFrameList)
                {
                    slotFrame.SlotImage_Height = (174 * scale) - margin * 2;
                    slotFrame.SlotImage_Width = (SlotDataBinding.Width - margin * 4) / 3;
                    slotFrame.SlotImage_Thickness = new Thickness(margin * shift, margin / 2, 0, 0);
                    shift -= 0.3;
                }
                // Rebuilds the digits and stars so they pick up the new sizes.
                AnimationScoreImage();
                SetResultStar();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        #endregion

        #endregion ==========  Relative Control UI ==========


    }
}
