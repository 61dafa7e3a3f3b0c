/*
 * Drives the mascot's random animations with two DispatcherTimers whose intervals are redrawn on
 * every tick. Each tick stores a number drawn by GetRandomValue(1, 100) in a read-only dependency
 * property, and its change callback forwards this to a plain event. The static candidate lists are
 * shared by all instances. LoadCustomizeConfig rebuilds them from built-in defaults, dialog
 * content, unlocked achievements and date-filtered customize packages. GetRandomAnimationList
 * reloads them once a day, and GetRandomAnimation_Weights picks an item by weight. The constructor
 * only builds the timers, and nothing fires until Start is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace RenviLix
{
    public class RandomAnimationHelper : DependencyObject
    {
        /// <summary>
        /// Ticks every randomAnimationInterval minutes plus a random number of seconds; each tick
        /// sets RunningOnRandomAnimation.
        /// </summary>
        public DispatcherTimer RandomAnimationTimer = null;
        public DispatcherTimer ChangeAnimationTypeTimer;
        public readonly int changeAnimationInterval_WalkAround;
        /// <summary>
        /// Static time of the last list load. DateTime.MinValue means the lists were never loaded,
        /// which forces a load in GetRandomAnimationList.
        /// </summary>
        private static DateTime CustomizeAnimationLastUpdate;
        /// <summary>
        /// Bounds passed to GetRandomValue for the seconds added to both timer intervals.
        /// </summary>
        private int randomMin = 10;
        private int randomMax = 30;
        /// <summary>
        /// Minutes part of RandomAnimationTimer's interval.
        /// </summary>
        private int randomAnimationInterval = 1;
        /// <summary>
        /// Minutes part of ChangeAnimationTypeTimer's interval. Only UpdateChangeAnimationInterval
        /// changes it.
        /// </summary>
        private int changeAnimationInterval = 5;
        public readonly int changeAnimationInterval_Default = 5;

        public RandomAnimationHelper()
        {
            // Fills the static lists before the timers exist, so they are ready by the time the
            // first tick can fire.
            LoadCustomizeConfig();

            // One random draw sets both first intervals, so the two timers start with the same
            // number of extra seconds.
            int randomValue = MathExtension.GetRandomValue(randomMin, randomMax);
            RandomAnimationTimer = new DispatcherTimer(DispatcherPriority.Background);
            // The TimeSpan arguments are days, hours, minutes, seconds and milliseconds. With
            // randomValue 25 the first interval is 1 minute 25 seconds.
            RandomAnimationTimer.Interval = new TimeSpan(0, 0, randomAnimationInterval, randomValue, 0);
            RandomAnimationTimer.Tick += RandomAnimationTimer_Tick;

            ChangeAnimationTypeTimer = new DispatcherTimer(DispatcherPriority.Background);
            // With the default 5 minutes and randomValue 25, the first type change comes after 5
            // minutes 25 seconds.
            ChangeAnimationTypeTimer.Interval = new TimeSpan(0, 0, changeAnimationInterval, randomValue, 0);
            ChangeAnimationTypeTimer.Tick += ChangeAnimationType_Tick;
            Logger.WriteLog(LogType.TRACE_LOG, "ChangeAnimationType_Tick, Next time : {0}, TimeSpan : {1}", DateTime.Now.Add(ChangeAnimationTypeTimer.Interval), ChangeAnimationTypeTimer.Interval);
        }

        #region Method

        /// <summary>
        /// 啟動切換 Timer
        /// </summary>
        public void Start()
        {
            // Both timers were built in the constructor and run at Background priority on the
            // dispatcher of the thread that created this object.
            try
            {
                RandomAnimationTimer.Start();
                ChangeAnimationTypeTimer.Start();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// 切換動作
        /// </summary>
        private void RandomAnimationTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // A new interval is drawn on every tick, so the gaps between ticks vary instead of
                // repeating.
                int randomValue = MathExtension.GetRandomValue(randomMin, randomMax);
                RandomAnimationTimer.Interval = new TimeSpan(0, 0, randomAnimationInterval, randomValue, 0);

                int randomResult = MathExtension.GetRandomValue(1, 100);
                // The property system raises the change callback only when the value differs.
                // Drawing the same number twice in a row therefore raises no
                // RandomAnimationChanged event.
                RunningOnRandomAnimation = randomResult;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        #region RunningOnRandomAnimation

        /// <summary>
        /// Registered read-only, so only code holding this key can set it. The default is 0, and
        /// OnRandomAnimationChanged is the change callback.
        /// </summary>
        private static readonly DependencyPropertyKey RunningOnRandomAnimationPropertyKey =
            DependencyProperty.RegisterReadOnly("RunningOnRandomAnimation", typeof(int), typeof(RandomAnimationHelper),
            new FrameworkPropertyMetadata(0, new PropertyChangedCallback(OnRandomAnimationChanged)));

        public static readonly DependencyProperty RunningOnRandomAnimationProperty = RunningOnRandomAnimationPropertyKey.DependencyProperty;

        public event DependencyPropertyChangedEventHandler RandomAnimationChanged;

        /// <summary>
        /// The property system requires a static callback, so this finds the instance and raises
        /// its event with the old and new numbers.
        /// </summary>
        private static void OnRandomAnimationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RandomAnimationHelper helper = d as RandomAnimationHelper;
            if (helper != null && helper.RandomAnimationChanged != null)
            {
                helper.RandomAnimationChanged(helper, e);
            }
        }

        /// <summary>
        /// Holds the last number drawn by RandomAnimationTimer_Tick. Outside code can read it or
        /// bind to it but not set it.
        /// </summary>
        public int RunningOnRandomAnimation
        {
            get { return (int)GetValue(RunningOnRandomAnimationProperty); }
            private set { SetValue(RunningOnRandomAnimationPropertyKey, value); }
        }

        #endregion RunningOnRandomAnimation

        private void ChangeAnimationType_Tick(object sender, EventArgs e)
        {
            try
            {
                int randomValue = MathExtension.GetRandomValue(randomMin, randomMax);
                // Redrawn each tick in the same way as RandomAnimationTimer_Tick, but with
                // changeAnimationInterval as the minutes part.
                ChangeAnimationTypeTimer.Interval = new TimeSpan(0, 0, changeAnimationInterval, randomValue, 0);
                Logger.WriteLog(LogType.TRACE_LOG, "Next time : {0}, TimeSpan : {1}", DateTime.Now.Add(ChangeAnimationTypeTimer.Interval), ChangeAnimationTypeTimer.Interval);

                int randomResult = MathExtension.GetRandomValue(1, 100);
                // As with RunningOnRandomAnimation, repeating the previous number raises no
                // ChangeAnimationTypeChanged event.
                RunningOnChangeAnimationType = randomResult;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// newValue is in minutes. An equal value leaves the timer untouched. A different one, for
        /// example 10 with randomValue 15, sets the interval to 10 minutes 15 seconds.
        /// </summary>
        public void UpdateChangeAnimationInterval(int newValue)
        {
            try
            {
                if (changeAnimationInterval != newValue)
                {
                    Logger.WriteLog(LogType.TRACE_LOG, "Old interval : {0} (min), New interval : {1} (min)", changeAnimationInterval, newValue);
                    int randomValue = MathExtension.GetRandomValue(randomMin, randomMax);
                    changeAnimationInterval = newValue;
                    ChangeAnimationTypeTimer.Interval = new TimeSpan(0, 0, changeAnimationInterval, randomValue, 0);
                    Logger.WriteLog(LogType.TRACE_LOG, "Next time : {0}, TimeSpan : {1}", DateTime.Now.Add(ChangeAnimationTypeTimer.Interval), ChangeAnimationTypeTimer.Interval);
                }
            }
            catch (Exception ex)
            {
                // After a failed update the field falls back to changeAnimationInterval_Default.
                changeAnimationInterval = changeAnimationInterval_Default;
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        #region RunningOnChangeAnimationType

        /// <summary>
        /// Same read-only pattern as RunningOnRandomAnimation, fed by ChangeAnimationType_Tick.
        /// </summary>
        private static readonly DependencyPropertyKey RunningOnChangeAnimationTypePropertyKey =
            DependencyProperty.RegisterReadOnly("RunningOnChangeAnimationType", typeof(int), typeof(RandomAnimationHelper),
            new FrameworkPropertyMetadata(0, new PropertyChangedCallback(OnChangeAnimationTypeChanged)));

        public static readonly DependencyProperty RunningOnChangeAnimationTypeProperty = RunningOnChangeAnimationTypePropertyKey.DependencyProperty;

        public event DependencyPropertyChangedEventHandler ChangeAnimationTypeChanged;

        /// <summary>
        /// Forwards property changes to the ChangeAnimationTypeChanged event with the old and new
        /// numbers.
        /// </summary>
        private static void OnChangeAnimationTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RandomAnimationHelper helper = d as RandomAnimationHelper;
            if (helper != null && helper.ChangeAnimationTypeChanged != null)
            {
                helper.ChangeAnimationTypeChanged(helper, e);
            }
        }

        public int RunningOnChangeAnimationType
        {
            get { return (int)GetValue(RunningOnChangeAnimationTypeProperty); }
            private set { SetValue(RunningOnChangeAnimationTypePropertyKey, value); }
        }

        #endregion RunningOnChangeAnimationType

        public static List<DialogContentItem> RandomAnimationList_Sit { get; private set; }
        /// <summary>
        /// Filled by LoadCustomizeConfig. GetRandomAnimationList hands out a new list of the same
        /// items, so callers can reorder or shrink their copy without changing these.
        /// </summary>
        public static List<DialogContentItem> RandomAnimationList_Stand { get; private set; }
        public static List<DialogContentItem> RandomAnimationList_WalkAround { get; private set; }

        private static readonly List<DialogContentItem> DefaultRandomAnimationList_Sit = new List<DialogContentItem>()
        {
            new DialogContentItem(AnimationTag_Action.Sit),
            new DialogContentItem(AnimationTag_Action.Stand)
        };

        /// <summary>
        /// Evaluated on every access, so each list build follows isSupport_WalkAround as it stands
        /// at that moment.
        /// </summary>
        private static List<DialogContentItem> DefaultRandomAnimationList_Stand
        {
            get
            {
                return SupportedModeHelper.isSupport_WalkAround ? _RandomAnimationList_Stand_Support_WalkAround : _RandomAnimationList_Stand_NotSupport_WalkAround;
            }
        }

        private static readonly List<DialogContentItem> _RandomAnimationList_Stand_Support_WalkAround = new List<DialogContentItem>()
        {
            new DialogContentItem(AnimationTag_Action.Stand_2),
            new DialogContentItem(AnimationTag_Action.PlayGame),
            new DialogContentItem(AnimationTag_Action.Relieved),
            new DialogContentItem(AnimationTag_Action.Music),
            new DialogContentItem(AnimationTag_Action.Cool)
        };

        /// <summary>
        /// Without walk-around support, stepping right and left and sitting are added to the stand
        /// candidates.
        /// </summary>
        private static readonly List<DialogContentItem> _RandomAnimationList_Stand_NotSupport_WalkAround = new List<DialogContentItem>()
        {
            new DialogContentItem(AnimationTag_Action.Stepping_Right),
            new DialogContentItem(AnimationTag_Action.Stepping_Left),
            new DialogContentItem(AnimationTag_Action.Sit),
            new DialogContentItem(AnimationTag_Action.Stand_2),
            new DialogContentItem(AnimationTag_Action.PlayGame),
            new DialogContentItem(AnimationTag_Action.Relieved),
            new DialogContentItem(AnimationTag_Action.Music),
            new DialogContentItem(AnimationTag_Action.Cool)
        };

        /// <summary>
        /// The walk-around posture's built-in candidates; dialog content and achievements are never
        /// added to this posture's list.
        /// </summary>
        private static readonly List<DialogContentItem> DefaultRandomAnimationList_WalkAround = new List<DialogContentItem>()
        {
            new DialogContentItem(AnimationTag_Action.WAM_OMNIAppear),
            new DialogContentItem(AnimationTag_Action.WAM_OMNIMissHit)
        };

        public static readonly List<DialogContentItem> RandomAnimationList_WalkAround_Weight = new List<DialogContentItem>()
        {
            new DialogContentItem(AnimationTag_Action.WalkAround_Up),
            new DialogContentItem(AnimationTag_Action.WalkAround_RU),
            new DialogContentItem(AnimationTag_Action.WalkAround_Right),
            new DialogContentItem(AnimationTag_Action.WalkAround_RD),
            new DialogContentItem(AnimationTag_Action.WalkAround_Down),
            new DialogContentItem(AnimationTag_Action.WalkAround_LD),
            new DialogContentItem(AnimationTag_Action.WalkAround_Left),
            new DialogContentItem(AnimationTag_Action.WalkAround_LU)
        };

        /// <summary>
        /// Passed together with the badge levels to GetUnlockedAnimation when a stand list is
        /// built.
        /// </summary>
        public static readonly List<Achievement_Tag> RandomAnimation_AchievementList = new List<Achievement_Tag>()
        {
            Achievement_Tag.Filthy_Rich,
            Achievement_Tag.Synchronized
        };

        public static readonly List<UserControl_Mascot.Achievement.AchievementBadgeLevel> RandomAnimation_BadgeItemList = new List<UserControl_Mascot.Achievement.AchievementBadgeLevel>()
        {
            UserControl_Mascot.Achievement.AchievementBadgeLevel.Level_2,
            UserControl_Mascot.Achievement.AchievementBadgeLevel.Level_3
        };

        /// <summary>
        /// With isSkipDateCheck false this returns a copy of the cached Stand or WalkAround list.
        /// With true it builds a fresh list in which every matching customize package counts,
        /// whatever its dates. Any exception is logged and gives an empty list.
        /// </summary>
        public static List<DialogContentItem> GetRandomAnimationList(AnimationTag_CurrentPosture listType, bool isSkipDateCheck = false)
        {
            List<DialogContentItem> _list = new List<DialogContentItem>();
            try
            {
                // For example, if the last load was at 09:00 on one day, the first call after
                // 09:00 on the next day reloads both lists.
                if (CustomizeAnimationLastUpdate == DateTime.MinValue || DateTime.Now > CustomizeAnimationLastUpdate.AddDays(1))
                {
                    LoadCustomizeConfig();
                }

                if (!isSkipDateCheck)
                {
                    if (listType == AnimationTag_CurrentPosture.Stand)
                    {
                        _list = RandomAnimationList_Stand.ToList();
                    }
                    else if (listType == AnimationTag_CurrentPosture.WalkAround)
                    {
                        _list = RandomAnimationList_WalkAround.ToList();
                    }
                    else
                    {
                        // Only Stand and WalkAround are cached, so any other posture gets an empty
                        // list here.
                        Logger.log_error("Error : Wrong AnimationTag_CurrentPosture : " + listType.ToString(), LogType.ERROR_LOG, MethodInfo.GetCurrentMethod());
                    }
                }
                else
                {
                    _list = LoadRandomAnimationList(listType, isSkipDateCheck);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return _list;
        }

        /// <summary>
        /// Sums Weights over the list, giving 0 for an empty list. A null list is logged and also
        /// gives 0.
        /// </summary>
        public static int CalWeights(List<DialogContentItem> list)
        {
            int value = 0;
            try
            {
                foreach (var item in list)
                {
                    value += item.Weights;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return value;
        }

        public static DialogContentItem GetRandomAnimation_Weights(List<DialogContentItem> list)
        {
            // This item is the result if no item claims the drawn value. It becomes the list's
            // first item, or stays a new empty item when the list is empty.
            DialogContentItem item = new DialogContentItem();
            try
            {
                if (list.Count() > 0)
                {
                    item = list[0];
                }

                int total = 0;

                //Caculate total weights
                foreach (DialogContentItem dialogContentItem in list)
                {
                    total += dialogContentItem.Weights;
                }

                int value = MathExtension.GetRandomValue(1, total);//1 ~ total

                //Choose item
                foreach (DialogContentItem dialogContentItem in list)
                {
                    value -= dialogContentItem.Weights;
                    // Each item claims a band of values the size of its weight. With weights 3 and
                    // 1 (total 4), values 1 to 3 pick the first and 4 picks the second. A
                    // zero-weight item is never picked by this loop.
                    if (value <= 0)
                    {
                        item = dialogContentItem;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return item;
        }

        /// <summary>
        /// Replaces both static lists and sets the timestamp. LoadRandomAnimationList catches its
        /// own errors, so a failed read still produces a list, possibly a partial one, and the
        /// reload clock restarts.
        /// </summary>
        public static void LoadCustomizeConfig()
        {
            try
            {
                RandomAnimationList_Stand = LoadRandomAnimationList(AnimationTag_CurrentPosture.Stand, false);
                RandomAnimationList_WalkAround = LoadRandomAnimationList(AnimationTag_CurrentPosture.WalkAround, false);
                CustomizeAnimationLastUpdate = DateTime.Now;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Each InsertRange(0, ...) prepends. The stand list therefore ends up ordered as unlocked
        /// achievement animations, then Random dialog entries, then Random_Stand entries, then the
        /// defaults. Matching customize animations are appended last. Order only affects the
        /// first-item fallback in GetRandomAnimation_Weights.
        /// </summary>
        private static List<DialogContentItem> LoadRandomAnimationList(AnimationTag_CurrentPosture listType, bool isSkipDateCheck)
        {
            List<DialogContentItem> _list = new List<DialogContentItem>();

            try
            {
                DialogContentPackage dialogContentPackage = JsonHelper.LoadDialogContentConfig();

                if (listType == AnimationTag_CurrentPosture.Stand)
                {
                    _list.InsertRange(0, DefaultRandomAnimationList_Stand);
                    if (dialogContentPackage.DialogContent_Dictionary.ContainsKey(EventType.Random_Stand))
                    {
                        _list.InsertRange(0, dialogContentPackage.DialogContent_Dictionary[EventType.Random_Stand]);
                    }
                    if (dialogContentPackage.DialogContent_Dictionary.ContainsKey(EventType.Random))
                    {
                        _list.InsertRange(0, dialogContentPackage.DialogContent_Dictionary[EventType.Random]);
                    }

                    _list.InsertRange(0, AchievementHelper.GetUnlockedAnimation(RandomAnimation_AchievementList, RandomAnimation_BadgeItemList));
                }
                else if (listType == AnimationTag_CurrentPosture.WalkAround)
                {
                    _list.InsertRange(0, DefaultRandomAnimationList_WalkAround);
                }
                else
                {
                    // An unknown posture gets no defaults, but the loop below still appends
                    // customize animations from Random packages.
                    Logger.log_error("Error : Wrong AnimationTag_CurrentPosture : " + listType.ToString(), LogType.ERROR_LOG, MethodInfo.GetCurrentMethod());
                }

                foreach (var item in JsonHelper.LoadCustomizeConfig())
                {
                    // Random packages apply to every posture, while Random_Stand packages apply
                    // only to Stand.
                    if (item.CustomizePackageEventType == EventType.Random ||
                        (item.CustomizePackageEventType == EventType.Random_Stand && listType == AnimationTag_CurrentPosture.Stand))
                    {
                        var nowTime = DateTime.Now;
                        bool isIncludeTime = false;
                        if (isSkipDateCheck)
                        {
                            isIncludeTime = true;
                        }
                        else
                        {
                            if (item.CustomizePackageTimeType == TimeType.SpecifiedDate)
                            {
                                // Both ends are inclusive, and the comparison uses the full date
                                // and time, not just the day.
                                if (nowTime >= item.StartTime && nowTime <= item.EndTime)
                                {
                                    isIncludeTime = true;
                                }
                            }
                            else if (item.CustomizePackageTimeType == TimeType.CycleDate)
                            {
                                // Only month and day count, because the window is moved into the
                                // current year, and both days are whole. StartTime 1 Dec 2020 and
                                // EndTime 31 Dec 2020 match all of 15 Dec and 31 Dec of any year.
                                // 29 Feb becomes 28 Feb in other years. A start after the end, such
                                // as 20 Dec to 5 Jan, runs over the year end.
                                var checkStartTime = new DateTime(nowTime.Year, item.StartTime.Month, Math.Min(item.StartTime.Day, DateTime.DaysInMonth(nowTime.Year, item.StartTime.Month)));
                                var checkEndTime = new DateTime(nowTime.Year, item.EndTime.Month, Math.Min(item.EndTime.Day, DateTime.DaysInMonth(nowTime.Year, item.EndTime.Month)));

                                if (checkStartTime <= checkEndTime
                                    ? nowTime.Date >= checkStartTime && nowTime.Date <= checkEndTime
                                    : nowTime.Date >= checkStartTime || nowTime.Date <= checkEndTime)
                                {
                                    isIncludeTime = true;
                                }
                            }
                            else
                            {
                                // Any other time type applies at all times.
                                isIncludeTime = true;
                            }
                        }

                        if (isIncludeTime)
                        {
                            foreach (var customizeAnimation in item.CustomizeAnimationList)
                            {
                                // A customize animation is added only when its file exists under
                                // AppInfo.BaseDir. A package that names missing files therefore
                                // adds nothing.
                                if (System.IO.File.Exists(AnimationGroup.GetAnimationPath(
                                    new AnimationGroup(AnimationLayer.Character, customizeAnimation.Action, 0),
                                    ImageType.dll, AppInfo.BaseDir, customizeAnimation.ActionPar)))
                                {
                                    _list.Add(new DialogContentItem(customizeAnimation));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            // On an exception the items gathered so far are returned.
            return _list;
        }
        #endregion
    }
}
