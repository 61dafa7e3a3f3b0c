/*
 * Provides a test window that toggles a milestone test flag shared through AchievementHelper and
 * loads achievement conditions from a .config file. The checkbox writes
 * AchievementHelper.isSQTest, asks the open achievement window, if there is one, to redraw badge
 * progress, and reloads the random animation configuration. Loading a file merges its items into
 * AchievementHelper.UserAchievementData by achievement name, replaces that list, and then
 * refreshes achievements and the animation configuration.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace RenviLix.TestTool
{
    /// <summary>
    /// Interaction logic for TestWindow_SQ.xaml
    /// </summary>
    public partial class TestWindow_SQ : Window
    {
        /// <summary>
        /// Function: Initialize TestWindow_SQ
        /// </summary>
        public TestWindow_SQ()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Function: To switch the milestone test mode
        /// </summary>
        private void CheckBox_CheckChanged(object sender, RoutedEventArgs e)
        {
            // Unchecked and indeterminate states both count as off, since only IsChecked == true
            // sets the flag.
            AchievementHelper.isSQTest = ((System.Windows.Controls.CheckBox)sender).IsChecked == true;

            // The null-conditional skips the badge redraw when no achievement window is open; the
            // flag is still set and the animation config still reloads.
            AchievementHelper.achievementWindow?.Update_BadgeProgress();
            RandomAnimationHelper.LoadCustomizeConfig();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Restores the checkbox from the shared flag, so the window shows the current mode
            // each time it loads.
            MileStone_CheckBox.IsChecked = AchievementHelper.isSQTest;
        }

        /// <summary>
        /// Function : To handle Button Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the button named LoadAchievementConfigBtn does anything; clicks from other
                // buttons routed here do nothing.
                if (((System.Windows.Controls.Button)sender).Name == "LoadAchievementConfigBtn")
                {
                    OpenFileDialog fileDialog = new OpenFileDialog();
                    fileDialog.FileName = "SQ_Achievement_Test.config";
                    fileDialog.DefaultExt = ".config";
                    fileDialog.Filter = "config (.config)|*.config"; // Filter files by extension

                    // Show open file dialog box
                    bool? result = fileDialog.ShowDialog();
                    if (result == true)
                    {
                        var itemList = JsonHelper.LoadUserAchievementData(fileDialog.FileName, false).UserAchievementItemList;

                        // A null list shows a message and returns before any refresh, so the
                        // current achievement data is left untouched.
                        if (itemList == null)
                        {
                            MessageBox.Show("Load the config file fail!");
                            return;
                        }
                        else
                        {
                            // The merged list follows the order of the app's own list. For
                            // example, app items A, B, C and file items B, D give A, a new B, C; D
                            // is dropped because only names already in the app list are kept.
                            var newConfigItemList = new List<AchievementItem>();
                            // Combine
                            foreach (var appAchievementItem in AchievementHelper.UserAchievementData.UserAchievementItemList)
                            {
                                if (itemList.Any(x => x.AchievementName == appAchievementItem.AchievementName))
                                {
                                    // With duplicate names in the file, the first match wins. The
                                    // merged item keeps the app's name, classifies and award but
                                    // takes the file's condition, and it starts locked and
                                    // unaccomplished.
                                    var userItem = itemList.FirstOrDefault(x => x.AchievementName == appAchievementItem.AchievementName);
                                    var combineItem = new AchievementItem(appAchievementItem.AchievementName, appAchievementItem.AchievementClassifies, userItem.AchievementCondition, appAchievementItem.AchievementAward)
                                    {
                                        IsUnlocked = false,
                                        Accomplished = false,
                                    };
                                    newConfigItemList.Add(combineItem);
                                }
                                else
                                {
                                    // Items not named in the file are kept as the same objects,
                                    // with their unlock state unchanged.
                                    newConfigItemList.Add(appAchievementItem);
                                }
                            }
                            AchievementHelper.UserAchievementData.UserAchievementItemList = newConfigItemList;

                        }

                        // 更新
                        AchievementHelper.RefreshAchievement();
                        RandomAnimationHelper.LoadCustomizeConfig();

                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the dialog, load or merge is only logged; the list is
                // replaced only if the merge loop finished.
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
    }
}
