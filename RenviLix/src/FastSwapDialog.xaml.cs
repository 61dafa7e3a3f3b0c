/*
 * Provides a WPF popup picker for one slot (keys 1 to 4) of a FastSwapWindow: it lists pet actions
 * from the shared FastSwapHelper.displayPetActionList_Menu and lets the user assign one of them to
 * that slot. GetDefaultWindowPosition has to run first, because it stores Keynum and the
 * FastSwapWindow that later handlers use; it also picks a rectangle below or above the slot and
 * sets the pointer triangle. SetPosition then moves the window there and shows the slot's current
 * action name. Hovering a row previews that action through two debounce timers, and clicking a row
 * writes it into the config list at Keynum-1 and hides the dialog. Each handler logs and swallows
 * its own exceptions.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using RenviLix.UserControl_Mascot.Achievement;

namespace RenviLix
{
    /// <summary>
    /// Turns an AnimationTag_Action into its translated display text for bindings; a null or
    /// non-enum value fails the cast inside the try, is logged, and yields an empty string.
    /// </summary>
    public class FastSwapDialogActionTagConverter : IValueConverter
    {
        #region value converter
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var outValue = string.Empty;

            try
            {
                outValue = MultiLanguageHelper.AnimationTag_Action_TranslationConverter((AnimationTag_Action)value);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return outValue;
        }

        /// <summary>
        /// One-way converter: binding back to the source always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }

    /// <summary>
    /// Interaction logic for FastSwapDialog.xaml
    /// </summary>
    public partial class FastSwapDialog : Window
    {
        #region Parameter

        /// <summary>
        /// Cast from the main window's DataContext; its
        /// appConfig.FastSwapInfowindowData.DisplayPetActionList is the per-slot assignment list
        /// read and written here at index Keynum-1.
        /// </summary>
        public MainWindowViewModel mainWindowViewModel = null;

        public MainWindow mainWindow = null;

        /// <summary>
        /// Set once in the constructor and only used to take focus back when the dialog hides.
        /// </summary>
        public FastSwapWindow parentWindow;
        /// <summary>
        /// One-based slot number (1 to 4), so every list access subtracts one; if it is still 0
        /// when a handler runs, the index is -1 and the handler's catch logs the failure.
        /// </summary>
        public int Keynum;

        /// <summary>
        /// Set on each GetDefaultWindowPosition call and receives forwarded key presses, so keys
        /// fail (and are logged) if that call never happened.
        /// </summary>
        public FastSwapWindow fastSwapWindow;
        #endregion

        #region Control Parameter
        /// <summary>
        /// Both timers act only on their second tick, because the first tick just sets a flag, so
        /// an action needs about 900 ms of unbroken hover or absence.
        /// </summary>
        public DispatcherTimer hover_enter_timer = new DispatcherTimer();
        public DispatcherTimer hover_leave_timer = new DispatcherTimer();

        /// <summary>
        /// First-tick markers for the enter and leave timers, reset when a timer completes or is
        /// cancelled.
        /// </summary>
        public bool isMouseEnter = false;
        public bool isMouseLeave = false;

        /// <summary>
        /// Row button most recently entered; the enter timer reads its DataContext when it finally
        /// fires.
        /// </summary>
        public Button mouseEnterActionButton;
        #endregion

        #region Init 
        public FastSwapDialog(MainWindow main_window, FastSwapWindow fastSwapWindow)
        {
            try
            {
                this.InitializeComponent();

                mainWindow = main_window;
                mainWindowViewModel = (MainWindowViewModel)main_window.DataContext;

                parentWindow = fastSwapWindow;

                // Bindings in the XAML resolve against the dialog's own members.
                this.DataContext = this;

                // The list view shows the shared static menu list itself, so entries found by the
                // click and hover lookups are the same instances that get stored into the config
                // slot.
                FastSwapListView.ItemsSource = FastSwapHelper.displayPetActionList_Menu;

                hover_enter_timer.Interval = TimeSpan.FromMilliseconds(450);
                hover_enter_timer.Tick += HoverEnterTicker;

                hover_leave_timer.Interval = TimeSpan.FromMilliseconds(450);
                hover_leave_timer.Tick += HoverLeaveTicker;

                // Turning the input method off lets key presses reach Window_KeyDown as plain keys
                // while the picker has focus.
                InputMethod.SetIsInputMethodEnabled(this, false);
                InputMethod.SetPreferredImeState(this, InputMethodState.Off);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        #endregion
        /// <summary>
        /// Builds a below and an above candidate from the slot window's position and this dialog's
        /// Width and Height, and returns the first one DpiHelper accepts as on screen. If neither
        /// is accepted it returns the above rectangle and the flag ends at 2, which
        /// SetTrianglePosition has no case for, so the triangle keeps its previous state.
        /// </summary>
        public Rect GetDefaultWindowPosition(Window fastSwapWindow, int keynum, AppConfig appConfig)
        {
            int window_Position_Flag = 0;
            Keynum = keynum;
            this.fastSwapWindow = (FastSwapWindow)fastSwapWindow;

            Rect nextGuideWindowPosition = Rect.Empty;
            try
            {
                // The below rectangle starts 5 px above the slot window's bottom edge, overlapping
                // it, while the above rectangle ends 5 px above the slot window's top edge.
                int distanceYOffset = 5;

                var belowPosition = default(Rect);
                var abovePosition = default(Rect);

                // Horizontal offsets step 90 px per key, starting at -15: with Left 100, key 1
                // gives 85, key 2 gives 175, key 3 gives 265, key 4 gives 355. Any other key
                // leaves both rectangles at the default zero rectangle.
                switch (keynum)
                {
                    case 1:
                        belowPosition = new Rect(fastSwapWindow.Left - 15, fastSwapWindow.Top + fastSwapWindow.Height - distanceYOffset, Width, Height);
                        abovePosition = new Rect(fastSwapWindow.Left - 15, fastSwapWindow.Top - Height - distanceYOffset, Width, Height);
                        break;
                    case 2:
                        belowPosition = new Rect(fastSwapWindow.Left + 75, fastSwapWindow.Top + fastSwapWindow.Height - distanceYOffset, Width, Height);
                        abovePosition = new Rect(fastSwapWindow.Left + 75, fastSwapWindow.Top - Height - distanceYOffset, Width, Height);
                        break;
                    case 3:
                        belowPosition = new Rect(fastSwapWindow.Left + 165, fastSwapWindow.Top + fastSwapWindow.Height - distanceYOffset, Width, Height);
                        abovePosition = new Rect(fastSwapWindow.Left + 165, fastSwapWindow.Top - Height - distanceYOffset, Width, Height);
                        break;
                    case 4:
                        belowPosition = new Rect(fastSwapWindow.Left + 255, fastSwapWindow.Top + fastSwapWindow.Height - distanceYOffset, Width, Height);
                        abovePosition = new Rect(fastSwapWindow.Left + 255, fastSwapWindow.Top - Height - distanceYOffset, Width, Height);
                        break;
                }


                List<Rect> source = new List<Rect>();

                source.Add(belowPosition);
                source.Add(abovePosition);

                // The flag counts rejected candidates: 0 means below fits, 1 means only above
                // fits, 2 means neither fits.
                foreach (Rect guideWindowPosition in source)
                {
                    if (DpiHelper.IsOnUpDownScreen(guideWindowPosition, true, appConfig.mDpiScale))
                    {
                        nextGuideWindowPosition = guideWindowPosition;
                        break;
                    }
                    else
                    {
                        nextGuideWindowPosition = guideWindowPosition;
                        window_Position_Flag++;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            // Runs even after a caught exception, using whatever flag value had been reached.
            SetTrianglePosition(window_Position_Flag);

            return nextGuideWindowPosition;
        }

        /// <summary>
        /// Direction 0 shows the upward triangle on top and shifts the content down 6 px; direction
        /// 1 shows the downward triangle and leaves a 6 px bottom margin for it. Any other value
        /// changes nothing.
        /// </summary>
        public void SetTrianglePosition(int direction)
        {
            try
            {
                switch (direction)
                {
                    case 0:
                        //[↓]
                        UpTriangle.Visibility = Visibility.Visible;

                        DownTriangle.Visibility = Visibility.Hidden;
                        LeftTriangle.Visibility = Visibility.Hidden;

                        GridBackground.Margin = new Thickness(0, 6, 0, 0);
                        GridBorder.Margin = new Thickness(0, 6, 0, 0);

                        GrayShadow.Margin = new Thickness(0, 170, 0, 0);
                        break;
                    case 1:
                        //[↑]
                        DownTriangle.Visibility = Visibility.Visible;

                        UpTriangle.Visibility = Visibility.Hidden;
                        LeftTriangle.Visibility = Visibility.Hidden;

                        GridBackground.Margin = new Thickness(0, 0, 0, 6);
                        GridBorder.Margin = new Thickness(0, 0, 0, 6);

                        GrayShadow.Margin = new Thickness(0, 170, 0, 8);
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        public void SetPosition(Rect rect)
        {
            try
            {
                // An empty rectangle leaves the window where it was.
                if (rect != Rect.Empty)
                {
                    this.Top = rect.Top;
                    this.Left = rect.Left;
                }

                // Updates the label only when the slot has an action name; otherwise the text left
                // from an earlier slot stays.
                if (!string.IsNullOrEmpty(mainWindowViewModel.appConfig.FastSwapInfowindowData.DisplayPetActionList[Keynum-1].action_name))
                {
                    FastSwapActionTag.Text = MultiLanguageHelper.AnimationTag_Action_TranslationConverter(mainWindowViewModel.appConfig.FastSwapInfowindowData.DisplayPetActionList[Keynum - 1].action);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Clicking outside deactivates the dialog and closes it; the resulting visibility change
        /// hands focus back to the parent.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            try
            {
                this.Hide();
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
                // Forwards keys so the slot window's key handling keeps working while the picker
                // has focus.
                fastSwapWindow.KeyDownAction(e.Key);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// A click inside the bottom 18 px band first scrolls one line, so a partly hidden last row
        /// is brought into view instead of chosen. Assignment then happens only if the pointer is
        /// above that band or the list can scroll no further.
        /// </summary>
        private void ChooseAction_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button clicked_button = sender as Button;
                DisplayPetAction displayPetAction = (DisplayPetAction)clicked_button.DataContext;

                if (DpiHelper.MousePosition(MainWindowViewModel.currentScreen.mDpiScale).Y > Top + this.Height - 18)
                {
                    for (int i = 0; i < 1; i++)
                    {
                        Hover_Scroll.LineDown();
                    }
                }

                if (DpiHelper.MousePosition(MainWindowViewModel.currentScreen.mDpiScale).Y < Top + this.Height - 18 || Hover_Scroll.VerticalOffset == Hover_Scroll.ScrollableHeight)
                {
                    // The clicked row's action is looked up again in the menu list, so the stored
                    // entry is the menu instance with that action, not necessarily the button's
                    // own DataContext object.
                    if (FastSwapHelper.displayPetActionList_Menu.Any(x => x.action == displayPetAction.action))
                    {
                        var displayPetActionAssign = FastSwapHelper.displayPetActionList_Menu.FirstOrDefault(x => x.action == displayPetAction.action);
                        // The slot is replaced in the config before the view model and the slot
                        // window are told about the change, and the dialog hides once the label is
                        // updated.
                        mainWindowViewModel.appConfig.FastSwapInfowindowData.DisplayPetActionList[Keynum-1] = displayPetActionAssign;

                        mainWindowViewModel.ContextMenuAction(displayPetActionAssign.action, 2);

                        mainWindow.fastSwapWindow.FastSwapKeySetting(Keynum - 1);

                        mainWindow.fastSwapWindow.previousKeynum = -1;

                        FastSwapActionTag.Text = MultiLanguageHelper.AnimationTag_Action_TranslationConverter(displayPetAction.action);

                        Hide();
                    }
                }

            }
            catch(Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Scrolls two lines when the pointer is within the bottom 14 px of the window, and does
        /// nothing otherwise.
        /// </summary>
        private void ScrollViewer_Up()
        {
            try
            {
                if (DpiHelper.MousePosition(MainWindowViewModel.currentScreen.mDpiScale).Y > Top + this.Height - 14)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        Hover_Scroll.LineDown();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        #region Mouse Hover Image 
        /// <summary>
        /// The first tick only arms the flag; the second shows the preview and stops the timer. Any
        /// tick also cancels a pending revert whose leave timer has already ticked once, so moving
        /// straight from one row to the next does not snap back to the saved action.
        /// </summary>
        private void HoverEnterTicker(object sender, EventArgs e)
        {
            try
            {
                if (!isMouseEnter)
                {
                    isMouseEnter = true;
                }
                else
                {
                    isMouseEnter = false;
                    MouseEnterChangeAnimation();
                    hover_enter_timer.Stop();
                }

                if (isMouseLeave)
                {
                    isMouseLeave = false;
                    hover_leave_timer.Stop();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// After two ticks with no cancelling enter tick, the slot reverts to its configured
        /// action.
        /// </summary>
        private void HoverLeaveTicker(object sender, EventArgs e)
        {
            try
            {
                if (!isMouseLeave)
                {
                    isMouseLeave = true;
                }
                else
                {
                    isMouseLeave = false;
                    MouseLeaveChangeAnimation();
                    hover_leave_timer.Stop();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// No preview is shown while the pointer is in the bottom 16 px, where the partly hidden
        /// row sits. Otherwise the hovered action is mapped to its menu entry and previewed in the
        /// slot with mode 2.
        /// </summary>
        private void MouseEnterChangeAnimation()
        {
            try
            {
                if(DpiHelper.MousePosition(MainWindowViewModel.currentScreen.mDpiScale).Y < Top + this.Height - 16)
                {
                    DisplayPetAction displayPetAction = (DisplayPetAction)mouseEnterActionButton.DataContext;

                    if (FastSwapHelper.displayPetActionList_Menu.Any(x => x.action == displayPetAction.action))
                    {
                        var displayPetActionAssign = FastSwapHelper.displayPetActionList_Menu.FirstOrDefault(x => x.action == displayPetAction.action);

                        mainWindow.fastSwapWindow.FastSwapVisibleChange(displayPetActionAssign, Keynum - 1, 2);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Reverts only while the dialog is active, so nothing is reverted after the dialog has
        /// been deactivated and hidden.
        /// </summary>
        private void MouseLeaveChangeAnimation()
        {
            try
            {
                if (IsActive)
                {
                    mainWindow.fastSwapWindow.FastSwapVisibleChange(mainWindowViewModel.appConfig.FastSwapInfowindowData.DisplayPetActionList[Keynum - 1], Keynum - 1, 0);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void MouseEnterAction(object sender, MouseEventArgs e)
        {
            try
            {
                // A sender that is not a Button leaves the field null, and the later preview then
                // fails inside its catch.
                mouseEnterActionButton = sender as Button;
                hover_enter_timer.Start();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void MouseLeaveAction(object sender, MouseEventArgs e)
        {
            try
            {
                // Leaving a button cancels its pending preview, and the debounce starts over on
                // the next button, before the revert timer starts.
                hover_enter_timer.Stop();
                isMouseEnter = false;
                hover_leave_timer.Start();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Collects unlocked animations across every achievement tag and every badge level, and
        /// adds each action not yet in the menu. Each new entry is inserted at index 0, so newly
        /// unlocked A then B end up with B listed first. Actions already present are skipped, so
        /// repeated calls add no duplicates.
        /// </summary>
        public void Update_displayPetActionList()
        {
            try
            {
                var all_animation = AchievementHelper.GetUnlockedAnimation(Enum.GetValues(typeof(Achievement_Tag)).Cast<Achievement_Tag>().ToList()
                                                                           , Enum.GetValues(typeof(AchievementBadgeLevel)).Cast<AchievementBadgeLevel>().ToList());

                foreach (var animation in all_animation)
                {
                    if (!FastSwapHelper.displayPetActionList_Menu.Any(x => x.action == animation.Action))
                    {
                        FastSwapHelper.displayPetActionList_Menu.Insert(0, new DisplayPetAction(animation.Action, 0));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Only the hide transition matters: focus returns to the slot window so its keys
                // work again.
                if ((bool)e.NewValue == false)
                {
                    parentWindow.Focus();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
    }
}
