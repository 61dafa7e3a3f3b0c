/*
 * Shows the user's achievements and badge progress, using the main window's view model as its
 * source of animation data. Clicking an achievement that is accomplished but still locked plays
 * two one-shot shatter overlays. When the small overlay ends, the item is marked unlocked and
 * saved, the total is recounted, and the award preview animation starts. Award previews show a
 * static first frame when they become visible and play on hover once unlocked. Badge levels are
 * computed in order, and each later level is computed only once the level before it reaches 100.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

using System.Windows.Threading;
using RenviLix.UserControl_Mascot.Achievement;
using System.ComponentModel;

namespace RenviLix
{
    /// <summary>
    /// AchievementWindow.xaml 的互動邏輯
    /// </summary>
    public partial class AchievementWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Taken from the main window's DataContext in the constructor; its AnimationLibraryHandler
        /// supplies every animation this window plays, so InitAnimation and GetAnimation depend on
        /// it being set first.
        /// </summary>
        MainWindowViewModel _mainWindowViewModel;

        /// <summary>
        /// Backing field for AchievementTotalUnlock; only Update_AchievementTotalUnlock recomputes
        /// it, through the property setter so bindings are notified.
        /// </summary>
        private int _AchievementTotalUnlock;

        /// <summary>
        /// Shatter animation data cached by GetAnimation on first request and reused for every
        /// later unlock click, so the library is asked once per kind while this window lives.
        /// </summary>
        private Animation_CombinedData Animation_CombinedData_Shattered_Animation_Big, Animation_CombinedData_Shattered_Animation_Small;

        public AchievementWindow(Window mainwindow)
        {
            // The window is its own DataContext, so XAML bindings such as the unlock total read
            // this class's properties, while achievement rows get their own AchievementItem
            // contexts.
            this.DataContext = this;
            InitializeComponent();

            // A hard cast outside any try block: if the main window's DataContext is not a
            // MainWindowViewModel, construction throws instead of logging.
            _mainWindowViewModel = (MainWindowViewModel)mainwindow.DataContext;
            // Initial count and badge state are filled in at construction; later updates come from
            // AnimationEnd and from selecting the stats tab.
            Update_AchievementTotalUnlock();

            Update_BadgeProgress();
        }
        #region -----UI notify Event-----
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when something has subscribed; callers pass the property
        /// name explicitly.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public int AchievementTotalUnlock
        {
            get
            {
                return _AchievementTotalUnlock;
            }

            set
            {
                _AchievementTotalUnlock = value;
                // Notifies on every set, even when the count has not changed.
                NotifyPropertyChanged("AchievementTotalUnlock");
            }
        }
        #endregion -----UI notify Event-----
        #region -----UI EventHandler-----
        /// <summary>
        /// Lets the borderless window be dragged with the left button; DragMove throws if the
        /// button is no longer down, which lands in the catch and is only logged.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    DragMove();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Shared by the close button and each achievement row's "Root" button, told apart by Name;
        /// Hide keeps this instance usable, so ShowAndSwitchToItem can show it again.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button button = sender as Button;
                if (button.Name.Equals("BTN_Close"))
                {
                    this.Hide();
                }
                else if (button.Name.Equals("Root"))
                {
                    AchievementItem achievementItem = (AchievementItem)button.DataContext;
                    // Only items that are accomplished but not yet unlocked start the unlock
                    // sequence; IsUnlocked itself is set later in AnimationEnd, not here.
                    if (achievementItem.Accomplished == true && achievementItem.IsUnlocked == false)
                    {
                        // The big overlay is 508 by 105 with a -2 margin and spans 3 columns of
                        // the row's content grid, so it covers the whole row rather than one cell.
                        Size ImageSize = new Size(508, 105);
                        Thickness MarginSize = new Thickness(-2);
                        var animationUserControl = GetAnimationUserControl(ImageSize, GetAnimation(AnimationTag_Action.Shattered_Animation_Big), MarginSize);
                        // Overlays are named after their animation tag because AnimationEnd
                        // recognizes the small overlay by comparing Name to this string.
                        animationUserControl.Name = AnimationTag_Action.Shattered_Animation_Big.ToString();
                        animationUserControl.isAutoStart = false;
                        // Hit testing is off so the overlays never take clicks meant for the row
                        // button beneath them.
                        animationUserControl.IsHitTestVisible = false;
                        animationUserControl.SetValue(Grid.ColumnSpanProperty, 3);
                        Grid AchievementContent_Grid = (Grid)button.FindName("AchievementContent_Grid");
                        AchievementContent_Grid.Children.Add(animationUserControl);

                        // The small 84 by 105 overlay goes over the unlock icon grid; its end, not
                        // the big one's, triggers the unlock bookkeeping.
                        Size ImageSize2 = new Size(84, 105);
                        Thickness MarginSize2 = new Thickness(-2);
                        var animationUserControl2 = GetAnimationUserControl(ImageSize2, GetAnimation(AnimationTag_Action.Shattered_Animation_Small), MarginSize2);
                        animationUserControl2.Name = AnimationTag_Action.Shattered_Animation_Small.ToString();
                        animationUserControl2.isAutoStart = false;
                        animationUserControl2.IsHitTestVisible = false;
                        Grid grdIcon = (Grid)button.FindName("UnlockIcon_Grid");
                        grdIcon.Children.Add(animationUserControl2);
                        animationUserControl2.Start();
                        animationUserControl.Start();

                        RandomAnimationHelper.LoadCustomizeConfig();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// When an award preview becomes visible, it shows a static png at 60 by 60, but only while
        /// AnimationData is still null, so an animation already loaded by InitAnimation is left in
        /// place.
        /// </summary>
        private void AnimationUserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if ((bool)e.NewValue)
                {
                    AnimationUserControl animationUserControl = sender as AnimationUserControl;
                    AchievementItem achievementItem = (AchievementItem)animationUserControl.DataContext;
                    // Animation previews need a known tag, because the png path is built from the
                    // tag's name; an unknown tag shows nothing here.
                    if (achievementItem.AchievementAward.PreviewType == AchievementAwardPreviewType.Animation && animationUserControl.AnimationTag != AnimationTag_Action.unknown)
                    {
                        string ResourcePath = $"pack://application:,,,/Resource/Achievement/PreviewIcon_Aniamtion/{animationUserControl.AnimationTag.ToString()}.png";
                        if (animationUserControl.AnimationData == null)
                        {
                            animationUserControl.Width = 60;
                            animationUserControl.Height = 60;
                            animationUserControl.ShowFirstFrame(ImageHelper.OpenBitmapImage(ResourcePath));
                        }
                    }
                    else if (achievementItem.AchievementAward.PreviewType == AchievementAwardPreviewType.Image)
                    {
                        string ResourcePath = "";
                        // The Award's runtime type must be exactly string to be used as the image
                        // path; for example, any non-string Award falls back to a png named after
                        // AchievementName.
                        if (achievementItem.AchievementAward.Award != null && achievementItem.AchievementAward.Award.GetType() == typeof(string))
                            ResourcePath = (string)achievementItem.AchievementAward.Award;
                        else
                            ResourcePath = $"pack://application:,,,/Resource/Achievement/PreviewIcon_Image/{achievementItem.AchievementName.ToString()}.png";
                        if (animationUserControl.AnimationData == null)
                        {
                            animationUserControl.Width = 60;
                            animationUserControl.Height = 60;
                            animationUserControl.ShowFirstFrame(ImageHelper.OpenBitmapImage(ResourcePath));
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
        /// Handles both MouseEnter and MouseLeave, told apart by the routed event's name; only
        /// unlocked, accomplished items with an animation preview react.
        /// </summary>
        private void Root_MouseEnter_Leave(object sender, MouseEventArgs e)
        {
            try
            {
                Button button = sender as Button;
                // With `as`, a non-AchievementItem context gives null, and the dereference on the
                // next line throws into the catch.
                AchievementItem achievementItem = button.DataContext as AchievementItem;
                if (achievementItem.IsUnlocked && achievementItem.Accomplished && achievementItem.AchievementAward.PreviewType == AchievementAwardPreviewType.Animation)
                {
                    AnimationUserControl animationUserControl = button.FindName("AchievementAward_UI") as AnimationUserControl;
                    if (e.RoutedEvent.Name.Equals("MouseEnter"))
                    {
                        if (animationUserControl.AnimationTag != AnimationTag_Action.unknown)
                        {
                            // Animation frames are loaded lazily on the first hover; later hovers
                            // reuse the loaded data and just restart playback.
                            if (animationUserControl.AnimationData == null)
                            {
                                InitAnimation(animationUserControl);
                            }
                            animationUserControl.Start();
                        }
                    }
                    else if (e.RoutedEvent.Name.Equals("MouseLeave"))
                    {
                        animationUserControl.Stop();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Subscribed to every shatter overlay by GetAnimationUserControl, so it runs for both the
        /// big and the small overlay, but only the small one carries the unlock work.
        /// </summary>
        private void AnimationEnd(object sender, EventArgs e)
        {
            AnimationUserControl animationUserControl = (AnimationUserControl)sender;
            try
            {
                if (animationUserControl.Name == AnimationTag_Action.Shattered_Animation_Small.ToString())
                {
                    AchievementItem achievementItem = (AchievementItem)animationUserControl.DataContext;
                    // This check keeps the milestone update, save and recount from running twice
                    // for an item that is already unlocked.
                    if (achievementItem.IsUnlocked == false)
                    {
                        achievementItem.IsUnlocked = true;
                        // Runs after the flag is set and before the save, so the milestone
                        // comparison sees the new unlock and the saved data includes it.
                        AchievementHelper.CompareMilstone();
                        //鎖定解鎖要存檔
                        JsonHelper.SaveUserAchievementData(AchievementHelper.UserAchievementData);

                        //-----要更新總成就-----
                        Update_AchievementTotalUnlock();
                    }
                    // Walks up from the overlay to each enclosing Button and starts its award
                    // preview, so the reward animates as soon as the unlock finishes.
                    var buttons = CommonUIHelper.FindAllParent<Button>(animationUserControl);
                    foreach (var item in buttons)
                    {
                        AnimationUserControl animationUserControl2 = ((Button)item).FindName("AchievementAward_UI") as AnimationUserControl;
                        if (animationUserControl2.AnimationTag != AnimationTag_Action.unknown)
                        {
                            // Unlike the hover path, this loads the animation data again whether
                            // or not some is already present.
                            InitAnimation(animationUserControl2);
                            animationUserControl2.Start();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            finally
            {
                // Every overlay, big or small, is disposed when its one-shot play ends, even if
                // the unlock work above throws.
                animationUserControl.Dispose();
            }
        }

        /// <summary>
        /// Recomputes badges whenever the stats tab is selected. SelectionChanged also bubbles up
        /// from list selectors inside the tabs; their added items are not TabItems, so that cast
        /// throws into the catch, as does an empty AddedItems.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                TabItem tabItem = (TabItem)e.AddedItems[0];
                if (tabItem.Name == "Stats_TabItem")
                {
                    Update_BadgeProgress();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        #endregion -----UI EventHandler-----

        #region -----Private Function-----
        /// <summary>
        /// Builds a Character-layer animation group for the control's tag and fetches the combined
        /// frames from the main view model's library. The control is sized to 60 by 60 and shows
        /// its first frame with no bitmap argument, unlike the static png path.
        /// </summary>
        private void InitAnimation(AnimationUserControl animationUserControl)
        {
            try
            {
                var eventParameter = new EventParameter()
                {
                    AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, animationUserControl.AnimationTag, 0)
                };
                var animation_CombinedData = new Animation_CombinedData(eventParameter);
                animationUserControl.AnimationData = _mainWindowViewModel.AnimationLibraryHandler.GetAnimation_Combined(animation_CombinedData);
                animationUserControl.Width = 60;
                animationUserControl.Height = 60;
                animationUserControl.ShowFirstFrame(null);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Builds a top-left aligned, play-once overlay wired to AnimationEnd; if setup throws, it
        /// returns null, and the caller's next member access fails into Button_Click's catch.
        /// </summary>
        private AnimationUserControl GetAnimationUserControl(Size size, Animation_CombinedData animation_CombinedData, Thickness margin)
        {
            AnimationUserControl animationUserControl = new AnimationUserControl();
            try
            {
                animationUserControl.AnimationData = animation_CombinedData;
                animationUserControl.PlayType = AnimationUserControl.AnimationPlayType.OneTime;
                animationUserControl.Width = size.Width;
                animationUserControl.Height = size.Height;
                animationUserControl.VerticalAlignment = VerticalAlignment.Top;
                animationUserControl.HorizontalAlignment = HorizontalAlignment.Left;
                animationUserControl.Margin = margin;
                
                animationUserControl.AnimationEndEventHandler += AnimationEnd;
                
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
                animationUserControl = null;
            }
            return animationUserControl;
        }

        /// <summary>
        /// Returns the cached combined data for the two shatter tags, loading it on first use. Any
        /// other tag, or a library call that throws, yields a fresh empty Animation_CombinedData.
        /// After a failure the cache stays null, so the next call tries the library again.
        /// </summary>
        private Animation_CombinedData GetAnimation(AnimationTag_Action animationTag)
        {
            Animation_CombinedData animation_CombinedData = new Animation_CombinedData();
            try
            {
                switch (animationTag)
                {
                    case AnimationTag_Action.Shattered_Animation_Big:
                        if (Animation_CombinedData_Shattered_Animation_Big == null)
                        {
                            var eventParameter = new EventParameter()
                            {
                                AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, animationTag, 0)
                            };
                            Animation_CombinedData_Shattered_Animation_Big = _mainWindowViewModel.AnimationLibraryHandler.GetAnimation_Combined(new Animation_CombinedData(eventParameter));
                        }
                        animation_CombinedData = Animation_CombinedData_Shattered_Animation_Big;
                        break;
                    case AnimationTag_Action.Shattered_Animation_Small:
                        if (Animation_CombinedData_Shattered_Animation_Small == null)
                        {
                            var eventParameter = new EventParameter()
                            {
                                AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, animationTag, 0)
                            };
                            Animation_CombinedData_Shattered_Animation_Small = _mainWindowViewModel.AnimationLibraryHandler.GetAnimation_Combined(new Animation_CombinedData(eventParameter));
                        }
                        animation_CombinedData = Animation_CombinedData_Shattered_Animation_Small;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return animation_CombinedData;
        }

        /// <summary>
        /// Counts items whose IsUnlocked is true in the shared user data; for example, 3 unlocked
        /// out of 10 sets the total to 3 and refreshes its binding.
        /// </summary>
        private void Update_AchievementTotalUnlock()
        {
            try
            {
                int unlockCount = 0;
                foreach (var item in AchievementHelper.UserAchievementData.UserAchievementItemList)
                {
                    if (item.IsUnlocked)
                        unlockCount += 1;
                }
                AchievementTotalUnlock = unlockCount;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Badge levels are evaluated as a chain: CalBadgePoint is given the Badge1, Badge2 or
        /// Badge3 element along with that level's days, unlock-count and point targets. A level is
        /// evaluated only when the previous one returned exactly 100; for example, level 1 at 60
        /// leaves levels 2 and 3 untouched. The chain also stops at the first level missing from
        /// the badge list.
        /// </summary>
        public void Update_BadgeProgress()
        {
            try
            {
                AchievementBadgeItem achievement_badge_item_1 = AchievementDataList.AchievementBadgeItemList.FirstOrDefault(x => x.BadgeLevel == AchievementBadgeLevel.Level_1);
                if (achievement_badge_item_1 != null)
                {
                    int badge1_progress = AchievementHelper.CalBadgePoint(Badge1, achievement_badge_item_1.Opendays_Target, achievement_badge_item_1.UnlockCount_Target, achievement_badge_item_1.Point_Target);

                    if (badge1_progress == 100)
                    {
                        var achievement_badge_item_2 = AchievementDataList.AchievementBadgeItemList.FirstOrDefault(x => x.BadgeLevel == AchievementBadgeLevel.Level_2);
                        if (achievement_badge_item_2 != null)
                        {
                            int badge2_progress = AchievementHelper.CalBadgePoint(Badge2, achievement_badge_item_2.Opendays_Target, achievement_badge_item_2.UnlockCount_Target, achievement_badge_item_2.Point_Target);

                            if (badge2_progress == 100)
                            {
                                var achievement_badge_item_3 = AchievementDataList.AchievementBadgeItemList.FirstOrDefault(x => x.BadgeLevel == AchievementBadgeLevel.Level_3);
                                if (achievement_badge_item_3 != null)
                                {
                                    int badge3_progress = AchievementHelper.CalBadgePoint(Badge3, achievement_badge_item_3.Opendays_Target, achievement_badge_item_3.UnlockCount_Target, achievement_badge_item_3.Point_Target);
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
        }
        #endregion ----Private Function-----

        #region -----Public Function-----
        /// <summary>
        /// "Milestone" selects the first tab, and any other non-empty value selects the second tab
        /// and scrolls to the achievement whose name string equals it. Null or empty just shows the
        /// window on its current tab.
        /// </summary>
        public void ShowAndSwitchToItem(string parameters)
        {
            try
            {
                if (!string.IsNullOrEmpty(parameters))
                {
                    if (parameters == "Milestone")
                    {
                        Window_Tab.SelectedIndex = 0;
                    }
                    else
                    {
                        Window_Tab.SelectedIndex = 1;
                    }
                }
                // The tab is chosen before Show, and scrolling happens only after Show, so that
                // item containers have a chance to exist.
                Show();
                if (!string.IsNullOrEmpty(parameters))
                {
                    if (parameters != "Milestone")
                    {
                        AchievementItem item = AchievementHelper.UserAchievementData.UserAchievementItemList.FirstOrDefault(x => x.AchievementName.ToString() == parameters);
                        // If no achievement matches, item is null and its index is not a valid
                        // position.
                        int itemindex = UserAchievementListView.Items.IndexOf(item);
                        // The pattern test fails when no container is returned, for example for an
                        // unmatched or not yet generated item, and the scroll is then skipped.
                        if (UserAchievementListView.ItemContainerGenerator.ContainerFromIndex(itemindex) is FrameworkElement itemframe)
                        {
                            itemframe.BringIntoView();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        #endregion -----Public Function-----

    }
}
