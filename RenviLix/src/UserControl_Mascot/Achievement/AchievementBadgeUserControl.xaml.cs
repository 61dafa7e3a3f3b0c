/*
 * Draws one achievement badge: a localized label, an icon image and a progress bar whose color
 * follows the progress value. Two dependency properties, BadgeLevel and ProcessBarValue, carry the
 * inputs. The Loaded handler reads both to set all three visuals, and the progress bar's
 * ValueChanged handler redraws only the icon and color. The value falls into three bands, off for
 * 0 or less and above 100, on for 1 to 99 and Complete for exactly 100, and these bands pick both
 * the icon file and the brush. The helpers log exceptions and fall back to defaults, and both
 * handlers also catch and log.
 */
using RenviLix.UserControl_Mascot.Achievement;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RenviLix.UserControl_Mascot.Achievement
{
    /// <summary>
    /// AchievementBadgeUserControl.xaml 的互動邏輯
    /// </summary>
    public partial class AchievementBadgeUserControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Function : Constructor
        /// </summary>
        public AchievementBadgeUserControl()
        {
            InitializeComponent();
        }

        #region Property
        /// <summary>
        /// Registered without a change callback, so setting BadgeLevel after load does not by
        /// itself redraw the label or icon; the default is Level_1.
        /// </summary>
        public static DependencyProperty BadgeLevelProperty =
        DependencyProperty.Register("BadgeLevel", typeof(AchievementBadgeLevel), typeof(AchievementBadgeUserControl), new UIPropertyMetadata(AchievementBadgeLevel.Level_1));
        /// <summary>
        /// Is AchievementBadgeUserControl BadgeLevel
        /// </summary>
        public AchievementBadgeLevel BadgeLevel
        {
            get { return (AchievementBadgeLevel)GetValue(BadgeLevelProperty); }
            set { SetValue(BadgeLevelProperty, value); }
        }

        /// <summary>
        /// ProcessBarValueProperty
        /// </summary>
        public static DependencyProperty ProcessBarValueProperty =
        DependencyProperty.Register("ProcessBarValue", typeof(int), typeof(AchievementBadgeUserControl), new UIPropertyMetadata(0));
        /// <summary>
        /// Is AchievementBadgeUserControl ProcessBarValue
        /// </summary>
        public int ProcessBarValue
        {
            get { return (int)GetValue(ProcessBarValueProperty); }
            set { SetValue(ProcessBarValueProperty, value); }
        }
        #endregion

        #region AchievementBadge_UI Event
        /// <summary>
        /// Function : To initial AchievementBadge_UI Control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AchievementBadge_UI_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The label is set only here, since it depends on the level and not on progress.
                TextBlock_Content.Text = GetContentText(this.BadgeLevel);
                BadgeIcon.Source = GetBadgeIcon(this.BadgeLevel, GetAchievementBadgeStatus(this.ProcessBarValue));
                Badge_ProgressBar.Foreground = GetProgressBarForeground(this.ProcessBarValue);
            }
            catch(Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Function : To handle the Badge_ProgressBar ValueChanged event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Badge_ProgressBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                // Reads the ProcessBarValue property rather than the event's new value, so the
                // icon and color follow whatever that property holds when the bar changes.
                BadgeIcon.Source = GetBadgeIcon(this.BadgeLevel, GetAchievementBadgeStatus(this.ProcessBarValue));
                Badge_ProgressBar.Foreground = GetProgressBarForeground(this.ProcessBarValue);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Function : To get Content Text
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        private string GetContentText(AchievementBadgeLevel level)
        {
            string returnValue = string.Empty;
            try
            {
                // For Level_1 the resource key is String_Achievement_Badge_Level_1.
                returnValue = MultiLanguageHelper.GetString(string.Format("String_Achievement_Badge_{0}", level.ToString()));
                if(returnValue == null)
                {
                    // A missing resource falls back to the enum name with underscores turned to
                    // spaces, so Level_1 becomes Level 1; if the lookup throws, the empty string
                    // is returned instead.
                    returnValue = level.ToString().Replace("_", " ");
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return returnValue;
        }

        /// <summary>
        /// Function : To get Badge Icon
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        private BitmapImage GetBadgeIcon(AchievementBadgeLevel level, AchievementBadgeStatus achievementBadgeStatus)
        {
            // Default icon path, used if building the path below throws.
            string imagePath = "pack://application:,,,/Resource/Achievement/Stats/Badge_Level_1_off.png";
            try
            {
                // Level_1 with status on gives Badge_Level_1_on.png; the file name is built from
                // both enum names, so it depends on their exact spelling.
                imagePath = string.Format("pack://application:,,,/Resource/Achievement/Stats/Badge_{0}_{1}.png", level.ToString(), achievementBadgeStatus.ToString());
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            // The load sits outside the try block, so a failure here reaches the calling handler,
            // which logs it.
            return ImageHelper.BitmapImage_IgnoreImageCache(imagePath);
        }

        /// <summary>
        /// Function : To get Badge Status
        /// </summary>
        /// <param name="processBarValue"></param>
        /// <returns></returns>
        private AchievementBadgeStatus GetAchievementBadgeStatus(int processBarValue)
        {
            var returnValue = AchievementBadgeStatus.off;
            try
            {
                // Worked bands: 50 gives on, 100 gives Complete, and 0, -5 or 120 stay off.
                if(processBarValue > 0 && processBarValue < 100)
                {
                    returnValue = AchievementBadgeStatus.on;
                }else if(processBarValue == 100)
                {
                    returnValue = AchievementBadgeStatus.Complete;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return returnValue;
        }

        /// <summary>
        /// Function : To get ProgressBar's Color
        /// </summary>
        /// <param name="processBarValue"></param>
        /// <returns></returns>
        private SolidColorBrush GetProgressBarForeground(int processBarValue)
        {
            // Green is the fallback for values outside 1 to 100, including the default 0, so a
            // badge with no progress and an over-range value look the same.
            var returnValue = new SolidColorBrush(Colors.Green);
            try
            {
                if (processBarValue > 0 && processBarValue < 100)
                {
                    // Values 1 to 99 use RGB (90, 180, 217), the same band as the on icon.
                    returnValue = new SolidColorBrush(Color.FromRgb(90, 180, 217));
                }
                else if (processBarValue == 100)
                {
                    // Exactly 100 uses RGB (242, 211, 30), the same band as the Complete icon.
                    returnValue = new SolidColorBrush(Color.FromRgb(242, 211, 30));
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return returnValue;
        }
    }
}
