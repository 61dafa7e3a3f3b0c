/*
 * Shows a three-page tutorial for the slot game and then opens that game. The page buttons
 * collapse one page panel and show another. Both the last Next button and the close button close
 * this tutorial and call StartGame, which shows the stored SlotGame window only if it is not
 * already visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenviLix
{
    /// <summary>
    /// Tutorial_SlotGame.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class Tutorial_SlotGame : Window
    {
        /// <summary>
        /// Slot game window passed in by the caller. It is kept so it can still be opened after
        /// this tutorial has closed.
        /// </summary>
        SlotGame SlotGame;
        MainWindowViewModel mainWindowViewModel;
        public Tutorial_SlotGame(SlotGame _slotgame)
        {
            InitializeComponent();
            this.SlotGame = _slotgame;
        }

        /// <summary>
        /// Each navigation handler hides the current page panel and reveals the adjacent one, here
        /// moving from the first page to the second.
        /// </summary>
        private void Next_Click(object sender, RoutedEventArgs e)
        {
            First_Page.Visibility = Visibility.Collapsed;
            Second_Page.Visibility = Visibility.Visible;
        }

        private void Second_Page_Next_Click(object sender, RoutedEventArgs e)
        {
            Second_Page.Visibility = Visibility.Collapsed;
            Third_Page.Visibility = Visibility.Visible;
        }

        private void Second_Page_Previous_Click(object sender, RoutedEventArgs e)
        {
            Second_Page.Visibility = Visibility.Collapsed;
            First_Page.Visibility = Visibility.Visible;
        }

        private void Third_Page_Previous_Click(object sender, RoutedEventArgs e)
        {
            Second_Page.Visibility = Visibility.Visible;
            Third_Page.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Closing comes first, so the tutorial window is gone before the slot game appears.
        /// </summary>
        private void Third_Page_Next_Click(object sender, RoutedEventArgs e)
        {
            Close();
            StartGame();
        }
        private void Close_Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
                StartGame();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        /// <summary>
        /// If the slot game window is already visible, nothing happens: no status is reset, unlike
        /// in the plane shooting tutorial. Exceptions from showing the game are logged.
        /// </summary>
        private void StartGame()
        {
            try
            {
                if (!this.SlotGame.IsVisible)
                {
                    this.SlotGame.SlotGameShow();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Left-button presses start a window drag. Failures are logged rather than thrown.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ChangedButton == MouseButton.Left)
                    this.DragMove();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
    }
}
