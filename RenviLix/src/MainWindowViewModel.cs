/*
 * Runs the mascot's main window. It owns five animation layer handlers: background, character,
 * foreground, a matrix layer that mirrors the character, and simple mode. It turns power, battery,
 * hourly, display, foreground-window and full-screen notifications, along with keys and clicks,
 * into EventParameter requests, usually sent in pairs to the character and matrix handlers. Bound
 * properties raise PropertyChanged, and several also copy their value into appConfig. The
 * constructor builds the queues, then the handlers, then the event hooks, settings, animation
 * library and user records; Start then plays Appear and starts the frame timers and random events.
 * Mode switches go through SimpleModeOnOff, which refuses overlapping switches and runs
 * MouseDoubleClick to animate, resize and freeze or unfreeze the layers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using AlarmClock_Chime;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using PowerNotifyLibrary;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using RenviLix.Helper;
using System.Windows.Forms;
using System.Threading.Tasks;
using Forms = System.Windows.Forms;
using System.Xml.Linq;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;

namespace RenviLix
{
    /// <summary>
    /// Implements INotifyPropertyChanged so WPF bindings on the properties below refresh when a
    /// setter raises a change; static members near the end let other windows reach the single live
    /// instance.
    /// </summary>
    public class MainWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// One handler per animation layer; the constructor builds each one against the shared
        /// AnimationLibraryHandler, whose queue map has a key for every layer name.
        /// </summary>
        public AnimationHandler_Main AnimationHandler_Background { get; set; }
        public AnimationHandler_Main AnimationHandler_Character { get; set; }
        public AnimationHandler_Main AnimationHandler_Foreground { get; set; }
        /// <summary>
        /// The matrix layer has its own handler type and is kept out of AnimationHandlerList, so
        /// freezing and GetWindowMaxSize skip it; most character events below also send a matching
        /// request here.
        /// </summary>
        public AnimationHandler_Matrix AnimationHandler_Character_Matrix { get; set; }
        public AnimationHandler_Main AnimationHandler_SimpleMode { get; set; }
        /// <summary>
        /// The setter lets AppConfigHelper.RegisterDefaultEvent hook up the new object before the
        /// getter can return it; the backing field starts as a fresh AppConfig, so the getter
        /// returns null only if null is assigned.
        /// </summary>
        public AppConfig appConfig
        { 
            get { return _appConfig; }
            set
            {
                AppConfigHelper.RegisterDefaultEvent(value);
                _appConfig = value;
            }
        }

        /// <summary>
        /// Shared animation library and per-layer queues; every handler built in the constructor
        /// gets this same instance, so queue edits through any handler's AnimationLibraryHandler
        /// reach the same data.
        /// </summary>
        public AnimationHelper AnimationLibraryHandler;

        /// <summary>
        /// Layers that GetWindowMaxSize measures and FreezeAnimationHandler pauses and marks
        /// frozen; the matrix handler is never added.
        /// </summary>
        public List<AnimationHandler_Main> AnimationHandlerList = new List<AnimationHandler_Main>();
        /// <summary>
        /// Handlers whose frame timer was running at the last freeze; on unfreeze only these are
        /// restarted, so a layer that was idle when frozen stays idle.
        /// </summary>
        private List<AnimationHandler_Main> FrozenList = new List<AnimationHandler_Main>();

        /// <summary>
        /// Names of content shown on the matrix; the constructor seeds it with "OMNI", and
        /// MiniGameClosed removes a game's name when that game's window closes.
        /// </summary>
        public List<string> RecentMatrixDisplay = new List<string>();

        /// <summary>
        /// In this class both flags change only in the resume branch of OnPowerModeChanged, right
        /// before the main window is closed: the close animation is turned off and a restart is
        /// flagged.
        /// </summary>
        public bool isPlayCloseAnimation = true;
        public bool isRestartMascot = false;

        /// <summary>
        /// Started in the constructor; its OClockChanged event drives the OClockChanged handler,
        /// and Uninitialize shuts it down.
        /// </summary>
        public OClockNotify oClockNotify;
        public AlarmNotify alarmNotify;

        /// <summary>
        /// Receives every key from Window_KeyDown; it reports a match back through the return value
        /// of AddKey and raises SecretKeyChanged with a command string handled by
        /// mySecretTimer_Tick.
        /// </summary>
        public SecretKeyHelper secretKeyHelper;
        /// <summary>
        /// Raises ChangeAnimationTypeChanged and RandomAnimationChanged once Start has run; both
        /// handlers return early while the mascot is hidden or in simple mode.
        /// </summary>
        public RandomAnimationHelper randomAnimationHelper;
        public AppSettingWindow appSettingWindow;
        /// <summary>
        /// Moves the window; ChangeCurrentAnimationType does nothing while its move type is
        /// PressDirectionKey, and the Stand posture calls StopMove on it.
        /// </summary>
        public MoveHelper moveHelper;
        /// <summary>
        /// Tracks system status windows; the shutdown, status-toggle and full-screen paths check it
        /// for null before calling it.
        /// </summary>
        public SystemInfoHandler systemInfoHandler;
        /// <summary>
        /// Created on demand by the isDestroyMode setter and set back to null when destroy mode
        /// ends; AnimationHandler_Character_FrameChanged sends it the window rectangle and the
        /// current frame.
        /// </summary>
        public DestructibleWindow destructibleWindow;
        /// <summary>
        /// Speech bubble driven by AnimationHandler_Character_FrameChanged; each place in this
        /// class that closes it also sets it to null, so the next dialog line builds a fresh
        /// window.
        /// </summary>
        public DialogBlockWindow dialogBlockWindow;
        /// <summary>
        /// Non-null from the moment OpenMiniGame creates the slot game until MiniGameClosed handles
        /// that window's Closed event; OpenMiniGame reuses it while set.
        /// </summary>
        public SlotGame slotGame;

        public int userRecordIntervalTime = 422;//Unit : seconds. It's about 7 min.
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread.
        /// </summary>
        public System.Timers.Timer userRecordTimer = new System.Timers.Timer();
        private AppConfig _appConfig = new AppConfig();
        /// <summary>
        /// While isSimpleModeBeforeDisplayOff is non-null, RecordUseTime credits time to this saved
        /// tag instead of the live mode, so a forced switch at display-off does not count as
        /// quick-access time.
        /// </summary>
        private UserUsageRecord_Tag userTimeRecordLastState = UserUsageRecord_Tag.CM_ToNormal;//If used when the screen is turned off

        private bool _isWindowsStartUp = false;
        private bool _isTopmost = true;
        private bool _isApplyEffect = true;
        /// <summary>
        /// Holds an APPLY_EFFECT_STATUS value as int; initialApplyEffect acts only when it equals
        /// FirstInitCheckMatrix or InitCompleted.
        /// </summary>
        private int _ApplyEffectStatus = (int)APPLY_EFFECT_STATUS.Init;
        private bool _introWindow = true;
        /// <summary>
        /// Window bounds in WPF logical units; OnDisplaySettingsChanged multiplies Left and Top by
        /// the DPI scale to compare them with screen pixels.
        /// </summary>
        private double _Windows_Width = AppInfo.DefaultWidth;
        private double _Windows_Height = AppInfo.DefaultHeight;
        private double _Windows_Left = 100;
        private double _Windows_Top = 100;
        private int _ScaleTransform_X = 1;
        private double _Scale = AppInfo.DefaultScale;
        private double _Scale_Slide = AppInfo.DefaultScale;
        private double _Scale_Alarm = 0.5;
        /// <summary>
        /// MouseDoubleClick recomputes this from Scale on each switch into simple mode, so the
        /// starting value only matters before the first switch.
        /// </summary>
        private double _Scale_SimpleMode = AppInfo.DefaultSimpleScale;
        private bool _isSetAlarm = false;
        private TimeSpan _AlarmTime = new TimeSpan(12, 00, 00);
        private bool _isHide = false;
        private bool _isMute = false;
        private bool _isWalkAround = false;
        private bool _isWalkAway = false;
        private string _Version = "";
        private string _FontFamily = "Microsoft JhengHei UI";
        private bool _isShow_Layer_Character = true;
        private bool _isShow_Layer_SimpleMode = true;
        private BitmapScalingMode _BitmapScalingMode_Layer = BitmapScalingMode.HighQuality;
        private bool _isShowSystemStatus = true;
        private bool _isFirstOpenShootingPlane = true;
        private bool _isFirstOpenSlotGame = true;
        private bool _isFirstOpenWAM = true;
        private bool _isDestroyMode = false;
        /// <summary>
        /// Captured at suspend; on resume with a mini game open, true leaves the mascot hidden,
        /// false brings it back.
        /// </summary>
        private bool isHide_Before_Suspend = false;
        private bool isSuspended = false;
        /// <summary>
        /// Per-key data for held direction keys; KeyUp_Direction removes the released key.
        /// </summary>
        private Dictionary<Key, KeyDown_Direction_Par> KeyList = new Dictionary<Key, KeyDown_Direction_Par>();

        public bool? MuteOriginalStatus = null;
        /// <summary>
        /// initialApplyEffect treats the effect as on when either this or isApplyEffect is true.
        /// </summary>
        public bool wasApplyEffect = false;
        /// <summary>
        /// True for the whole run of MouseDoubleClick, including its awaits; SimpleModeOnOff
        /// refuses to start another switch until it is cleared.
        /// </summary>
        public bool isMouseDoubleClicking = false;
        /// <summary>
        /// Set from GetWindowMaxSize on each switch into simple mode and reset to Size.Empty on
        /// each switch back.
        /// </summary>
        public Size originalSize;
        /// <summary>
        /// Setters in this class share one pattern: assign and raise PropertyChanged only when the
        /// value differs from the backing field, so assigning the same value causes no notification
        /// and skips any side effects in the setter.
        /// </summary>
        public bool isLSVersion
        {
            get { return _isLSVersion; }
            set
            {
                if (_isLSVersion != value)
                {
                    _isLSVersion = value;
                    this.OnPropertyChanged("isLSVersion");
                }
            }
        }
        private bool _isLSVersion = false;

        /// <summary>
        /// Besides notifying, writes through to appConfig.supportMatrix, and each change to true
        /// adds one to the SysInfo_SupportMatrix record, passing an extra true to UpdateItem.
        /// </summary>
        public bool isSupportMatrix
        {
            get { return _isSupportMatrix; }
            set
            {
                if (_isSupportMatrix != value)
                {
                    _isSupportMatrix = value;
                    appConfig.supportMatrix = value;
                    if(value == true)
                    {
                        AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SysInfo_SupportMatrix, 1, true);
                    }
                    this.OnPropertyChanged("isSupportMatrix");
                }
            }
        }
        private bool _isSupportMatrix = false;

        /// <summary>
        /// Copies the value into the matrix handler, so it can be set only after the constructor
        /// has built AnimationHandler_Character_Matrix; an earlier assignment throws
        /// NullReferenceException.
        /// </summary>
        public bool isLedMatrix
        {
            get { return _isLedMatrix; }
            set
            {
                if (_isLedMatrix != value)
                {
                    _isLedMatrix = value;
                    AnimationHandler_Character_Matrix.isLedMatrix = value;
                    this.OnPropertyChanged("isLedMatrix");
                }
            }
        }
        private bool _isLedMatrix = false;


        /// <summary>
        /// Setting this only changes the flag and notifies bindings; it does not switch the mode.
        /// SimpleModeOnOff sets it before starting the transition, and MouseDoubleClick flips it
        /// back when the character is busy.
        /// </summary>
        public bool isSimpleMode
        {
            get { return _isSimpleMode; }
            set
            {
                if (_isSimpleMode != value)
                {
                    _isSimpleMode = value;
                    this.OnPropertyChanged("isSimpleMode");
                }
            }
        }
        private bool _isSimpleMode = false;

        /// <summary>
        /// When true, entering simple mode turns on systemInfoHandler.isSendNotify; leaving simple
        /// mode does not turn it off.
        /// </summary>
        public bool isShowSimpleModeSystemInfo
        {
            get { return _isShowSimpleModeSystemInfo; }
            set
            {
                if (_isShowSimpleModeSystemInfo != value)
                {
                    _isShowSimpleModeSystemInfo = value;
                    this.OnPropertyChanged("isShowSimpleModeSystemInfo");
                }
            }
        }
        private bool _isShowSimpleModeSystemInfo = false;

        public double Scale_SimpleMode_Cache=0;

        /// <summary>
        /// Three states: null means no display-off is pending; true or false is the mode at the
        /// moment the display turned off. OnMonitorPowerStateChanged sets it on Off and clears it
        /// on On, and RecordUseTime checks whether it is null.
        /// </summary>
        public bool? isSimpleModeBeforeDisplayOff=null;
        /// <summary>
        /// While true, SimpleModeOnOff returns false without switching.
        /// </summary>
        public bool isProcessing_SimpleMode_Info = false;


        /// <summary>
        /// Holds the value read from the registry; the setter does not write to the registry, so
        /// callers use RegistryHelper.SetWindowsStartUp and then read the value back, as the F4
        /// branch does.
        /// </summary>
        public bool isWindowsStartUp
        {
            get { return _isWindowsStartUp; }
            set
            {
                if (_isWindowsStartUp != value)
                {
                    _isWindowsStartUp = value;
                    this.OnPropertyChanged("isWindowsStartUp");
                }
            }
        }

        /// <summary>
        /// Read-only view of RegistryHelper.isDebugMode; it never raises PropertyChanged, so a
        /// binding keeps the value it read when it was created.
        /// </summary>
        public bool isDebugMode
        {
            get { return RegistryHelper.isDebugMode; }
        }

        public bool isTopmost
        {
            get { return _isTopmost; }
            set
            {
                if (_isTopmost != value)
                {
                    _isTopmost = value;
                    this.OnPropertyChanged("isTopmost");
                }
            }
        }

        /// <summary>
        /// Writes through to appConfig.applyEffect and the static MatrixHelper.isApplyEffect.
        /// SettingApplyEffect writes the backing field directly and skips both copies and the
        /// notification.
        /// </summary>
        public bool isApplyEffect
        {
            get { return _isApplyEffect; }
            set
            {
                if (_isApplyEffect != value)
                {
                    _isApplyEffect = value;
                    appConfig.applyEffect = value;
                    MatrixHelper.isApplyEffect = value;
                    this.OnPropertyChanged("isApplyEffect");
                }
            }
        }

        /// <summary>
        /// An int rather than the enum; compare it with values cast to int, as initialApplyEffect
        /// does.
        /// </summary>
        public int ApplyEffectStatus
        {
            get { return _ApplyEffectStatus; }
            set
            {
                if (_ApplyEffectStatus != value)
                {
                    _ApplyEffectStatus = value;
                    this.OnPropertyChanged("ApplyEffectStatus");
                }
            }
        }

        public bool IntroWindow
        {
            get { return _introWindow; }
            set
            {
                if (_introWindow != value)
                {
                    _introWindow = value;
                    this.OnPropertyChanged("introWindow");
                }
            }
        }

        /// <summary>
        /// UpdateWindowMaxSize sets width and height; unlike Left and Top they are not copied into
        /// appConfig.
        /// </summary>
        public double Windows_Width
        {
            get { return _Windows_Width; }
            set
            {
                if (_Windows_Width != value)
                {
                    _Windows_Width = value;
                    this.OnPropertyChanged("Windows_Width");
                }
            }
        }

        public double Windows_Height
        {
            get { return _Windows_Height; }
            set
            {
                if (_Windows_Height != value)
                {
                    _Windows_Height = value;
                    this.OnPropertyChanged("Windows_Height");
                }
            }
        }

        /// <summary>
        /// Every assignment to Left or Top, including the clamping in
        /// ChangePositionOnCurrentDisplay and the random moves after hits, is copied into
        /// appConfig.windowLeft and windowTop.
        /// </summary>
        public double Windows_Left
        {
            get { return _Windows_Left; }
            set
            {
                if (_Windows_Left != value)
                {
                    _Windows_Left = value;
                    appConfig.windowLeft = value;
                    this.OnPropertyChanged("Windows_Left");
                }
            }
        }

        public double Windows_Top
        {
            get { return _Windows_Top; }
            set
            {
                if (_Windows_Top != value)
                {
                    _Windows_Top = value;
                    appConfig.windowTop = value;
                    this.OnPropertyChanged("Windows_Top");
                }
            }
        }

        public int ScaleTransform_X
        {
            get { return _ScaleTransform_X; }
            set
            {
                if (_ScaleTransform_X != value)
                {
                    _ScaleTransform_X = value;
                    this.OnPropertyChanged("ScaleTransform_X");
                }
            }
        }

        /// <summary>
        /// Multiplier that UpdateWindowMaxSize applies to the layer sizes when no temporary scale
        /// is given; UpdateWindowMaxSize also replaces it with any non-zero temporary scale when
        /// the size changes.
        /// </summary>
        public double Scale
        {
            get { return _Scale; }
            set
            {
                if (_Scale != value)
                {
                    _Scale = value;
                    this.OnPropertyChanged("Scale");
                }
            }
        }

        public double Scale_Slide
        {
            get { return _Scale_Slide; }
            set
            {
                if (_Scale_Slide != value)
                {
                    _Scale_Slide = value;
                    this.OnPropertyChanged("Scale_Slide");
                }
            }
        }

        public double Scale_Alarm
        {
            get { return _Scale_Alarm; }
            set
            {
                if (_Scale_Alarm != value)
                {
                    _Scale_Alarm = value;
                    this.OnPropertyChanged("Scale_Alarm");
                }
            }
        }

        public double Scale_SimpleMode
        {
            get { return _Scale_SimpleMode; }
            set
            {
                if (_Scale_SimpleMode != value)
                {
                    _Scale_SimpleMode = value;
                    this.OnPropertyChanged("Scale_SimpleMode");
                }
            }
        }

        public bool isSetAlarm
        {
            get { return _isSetAlarm; }
            set
            {
                if (_isSetAlarm != value)
                {
                    _isSetAlarm = value;
                    this.OnPropertyChanged("isSetAlarm");
                }
            }
        }

        public TimeSpan AlarmTime
        {
            get { return _AlarmTime; }
            set
            {
                if (_AlarmTime != value)
                {
                    _AlarmTime = value;
                    this.OnPropertyChanged("AlarmTime");
                }
            }
        }

        /// <summary>
        /// The user's own hide choice; the full-screen handlers hide the window without touching it
        /// and use it to decide whether an automatically hidden mascot may be shown again.
        /// </summary>
        public bool isHide
        {
            get { return _isHide; }
            set
            {
                if (_isHide != value)
                {
                    _isHide = value;
                    this.OnPropertyChanged("isHide");
                }
            }
        }

        public bool isMute
        {
            get { return _isMute; }
            set
            {
                if (_isMute != value)
                {
                    _isMute = value;
                    this.OnPropertyChanged("isMute");
                }
            }
        }

        public bool isWalkAround
        {
            get { return _isWalkAround; }
            set
            {
                if (_isWalkAround != value)
                {
                    _isWalkAround = value;
                    this.OnPropertyChanged("isWalkAround");
                }
            }
        }

        public bool isWalkAway
        {
            get { return _isWalkAway; }
            set
            {
                if (_isWalkAway != value)
                {
                    _isWalkAway = value;
                    this.OnPropertyChanged("isWalkAway");
                }
            }
        }

        public string Version
        {
            get { return _Version; }
            set
            {
                if (_Version != value)
                {
                    _Version = value;
                    this.OnPropertyChanged("Version");
                }
            }
        }

        public string FontFamily
        {
            get { return _FontFamily; }
            set
            {
                if (_FontFamily != value)
                {
                    _FontFamily = value;
                    this.OnPropertyChanged("FontFamily");
                }
            }
        }

        public bool isShow_Layer_Character
        {
            get { return _isShow_Layer_Character; }
            set
            {
                if (_isShow_Layer_Character != value)
                {
                    _isShow_Layer_Character = value;
                    this.OnPropertyChanged("isShow_Layer_Character");
                }
            }
        }

        public bool isShow_Layer_SimpleMode
        {
            get { return _isShow_Layer_SimpleMode; }
            set
            {
                if (_isShow_Layer_SimpleMode != value)
                {
                    _isShow_Layer_SimpleMode = value;
                    this.OnPropertyChanged("isShow_Layer_SimpleMode");
                }
            }
        }

        /// <summary>
        /// Turning it on creates the destructible window if needed, owned by the main window, shows
        /// it, and gives activation back to the main window; turning it off closes it. The
        /// notification is raised before the window work, so listeners see the new value even when
        /// creating the window fails and is only logged.
        /// </summary>
        public bool isDestroyMode
        {
            get { return _isDestroyMode; }
            set
            {
                if (_isDestroyMode != value)
                {
                    _isDestroyMode = value;
                    this.OnPropertyChanged("isDestroyMode");
                    try
                    {
                        if (destructibleWindow == null)
                        {
                            destructibleWindow = new DestructibleWindow(currentScreen);
                            destructibleWindow.Owner = MainWindow.tempWindow;
                        }

                        if (_isDestroyMode)
                        {
                            if (!destructibleWindow.IsVisible)
                            {
                                destructibleWindow.Show();
                                // Showing a WPF window activates it by default, so the main window
                                // is activated again to keep keyboard input on the mascot.
                                MainWindow.tempWindow.Activate();
                            }
                        }
                        else
                        {
                            destructibleWindow.Close();
                            // A closed WPF window cannot be shown again, so the reference is
                            // dropped and the next time destroy mode turns on, a new window is
                            // built.
                            destructibleWindow = null;
                            MainWindow.tempWindow.Activate();
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
                    }
                }
            }
        }

        public BitmapScalingMode BitmapScalingMode_Layer
        {
            get { return _BitmapScalingMode_Layer; }
            set
            {
                if (_BitmapScalingMode_Layer != value)
                {
                    _BitmapScalingMode_Layer = value;
                    this.OnPropertyChanged("BitmapScalingMode_Layer");
                }
            }
        }

        /// <summary>
        /// Passes the inverse value to FullWindowHandle_AllWindow: turning system status off is
        /// handled the same way as a full-screen window being present.
        /// </summary>
        public bool isShowSystemStatus
        {
            get { return _isShowSystemStatus; }
            set
            {
                if (_isShowSystemStatus != value)
                {
                    _isShowSystemStatus = value;
                    this.OnPropertyChanged("isShowSystemStatus");
                    if (systemInfoHandler != null)
                    {
                        systemInfoHandler.FullWindowHandle_AllWindow(!_isShowSystemStatus, appConfig);
                    }
                }
            }
        }

        /// <summary>
        /// The three first-open flags write through to appConfig; OpenMiniGame reads the config
        /// copies and clears them there after a tutorial closes.
        /// </summary>
        public bool isFirstOpenShootingPlane
        {
            get { return _isFirstOpenShootingPlane; }
            set
            {
                if (_isFirstOpenShootingPlane != value)
                {
                    _isFirstOpenShootingPlane = value;
                    appConfig.isFirstOpenShootingPlane = value;
                    this.OnPropertyChanged("isFirstOpenShootingPlane");
                }
            }
        }

        public bool isFirstOpenSlotGame
        {
            get { return _isFirstOpenSlotGame; }
            set
            {
                if (_isFirstOpenSlotGame != value)
                {
                    _isFirstOpenSlotGame = value;
                    appConfig.isFirstOpenSlotGame = value;
                    this.OnPropertyChanged("isFirstOpenSlotGame");
                }
            }
        }

        public bool isFirstOpenWAM
        {
            get { return _isFirstOpenWAM; }
            set
            {
                if (_isFirstOpenWAM != value)
                {
                    _isFirstOpenWAM = value;
                    appConfig.isFirstOpenWAM = value;
                    this.OnPropertyChanged("isFirstOpenWAM");
                }
            }
        }

		#region Event
		/// <summary>
		/// Mirror of the constructor's subscriptions. SystemEvents is static and holds references
		/// to its handlers, so unless they are removed this instance stays alive and keeps
		/// receiving power and display events after shutdown.
		/// </summary>
		public void Uninitialize()
        {
            try
            {
                // Removing with a new delegate works because delegate equality compares the target
                // and the method, not the delegate instance.
                SystemEvents.PowerModeChanged -= new PowerModeChangedEventHandler(this.OnPowerModeChanged);
                SystemEvents.DisplaySettingsChanged -= new EventHandler(this.OnDisplaySettingsChanged);

                if (oClockNotify != null)
                {
                    oClockNotify.Uninitialize();
                }
                if (systemInfoHandler != null)
                {
                    systemInfoHandler.Uninitialize();
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// The order matters: the static helper is set first; the queue keys must exist before the
        /// handlers are built; the handlers must exist before the character events are hooked and
        /// before any setter that uses them. Any exception is only logged, which leaves a partly
        /// built view model.
        /// </summary>
        public MainWindowViewModel()
        {
            try
            {
                MainWindowViewModelHelper = this;
                Parameter.Parameter_Init();
                AnimationLibraryHandler = new AnimationHelper(this);
                // One empty queue per layer, keyed by the layer's name; Dictionary.Add throws on a
                // duplicate key, so these lines run once per AnimationHelper.
                AnimationLibraryHandler.AnimationQueue.Add("Background", new List<Animation_CombinedData>());
                AnimationLibraryHandler.AnimationQueue.Add("Character", new List<Animation_CombinedData>());
                AnimationLibraryHandler.AnimationQueue.Add("Foreground", new List<Animation_CombinedData>());
                AnimationLibraryHandler.AnimationQueue.Add("Character_Matrix", new List<Animation_CombinedData>());
                AnimationLibraryHandler.AnimationQueue.Add("SimpleMode", new List<Animation_CombinedData>());
                AnimationHandler_Background = new AnimationHandler_Main(AnimationLayer.Background, AnimationLibraryHandler);
                AnimationHandler_Character = new AnimationHandler_Main(AnimationLayer.Character, AnimationLibraryHandler);
                AnimationHandler_Foreground = new AnimationHandler_Main(AnimationLayer.Foreground, AnimationLibraryHandler);
                AnimationHandler_Character_Matrix = new AnimationHandler_Matrix(AnimationLayer.Character_Matrix, AnimationLibraryHandler);
                AnimationHandler_SimpleMode = new AnimationHandler_Main(AnimationLayer.SimpleMode, AnimationLibraryHandler);

                // Only the character layer reports frame changes, animation ends and animation
                // changes; speech bubbles, feeding times and repositioning after hits all depend
                // on these events.
                AnimationHandler_Character.FrameChangedEventHandler += AnimationHandler_Character_FrameChanged;
                AnimationHandler_Character.AnimationEndEventHandler += AnimationHandler_Character_AnimationEnd;
                AnimationHandler_Character.AnimationChangedEventHandler += AnimationHandler_Character_AnimationChanged;

                // The matrix handler is not added, so freezing, unfreezing and GetWindowMaxSize
                // leave it alone.
                AnimationHandlerList.Add(AnimationHandler_Background);
                AnimationHandlerList.Add(AnimationHandler_Character);
                AnimationHandlerList.Add(AnimationHandler_Foreground);
                AnimationHandlerList.Add(AnimationHandler_SimpleMode);

                SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(this.OnPowerModeChanged);
                SystemEvents.DisplaySettingsChanged += new EventHandler(this.OnDisplaySettingsChanged);

                randomAnimationHelper = new RandomAnimationHelper();
                randomAnimationHelper.ChangeAnimationTypeChanged += ChangeAnimationTypeChanged;
                randomAnimationHelper.RandomAnimationChanged += RandomAnimationChanged;

                oClockNotify = new OClockNotify();
                oClockNotify.OClockChanged += new DependencyPropertyChangedEventHandler(this.OClockChanged);
                // A failed Start is only logged; hourly events then never arrive, but construction
                // continues.
                if (!oClockNotify.Start())
                {
                    Logger.log_error("Start OClockNotify fail", 0, System.Reflection.MethodBase.GetCurrentMethod());
                }
                else
                {
                    Logger.log_trace("Start OClockNotify success.", System.Reflection.MethodBase.GetCurrentMethod());
                }

                secretKeyHelper = new SecretKeyHelper();
                secretKeyHelper.SecretKeyChanged += new DependencyPropertyChangedEventHandler(this.mySecretTimer_Tick);

                moveHelper = new MoveHelper(this);

                // Init_Setting reads the startup setting from the registry and Init_Data loads the
                // animation library from AppInfo.BaseDir; each logs and swallows its own errors,
                // so a failure in one does not stop the other.
                Init_Setting();
                Init_Data();
                RecentMatrixDisplay.Add("OMNI");

                // Records are loaded before the ValueChanged hook and before the open count is
                // raised, so the increment goes on top of the stored totals.
                Init_StorageData();
                AchievementHelper.UserRecord.ValueChanged += AchievementHelper.UserRecordValueChange;
                AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.OMNI_OpenTimes, 1);
                // A zero first-open time means none was ever saved; it is written once as Unix
                // seconds and kept from then on.
                if (AchievementHelper.UserRecord.Items[UserUsageRecord_Tag.OMNI_FirstOpenTime] == 0)
                {
                    AchievementHelper.UserRecord.SaveItem(UserUsageRecord_Tag.OMNI_FirstOpenTime, DateTimeOffset.Now.ToUnixTimeSeconds());
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        private void Init_Setting()
        {
            try
            {
                isWindowsStartUp = RegistryHelper.GetWindowsStartUp();
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Sends the effect setting to the matrix helper only in status FirstInitCheckMatrix or
        /// InitCompleted, and asks the socket server to start recording only in InitCompleted with
        /// the effect on. It starts matrix change tracking whatever the status. Unlike most
        /// handlers, it logs only the exception message, not the stack trace.
        /// </summary>
        public void initialApplyEffect()
        {
            try
            {
                if (ApplyEffectStatus == (int)APPLY_EFFECT_STATUS.FirstInitCheckMatrix || ApplyEffectStatus == (int)APPLY_EFFECT_STATUS.InitCompleted)
                {
                    AnimationHandler_Character_Matrix.matrixHelper.SettingApplyEffect(isApplyEffect || wasApplyEffect, this);
                }
                if (isApplyEffect || wasApplyEffect)
                {
                    if (ApplyEffectStatus == (int)APPLY_EFFECT_STATUS.InitCompleted)
                    {
                        SocketClient.GetInstance().SendToServer(SocketClient.ACMSG_TYPE.AI_START_RECORD_ASSET, "");
                    }
                }
                AnimationHandler_Character_Matrix.matrixHelper.StartTrackingMatrixChange();
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.Message, 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        private void Init_Data()
        {
            Logger.log_trace("Start", System.Reflection.MethodBase.GetCurrentMethod());
            try
            {
                AnimationLibraryHandler.Init_Animation(AppInfo.BaseDir);
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
            Logger.log_trace("End", System.Reflection.MethodBase.GetCurrentMethod());
        }

        /// <summary>
        /// Loads usage records before achievement data; both live in static AchievementHelper state
        /// that the rest of this class updates through UserRecord.
        /// </summary>
        public void Init_StorageData()
        {
            try
            {

                AchievementHelper.Init_UserRecord();
                AchievementHelper.Init_UserAchievementData();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        #endregion

        #region UserUsageRecord Function

        /// <summary>
        /// Credits a full interval on each tick; RecordUseTime trims it down when less real time
        /// has passed since the last stamp.
        /// </summary>
        public void UserRecordTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                RecordUseTime(userRecordIntervalTime);
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Adds useTime seconds to the total use time and to every mode counter that applies, then
        /// stamps lastRecordUseTime. The effect, topmost and minimized counters can all grow in one
        /// call, while the posture time goes to exactly one tag: quick access, walking around or
        /// normal.
        /// </summary>
        public void RecordUseTime(int useTime)
        {
            try
            {
                // Capped by the real time since the last stamp. Example: interval 422 but only 100
                // seconds since the last record (say right after a resume) gives useTime =
                // min(422, 100) = 100. A lastRecordUseTime later than now makes the difference,
                // and so useTime, negative.
                useTime = Math.Min(useTime, (int)(new TimeSpan(DateTime.Now.Ticks - appConfig.lastRecordUseTime.Ticks)).TotalSeconds);
                AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.OMNI_TotalUseTime, useTime);
                // Stamped after crediting, so the next call measures from this moment.
                appConfig.lastRecordUseTime = DateTime.Now;

                // Effect time counts only when the effect is on and the matrix is supported.
                if (isApplyEffect && isSupportMatrix)
                {
                    AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.CM_OpenedApplyEffect, useTime);
                }
                if (isTopmost)
                {
                    AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.CM_OpenedOnDesktopTop, useTime);
                }
                if (isHide)
                {
                    AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.CM_ToMinimized, useTime);
                }
                // While a display-off is pending, the live mode may be the simple mode forced at
                // display-off, so the time goes to the tag saved before it.
                if (isSimpleModeBeforeDisplayOff == null)
                {
                    if (isSimpleMode)
                    {
                        AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.CM_ToQuickAccess, useTime);
                        userTimeRecordLastState = UserUsageRecord_Tag.CM_ToQuickAccess;
                    }
                    else
                    {
                        if (isWalkAround)
                        {
                            AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.CM_ToWalkingAround, useTime);
                            userTimeRecordLastState = UserUsageRecord_Tag.CM_ToWalkingAround;
                        }
                        else
                        {
                            AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.CM_ToNormal, useTime);
                            userTimeRecordLastState = UserUsageRecord_Tag.CM_ToNormal;
                        }
                    }
                }
                else
                {
                    AchievementHelper.UserRecord.UpdateItem(userTimeRecordLastState, useTime);
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        #endregion

        #region Get Resource

        //Start
        public void Start()
        {
            // In debug mode with a Customize folder, a PlayWindow owned by the main window is
            // created, then shown and hidden once through the dispatcher, so later toggles by the
            // secret key or F2 find an already-realized window. Then both character layers get
            // Appear, their frame timers start, and random events begin.
            try
            {
                if (MainWindow.tempMainWindow != null)
                {
                    if (RegistryHelper.isDebugMode)
                    {
                        if (Directory.Exists(Path.Combine(AppInfo.BaseDir , "Customize")))
                        {
                            playWindow = new PlayWindow();
                            playWindow.Owner = MainWindow.tempMainWindow;
                            // Task.Run only posts back to the dispatcher; Show and Hide run on the
                            // UI thread, where WPF windows must be used.
                            Task.Run(() =>
                            {
                                try
                                {
                                    MainWindow.tempMainWindow.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                                    {
                                        playWindow.Show();
                                        playWindow.Hide();
                                    }));
                                }
                                catch (Exception ex)
                                {
                                    Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
                                }
                            });
                        }
                    }
                }

                EventParameter eventParameter = new EventParameter() { AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.Appear) };
                EventParameter eventParameterMatrix = new EventParameter() { AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character_Matrix, AnimationTag_Action.Appear) };
                AnimationHandler_Character.UpdateAnimationImmediately(eventParameter);
                AnimationHandler_Character_Matrix.UpdateAnimationImmediately(eventParameterMatrix);
                // The timers start only after the Appear request, so the first frames played come
                // from the appear animation.
                AnimationHandler_Character.PlayAnimationFrameTimer.Start();
                AnimationHandler_Character_Matrix.PlayAnimationFrameTimer.Start();
                randomAnimationHelper.Start();
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }
        #endregion

        #region PropertyChanged Event
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The default empty name tells WPF bindings that all properties changed; the event is
        /// raised on the calling thread.
        /// </summary>
        private void OnPropertyChanged(string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Event

        /// <summary>
        /// Handles Resume and the first Suspend; OnMonitorPowerStateChanged also calls it with
        /// sender "SUSPEND_RESUME". On resume with any mini game open, the mascot and matrix are
        /// restored in place; with none open, the main window is closed as a restart, with the
        /// close animation turned off.
        /// </summary>
        public void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            try
            {
                Logger.WriteLog(LogType.TRACE_LOG, "Power mode : {0}", e.Mode.ToString());
                if (e.Mode == PowerModes.Resume)
                {
                    isSuspended = false;
                    // Closing the main window also closes the windows it owns, which include the
                    // mini games, so while a game is open the mascot is recovered instead of
                    // restarted.
                    if (slotGame != null || shootingPlane != null || whackAMole != null)
                    {
                        Logger.WriteLog(LogType.TRACE_LOG, "The mini game is open ({0}{1}{2}).", slotGame == null ? "" : "slotGame ", shootingPlane == null ? "" : "shootingPlane ", whackAMole == null ? "" : "whackAMole");
                        if (isHide_Before_Suspend)
                        {
                            Logger.WriteLog(LogType.TRACE_LOG, "The mascot is hidden before Suspend. => Do nothing.");
                        }
                        else
                        {
                            Logger.WriteLog(LogType.TRACE_LOG, "Recover the status");
                            // SetWindowMinimize is called here only when the window is not
                            // visible, the reverse of the suspend branch, which calls it only when
                            // the window is visible.
                            if (!MainWindow.tempWindow.IsVisible)
                            {
                                MainWindow.tempMainWindow.SetWindowMinimize();
                            }
                        }
                        if (isApplyEffect)
                        {
                            // The matrix is shown again only when the effect is on; both event
                            // arguments are passed as null.
                            AnimationHandler_Character_Matrix.matrixHelper.ShowMatrix(null, null);
                        }
                    }
                    else
                    {
                        Logger.WriteLog(LogType.TRACE_LOG, "Restart the mascot");
                        isPlayCloseAnimation = false;
                        isRestartMascot = true;
                        MainWindow.tempWindow.Close();
                    }
                }
                else if (e.Mode == PowerModes.Suspend && !isSuspended)
                {
                    Logger.WriteLog(LogType.TRACE_LOG, "Save the config and hide the window");
                    // Suspend arrives twice (SystemEvents and WM_POWERBROADCAST): only the first,
                    // before the window is hidden, saves the config and records the hidden state
                    // for the resume branch.
                    isSuspended = true;
                    JsonHelper.SaveAppConfig(false);

                    // Same as assigning isHide to isHide_Before_Suspend; it is read on the next
                    // resume.
                    if (isHide)
                    {
                        isHide_Before_Suspend = true;
                    }
                    else
                    {
                        isHide_Before_Suspend = false;
                    }
                    if (MainWindow.tempWindow.IsVisible)
                    {
                        MainWindow.tempMainWindow.SetWindowMinimize();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Starts the matrix disappear animation without waiting and awaits only the character's
        /// PlayOnce, so the task completes when the character animation ends. It returns false only
        /// when building or playing the animations throws. The CancelEventArgs is left untouched,
        /// so cancelling the close is up to the caller.
        /// </summary>
        public async Task<bool> Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                EventParameter Animation_Matrix_Disappear = new EventParameter() { Level = AppInfo.AnimationLevel_5, AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character_Matrix, AnimationTag_Action.Disappear) };
                // The matrix handler's timer is started by hand right after, with false as the
                // second argument.
                AnimationHandler_Character_Matrix.UpdateAnimationImmediately(Animation_Matrix_Disappear, false);
                AnimationHandler_Character_Matrix.PlayAnimationFrameTimer.Start();

                EventParameter Animation_Character_Disappear = new EventParameter() { Level = AppInfo.AnimationLevel_5, AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.Disappear) };
                await AnimationHandler_Character.PlayOnce(Animation_Character_Disappear);
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
                return false;
            }
            return true;
        }

        /// <summary>
        /// NewValue and OldValue are battery percentages as int. Reaching 100 plays FullPower for
        /// up to a minute; a drop that lands exactly on a value in AppInfo.LowPowerList plays the
        /// low-power animation; any other change is only logged. Example: 21 to 20 with 20 in the
        /// list triggers, but 22 to 19 skips a listed 20 and does not.
        /// </summary>
        public void RemainingBatteryChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // An OldValue of 0 is excluded, so a jump from 0 straight to 100 is not treated as
                // a finished charge.
                if ((int)e.NewValue == 100 && (int)e.OldValue != 0)
                {
                    AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SysInfo_SyncHighBattery, 1);

                    Logger.log_trace("FullPower (100%)", System.Reflection.MethodBase.GetCurrentMethod());
                    // TimeOut is in milliseconds and matches ExpireTime: 60000 ms is the same one
                    // minute.
                    EventParameter eventParameter = new EventParameter()
                    {
                        AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.FullPower),
                        Level = AppInfo.AnimationLevel_2,
                        TimeOut = 60000,
                        ExpireTime = DateTime.Now.AddMinutes(1),
                    };
                    EventParameter eventParameterMatrix = new EventParameter()
                    {
                        AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character_Matrix, AnimationTag_Action.FullPower),
                        Level = AppInfo.AnimationLevel_2,
                        TimeOut = 60000,
                        ExpireTime = DateTime.Now.AddMinutes(1),
                    };
                    AnimationHandler_Character.UpdateAnimationImmediately(eventParameter);
                    AnimationHandler_Character_Matrix.UpdateAnimationImmediately(eventParameterMatrix);
                }
                else if ((int)e.OldValue - (int)e.NewValue > 0 && AppInfo.LowPowerList.Contains((int)e.NewValue))
                {
                    // Low-power requests come from shared Parameter presets rather than fresh
                    // objects, unlike the full-power branch.
                    Logger.log_trace(string.Format("LowPower ({0}%)", ((int)e.NewValue).ToString()), System.Reflection.MethodBase.GetCurrentMethod());
                    AnimationHandler_Character.UpdateAnimationImmediately(Parameter.EventAnimation_LowPower);
                    AnimationHandler_Character_Matrix.UpdateAnimationImmediately(Parameter.EventAnimation_LowPower_Matrix);

                    // The low-battery record is raised only when the Power_Down achievement
                    // exists, has a SysInfo_SyncLowBattery condition, and the new level is at or
                    // below that condition's TargetValue. Example: TargetValue 10 counts a drop to
                    // 10 or 5 but not to 20.
                    if (AchievementHelper.UserAchievementData.UserAchievementItemList.Any(x => x.AchievementName == Achievement_Tag.Power_Down))
                    {
                        // FirstOrDefault cannot return null here, because Any just matched the
                        // same predicate on the same list.
                        if (AchievementHelper.UserAchievementData.UserAchievementItemList.FirstOrDefault(x => x.AchievementName == Achievement_Tag.Power_Down).AchievementCondition.TryGetValue(UserUsageRecord_Tag.SysInfo_SyncLowBattery, out AchievementConditionClass achievementConditionClass))
                        {
                            if ((int)e.NewValue <= achievementConditionClass.TargetValue)
                            {
                                AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SysInfo_SyncLowBattery, 1);
                            }
                        }
                    }
                }
                else

                {
                    Logger.log_trace("RemainingBattery changed - now it's " + ((int)e.NewValue).ToString() + " %", System.Reflection.MethodBase.GetCurrentMethod());
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// NewValue true means running on battery and is only logged as DC. False means plugged in:
        /// it counts a charging event and plays Charging on both layers for 5 seconds (TimeOut 5000
        /// ms).
        /// </summary>
        public void RunningOnBatteryChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if ((bool)e.NewValue)
                {
                    Logger.log_trace("DC", System.Reflection.MethodBase.GetCurrentMethod());
                }
                else
                {
                    AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SysInfo_SyncCharging, 1);

                    Logger.log_trace("AC", System.Reflection.MethodBase.GetCurrentMethod());
                    EventParameter eventParameter = new EventParameter()
                    {
                        AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.Charging),
                        Level = AppInfo.AnimationLevel_2,
                        TimeOut = 5000,
                        ExpireTime = DateTime.Now.AddSeconds(5),
                    };
                    EventParameter eventParameterMatrix = new EventParameter()
                    {
                        AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character_Matrix, AnimationTag_Action.Charging),
                        Level = AppInfo.AnimationLevel_2,
                        TimeOut = 5000,
                        ExpireTime = DateTime.Now.AddSeconds(5),
                    };
                    AnimationHandler_Character.UpdateAnimationImmediately(eventParameter);
                    AnimationHandler_Character_Matrix.UpdateAnimationImmediately(eventParameterMatrix);
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Plays OClock on both layers for up to a minute. On the first hourly event of a new
        /// calendar day it also raises OMNI_OpenDays and saves the launch date, so in this class
        /// the day count grows only when an hourly event arrives.
        /// </summary>
        public void OClockChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                Logger.log_trace("OClockChanged : " + (int)e.NewValue + ", DateTime : " + DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss.fff tt"), System.Reflection.MethodBase.GetCurrentMethod());
                EventParameter eventParameter = new EventParameter()
                {
                    AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.OClock),
                    Level = AppInfo.AnimationLevel_2,
                    TimeOut = 60000,
                    ExpireTime = DateTime.Now.AddMinutes(1),
                };
                EventParameter eventParameterMatrix = new EventParameter()
                {
                    AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character_Matrix, AnimationTag_Action.OClock),
                    Level = AppInfo.AnimationLevel_2,
                    TimeOut = 60000,
                    ExpireTime = DateTime.Now.AddMinutes(1),
                };
                AnimationHandler_Character.UpdateAnimationImmediately(eventParameter);
                AnimationHandler_Character_Matrix.UpdateAnimationImmediately(eventParameterMatrix);

                // Compares dates only: an event at 00:00 after a stamp at 23:00 the day before
                // counts as a new day, and a second event on the same day does not.
                if (DateTime.Now.Date > appConfig.OpenDays_TimeStamp.Date)
                {
                    AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.OMNI_OpenDays, 1);
                    AchievementHelper.UserRecord.SaveItem(UserUsageRecord_Tag.OMNI_LastLaunchDate, DataCollectionHelper.GetCurrentTime());
                    appConfig.OpenDays_TimeStamp = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Reacts to a left click according to the character's current action: idle poses get a
        /// dialog picked from where the click fell, feeding prompts end the feeding chain, and
        /// whack-a-mole and destroy-mode actions register a hit. Clicks during any other action are
        /// only logged.
        /// </summary>
        public void Layer_Character_MouseLeftInteractive(Point ClikedPoint)
        {
            try
            {
                Logger.WriteLog(LogType.TRACE_LOG, "Clicked point : {0}", ClikedPoint);
                AnimationTag_Action currentAction = AnimationHandler_Character.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action;
                if (currentAction == AnimationTag_Action.Stand || currentAction == AnimationTag_Action.Sit || currentAction == AnimationTag_Action.Alarm)
                {
                    // The height passed to InteractiveHelper together with the click point is 183
                    // scaled by Scale; for example, Scale 0.5 gives 91.5.
                    double levelHeight = 183 * Scale;
                    DialogContentItem dialogContentItem = InteractiveHelper.MouseLeftInteractive_GetAnimation(AnimationLayer.Character, AnimationLibraryHandler.CurrentAnimationType, levelHeight, ClikedPoint);

                    if (dialogContentItem != null)
                    {
                        AnimationHandler_Character.UpdateAnimationImmediately(dialogContentItem);
                    }

                    DialogContentItem dialogContentItemMatrix = InteractiveHelper.MouseLeftInteractive_GetAnimation(AnimationLayer.Character_Matrix, AnimationLibraryHandler.CurrentAnimationType, levelHeight, ClikedPoint);
                    if (dialogContentItemMatrix != null)
                    {
                        AnimationHandler_Character_Matrix.UpdateAnimationImmediately(dialogContentItemMatrix);
                    }
                    // Only a Stand result on the character side sets the library's current posture
                    // back to Stand; the matrix result is not checked.
                    if (dialogContentItem != null && dialogContentItem.Action == AnimationTag_Action.Stand)
                    {
                        AnimationLibraryHandler.ChangeCurrentAnimationType(AnimationTag_CurrentPosture.Stand);
                    }
                }
                else if (currentAction == AnimationTag_Action.Feed_Covet || currentAction == AnimationTag_Action.Feed_Hungry)
                {
                    // The feeding steps still queued by TriggerFeedEvent are removed from both
                    // layers before the click reaction plays, so the hungry and sulky chain does
                    // not continue afterwards.
                    AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.PI_FeedTimes, 1);

                    AnimationHandler_Character.AnimationLibraryHandler.RemoveAnimationFromQueue(AnimationLayer.Character, AnimationTag_Action.Feed_Covet);
                    AnimationHandler_Character.AnimationLibraryHandler.RemoveAnimationFromQueue(AnimationLayer.Character, AnimationTag_Action.Feed_Hungry);
                    AnimationHandler_Character.AnimationLibraryHandler.RemoveAnimationFromQueue(AnimationLayer.Character, AnimationTag_Action.Feed_Sulkily);
                    AnimationHandler_Character.AnimationLibraryHandler.RemoveAnimationFromQueue(AnimationLayer.Character, AnimationTag_Action.Feed_Feeding);
                    AnimationHandler_Character.AnimationLibraryHandler.RemoveAnimationFromQueue(AnimationLayer.Character, AnimationTag_Action.Feed_Foraging);
                    AnimationHandler_Character_Matrix.AnimationLibraryHandler.RemoveAnimationFromQueue(AnimationLayer.Character_Matrix, AnimationTag_Action.Feed_Covet);
                    AnimationHandler_Character_Matrix.AnimationLibraryHandler.RemoveAnimationFromQueue(AnimationLayer.Character_Matrix, AnimationTag_Action.Feed_Hungry);
                    AnimationHandler_Character_Matrix.AnimationLibraryHandler.RemoveAnimationFromQueue(AnimationLayer.Character_Matrix, AnimationTag_Action.Feed_Sulkily);
                    AnimationHandler_Character_Matrix.AnimationLibraryHandler.RemoveAnimationFromQueue(AnimationLayer.Character_Matrix, AnimationTag_Action.Feed_Feeding);
                    AnimationHandler_Character_Matrix.AnimationLibraryHandler.RemoveAnimationFromQueue(AnimationLayer.Character_Matrix, AnimationTag_Action.Feed_Foraging);

                    EventParameter eventParameter = InteractiveHelper.MouseLeftInteractive_GetAnimation(AnimationLayer.Character, AnimationLibraryHandler.CurrentAnimationType, currentAction);

                    if (eventParameter != null)
                    {
                        AnimationHandler_Character.UpdateAnimationImmediately(eventParameter);
                    }

                    EventParameter eventParameterMatrix = InteractiveHelper.MouseLeftInteractive_GetAnimation(AnimationLayer.Character_Matrix, AnimationLibraryHandler.CurrentAnimationType, currentAction);
                    if (eventParameterMatrix != null)
                    {
                        AnimationHandler_Character_Matrix.UpdateAnimationImmediately(eventParameterMatrix);
                    }
                }
                else if (currentAction == AnimationTag_Action.WAM_OMNIAppear || currentAction == AnimationTag_Action.WAM_OMNIMissHit)
                {
                    // Each click during these whack-a-mole actions counts as a hit;
                    // AnimationHandler_Character_AnimationChanged moves the window to a random
                    // spot whenever one of them starts.
                    AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.PI_WalkAround_WAM_HitTimes, 1);

                    EventParameter eventParameter = InteractiveHelper.MouseLeftInteractive_GetAnimation(AnimationLayer.Character, AnimationLibraryHandler.CurrentAnimationType, currentAction);

                    if (eventParameter != null)
                    {
                        AnimationHandler_Character.UpdateAnimationImmediately(eventParameter);
                    }

                    EventParameter eventParameterMatrix = InteractiveHelper.MouseLeftInteractive_GetAnimation(AnimationLayer.Character_Matrix, AnimationLibraryHandler.CurrentAnimationType, currentAction);
                    if (eventParameterMatrix != null)
                    {
                        AnimationHandler_Character_Matrix.UpdateAnimationImmediately(eventParameterMatrix);
                    }
                }
                else if (currentAction == AnimationTag_Action.DestroyMode_HammerTime_Big_Force ||
                    currentAction == AnimationTag_Action.DestroyMode_HammerTime_Samll_Force ||
                    currentAction == AnimationTag_Action.DestroyMode_Graffiti)
                {
                    // Counts a destroy interaction and removes the remaining queued destroy
                    // actions before the click reaction plays, as in the feeding branch.
                    AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.PI_DestroyMode_DestroyInteractive, 1);

                    AnimationHandler_Character.AnimationLibraryHandler.RemoveAnimationFromQueue(AnimationLayer.Character, AnimationTag_Action.DestroyMode_HammerTime_Big_Force);
                    AnimationHandler_Character.AnimationLibraryHandler.RemoveAnimationFromQueue(AnimationLayer.Character, AnimationTag_Action.DestroyMode_HammerTime_Samll_Force);
                    AnimationHandler_Character.AnimationLibraryHandler.RemoveAnimationFromQueue(AnimationLayer.Character, AnimationTag_Action.DestroyMode_Graffiti);
                    AnimationHandler_Character_Matrix.AnimationLibraryHandler.RemoveAnimationFromQueue(AnimationLayer.Character_Matrix, AnimationTag_Action.DestroyMode_HammerTime_Big_Force);
                    AnimationHandler_Character_Matrix.AnimationLibraryHandler.RemoveAnimationFromQueue(AnimationLayer.Character_Matrix, AnimationTag_Action.DestroyMode_Graffiti);

                    EventParameter eventParameter = InteractiveHelper.MouseLeftInteractive_GetAnimation(AnimationLayer.Character, AnimationLibraryHandler.CurrentAnimationType, currentAction);

                    if (eventParameter != null)
                    {
                        AnimationHandler_Character.UpdateAnimationImmediately(eventParameter);
                    }

                    EventParameter eventParameterMatrix = InteractiveHelper.MouseLeftInteractive_GetAnimation(AnimationLayer.Character_Matrix, AnimationLibraryHandler.CurrentAnimationType, currentAction);
                    if (eventParameterMatrix != null)
                    {
                        AnimationHandler_Character_Matrix.UpdateAnimationImmediately(eventParameterMatrix);
                    }
                }
                else
                {
                    Logger.WriteLog(LogType.TRACE_LOG, "Character current action : {0}, do not thing.", currentAction);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Every key first goes to secretKeyHelper, arrow keys as the first letter of their name
        /// (Left becomes "L", Up becomes "U"). A match only stops the animation requests at the
        /// end; the key's switch case still runs. Arrows and Space build walk, stand, sit or jump
        /// requests; function keys open debug windows only in debug mode; Escape hides the mascot;
        /// 1 to 4 run the fast-swap actions.
        /// </summary>
        public void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Cleared on every key before anything else, including keys that return early.
            MainWindow.isHold = false;
            try
            {
                int Count = 10;
                // Held keys repeat KeyDown; only the first press is logged.
                if (!e.IsRepeat)
                {
                    Logger.WriteLog(LogType.TRACE_LOG, "Key : {0}, IsDown:{1}, IsRepeat:{2}, IsToggled:{3}, IsUp:{4}", e.Key.ToString(), e.IsDown.ToString(), e.IsRepeat.ToString(), e.IsToggled.ToString(), e.IsUp.ToString());
                }
                bool isUpdateAnimationImmediately = true;
                bool isNeedSkip = false;
                if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Down || e.Key == Key.Up)
                {
                    isNeedSkip = secretKeyHelper.AddKey(e.Key.ToString().First().ToString());
                }
                else
                {
                    isNeedSkip = secretKeyHelper.AddKey(e.Key.ToString());
                }
                Count = 10;
                // The default request is a 10 ms, level 3 character request with no action; only
                // the arrow and Space cases give it an action, and those cases also turn
                // isUpdateAnimationImmediately off.
                EventParameter Animation_Character_Data = new EventParameter()
                {
                    Level = AppInfo.AnimationLevel_3,
                    TimeOut = Count,
                    ExpireTime = DateTime.Now.AddMilliseconds(Count),
                    AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character),
                };
                EventParameter Animation_Character_MatrixData = new EventParameter()
                {
                    Level = AppInfo.AnimationLevel_3,
                    TimeOut = Count,
                    ExpireTime = DateTime.Now.AddMilliseconds(Count),
                    AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character_Matrix),
                };
                switch (e.Key)
                {
                    case Key.Right:
                        {
                            isUpdateAnimationImmediately = false;
                            // Walks last 500 ms per request; while a key is held, each repeat adds
                            // another request (see the queueing at the end).
                            Count = 500;
                            Animation_Character_Data.TimeOut = Count;
                            Animation_Character_Data.ExpireTime = DateTime.Now.AddMilliseconds(Count);
                            Animation_Character_Data.AnimationGroupParameter.Character_Action = AnimationTag_Action.Walk_Right;

                            Animation_Character_MatrixData.TimeOut = Count;
                            Animation_Character_MatrixData.ExpireTime = DateTime.Now.AddMilliseconds(Count);
                            Animation_Character_MatrixData.AnimationGroupParameter.Character_Action = AnimationTag_Action.Walk_Right;

                            AnimationLibraryHandler.ChangeCurrentAnimationType(AnimationTag_CurrentPosture.Stand);
                        }
                        break;
                    case Key.Left:
                        {
                            isUpdateAnimationImmediately = false;
                            Count = 500;
                            Animation_Character_Data.TimeOut = Count;
                            Animation_Character_Data.ExpireTime = DateTime.Now.AddMilliseconds(Count);
                            Animation_Character_Data.AnimationGroupParameter.Character_Action = AnimationTag_Action.Walk_Left;

                            Animation_Character_MatrixData.TimeOut = Count;
                            Animation_Character_MatrixData.ExpireTime = DateTime.Now.AddMilliseconds(Count);
                            Animation_Character_MatrixData.AnimationGroupParameter.Character_Action = AnimationTag_Action.Walk_Left;

                            AnimationLibraryHandler.ChangeCurrentAnimationType(AnimationTag_CurrentPosture.Stand);
                        }
                        break;
                    case Key.Up:
                        {
                            isUpdateAnimationImmediately = false;
                            Count = 500;

                            Animation_Character_Data.TimeOut = Count;
                            Animation_Character_Data.AnimationGroupParameter.Character_Action = AnimationTag_Action.Stand;
                            Animation_Character_MatrixData.AnimationGroupParameter.Character_Action = AnimationTag_Action.Stand;
                            AnimationLibraryHandler.ChangeCurrentAnimationType(AnimationTag_CurrentPosture.Stand);
                        }
                        break;
                    // Down does not change the posture, unlike the other arrows and Space.
                    case Key.Down:
                        {
                            isUpdateAnimationImmediately = false;
                            Count = 500;
                            Animation_Character_Data.TimeOut = Count;
                            Animation_Character_Data.AnimationGroupParameter.Character_Action = AnimationTag_Action.Sit;
                            Animation_Character_MatrixData.AnimationGroupParameter.Character_Action = AnimationTag_Action.Sit;
                        }
                        break;
                    case Key.Space:
                        {
                            isUpdateAnimationImmediately = false;
                            Count = 500;
                            Animation_Character_Data.TimeOut = Count;
                            Animation_Character_Data.ExpireTime = DateTime.Now.AddMilliseconds(Count);
                            Animation_Character_Data.AnimationGroupParameter.Character_Action = AnimationTag_Action.Jump;

                            Animation_Character_MatrixData.TimeOut = Count;
                            Animation_Character_MatrixData.ExpireTime = DateTime.Now.AddMilliseconds(Count);
                            Animation_Character_MatrixData.AnimationGroupParameter.Character_Action = AnimationTag_Action.Jump;

                            AnimationLibraryHandler.ChangeCurrentAnimationType(AnimationTag_CurrentPosture.Stand);
                        }
                        break;
                    case Key.F1:
                        return;
                    case Key.F2:
                        if (RegistryHelper.isDebugMode)
                        {
                            if (playWindow != null && playWindow.IsVisible)
                            {
                                if (playWindow.IsVisible)
                                {
                                    playWindow.Hide();
                                }
                            }
                        }
                        return;
                    case Key.F3:
                        if (RegistryHelper.isDebugMode)
                        {
                            if (animationDebugWindow == null || !animationDebugWindow.IsVisible)
                            {
                                animationDebugWindow = new AnimationDebugWindow();
                            }
                            if (!animationDebugWindow.IsVisible)
                            {
                                animationDebugWindow.Owner = MainWindow.tempMainWindow;
                                animationDebugWindow.Show();
                            }
                        }
                        return;
                    case Key.F4:
                        if (RegistryHelper.isDebugMode)
                        {
                            if (introWindow == null || !introWindow.IsVisible)
                            {
                                introWindow = new IntroWindow();
                                introWindow.Owner = MainWindow.tempMainWindow;
                                if (introWindow.ShowDialog() == false)
                                {
                                    Task.Run(() =>
                                    {
                                        MainWindowViewModel.MainWindowViewModelHelper.isTopmost = introWindow.setTopMost;
                                        RegistryHelper.SetWindowsStartUp(introWindow.setStartup);
                                        MainWindowViewModel.MainWindowViewModelHelper.isWindowsStartUp = RegistryHelper.GetWindowsStartUp();
                                    });
                                }
                            }
                        }
                        return;
                    // In debug mode F5 and F6 break out of the switch instead of returning, so the
                    // default 10 ms request with no action still reaches the end and is sent at
                    // once.
                    case Key.F5:
                        if (RegistryHelper.isDebugMode)
                        {
                            // Empties the loaded animation library and reloads it from the cache.
                            AnimationLibraryHandler.AnimationLibrary.Clear();
                            AnimationLibraryHandler.LoadCacheAnimation();
                            break;
                        }
                        return;
                    case Key.F6:
                        if (RegistryHelper.isDebugMode)
                        {
                            AnimationLibraryHandler.AnimationLibrary.Clear();
                            break;
                        }
                        return;
                    case Key.F9:
                        if (RegistryHelper.isDebugMode)
                        {
                            if (dialogBlockWindow == null || !dialogBlockWindow.IsVisible)
                            {
                                dialogBlockWindow = new DialogBlockWindow(Scale);
                            }
                            if (!dialogBlockWindow.IsVisible)
                            {
                                dialogBlockWindow.Owner = MainWindow.tempMainWindow;
                                dialogBlockWindow.Show();
                            }
                        }
                        return;
                    case Key.F11:
                        if (RegistryHelper.isDebugMode)
                        {
                            NoteWindow noteWindow = new NoteWindow();
                            noteWindow.Owner = MainWindow.tempMainWindow;
                            noteWindow.Show();
                        }
                        return;
                    case Key.F12:
                        if (RegistryHelper.isDebugMode)
                        {
                            TestWindow_DialogBlock testWindow_DialogBlock = new TestWindow_DialogBlock();
                            testWindow_DialogBlock.Show();
                        }
                        return;
                    case Key.Escape:
                        if (MainWindow.tempWindow.IsVisible)
                        {
                            MainWindow.tempMainWindow.SetWindowMinimize();
                        }
                        return;
                    // Slots 0 to 3 of DisplayPetActionList; a list shorter than the pressed slot
                    // throws, and the exception is caught and logged below.
                    case Key.D1:
                        ContextMenuAction(appConfig.FastSwapInfowindowData.DisplayPetActionList[0].action);
                        AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SC_FastSwitchUsing, 1);
                        return;
                    case Key.D2:
                        ContextMenuAction(appConfig.FastSwapInfowindowData.DisplayPetActionList[1].action);
                        AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SC_FastSwitchUsing, 1);
                        return;
                    case Key.D3:
                        ContextMenuAction(appConfig.FastSwapInfowindowData.DisplayPetActionList[2].action);
                        AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SC_FastSwitchUsing, 1);
                        return;
                    case Key.D4:
                        ContextMenuAction(appConfig.FastSwapInfowindowData.DisplayPetActionList[3].action);
                        AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SC_FastSwitchUsing, 1);
                        return;
                    default:
                        return;
                }

                // For arrows and Space: if the character already plays the same action, the new
                // request is queued to extend it, so a held key keeps walking smoothly; otherwise
                // it replaces the current animation at once.
                if (!isNeedSkip)
                {
                    if (isUpdateAnimationImmediately)
                    {
                        AnimationHandler_Character.UpdateAnimationImmediately(Animation_Character_Data);
                        AnimationHandler_Character_Matrix.UpdateAnimationImmediately(Animation_Character_MatrixData);
                    }
                    else
                    {
                        if (AnimationHandler_Character.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action == Animation_Character_Data.AnimationGroupParameter.Character_Action)
                        {
                            AnimationLibraryHandler.AddAnimationToQueue(AnimationLayer.Character, Animation_Character_Data);
                            AnimationLibraryHandler.AddAnimationToQueue(AnimationLayer.Character_Matrix, Animation_Character_MatrixData);
                        }
                        else
                        {
                            AnimationHandler_Character.UpdateAnimationImmediately(Animation_Character_Data);
                            AnimationHandler_Character_Matrix.UpdateAnimationImmediately(Animation_Character_MatrixData);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Counts walking (Left or Right) and jump (Space) interactions on release, once per press,
        /// because key releases do not repeat; events whose original source is a string are
        /// ignored.
        /// </summary>
        public void Window_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.OriginalSource.GetType() != typeof(string))
                {
                    Logger.WriteLog(LogType.TRACE_LOG, "Key : {0}", e.Key.ToString());
                    switch (e.Key)
                    {
                        case Key.Left:
                        case Key.Right:
                            AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.PI_WalkingInteractive, 1);
                            break;
                        case Key.Space:
                            AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.PI_JumpInteractive, 1);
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
        /// Drops the key from KeyList and sets the library posture to Stand, then sends Stand to
        /// both layers only when the character is not already standing; the character request uses
        /// the default level and the matrix request level 3.
        /// </summary>
        public void KeyUp_Direction(KeyEventArgs e)
        {
            try
            {
                KeyList.Remove(e.Key);
                AnimationTag_Action currentAction = AnimationHandler_Character.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action;
                AnimationLibraryHandler.ChangeCurrentAnimationType(AnimationTag_CurrentPosture.Stand);
                if (currentAction != AnimationTag_Action.Stand)
                {
                    EventParameter Animation_Character_Data = new EventParameter() { AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.Stand) };
                    AnimationHandler_Character.UpdateAnimationImmediately(Animation_Character_Data);
                    EventParameter Animation_Character_MatrixData = new EventParameter() { Level = AppInfo.AnimationLevel_3, AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character_Matrix, AnimationTag_Action.Stand) };
                    AnimationHandler_Character_Matrix.UpdateAnimationImmediately(Animation_Character_MatrixData);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Runs the switch into or out of simple mode. As an async void method it returns to
        /// callers such as SimpleModeOnOff at the first await, while isMouseDoubleClicking stays
        /// true until the end so no second switch starts meanwhile. Errors are caught inside
        /// because an async void method cannot pass them to its caller.
        /// </summary>
        public async void MouseDoubleClick(bool SetToSimpleMode, bool isPlayAnimation)
        {
            isMouseDoubleClicking = true;
            try
            {
                // When the character is in the middle of a PlayOnce, the switch is dropped and
                // isSimpleMode is flipped back, undoing the value a caller may have set just
                // before.
                if (AnimationHandler_Character.isPlayingOnce)
                {
                    isSimpleMode = !isSimpleMode;
                    Logger.log_trace("AnimationHandler_Character.isPlayingOnce : set isSimpleMode back : " + (isSimpleMode ? "true" : "false"), System.Reflection.MethodBase.GetCurrentMethod());
                    isMouseDoubleClicking = false;
                    return;
                }
                // Both layers stay visible during the transition; the final visibility is set at
                // the end.
                isShow_Layer_SimpleMode = true;
                isShow_Layer_Character = true;

                if (SetToSimpleMode)
                    originalSize = GetWindowMaxSize();
                else
                    originalSize = Size.Empty;

                EventParameter Animation_Character_Data = new EventParameter()
                {
                    Level = Parameter.AnimationLevel_SimpleMode,
                    AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.Minimized)
                };
                EventParameter Animation_SimpleMode = new EventParameter()
                {
                    Level = Parameter.AnimationLevel_SimpleMode,
                    AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.Minimized_2)
                };

                if (SupportedModeHelper.isSupport_SimpleMode)
                {
                    if (SetToSimpleMode)
                    {
                        // Maps the normal scale linearly, adding 0.025 for each 0.15 of Scale
                        // above 0.25. Example: Scale 0.25 gives 0.4; Scale 0.55 gives (0.30 /
                        // 0.15) * 0.025 + 0.4 = 0.45.
                        Scale_SimpleMode = (Scale - 0.25) / 0.15 * 0.025 + 0.4;
                        if (isPlayAnimation)
                        {
                            // The character's minimize animation plays to its end, then the window
                            // shrinks around its center to the simple-mode scale, then the
                            // simple-mode layer plays its own animation at that pixel size,
                            // truncated to int.
                            await AnimationHandler_Character.PlayOnce(Animation_Character_Data);

                            UpdateWindowMaxSize(Scale_SimpleMode, true, true);
                            await AnimationHandler_SimpleMode.PlayOnce(Animation_SimpleMode, new System.Drawing.Size((int)(AppInfo.DefaultWidth * Scale_SimpleMode), (int)(AppInfo.DefaultHeight * Scale_SimpleMode)));
                        }
                        else
                        {
                            // Without animation, both handlers are loaded with the same animations
                            // but their timers stopped; the simple-mode layer shows the last entry
                            // of its frames.
                            AnimationHandler_Character.AnimationFrameList = AnimationLibraryHandler.GetAnimation_Combined(new Animation_CombinedData() { Event_Parameter = Animation_Character_Data });
                            AnimationHandler_Character.SelectedAnimationFrame = new ObservableCollection<AnimationFrame>();
                            AnimationHandler_Character.PlayAnimationFrameTimer.Stop();

                            Animation_CombinedData Animation_SimpleMode_Data = AnimationLibraryHandler.GetAnimation_Combined(new Animation_CombinedData(Animation_SimpleMode));
                            AnimationHandler_SimpleMode.PlayAnimationFrameTimer.Stop();
                            Animation_SimpleMode_Data.Animation_Parameter.MaxSize_H = (int)(AppInfo.DefaultHeight * Scale_SimpleMode);
                            Animation_SimpleMode_Data.Animation_Parameter.MaxSize_W = (int)(AppInfo.DefaultWidth * Scale_SimpleMode);
                            AnimationHandler_SimpleMode.AnimationFrameList = Animation_SimpleMode_Data;
                            AnimationHandler_SimpleMode.SelectedAnimationFrame = new ObservableCollection<AnimationFrame>(Animation_SimpleMode_Data.Frames.Last());
                        }
                        // Stopped before FreezeAnimationHandler runs below, so the background is
                        // not in FrozenList, and unfreezing does not restart it.
                        AnimationHandler_Background.PlayAnimationFrameTimer.Stop();
                        // The current simple-mode frames are captured before SimpleModeUI replaces
                        // them with the empty placeholder.
                        var simpleModeFrames = AnimationHandler_SimpleMode.SelectedAnimationFrame;
                        SimpleModeUI();
                        UpdateWindowMaxSize(Scale_SimpleMode, true, true);

                        // Clones of the captured frames replace the placeholder and the originals
                        // are disposed, so the layer keeps showing its last image while the
                        // animation data behind it is released.
                        ObservableCollection<AnimationFrame> tempFrame = new ObservableCollection<AnimationFrame>();
                        simpleModeFrames.ToList().ForEach(_frame =>
                        {
                            tempFrame.Add(_frame.Clone());
                            _frame.Dispose();
                        });
                        AnimationHandler_SimpleMode.SelectedAnimationFrame = tempFrame;
                        AnimationHandler_SimpleMode.AnimationFrameList.Dispose();

                        // The character layer's frames and animation data are disposed, because
                        // that layer is hidden in simple mode.
                        AnimationHandler_Character.SelectedAnimationFrame.ToList().ForEach(_frame =>
                        {
                            _frame.Dispose();
                        });
                        AnimationHandler_Character.SelectedAnimationFrame = new ObservableCollection<AnimationFrame>();
                        AnimationHandler_Character.AnimationFrameList.Dispose();
                    }
                    else
                    {
                        Animation_CombinedData Animation_Character_CombinedData = new Animation_CombinedData();
                        Animation_CombinedData Animation_SimpleMode_Data = new Animation_CombinedData();
                        if (isPlayAnimation)
                        {
                            // Leaving reverses the roles: the simple-mode layer plays
                            // Minimized_Revert first, then the window grows back to
                            // appConfig.appScale around its center, then the character plays
                            // Minimized_Revert_2.
                            Animation_SimpleMode.AnimationGroupParameter.Character_Action = AnimationTag_Action.Minimized_Revert;
                            Animation_Character_Data.AnimationGroupParameter.Character_Action = AnimationTag_Action.Minimized_Revert_2;
                            Animation_SimpleMode_Data = AnimationLibraryHandler.GetAnimation_Combined(new Animation_CombinedData(Animation_SimpleMode));
                            Animation_Character_CombinedData = AnimationLibraryHandler.GetAnimation_Combined(new Animation_CombinedData(Animation_Character_Data));

                            await AnimationHandler_SimpleMode.PlayOnce(Animation_SimpleMode_Data, new System.Drawing.Size((int)(AppInfo.DefaultWidth * Scale_SimpleMode), (int)(AppInfo.DefaultHeight * Scale_SimpleMode)));
                            // SimpleModeUI set the character's max size to zero; it is reset to
                            // the AppInfo defaults first so UpdateWindowMaxSize sizes the window
                            // for the character again.
                            AnimationHandler_Character.AnimationFrameList.Animation_Parameter.MaxSize_H = AppInfo.DefaultHeight;
                            AnimationHandler_Character.AnimationFrameList.Animation_Parameter.MaxSize_W = AppInfo.DefaultWidth;
                            UpdateWindowMaxSize(appConfig.appScale, true, true);
                            await AnimationHandler_Character.PlayOnce(Animation_Character_CombinedData);
                        }
                        else
                        {
                            AnimationHandler_Character.AnimationFrameList.Animation_Parameter.MaxSize_H = AppInfo.DefaultHeight;
                            AnimationHandler_Character.AnimationFrameList.Animation_Parameter.MaxSize_W = AppInfo.DefaultWidth;
                            UpdateWindowMaxSize(appConfig.appScale, true, true);
                        }
                        // The simple-mode frames and data are disposed once the character layer is
                        // back.
                        AnimationHandler_SimpleMode.SelectedAnimationFrame.ToList().ForEach(_frame =>
                        {
                            _frame.Dispose();
                        });
                        AnimationHandler_SimpleMode.SelectedAnimationFrame = new ObservableCollection<AnimationFrame>();
                        AnimationHandler_SimpleMode.AnimationFrameList.Dispose();
                    }
                }
                else
                {
                    // Without simple-mode support, the character itself plays Minimized at 90 by
                    // 90; the third argument is true only when leaving simple mode.
                    await AnimationHandler_Character.PlayOnce(Animation_Character_Data, new System.Drawing.Size(90,90), !SetToSimpleMode);
                    if (SetToSimpleMode)
                    {
                        AnimationHandler_Background.PlayAnimationFrameTimer.Stop();
                        // A steeper mapping than the supported path: 0.065 for each 0.15 of Scale
                        // above 0.25. Example: Scale 0.55 gives 2 * 0.065 + 0.4 = 0.53.
                        double temp_Scale = (Scale - 0.25) / 0.15 * 0.065 + 0.4;
                        // isSetCenter stays false, so the window keeps its bottom edge while it
                        // shrinks.
                        UpdateWindowMaxSize(temp_Scale, true);
                        SimpleModeUI();
                    }
                    else
                    {
                        UpdateWindowMaxSize(appConfig.appScale, true);
                    }
                }

                // Entering simple mode freezes the listed layers' timers; leaving restarts those
                // that were running and, with simple-mode support, asks the character for its next
                // animation.
                if (SetToSimpleMode)
                {
                    FreezeAnimationHandler(true);

                    // Only turns notification on; nothing here turns it off when leaving.
                    if (isShowSimpleModeSystemInfo && !systemInfoHandler.isSendNotify)
                    {
                        systemInfoHandler.isSendNotify = true;
                    }
                }
                else
                {
                    FreezeAnimationHandler(false);
                    if (SupportedModeHelper.isSupport_SimpleMode)
                    {
                        AnimationHandler_Character.SetNextAnimation(0, AnimationTag_Action.none, true);
                    }
                }

                // Final visibility: only the simple-mode layer in simple mode, only the character
                // layer otherwise.
                try
                {
                    if (SetToSimpleMode)
                    {
                        isShow_Layer_SimpleMode = true;
                        isShow_Layer_Character = false;
                    }
                    else
                    {
                        isShow_Layer_SimpleMode = false;
                        isShow_Layer_Character = true;
                    }
                }
                catch (Exception ex)
                {
                    Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
            // Reached after normal completion and after caught errors; the early return above
            // clears the flag itself.
            isMouseDoubleClicking = false;
        }

        /// <summary>
        /// NewValue is a command string from secretKeyHelper. "Count" raises the static counter and
        /// records a new maximum; "PlayWindow" toggles the debug play window, only in debug mode
        /// with a Customize folder; "Timeout" reports and resets the count; "TestWindow_Entrance"
        /// opens that window with no debug check. Blank values are ignored, and unknown strings
        /// match no case.
        /// </summary>
        public void mySecretTimer_Tick(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (String.IsNullOrWhiteSpace((string)e.NewValue))
                {
                    return;
                }

                switch ((string)e.NewValue)
                {
                    case "Count":
                        // Example: with a maximum of 3, a fourth Count makes both values 4; later
                        // counts below the maximum leave it alone.
                        ++SecretKey_Count;
                        if (SecretKey_Count > appConfig.SecretKey_CountMax)
                        {
                            appConfig.SecretKey_CountMax = SecretKey_Count;
                        }
                        MainWindow.tempMainWindow.SecretKeyCount(appConfig.SecretKey_CountMax, SecretKey_Count);
                        break;
                    case "PlayWindow":
                        if (RegistryHelper.isDebugMode && Directory.Exists(Path.Combine(AppInfo.BaseDir, "Customize")))
                        {
                            if (playWindow == null)
                            {
                                playWindow = new PlayWindow();
                                playWindow.Owner = MainWindow.tempMainWindow;
                                playWindow.Show();
                            }
                            else
                            {
                                if (playWindow.IsVisible)
                                {
                                    playWindow.Hide();
                                }
                                else
                                {
                                    playWindow.Show();
                                }
                            }
                        }
                        else
                        {
                            Logger.log_trace("PlayWindow event => Not in debug mode", System.Reflection.MethodBase.GetCurrentMethod());
                        }
                        break;
                    case "Timeout":
                        // The final count is reported with false before the counter resets to 0.
                        MainWindow.tempMainWindow.SecretKeyCount(appConfig.SecretKey_CountMax, SecretKey_Count, false);
                        SecretKey_Count = 0;
                        Logger.log_trace("Clear SecretKey cache", System.Reflection.MethodBase.GetCurrentMethod());
                        break;
                    case "TestWindow_Entrance":
                        TestWindow_Entrance testWindow_Entrance = new TestWindow_Entrance();
                        testWindow_Entrance.Owner = MainWindow.tempMainWindow;
                        testWindow_Entrance.Show();
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }
        #endregion

        #region Animation Timer Event

        /// <summary>
        /// Picks Stand or WalkAround by a weighted roll. stand_weight is the summed weight of the
        /// Stand random animations; walk_weight is added only when walking is supported and turned
        /// on. Example: stand 30 and walk 10: a roll of 30 or less picks Stand, a higher one
        /// WalkAround. With walking off, walk_weight is 0, so every roll picks Stand.
        /// </summary>
        public void ChangeAnimationTypeChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (isHide || isSimpleMode)
                {
                    Logger.WriteLog(LogType.TRACE_LOG, "Not change the ChangeAnimationType. isHide : {0}, isSimpleMode : {1}", isHide.ToString(), isSimpleMode.ToString());
                    return;
                }

                AnimationTag_CurrentPosture animationType = AnimationTag_CurrentPosture.Stand;
                //Normal random weight
                int stand_weight = RandomAnimationHelper.CalWeights(RandomAnimationHelper.GetRandomAnimationList(AnimationTag_CurrentPosture.Stand));
                // Stays 0 unless walking around is both supported and enabled.
                int walk_weight = 0;

                if (SupportedModeHelper.isSupport_WalkAround && isWalkAround)
                {
                    //WalkAround random weight
                    List<DialogContentItem> dialogContentItems = RandomAnimationHelper.GetRandomAnimationList(AnimationTag_CurrentPosture.WalkAround);
                    // The fixed walk-around weight entries are put at the front of the list before
                    // summing, which raises the chance of walking.
                    dialogContentItems.InsertRange(0, RandomAnimationHelper.RandomAnimationList_WalkAround_Weight);
                    walk_weight = RandomAnimationHelper.CalWeights(dialogContentItems);
                }

                // The roll's range is 1 to the sum of both weights, so each side's share matches
                // its weight.
                int random_value = MathExtension.GetRandomValue(1, stand_weight + walk_weight);

                if (random_value <= stand_weight)
                {
                    animationType = AnimationTag_CurrentPosture.Stand;
                }
                else
                {
                    animationType = AnimationTag_CurrentPosture.WalkAround;
                }

                Logger.WriteLog(LogType.TRACE_LOG, "Change the ChangeAnimationType to {0}", animationType.ToString());
                ChangeCurrentAnimationType(animationType);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// e.NewValue is this tick's random number. While standing: a feeding event if
        /// MascotFeedHelper allows it for that number, otherwise a weighted Stand animation copied
        /// to the matrix. While walking around: feeding if allowed, otherwise whack-a-mole when the
        /// number is 8 or less and the feature and feeding time permit; any other case does
        /// nothing.
        /// </summary>
        public void RandomAnimationChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Logger.WriteLog(LogType.TRACE_LOG, "Enter");
            Logger.WriteLog(LogType.TRACE_LOG, "CurrentAnimationType : {0}, Character_Action : {1}", AnimationLibraryHandler.CurrentAnimationType, AnimationHandler_Character.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action);
            try
            {
                //Step 1 : Skip the event.
                if (isSimpleMode || isHide)
                {
                    // Simple mode and a hidden mascot skip random events entirely; the finally
                    // block still logs the exit.
                    Logger.WriteLog(LogType.TRACE_LOG, "Is in the simple mode({0}) or is hide({1}). => Skip", isSimpleMode ? "true" : "false", isHide ? "true" : "false");
                    return;
                }
                int rnd = (int)e.NewValue;

                //Step 2 : Select the event and trigger it.
                if (AnimationHandler_Character.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action == AnimationTag_Action.Stand)
                {
                    if (MascotFeedHelper.CanTriggerFeedingEvent(appConfig.LastFeedingTime, rnd))
                    {
                        TriggerFeedEvent();
                    }
                    else
                    {
                        DialogContentItem dialogContentItem = RandomAnimationHelper.GetRandomAnimation_Weights(RandomAnimationHelper.GetRandomAnimationList(AnimationTag_CurrentPosture.Stand));

                        // The matrix copy is built from the character's pick so both layers play
                        // the same animation; only the layer is changed.
                        DialogContentItem dialogContentItem2 = new DialogContentItem(dialogContentItem);
                        dialogContentItem2.Layer = AnimationLayer.Character_Matrix;

                        AnimationHandler_Character.UpdateAnimationImmediately(dialogContentItem);
                        AnimationHandler_Character_Matrix.UpdateAnimationImmediately(dialogContentItem2);
                        Logger.WriteLog(LogType.TRACE_LOG, "Trigger the noraml random animation event Character_Action : {0}, Matrix action : {1}", dialogContentItem.Action, dialogContentItem2.Action);
                    }
                }
                else if (AnimationLibraryHandler.CurrentAnimationType == AnimationTag_CurrentPosture.WalkAround)
                {
                    if (MascotFeedHelper.CanTriggerFeedingEvent(appConfig.LastFeedingTime, rnd))
                    {
                        TriggerFeedEvent();
                    }
                    else if (rnd <= 8)
                    {
                        // Whack-a-mole needs support for the feature and no feeding time in
                        // progress; either check stops the event with only a log line.
                        Logger.WriteLog(LogType.TRACE_LOG, "WAM event start");
                        if (!SupportedModeHelper.isSupport_WAM)
                        {
                            Logger.WriteLog(LogType.TRACE_LOG, "Not support the WAM function");
                            return;
                        }
                        // Passes DateTime.MinValue as the time; a true result means feeding time
                        // is in progress, so whack-a-mole is skipped.
                        if (MascotFeedHelper.FeedingTimeCheck_List(DateTime.MinValue))
                        {
                            Logger.WriteLog(LogType.TRACE_LOG, "Is in the feeding time => Stop WAM");
                            return;
                        }
                        ReleaseDiglett();
                    }
                    else
                    {
                        Logger.WriteLog(LogType.TRACE_LOG, "Bad luck!({0}) Skip this random event in the WalkAround mode", rnd);
                    }
                }
                else
                {
                    Logger.WriteLog(LogType.TRACE_LOG, "Not trigger any random event. CurrentAnimationType : {0}, Character_Action : {1}", AnimationLibraryHandler.CurrentAnimationType, AnimationHandler_Character.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            finally
            {
                Logger.WriteLog(LogType.TRACE_LOG, "Exit");
            }
        }
        #endregion

        #region 一般功能

        #region Briveria_Event

        /// <summary>
        /// Handles only notifications whose sender string equals "GameLibrary", ignoring case: each
        /// counts a game event and plays Brick on both layers for 5 seconds. The JSON payload
        /// fields are only logged.
        /// </summary>
        public void ACNotifyEvent(object sender, ACNotify.ACNotifyEventArgs e)
        {
            try
            {
                if (string.Compare((string)sender, "GameLibrary", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SysInfo_SyncGamePlaying, 1);

                    EventParameter eventParameter = new EventParameter()
                    {
                        AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.Brick),
                        Level = AppInfo.AnimationLevel_2,
                        TimeOut = 5000,
                        ExpireTime = DateTime.Now.AddSeconds(5),
                    };
                    AnimationHandler_Character.UpdateAnimationImmediately(eventParameter);

                    EventParameter eventParameterMatrix = new EventParameter()
                    {
                        AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character_Matrix, AnimationTag_Action.Brick),
                        Level = AppInfo.AnimationLevel_2,
                        TimeOut = 5000,
                        ExpireTime = DateTime.Now.AddSeconds(5),
                    };
                    AnimationHandler_Character_Matrix.UpdateAnimationImmediately(eventParameterMatrix);
                    Logger.log_trace(string.Format("GameLibrary Notify => GameName : {0}, GameID : {1}, GameStatus : {2}", e.jObject.GetValue("GameName"), e.jObject.GetValue("GameID"), e.jObject.GetValue("GameStatus")), System.Reflection.MethodBase.GetCurrentMethod());
                }

            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// On each foreground change, logs the event and compares its monitor with the mascot's. A
        /// full-screen window on the mascot's monitor hides the mascot and closes any speech
        /// bubble, when topmost is on and the user has not hidden it; any other event shows it
        /// again under the same conditions if it is hidden. Window changes are posted with
        /// BeginInvoke and run later on the UI thread.
        /// </summary>
        public void ForegroundNotifyEvent(object sender, ForegroundNotify.ForegroundNotifyEventArgs e)
        {
            try
            {
                JObject jObject = new JObject();
                jObject["path"] = e.path;
                jObject["pid"] = e.pid;
                jObject["ErrorCode"] = e.ErrorCode;
                jObject["isFullScreen"] = e.isFullScreen;
                jObject["isUWP"] = e.isUWP;
                jObject["hmonitor"] = (int)e.hmonitor;
                jObject["hwnd"] = (int)e.hwnd;
                jObject["WinEvent"] = e.WinEvent;
                Logger.WriteLog(LogType.TRACE_LOG, "{0}", jObject.ToString(Formatting.None));

                // Looks up the monitor handle for the screen saved in currentScreen, so a stale
                // currentScreen compares against the wrong monitor.
                IntPtr hmonitor = DpiHelper.GethmonitorFromScreen(currentScreen.screen);
                Logger.WriteLog(LogType.TRACE_LOG, "Current monitor hmonitor : {0}", hmonitor);
                if (hmonitor == e.hmonitor && e.isFullScreen)
                {
                    // Hiding here leaves isHide false, which is how the show branch can tell an
                    // automatically hidden mascot apart from one the user hid.
                    if (appConfig.isTopMost && !isHide)
                    {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            Logger.WriteLog(LogType.TRACE_LOG, "Hide the Mascot");
                            MainWindow.tempMainWindow.Hide();
                            if (dialogBlockWindow != null && dialogBlockWindow.IsVisible)
                            {
                                dialogBlockWindow.Close();
                                dialogBlockWindow = null;
                            }
                        }));
                    }
                }
                else
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        if (appConfig.isTopMost && !isHide && !MainWindow.tempMainWindow.IsVisible)
                        {
                            Logger.WriteLog(LogType.TRACE_LOG, "Show the Mascot");
                            MainWindow.tempMainWindow.Show();
                        }
                    }));
                }

                // systemInfoHandler is told about every foreground change, whichever monitor it is
                // on.
                if (systemInfoHandler != null)
                {
                    systemInfoHandler.FullWindowHandle(e.hmonitor, e.isFullScreen, appConfig);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Same hide and show rule as ForegroundNotifyEvent, but for any monitor, and it also hides
        /// or shows sub-windows through FullScreenHelper. A full-screen window whose caption equals
        /// the open slot game's or shooting game's title is ignored, so the mascot's own game does
        /// not hide the mascot.
        /// </summary>
        public void FullScreenChangedNotifyEvent(object sender, FullScreenChangedNotify.FullScreenChangedNotifyEventArgs e)
        {
            try
            {
                Logger.WriteLog(LogType.TRACE_LOG, "FullScreenChangedNotifyEvent: {0}", e.isFullScreen);

                if ((slotGame != null && e.caption.Equals(slotGame.Title)) || (shootingPlane != null && e.caption.Equals(shootingPlane.Title)))
                {
                    Logger.WriteLog(LogType.WARNING_LOG, "The full screen window is the subwindow of the mascot. caption : {0}", e.caption);
                    return;
                }

                if (e.isFullScreen)
                {
                    if (appConfig.isTopMost && !isHide)
                    {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            Logger.WriteLog(LogType.TRACE_LOG, "Hide the Mascot");
                            MainWindow.tempMainWindow.Hide();
                            FullScreenHelper.SubWindowHandler(true);
                        }));
                    }
                }
                else
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        if (appConfig.isTopMost && !isHide && !MainWindow.tempMainWindow.IsVisible)
                        {
                            Logger.WriteLog(LogType.TRACE_LOG, "Show the Mascot");
                            MainWindow.tempMainWindow.Show();
                            FullScreenHelper.SubWindowHandler(false);
                        }
                    }));
                }

                if (systemInfoHandler != null)
                {
                    systemInfoHandler.FullWindowHandle_AllWindow(e.isFullScreen, appConfig);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// sender is a string naming the notification. For display state: Off saves the current
        /// mode and forces simple mode without animation; On switches back only if the mode now
        /// differs from the saved one, then clears the saved value; Dimmed does nothing. For
        /// SUSPEND_RESUME, Resume and Suspend are passed to OnPowerModeChanged, whose isSuspended
        /// flag absorbs the repeated suspend.
        /// </summary>
        public void OnMonitorPowerStateChanged(object sender, ACNotify.PowerBroadcastEventArgs e)
        {
            try
            {
                string UUID = (string)sender;
                if (string.Compare(UUID, "GUID_CONSOLE_DISPLAY_STATE", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    switch (e.monitorPowerState)
                    {
                        case ACNotify.MonitorPowerState.Dimmed:
                            break;
                        case ACNotify.MonitorPowerState.Off:
                            {
                                // Saved even when already in simple mode, so RecordUseTime keeps
                                // crediting the saved tag until the display turns on again.
                                isSimpleModeBeforeDisplayOff = isSimpleMode;
                                if (!isSimpleMode)
                                {
                                    Logger.WriteLog(LogType.TRACE_LOG, "Is not the simple mode => Set to the simple mode");
                                    // isSetProperty is true so isSimpleMode follows the switch; no
                                    // animation plays while the display is off.
                                    SimpleModeOnOff(true, true, false);
                                }
                                else
                                {
                                    Logger.WriteLog(LogType.TRACE_LOG, "Is the simple mode => Do nothing");
                                }
                            }
                            break;
                        case ACNotify.MonitorPowerState.On:
                            {
                                if (isSimpleModeBeforeDisplayOff == null)
                                {
                                    Logger.WriteLog(LogType.TRACE_LOG, "The isSimpleModeBeforeDisplayOff is null.");
                                }
                                else
                                {
                                    Logger.WriteLog(LogType.TRACE_LOG, "isSimpleModeBeforeDisplayOff : {0}, isSimpleMode : {1}", isSimpleModeBeforeDisplayOff.Value ? "True" : "False", isSimpleMode ? "True" : "False");
                                    // True when the saved and current modes differ. Example: saved
                                    // false (normal) with true now (forced simple) switches back
                                    // to normal; saved true with true now does nothing.
                                    if ((isSimpleModeBeforeDisplayOff.Value && !isSimpleMode) || (!isSimpleModeBeforeDisplayOff.Value && isSimpleMode))
                                    {
                                        Logger.WriteLog(LogType.TRACE_LOG, "Change the mascot mode to : {0}", isSimpleMode ? "Normal mode" : "Simple mode");
                                        if (isSimpleMode)
                                        {
                                            SimpleModeOnOff(false, true, false);
                                        }
                                        else
                                        {
                                            SimpleModeOnOff(true, true, false);
                                        }

                                    }
                                    else
                                    {
                                        Logger.WriteLog(LogType.TRACE_LOG, "Do nothing");
                                    }
                                    // Cleared whether or not SimpleModeOnOff started the switch;
                                    // its result is not checked.
                                    isSimpleModeBeforeDisplayOff = null;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
                else if (string.Compare(UUID, "SUSPEND_RESUME", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    switch (e.powerModes)
                    {
                        case PowerModes.Resume:
                            {
                                OnPowerModeChanged("SUSPEND_RESUME", new PowerModeChangedEventArgs(e.powerModes));
                            }
                            break;
                        case PowerModes.Suspend:
                            {
                                OnPowerModeChanged("SUSPEND_RESUME", new PowerModeChangedEventArgs(e.powerModes));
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
        /// Before refreshing the screen info, records the window's position as a fraction of the
        /// old screen's pixel bounds. Example: Left 500 at DPI scale 1.5 on a screen starting at 0
        /// and 1920 pixels wide gives 750 / 1920 ≈ 0.39. If the window is off screen after
        /// UpdateCurrentScreen, it is placed at the same fractions of the primary screen's working
        /// area.
        /// </summary>
        public void OnDisplaySettingsChanged(object sender, EventArgs e)
        {
            try
            {
                //Check if the process is on the screen.
                double windowLeftProportion = ((Windows_Left * currentScreen.mDpiScale.DpiScaleX) - currentScreen.screen.Bounds.Left) / currentScreen.screen.Bounds.Width;
                double windowTopProportion = ((Windows_Top * currentScreen.mDpiScale.DpiScaleY) - currentScreen.screen.Bounds.Top) / currentScreen.screen.Bounds.Height;

                // Must run after the fractions above and before the check below, since it replaces
                // the screen and DPI that both read from currentScreen.
                MainWindow.tempMainWindow.UpdateCurrentScreen();

                DpiScale dpiScale = currentScreen.mDpiScale;
                // System.Drawing.Rectangle holds ints, so fractional positions and sizes are
                // truncated for the check.
                Rectangle windowRectangle = new Rectangle((int)Windows_Left, (int)Windows_Top, (int)Windows_Width, (int)Windows_Height);

                if (WindowHelper.IsOnScreen(windowRectangle, true, dpiScale))
                {
                    Logger.WriteLog(LogType.WARNING_LOG, "On the screen : X : {0}, Y : {1}", windowRectangle.X, windowRectangle.Y);
                }
                else
                {
                    Logger.WriteLog(LogType.WARNING_LOG, "Is not on the screen : X : {0}, Y : {1}", windowRectangle.X, windowRectangle.Y);
                    Logger.WriteLog(LogType.WARNING_LOG, "Update the location of the mascot.");
                    ChangePositionOnCurrentDisplay(windowLeftProportion, windowTopProportion);
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Converts the primary screen's working area to logical units with the current DPI scale,
        /// places the window at the given fractions with a floor of 0, then pulls it back so its
        /// right and bottom edges stay inside. Example: fraction 0.95 of a 1280-wide area gives
        /// 1216; with width 200 the right edge would be 1416, so Left becomes 1080. A window wider
        /// than the area ends with a negative Left.
        /// </summary>
        private void ChangePositionOnCurrentDisplay(double leftProportion, double topProportion)
        {
            try
            {
                Screen screen = Screen.PrimaryScreen;
                var wa_width = screen.WorkingArea.Size.Width / currentScreen.mDpiScale.DpiScaleX;
                var wa_height = screen.WorkingArea.Size.Height / currentScreen.mDpiScale.DpiScaleY;

                Windows_Left = Math.Max(leftProportion * wa_width, 0);
                Windows_Top = Math.Max(topProportion * wa_height, 0);

                if (Windows_Left + Windows_Width > wa_width)
                {
                    Windows_Left = wa_width - Windows_Width;
                }
                if (Windows_Top + Windows_Height > wa_height)
                {
                    Windows_Top = wa_height - Windows_Height;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        #endregion

        #region OtherAction

        /// <summary>
        /// Runs for every character frame. In destroy mode it passes the window rectangle, action
        /// and frame to the destructible window on a worker task. It then manages the speech
        /// bubble: it closes it when no line applies or a line ends, opens or updates it when a
        /// line starts on this frame for the current action, and closes it when the dialog belongs
        /// to another action.
        /// </summary>
        public void AnimationHandler_Character_FrameChanged(object sender, AnimationFrameChangedEventArgs e)
        {
            try
            {
                if (isDestroyMode)
                {
                    // The window properties and Scale are read when the task runs, not when the
                    // frame changed; the action and frame come from e and stay fixed.
                    Task.Run(() =>
                    {
                        if (destructibleWindow != null)
                        {
                            destructibleWindow.UpdateWindow(new Rect(Windows_Left, Windows_Top, Windows_Width, Windows_Height), currentScreen, e.AnimationTag_Action, e.FrameCounter, Scale);
                        }
                    });
                }

                // Example: lines starting at frames 5 and 20: at frame 0 no line starts, so any
                // open bubble closes; at frame 5 the first line opens; a line with EndFrame 12
                // closes the bubble at frame 12.
                if (e.DialogContentItem.ContentList.Count == 0 ||
                    (e.FrameCounter == 0 && e.DialogContentItem.ContentList.All(x => x.StartFrame != 0)) ||
                    e.DialogContentItem.ContentList.Any(x => x.EndFrame == e.FrameCounter))
                {
                    if (dialogBlockWindow != null && dialogBlockWindow.IsVisible)
                    {
                        dialogBlockWindow.Close();
                        dialogBlockWindow = null;
                    }
                    return;
                }

                // The bubble itself can refuse to show through canShow, which closes it and ends
                // this frame's handling.
                if (dialogBlockWindow != null && !dialogBlockWindow.canShow)
                {
                    if (dialogBlockWindow != null && dialogBlockWindow.IsVisible)
                    {
                        dialogBlockWindow.Close();
                        dialogBlockWindow = null;
                    }
                    return;
                }

                if (e.DialogContentItem.Action == e.AnimationTag_Action)
                {
                    if (!isHide)
                    {
                        if (e.DialogContentItem.ContentList.Any(x => x.StartFrame == e.FrameCounter))
                        {
                            if (dialogBlockWindow == null)
                            {
                                dialogBlockWindow = new DialogBlockWindow(Scale);
                                dialogBlockWindow.Owner = MainWindow.tempMainWindow;
                                dialogBlockWindow.Show();
                            }
                            // FirstOrDefault takes the first line starting on this frame; a second
                            // line starting on the same frame is not shown.
                            dialogBlockWindow.UpdateText(e.DialogContentItem.ContentList.FirstOrDefault(x => x.StartFrame == e.FrameCounter));
                        }
                    }
                }
                else
                {
                    if (dialogBlockWindow != null && dialogBlockWindow.IsVisible)
                    {
                        dialogBlockWindow.Close();
                        dialogBlockWindow = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        public void AnimationHandler_Character_AnimationEnd(object sender, AnimationEndEventArgs e)
        {
            try
            {
                AnimationLayer animationLayer = (AnimationLayer)sender;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// sender is the AnimationLayer that changed. On the character layer: starting Feed_Feeding
        /// or Feed_Foraging stamps LastFeedingTime, and foraging also counts an ended hunger;
        /// starting a whack-a-mole or destroy-mode action moves the window to a random spot on the
        /// current screen, so each target appears somewhere new.
        /// </summary>
        public void AnimationHandler_Character_AnimationChanged(object sender, AnimationEndEventArgs e)
        {
            try
            {
                AnimationLayer animationLayer = (AnimationLayer)sender;
                if (animationLayer == AnimationLayer.Character)
                {
                    if (e.AnimationTag_Action == AnimationTag_Action.Feed_Feeding)
                    {
                        appConfig.LastFeedingTime = DateTime.Now;
                    }
                    else if (e.AnimationTag_Action == AnimationTag_Action.Feed_Foraging)
                    {
                        appConfig.LastFeedingTime = DateTime.Now;
                        AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.PI_EndHungryTimes, 1);
                    }
                    else if (e.AnimationTag_Action == AnimationTag_Action.WAM_OMNIAppear ||
                        e.AnimationTag_Action == AnimationTag_Action.WAM_OMNIMissHit ||
                        e.AnimationTag_Action == AnimationTag_Action.DestroyMode_HammerTime_Big_Force ||
                        e.AnimationTag_Action == AnimationTag_Action.DestroyMode_HammerTime_Samll_Force ||
                        e.AnimationTag_Action == AnimationTag_Action.DestroyMode_Graffiti)
                    {
                        // Passes the current window size so the random position leaves room for
                        // the whole window; the result goes through the position setters and into
                        // appConfig.
                        Point point = MathExtension.GetRandomPosition(new Size(Windows_Width, Windows_Height), currentScreen);
                        Windows_Left = point.X;
                        Windows_Top = point.Y;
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
        /// With simple-mode support, the simple-mode layer shows one empty placeholder image and
        /// the character layer is emptied with its max size set to zero, leaving the window size to
        /// the other layers. Without support, the character shows one icon image and the window is
        /// resized to that image's size at the current Scale.
        /// </summary>
        public void SimpleModeUI()
        {
            try
            {
                if (SupportedModeHelper.isSupport_SimpleMode)
                {
                    AnimationFrame animationFrame = new AnimationFrame();
                    animationFrame.ImageSource = ImageHelper.OpenBitmapImage("pack://application:,,,/Resource/Icon/Empty.png");
                    ObservableCollection<AnimationFrame> temp_AnimationFrame = new ObservableCollection<AnimationFrame>();
                    temp_AnimationFrame.Add(animationFrame);
                    AnimationHandler_SimpleMode.SelectedAnimationFrame = temp_AnimationFrame;
                    AnimationHandler_Character.SelectedAnimationFrame = new ObservableCollection<AnimationFrame>();
                    AnimationHandler_Character.AnimationFrameList.Animation_Parameter.MaxSize_H = 0;
                    AnimationHandler_Character.AnimationFrameList.Animation_Parameter.MaxSize_W = 0;
                }
                else
                {
                    AnimationFrame animationFrame = new AnimationFrame();
                    animationFrame.ImageSource = ImageHelper.OpenBitmapImage("pack://application:,,,/Resource/Icon/briveria_omni.png");
                    ObservableCollection<AnimationFrame> temp_AnimationFrame = new ObservableCollection<AnimationFrame>();
                    temp_AnimationFrame.Add(animationFrame);
                    AnimationHandler_Character.SelectedAnimationFrame = temp_AnimationFrame;
                    // ImageSource sizes are WPF device-independent units, truncated to int here.
                    AnimationHandler_Character.AnimationFrameList.Animation_Parameter.MaxSize_H = (int)(AnimationHandler_Character.SelectedAnimationFrame[0].ImageSource.Height);
                    AnimationHandler_Character.AnimationFrameList.Animation_Parameter.MaxSize_W = (int)(AnimationHandler_Character.SelectedAnimationFrame[0].ImageSource.Width);
                    UpdateWindowMaxSize();
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// New size is the largest max size over the background, character, foreground and
        /// simple-mode layers (not matrix), times temp_Scale, or times Scale when temp_Scale is 0.
        /// If it differs, the window keeps its horizontal center and its bottom edge, or its
        /// vertical center with isSetCenter. Example: 400×300 at Left 100, Top 100 shrinking to
        /// 200×150 gives Left 200 and Top 250, or Top 175 when centered. When the size is
        /// unchanged, nothing changes, including Scale.
        /// </summary>
        public void UpdateWindowMaxSize(double temp_Scale = 0, bool isSetPosition = false, bool isSetCenter = false)
        {
            try
            {
                double New_Height = Math.Max(AnimationHandler_Background.AnimationFrameList.Animation_Parameter.MaxSize_H, AnimationHandler_Character.AnimationFrameList.Animation_Parameter.MaxSize_H);
                New_Height = Math.Max(New_Height, AnimationHandler_Foreground.AnimationFrameList.Animation_Parameter.MaxSize_H);
                New_Height = Math.Max(New_Height, AnimationHandler_SimpleMode.AnimationFrameList.Animation_Parameter.MaxSize_H);
                double New_Width = Math.Max(AnimationHandler_Background.AnimationFrameList.Animation_Parameter.MaxSize_W, AnimationHandler_Character.AnimationFrameList.Animation_Parameter.MaxSize_W);

                New_Width = Math.Max(New_Width, AnimationHandler_Foreground.AnimationFrameList.Animation_Parameter.MaxSize_W);
                New_Width = Math.Max(New_Width, AnimationHandler_SimpleMode.AnimationFrameList.Animation_Parameter.MaxSize_W);

                if (temp_Scale != 0)
                {
                    New_Height *= temp_Scale;
                    New_Width *= temp_Scale;
                }
                else
                {
                    New_Height *= Scale;
                    New_Width *= Scale;
                }

                if (Windows_Height != New_Height || Windows_Width != New_Width)
                {
                    double temp_Left = Windows_Left + (Windows_Width - New_Width) / 2;
                    double temp_Top = Windows_Top + (Windows_Height - New_Height);
                    if (isSetCenter)
                    {
                        temp_Top = Windows_Top + (Windows_Height - New_Height) / 2;
                    }
                    Windows_Height = New_Height;
                    Windows_Width = New_Width;

                    // The position moves when no temporary scale is given or isSetPosition is
                    // true; with a temporary scale and isSetPosition false only the size changes.
                    // The | on bools evaluates both sides but gives the same result as ||.
                    if (temp_Scale == 0 | isSetPosition == true)
                    {
                        Windows_Left = temp_Left;
                        Windows_Top = temp_Top;
                    }
                    // A non-zero temporary scale becomes the new Scale, so later calls with no
                    // scale keep using it.
                    if (temp_Scale != 0)
                    {
                        Scale = temp_Scale;
                    }

                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Unscaled largest MaxSize_W and MaxSize_H over AnimationHandlerList, taken separately, so
        /// width and height may come from different layers. The result starts as 0×0 and stays that
        /// way for an empty list; it holds whatever was gathered if an error interrupts the loop.
        /// </summary>
        public Size GetWindowMaxSize()
        {
            Size size = new Size();
            try
            {
                foreach (AnimationHandler_Main animationHandler in AnimationHandlerList)
                {
                    if (animationHandler.AnimationFrameList.Animation_Parameter.MaxSize_W > size.Width)
                    {
                        size.Width = animationHandler.AnimationFrameList.Animation_Parameter.MaxSize_W;
                    }
                    if (animationHandler.AnimationFrameList.Animation_Parameter.MaxSize_H > size.Height)
                    {
                        size.Height = animationHandler.AnimationFrameList.Animation_Parameter.MaxSize_H;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
            return size;
        }

        //FOR DEBUG USAGE
        public void WriteWindowInfo(bool isShowMessageBox)
        {
            // Builds a multi-line report of the position, the current screen's working area and
            // DPI, every screen's working area, the virtual screen bounds and the simple-mode
            // flag; it is always logged and shown in a message box only when asked.
            try
            {
                string info = string.Format("Current position x : {0}, y : {1}\n", Windows_Left, Windows_Top);
                info += string.Format("Current screen : {0}, x : {1}, y : {2}, Width : {3}, Height : {4}, dpiX : {5}, dpiY : {6}\n", currentScreen.screen.DeviceName, currentScreen.screen.WorkingArea.X, currentScreen.screen.WorkingArea.Y, currentScreen.screen.WorkingArea.Width, currentScreen.screen.WorkingArea.Height, currentScreen.mDpiScale.DpiScaleX, currentScreen.mDpiScale.DpiScaleY);
                Screen[] screens = Screen.AllScreens;
                info += "All Screen\n";
                foreach (Screen screen in screens)
                {
                    info += string.Format("Screen : {0}, x : {1}, y : {2}, Width : {3}, Height : {4}\n", screen.DeviceName, screen.WorkingArea.X, screen.WorkingArea.Y, screen.WorkingArea.Width, screen.WorkingArea.Height);
                }
                info += string.Format("VirtualScreenWidth : {0}, VirtualScreenHeight : {1}\n", SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);
                info += string.Format("VirtualScreenLeft : {0}, VirtualScreenTop : {1}\n", SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop);
                info += string.Format("Is simple mode : {0}", isSimpleMode ? "True" : "False");
                Logger.WriteLog(LogType.TRACE_LOG, info);
                if (isShowMessageBox)
                {
                    MessageBox.Show(info);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        #endregion

        #region Context Menu Function

        /// <summary>
        /// Sends the same action to both character layers at level 3, replacing what is playing;
        /// repeat_count is passed through unchanged and defaults to 0.
        /// </summary>
        public void ContextMenuAction(AnimationTag_Action action, int repeat_count = 0)
        {
            try
            {
                EventParameter Animation_Character_Data = new EventParameter()
                {
                    Repeat_Count = repeat_count,
                    Level = AppInfo.AnimationLevel_3,
                    AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, action)
                };
                EventParameter Animation_Character_MatrixData = new EventParameter()
                {
                    Repeat_Count = repeat_count,
                    Level = AppInfo.AnimationLevel_3,
                    AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character_Matrix, action)
                };
                AnimationHandler_Character.UpdateAnimationImmediately(Animation_Character_Data);
                AnimationHandler_Character_Matrix.UpdateAnimationImmediately(Animation_Character_MatrixData);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Asks the matrix helper to apply the setting. On success only the backing field changes:
        /// no PropertyChanged is raised, and neither appConfig.applyEffect nor
        /// MatrixHelper.isApplyEffect is updated here. Returns false when the helper refuses or an
        /// exception occurs.
        /// </summary>
        public bool SettingApplyEffect(bool settingApplyEffect)
        {
            try
            {
                if (AnimationHandler_Character_Matrix.matrixHelper.SettingApplyEffect(settingApplyEffect, this))
                {
                    _isApplyEffect = settingApplyEffect;
                    return true;
                }
                else
                {
                    Logger.WriteLog(LogType.ERROR_LOG, "SettingApplyEffect Fail, _isApplyEffect: {0}, settingApplyEffect: {1}", _isApplyEffect, settingApplyEffect);
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.Message, 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
            return false;
        }

        /// <summary>
        /// Freezing stops each running timer in AnimationHandlerList, remembers it in FrozenList
        /// and marks every handler frozen; unfreezing restarts only the remembered ones, clears the
        /// list and unmarks all. Freezing twice in a row empties FrozenList on the second call,
        /// since the timers are already stopped, so the next unfreeze restarts none.
        /// </summary>
        public void FreezeAnimationHandler(bool isFreeze)
        {
            try
            {
                if (isFreeze)
                {
                    FrozenList.Clear();
                    foreach (AnimationHandler_Main animation_Handler in AnimationHandlerList)
                    {
                        if (animation_Handler.PlayAnimationFrameTimer.IsEnabled)
                        {
                            Logger.WriteLog(LogType.TRACE_LOG, "Running animation timer : {0}", animation_Handler.LayerKey.ToString());

                            animation_Handler.PlayAnimationFrameTimer.Stop();
                            FrozenList.Add(animation_Handler);
                        }
                        animation_Handler.isFrozen = true;
                    }
                }
                else
                {
                    foreach (AnimationHandler_Main animation_Handler in FrozenList)
                    {
                        Logger.WriteLog(LogType.TRACE_LOG, "Restart animation timer : {0}", animation_Handler.LayerKey.ToString());
                        animation_Handler.PlayAnimationFrameTimer.Start();
                    }
                    FrozenList.Clear();
                    foreach (AnimationHandler_Main animation_Handler in AnimationHandlerList)
                    {
                        animation_Handler.isFrozen = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Entry point for mode switches. It returns false and does nothing while a switch runs or
        /// simple-mode info is being processed; otherwise it optionally sets isSimpleMode, starts
        /// MouseDoubleClick and returns true. True means the switch started, not that it finished,
        /// because MouseDoubleClick may still be awaiting animations.
        /// </summary>
        public bool SimpleModeOnOff(bool isSetToSimpleMode, bool isSetProperty, bool isPlayAnimation)
        {
            bool isSwitchStarted = false;
            try
            {
                if (isMouseDoubleClicking)
                {
                    Logger.WriteLog(LogType.TRACE_LOG, "isMouseDoubleClicking");
                    return isSwitchStarted;
                }
                if (isProcessing_SimpleMode_Info)
                {
                    Logger.WriteLog(LogType.TRACE_LOG, "isProcessing_SimpleMode_Info");
                    return isSwitchStarted;
                }

                if (isSetProperty)
                {
                    // Set before the transition, so bindings and RecordUseTime see the target mode
                    // at once; MouseDoubleClick flips it back when the character is busy.
                    isSimpleMode = isSetToSimpleMode;
                }
                MouseDoubleClick(isSetToSimpleMode, isPlayAnimation);
                isSwitchStarted = true;

            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return isSwitchStarted;
        }

        /// <summary>
        /// Setting Topmost to false and then to true applies it again, which raises the
        /// destructible window back above other topmost windows; false drops it.
        /// </summary>
        public void SetSubWindowToForeground(bool isTopmost)
        {
            try
            {
                if (isTopmost)
                {
                    if (destructibleWindow != null)
                    {
                        destructibleWindow.Topmost = false;
                        destructibleWindow.Topmost = true;
                    }
                }
                else
                {
                    if (destructibleWindow != null)
                    {
                        destructibleWindow.Topmost = false;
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
        /// Does nothing while moveHelper is in PressDirectionKey mode. Stand stops movement and
        /// sends Stand to both layers only when the character is in a walk-around action;
        /// WalkAround starts movement inside the window area. Every posture ends by updating the
        /// library's current posture, and other postures only do that.
        /// </summary>
        public void ChangeCurrentAnimationType(AnimationTag_CurrentPosture newAnimationType)
        {
            try
            {
                if (moveHelper.currentMoveType == MoveHelper.MoveType.PressDirectionKey)
                {
                    Logger.WriteLog(LogType.TRACE_LOG, "In the PressDirectionKey mode, not change the type of the animation");
                    return;
                }

                AnimationTag_Action animationTag_Action = AnimationHandler_Character.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action;
                Animation_CombinedData Animation_Character_CombinedData = new Animation_CombinedData();
                EventParameter Animation_Character_Data = Animation_Character_CombinedData.Event_Parameter;
                AnimationGroup characterGroup = Animation_Character_Data.AnimationGroupParameter;
                characterGroup.Layer = AnimationLayer.Character;
                Animation_CombinedData Animation_Character_MatrixCombinedData = new Animation_CombinedData();
                EventParameter Animation_Character_MatrixData = Animation_Character_MatrixCombinedData.Event_Parameter;
                AnimationGroup matrixGroup = Animation_Character_MatrixData.AnimationGroupParameter;
                matrixGroup.Layer = AnimationLayer.Character_Matrix;
                switch (newAnimationType)
                {
                    case AnimationTag_CurrentPosture.Stand:
                        {
                            {
                                moveHelper.StopMove();
                                characterGroup.Character_Action = AnimationTag_Action.Stand;
                                matrixGroup.Character_Action = AnimationTag_Action.Stand;
                                newAnimationType = AnimationTag_CurrentPosture.Stand;
                                // A character that is not walking keeps its current animation;
                                // only the library posture changes.
                                if (moveHelper.WalkAroundList.Contains(animationTag_Action))
                                {
                                    AnimationHandler_Character.UpdateAnimationImmediately(Animation_Character_Data);
                                    AnimationHandler_Character_Matrix.UpdateAnimationImmediately(Animation_Character_MatrixData);
                                }
                            }
                        }
                        break;
                    case AnimationTag_CurrentPosture.WalkAround:
                        {
                            newAnimationType = AnimationTag_CurrentPosture.WalkAround;
                            moveHelper.StartMove(WindowHelper.WindowPosition.Inside, MoveHelper.MoveType.WalkAround);
                        }
                        break;
                }
                AnimationLibraryHandler.ChangeCurrentAnimationType(newAnimationType);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// With topmost wanted in the config, isTopmost goes false and then true so the binding
        /// applies it again, with the destructible window raised in between; otherwise both drop
        /// topmost. Does nothing when appConfig is null.
        /// </summary>
        public void UpdateAppTopmost()
        {
            try
            {
                if (appConfig != null)
                {
                    if (appConfig.isTopMost)
                    {
                        isTopmost = false;
                        SetSubWindowToForeground(true);
                        isTopmost = true;
                    }
                    else
                    {
                        isTopmost = false;
                        SetSubWindowToForeground(false);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        #region Start Mini game
        /// <summary>
        /// When one game window is activated, every other open game that is neither paused nor
        /// closing is paused, and the activated game restarts if it was paused. sender must be a
        /// MiniGameWindow; anything else makes the cast throw, and the error is logged.
        /// </summary>
        public void MiniGameActivated(object sender, EventArgs e)
        {
            try
            {
                if (sender.GetType() != typeof(SlotGame))
                {
                    if (slotGame != null && !slotGame.isPaused && !slotGame.isClosing)
                    {
                        slotGame.GamePause();
                    }
                }
                if (sender.GetType() != typeof(ShootingPlane))
                {
                    if (shootingPlane != null && !shootingPlane.isPaused && !shootingPlane.isClosing)
                    {
                        shootingPlane.GamePause();
                    }
                }
                if (sender.GetType() != typeof(WhackAMole))
                {
                    if (whackAMole != null && !whackAMole.isPaused && !whackAMole.isClosing)
                    {
                        whackAMole.GamePause();
                    }
                }

                MiniGameWindow window = (MiniGameWindow)sender;
                if (window.isPaused)
                {
                    window.GameRestart();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Maps the closed window's exact runtime type to a code through typeCodes; unknown types
        /// are logged and ignored. Game windows unhook this handler, set their field to null so
        /// OpenMiniGame builds a new one, and drop their name from RecentMatrixDisplay; tutorial
        /// windows only unhook, and the whack-a-mole tutorial also clears its StartButtonClick
        /// handlers.
        /// </summary>
        public void MiniGameClosed(object sender, EventArgs e)
        {
            try
            {
                if (!typeCodes.TryGetValue(sender.GetType(), out int typeCode))
                {
                    Logger.WriteLog(LogType.ERROR_LOG, "Invalid Type : {0}", sender.GetType());
                    return;
                }

                Logger.WriteLog(LogType.TRACE_LOG, "Close Window : {0} ({1})", sender.GetType(), typeCode);
                switch (typeCode)
                {
                    //Slot game
                    case 0:
                        {
                            // The field, not sender, is unhooked; the two refer to the same window
                            // because each game has one live instance at a time.
                            slotGame.Closed -= MiniGameClosed;
                            slotGame = null;
                            RecentMatrixDisplay.RemoveAll(x => x == "SlotMachine");
                        }
                        break;
                    case 1:
                        {
                            ((Tutorial_SlotGame)sender).Closed -= MiniGameClosed;
                        }
                        break;
                    //Shooting plane
                    case 2:
                        {
                            shootingPlane.Closed -= MiniGameClosed;
                            shootingPlane = null;
                            RecentMatrixDisplay.RemoveAll(x => x == "ShootingPlane");
                        }
                        break;
                    case 3:
                        {
                            ((Tutorial_PlaneShooting)sender).Closed -= MiniGameClosed;
                        }
                        break;
                    //WAM
                    case 4:
                        {
                            whackAMole.Closed -= MiniGameClosed;
                            whackAMole = null;
                            RecentMatrixDisplay.RemoveAll(x => x == "WAM");
                        }
                        break;
                    case 5:
                        {
                            ((Tutorial_WhackAMole)sender).Closed -= MiniGameClosed;
                            Tutorial_WhackAMole tutorial_WhackAMole = (Tutorial_WhackAMole)sender;
                            DisposeHelper.UnregisterEventHandler(ref tutorial_WhackAMole.StartButtonClick);
                        }
                        break;
                    default:
                        {
                            //Do nothing
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Opens a game by name and reuses an open window: the slot and shooting games are restored
        /// if minimized, and an open whack-a-mole window is left as it is. New windows are owned by
        /// the main window and hooked to Closed and Game_Activated. On first open a modal tutorial
        /// is shown instead, and a false ShowDialog result clears the first-open flag in appConfig.
        /// Unknown names do nothing. It is marked async but has no await, so it runs synchronously.
        /// </summary>
        public async void OpenMiniGame(string gameName)
        {
            try
            {
                switch (gameName)
                {
                    case "Slot_Game":
                        {
                            if (slotGame == null)
                            {
                                slotGame = new SlotGame(MainWindow.tempMainWindow);
                                slotGame.Owner = MainWindow.tempMainWindow;
                                slotGame.Closed += MiniGameClosed;
                                slotGame.Game_Activated += MiniGameActivated;
                                if (appConfig.isFirstOpenSlotGame)
                                {
                                    Tutorial_SlotGame tutorial_SlotGame = new Tutorial_SlotGame(slotGame);
                                    tutorial_SlotGame.Owner = MainWindow.tempMainWindow;
                                    tutorial_SlotGame.Closed += MiniGameClosed;
                                    // ShowDialog blocks here until the tutorial closes, so the
                                    // open count below is raised only after the tutorial is
                                    // dismissed.
                                    if (tutorial_SlotGame.ShowDialog() == false)
                                    {
                                        appConfig.isFirstOpenSlotGame = false;
                                    }
                                }
                                else
                                {
                                    slotGame.SlotGameShow();
                                }
                                // Only the slot game counts its opens.
                                AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.SM_OpenedTimes, 1);
                            }
                            else
                            {
                                if (slotGame.WindowState == WindowState.Minimized) { slotGame.WindowState = WindowState.Normal; }
                            }
                        }
                        break;
                    case "PlaneShooting":
                        {
                            if (shootingPlane == null)
                            {
                                shootingPlane = new ShootingPlane(MainWindow.tempMainWindow);
                                shootingPlane.Owner = MainWindow.tempMainWindow;
                                shootingPlane.Closed += MiniGameClosed;
                                shootingPlane.Game_Activated += MiniGameActivated;

                                if (appConfig.isFirstOpenShootingPlane)
                                {
                                    Tutorial_PlaneShooting tutorial_PlaneShooting = new Tutorial_PlaneShooting(shootingPlane);
                                    tutorial_PlaneShooting.Owner = MainWindow.tempMainWindow;
                                    tutorial_PlaneShooting.Closed += MiniGameClosed;
                                    if (tutorial_PlaneShooting.ShowDialog() == false)
                                    {
                                        appConfig.isFirstOpenShootingPlane = false;
                                    }
                                }
                                else
                                {
                                    shootingPlane.ShootingPlaneShow();
                                }
                            }
                            else
                            {
                                if (shootingPlane.WindowState == WindowState.Minimized) { shootingPlane.WindowState = WindowState.Normal; }
                            }
                        }
                        break;
                    case "WhackAMole":
                        {
                            if (whackAMole == null)
                            {
                                whackAMole = new WhackAMole(MainWindow.tempMainWindow);
                                whackAMole.Owner = MainWindow.tempMainWindow;
                                whackAMole.Closed += MiniGameClosed;
                                whackAMole.Game_Activated += MiniGameActivated;

                                if (appConfig.isFirstOpenWAM)
                                {
                                    Tutorial_WhackAMole tutorial_WhackAMole = new Tutorial_WhackAMole();
                                    tutorial_WhackAMole.Owner = MainWindow.tempMainWindow;
                                    tutorial_WhackAMole.Closed += MiniGameClosed;
                                    // Clears any earlier handlers before adding the one that shows
                                    // the game, so one click shows it once.
                                    DisposeHelper.UnregisterEventHandler(ref tutorial_WhackAMole.StartButtonClick);
                                    tutorial_WhackAMole.StartButtonClick += delegate (object sender, EventArgs e)
                                    {
                                        whackAMole.Show();
                                    };
                                    if (tutorial_WhackAMole.ShowDialog() == false)
                                    {
                                        appConfig.isFirstOpenWAM = false;
                                    }
                                }
                                else
                                {
                                    whackAMole.Show();
                                }
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        #endregion
        #region function
        /// <summary>
        /// Turns on destroy mode, which creates and shows the destructible window through the
        /// setter, replaces the current animation with the whack-a-mole exit animation, and queues
        /// five destroy actions. One roll decides for all five: 50 or less queues five graffiti;
        /// above 50, each of the five rolls again between big and small hammer. Example: first roll
        /// 70, then 60, 20, 55, 90, 10 queue big, small, big, big, small.
        /// </summary>
        public void TriggerDestroyMode()
        {
            Logger.WriteLog(LogType.TRACE_LOG, "Start Destroy Signal");
            try
            {
                if (!isDestroyMode)
                {
                    isDestroyMode = true;
                }

                //clean the original animation.
                AnimationHandler_Character.UpdateAnimationImmediately(Parameter.EventAnimation_WAM_Exit);
                // Plays the exit immediately on both layers so the queued actions follow it.
                AnimationHandler_Character_Matrix.UpdateAnimationImmediately(Parameter.EventAnimation_WAM_Exit_Matrix);

                int firstRoll = MathExtension.GetRandomValue(0, 100);

                for (int i = 1; i <= 5; i++)
                {
                    if (firstRoll <= 50)
                    {
                        AnimationHandler_Character.AnimationLibraryHandler.AddAnimationToQueue(AnimationLayer.Character, Parameter.EventAnimation_DestroyMode_DestroyMode_Graffiti);
                        AnimationHandler_Character_Matrix.AnimationLibraryHandler.AddAnimationToQueue(AnimationLayer.Character_Matrix, Parameter.EventAnimation_DestroyMode_DestroyMode_Graffiti_Matrix);
                    }
                    else if(MathExtension.GetRandomValue(0, 100) >= 50)
                    {
                        AnimationHandler_Character.AnimationLibraryHandler.AddAnimationToQueue(AnimationLayer.Character, Parameter.EventAnimation_DestroyMode_HammerTime_Big_Force);
                        AnimationHandler_Character_Matrix.AnimationLibraryHandler.AddAnimationToQueue(AnimationLayer.Character_Matrix, Parameter.EventAnimation_DestroyMode_HammerTime_Big_Force_Matrix);
                    }
                    else
                    {
                        AnimationHandler_Character.AnimationLibraryHandler.AddAnimationToQueue(AnimationLayer.Character, Parameter.EventAnimation_DestroyMode_HammerTime_Samll_Force);
                        AnimationHandler_Character_Matrix.AnimationLibraryHandler.AddAnimationToQueue(AnimationLayer.Character_Matrix, Parameter.EventAnimation_DestroyMode_HammerTime_Big_Force_Matrix);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            Logger.WriteLog(LogType.TRACE_LOG, "End Destroy Signal");
        }

        /// <summary>
        /// Counts a trigger, plays the whack-a-mole exit on both layers, queues five rounds each
        /// chosen by a fresh roll between appear (50 or more) and miss-hit, and ends the queue with
        /// the enter animation. Example: rolls 80 and 10 queue appear, then miss-hit.
        /// </summary>
        public void ReleaseDiglett()
        {
            Logger.WriteLog(LogType.TRACE_LOG, "Start release the Diglett");
            try
            {
                AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.PI_WalkAround_WAM_TriggerTimes, 1);

                AnimationHandler_Character.UpdateAnimationImmediately(Parameter.EventAnimation_WAM_Exit);
                AnimationHandler_Character_Matrix.UpdateAnimationImmediately(Parameter.EventAnimation_WAM_Exit_Matrix);
                for (int i = 1; i <= 5; i++)
                {
                    if (MathExtension.GetRandomValue(0, 100) >= 50)
                    {
                        AnimationHandler_Character.AnimationLibraryHandler.AddAnimationToQueue(AnimationLayer.Character, Parameter.EventAnimation_WAM_OMNIAppear);
                        AnimationHandler_Character_Matrix.AnimationLibraryHandler.AddAnimationToQueue(AnimationLayer.Character_Matrix, Parameter.EventAnimation_WAM_OMNIAppear_Matrix);
                    }
                    else
                    {
                        AnimationHandler_Character.AnimationLibraryHandler.AddAnimationToQueue(AnimationLayer.Character, Parameter.EventAnimation_WAM_OMNIMissHit);
                        AnimationHandler_Character_Matrix.AnimationLibraryHandler.AddAnimationToQueue(AnimationLayer.Character_Matrix, Parameter.EventAnimation_WAM_OMNIMissHit_Matrix);
                    }
                }
                AnimationHandler_Character.AnimationLibraryHandler.AddAnimationToQueue(AnimationLayer.Character, Parameter.EventAnimation_WAM_Enter);
                AnimationHandler_Character_Matrix.AnimationLibraryHandler.AddAnimationToQueue(AnimationLayer.Character_Matrix, Parameter.EventAnimation_WAM_Enter_Matrix);


            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            Logger.WriteLog(LogType.TRACE_LOG, "Stop release the Diglett");

        }

        /// <summary>
        /// Plays Covet now and queues Hungry, then Sulkily, on both layers; Foraging is added at
        /// the end only when MascotFeedHelper.isTriggerFindFood returns true. A click during Covet
        /// or Hungry removes the rest of this chain.
        /// </summary>
        public void TriggerFeedEvent()
        {
            Logger.WriteLog(LogType.TRACE_LOG, "Start trigger Feed event");
            try
            {
                AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.PI_FeedMode_TriggerTimes, 1);

                AnimationHandler_Character.UpdateAnimationImmediately(Parameter.EventAnimation_Feed_Covet);
                AnimationHandler_Character.AnimationLibraryHandler.AddAnimationToQueue(AnimationLayer.Character, Parameter.EventAnimation_Feed_Hungry);
                AnimationHandler_Character.AnimationLibraryHandler.AddAnimationToQueue(AnimationLayer.Character, Parameter.EventAnimation_Feed_Sulkily);

                AnimationHandler_Character_Matrix.UpdateAnimationImmediately(Parameter.EventAnimation_Feed_Covet_Matrix);
                AnimationHandler_Character_Matrix.AnimationLibraryHandler.AddAnimationToQueue(AnimationLayer.Character_Matrix, Parameter.EventAnimation_Feed_Hungry_Matrix);
                AnimationHandler_Character_Matrix.AnimationLibraryHandler.AddAnimationToQueue(AnimationLayer.Character_Matrix, Parameter.EventAnimation_Feed_Sulkily_Matrix);

                if (MascotFeedHelper.isTriggerFindFood())
                {
                    AnimationHandler_Character.AnimationLibraryHandler.AddAnimationToQueue(AnimationLayer.Character, Parameter.EventAnimation_Feed_Foraging);
                    AnimationHandler_Character_Matrix.AnimationLibraryHandler.AddAnimationToQueue(AnimationLayer.Character_Matrix, Parameter.EventAnimation_Feed_Foraging_Matrix);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            Logger.WriteLog(LogType.TRACE_LOG, "Stop trigger Feed event");
        }

        /// <summary>
        /// Codes for MiniGameClosed's switch: even codes are game windows, odd codes their
        /// tutorials. The lookup uses the exact type, so a subclass would count as unknown.
        /// </summary>
        Dictionary<Type, int> typeCodes = new Dictionary<Type, int>
        {
            { typeof(SlotGame), 0 },
            { typeof(Tutorial_SlotGame), 1 },
            { typeof(ShootingPlane), 2 },
            { typeof(Tutorial_PlaneShooting), 3 },
            { typeof(WhackAMole), 4 },
            { typeof(Tutorial_WhackAMole), 5 },
        };

        #endregion

        public static bool isHighLoading = false;
        /// <summary>
        /// Shared by every instance; only the "Timeout" command resets it to 0.
        /// </summary>
        public static int SecretKey_Count = 0;
        /// <summary>
        /// Debug windows kept in static fields; F2, F3, F4 and the secret-key commands reuse one
        /// while it is visible and build a new one otherwise.
        /// </summary>
        public static PlayWindow playWindow = null;
        public static AnimationDebugWindow animationDebugWindow = null;
        public static IntroWindow introWindow = null;

        /// <summary>
        /// Static, unlike slotGame, but handled the same way: set by OpenMiniGame and cleared by
        /// MiniGameClosed.
        /// </summary>
        public static ShootingPlane shootingPlane = null;
        public static WhackAMole whackAMole = null;

        /// <summary>
        /// Set first in the constructor; code with no reference to the view model, such as the F4
        /// task, reaches it through this field. A second instance would replace it.
        /// </summary>
        public static MainWindowViewModel MainWindowViewModelHelper;

        /// <summary>
        /// Per-key data for a held direction key: a press count, the start point given to the
        /// constructor, and a level flag.
        /// </summary>
        public class KeyDown_Direction_Par
        {
            public int count = 0;
            public Point StartPoint;
            public bool isLevel2 = false;

            public KeyDown_Direction_Par(double X, double Y)
            {
                StartPoint = new Point(X, Y);
            }
        }

        /// <summary>
        /// Pairs a Windows Forms Screen, which gives pixel bounds, with the WPF DpiScale used to
        /// convert between logical units and those pixels.
        /// </summary>
        public class ScreenInfo
        {
            public Screen screen;
            public DpiScale mDpiScale;
        }

        /// <summary>
        /// Static and created empty, so screen and mDpiScale stay null until the main window fills
        /// them in; the position, display and foreground code all read them.
        /// </summary>
        public static ScreenInfo currentScreen = new ScreenInfo();
    }
}
