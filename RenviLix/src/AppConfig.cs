/*
 * Holds the application's settings as one serializable object and reports each change of a tracked
 * setting through a single callback. Plain public fields such as window position and the
 * info-window list are stored silently. Each property setter compares the new value with its
 * backing field, swaps it in, then invokes AppConfigSettingChanged with the name from
 * Logger.GetPreviousLevelName, the old value, the new value and the property name. Clone produces
 * a separate AppConfig through an AutoMapper same-type map. DisposeHelper strips every handler
 * from a delegate passed by reference.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace RenviLix
{
    public class AppConfig
    {
        #region Events 
        /// <summary>
        /// JsonIgnore keeps the handler list out of Newtonsoft.Json output and input, so
        /// subscribers are never written with the settings. This is a public delegate field rather
        /// than an event, so any code holding the config can invoke or replace it, and assigning
        /// with = drops earlier subscribers.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ValueChangedEventHandler AppConfigSettingChanged;
        #endregion Events 

        #region DataMember
        // for transfer
        public System.Windows.DpiScale mDpiScale;
        /// <summary>
        /// The position and limit fields are plain fields, so writing them raises no
        /// AppConfigSettingChanged notification.
        /// </summary>
        public double windowLeft;
        public double windowTop;
        public int SecretKey_CountMax;
        /// <summary>
        /// Starts as an empty list on a new config. Adding or removing items changes the list in
        /// place and raises no notification.
        /// </summary>
        public List<SystemInfoHelper.SystemInfowindowData> SystemInfowindowList = new List<SystemInfoHelper.SystemInfowindowData>();
        public DateTime OpenDays_TimeStamp = DateTime.MinValue;
        public DateTime LastFeedingTime = DateTime.MinValue;
        #region Property
        /// <summary>
        /// Defaults to the moment the instance is constructed. A config deserialised from JSON that
        /// lacks this member therefore holds its construction time rather than MinValue.
        /// </summary>
        DateTime _lastRecordUseTime = DateTime.Now;
        public DateTime lastRecordUseTime
        {
            get => _lastRecordUseTime;
            set
            {
                // Every tracked setter follows this shape. The equality check suppresses a
                // notification when the same value is assigned again, and the old value is
                // captured before overwriting so the callback receives both. For DateTime,
                // equality compares ticks only, so a value that differs just in Kind counts as
                // unchanged.
                if (_lastRecordUseTime != value)
                {
                    var pImmutableValue = _lastRecordUseTime;
                    _lastRecordUseTime = value;
                    // The callback runs synchronously after the field is updated, so a handler
                    // reading lastRecordUseTime sees the new value. An exception thrown by a
                    // handler propagates out of this setter, and the new value stays stored.
                    AppConfigSettingChanged?.Invoke(this, new ValueChangedEventArgs(Logger.GetPreviousLevelName(), pImmutableValue, value, nameof(lastRecordUseTime)));
                }
            }
        }

        /// <summary>
        /// Starts at 0 because it has no initializer. The != check is an exact floating-point
        /// comparison, so assigning 1.0 and then 1.0000000001 still notifies.
        /// </summary>
        double _appScale;
        public double appScale
        {
            get { return _appScale; }
            set
            {
                if (_appScale != value)
                {
                    var pImmutableValue = _appScale;
                    _appScale = value;
                    AppConfigSettingChanged?.Invoke(this, new ValueChangedEventArgs(Logger.GetPreviousLevelName(), pImmutableValue, value, nameof(appScale)));
                }
            }
        }

        /// <summary>
        /// Defaults to true. A deserialised config keeps true when its JSON omits this member.
        /// </summary>
        bool _isTopMost = true;
        public bool isTopMost
        {
            get { return _isTopMost; }
            set
            {
                if (_isTopMost != value)
                {
                    var pImmutableValue = _isTopMost;
                    _isTopMost = value;
                    AppConfigSettingChanged?.Invoke(this, new ValueChangedEventArgs(Logger.GetPreviousLevelName(), pImmutableValue, value, nameof(isTopMost)));
                }
            }
        }

        bool _isMute;
        public bool isMute
        {
            get { return _isMute; }
            set
            {
                if (_isMute != value)
                {
                    var pImmutableValue = _isMute;
                    _isMute = value;
                    AppConfigSettingChanged?.Invoke(this, new ValueChangedEventArgs(Logger.GetPreviousLevelName(), pImmutableValue, value, nameof(isMute)));
                }
            }
        }

        bool _isSimpleMode;
        public bool isSimpleMode
        {
            get { return _isSimpleMode; }
            set
            {
                if (_isSimpleMode != value)
                {
                    var pImmutableValue = _isSimpleMode;
                    _isSimpleMode = value;
                    AppConfigSettingChanged?.Invoke(this, new ValueChangedEventArgs(Logger.GetPreviousLevelName(), pImmutableValue, value, nameof(isSimpleMode)));
                }
            }
        }

        bool _isWalkAroundMode;
        public bool isWalkAroundMode
        {
            get { return _isWalkAroundMode; }
            set
            {
                if (_isWalkAroundMode != value)
                {
                    var pImmutableValue = _isWalkAroundMode;
                    _isWalkAroundMode = value;
                    AppConfigSettingChanged?.Invoke(this, new ValueChangedEventArgs(Logger.GetPreviousLevelName(), pImmutableValue, value, nameof(isWalkAroundMode)));
                }
            }
        }

        /// <summary>
        /// MinValue is the initial value; assigning any other time raises a notification like the
        /// other tracked properties.
        /// </summary>
        DateTime _OneTimeAlarm = DateTime.MinValue;
        public DateTime OneTimeAlarm
        {
            get { return _OneTimeAlarm; }
            set
            {
                if (_OneTimeAlarm != value)
                {
                    var pImmutableValue = _OneTimeAlarm;
                    _OneTimeAlarm = value;
                    AppConfigSettingChanged?.Invoke(this, new ValueChangedEventArgs(Logger.GetPreviousLevelName(), pImmutableValue, value, nameof(OneTimeAlarm)));
                }
            }
        }

        /// <summary>
        /// Starts with this font family name. String != is ordinal and case-sensitive, so a change
        /// in casing alone triggers a notification.
        /// </summary>
        string _FontFamily = "Microsoft JhengHei UI";
        public string FontFamily
        {
            get { return _FontFamily; }
            set
            {
                if (_FontFamily != value)
                {
                    var pImmutableValue = _FontFamily;
                    _FontFamily = value;
                    AppConfigSettingChanged?.Invoke(this, new ValueChangedEventArgs(Logger.GetPreviousLevelName(), pImmutableValue, value, nameof(FontFamily)));
                }
            }
        }
        bool _isShowSystemInfoWindow = true;
        public bool isShowSystemInfoWindow
        {
            get { return _isShowSystemInfoWindow; }
            set
            {
                if (_isShowSystemInfoWindow != value)
                {
                    var pImmutableValue = _isShowSystemInfoWindow;
                    _isShowSystemInfoWindow = value;
                    AppConfigSettingChanged?.Invoke(this, new ValueChangedEventArgs(Logger.GetPreviousLevelName(), pImmutableValue, value, nameof(isShowSystemInfoWindow)));
                }
            }
        }

        bool _applyEffect = true;
        public bool applyEffect
        {
            get { return _applyEffect; }
            set
            {
                if (_applyEffect != value)
                {
                    var pImmutableValue = _applyEffect;
                    _applyEffect = value;
                    AppConfigSettingChanged?.Invoke(this, new ValueChangedEventArgs(Logger.GetPreviousLevelName(), pImmutableValue, value, nameof(applyEffect)));
                }
            }
        }

        bool _supportMatrix;
        public bool supportMatrix
        {
            get { return _supportMatrix; }
            set
            {
                if (_supportMatrix != value)
                {
                    var pImmutableValue = _supportMatrix;
                    _supportMatrix = value;
                    AppConfigSettingChanged?.Invoke(this, new ValueChangedEventArgs(Logger.GetPreviousLevelName(), pImmutableValue, value, nameof(supportMatrix)));
                }
            }
        }

        bool _introWindow = true;
        public bool introWindow
        {
            get { return _introWindow; }
            set
            {
                if (_introWindow != value)
                {
                    var pImmutableValue = _introWindow;
                    _introWindow = value;
                    AppConfigSettingChanged?.Invoke(this, new ValueChangedEventArgs(Logger.GetPreviousLevelName(), pImmutableValue, value, nameof(introWindow)));
                }
            }
        }

        /// <summary>
        /// The three first-open flags start true and are independent of each other, and each
        /// notifies under its own property name.
        /// </summary>
        bool _isFirstOpenShootingPlane = true;
        public bool isFirstOpenShootingPlane
        {
            get { return _isFirstOpenShootingPlane; }
            set
            {
                if (_isFirstOpenShootingPlane != value)
                {
                    var pImmutableValue = _isFirstOpenShootingPlane;
                    _isFirstOpenShootingPlane = value;
                    AppConfigSettingChanged?.Invoke(this, new ValueChangedEventArgs(Logger.GetPreviousLevelName(), pImmutableValue, value, nameof(isFirstOpenShootingPlane)));
                }
            }
        }

        bool _isFirstOpenSlotGame = true;
        public bool isFirstOpenSlotGame
        {
            get { return _isFirstOpenSlotGame; }
            set
            {
                if (_isFirstOpenSlotGame != value)
                {
                    var pImmutableValue = _isFirstOpenSlotGame;
                    _isFirstOpenSlotGame = value;
                    AppConfigSettingChanged?.Invoke(this, new ValueChangedEventArgs(Logger.GetPreviousLevelName(), pImmutableValue, value, nameof(isFirstOpenSlotGame)));
                }
            }
        }

        bool _isFirstOpenWAM = true;
        public bool isFirstOpenWAM
        {
            get { return _isFirstOpenWAM; }
            set
            {
                if (_isFirstOpenWAM != value)
                {
                    var pImmutableValue = _isFirstOpenWAM;
                    _isFirstOpenWAM = value;
                    AppConfigSettingChanged?.Invoke(this, new ValueChangedEventArgs(Logger.GetPreviousLevelName(), pImmutableValue, value, nameof(isFirstOpenWAM)));
                }
            }
        }


        /// <summary>
        /// The three mute flags start explicitly false and are separate from the general isMute
        /// setting above.
        /// </summary>
        bool _isMuteShootingPlane = false;
        public bool isMuteShootingPlane
        {
            get { return _isMuteShootingPlane; }
            set
            {
                if (_isMuteShootingPlane != value)
                {
                    var pImmutableValue = _isMuteShootingPlane;
                    _isMuteShootingPlane = value;
                    AppConfigSettingChanged?.Invoke(this, new ValueChangedEventArgs(Logger.GetPreviousLevelName(), pImmutableValue, value, nameof(isMuteShootingPlane)));
                }
            }
        }

        bool _isMuteSlotGame = false;
        public bool isMuteSlotGame
        {
            get { return _isMuteSlotGame; }
            set
            {
                if (_isMuteSlotGame != value)
                {
                    var pImmutableValue = _isMuteSlotGame;
                    _isMuteSlotGame = value;
                    AppConfigSettingChanged?.Invoke(this, new ValueChangedEventArgs(Logger.GetPreviousLevelName(), pImmutableValue, value, nameof(isMuteSlotGame)));
                }
            }
        }

        bool _isMuteWAM = false;
        public bool isMuteWAM
        {
            get { return _isMuteWAM; }
            set
            {
                if (_isMuteWAM != value)
                {
                    var pImmutableValue = _isMuteWAM;
                    _isMuteWAM = value;
                    AppConfigSettingChanged?.Invoke(this, new ValueChangedEventArgs(Logger.GetPreviousLevelName(), pImmutableValue, value, nameof(isMuteWAM)));
                }
            }
        }


        /// <summary>
        /// Initialised with a new instance, so the property is not null on a fresh config. The
        /// setter notifies only when a different object is assigned, judged by the type's !=
        /// operator. Changing members of the current instance does not pass through here and raises
        /// nothing.
        /// </summary>
        FastSwapHelper.FastSwapInfowindowData _FastSwapInfowindowData = new FastSwapHelper.FastSwapInfowindowData();
        public FastSwapHelper.FastSwapInfowindowData FastSwapInfowindowData
        {
            get { return _FastSwapInfowindowData; }
            set
            {
                if (_FastSwapInfowindowData != value)
                {
                    var pImmutableValue = _FastSwapInfowindowData;
                    _FastSwapInfowindowData = value;
                    AppConfigSettingChanged?.Invoke(this, new ValueChangedEventArgs(Logger.GetPreviousLevelName(), pImmutableValue, value, nameof(FastSwapInfowindowData)));
                }
            }
        }
        #endregion Property

        #endregion DataMember

        #region Helper
        /// <summary>
        /// Builds a new MapperConfiguration on every call. It then maps this instance onto a
        /// freshly constructed AppConfig, so the result starts from constructor defaults that the
        /// mapped members overwrite. The returned object is a different instance from this one.
        /// </summary>
        public AppConfig Clone()
        {
            var config = new AutoMapper.MapperConfiguration(cfg => cfg.CreateMap<AppConfig, AppConfig>());
            var mapper = config.CreateMapper();
            var res = new AppConfig();
            mapper.Map(this, res);
            return res;
        }
        #endregion
    }

    class DisposeHelper
    {
        /// <summary>
        /// Removes each delegate in the invocation list one at a time. Because eventHandler is
        /// passed by ref, the caller's field ends up null once the last one is removed. Example:
        /// with handlers A, B, A, the loop removes three entries and leaves null.
        /// </summary>
        public static void UnregisterEventHandler<T>(ref System.EventHandler<T> eventHandler)
        {
            if (eventHandler != null)
            {
                foreach (var del in eventHandler.GetInvocationList())
                    eventHandler = (EventHandler<T>)Delegate.Remove(eventHandler, (EventHandler<T>)del);
            }
        }
        /// <summary>
        /// Same loop for the non-generic EventHandler delegate type.
        /// </summary>
        public static void UnregisterEventHandler(ref System.EventHandler eventHandler)
        {
            if (eventHandler != null)
            {
                foreach (var del in eventHandler.GetInvocationList())
                    eventHandler = (EventHandler)Delegate.Remove(eventHandler, (EventHandler)del);
            }
        }

    }
}
