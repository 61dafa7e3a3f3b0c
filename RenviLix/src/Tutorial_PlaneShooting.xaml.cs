/*
 * Walks the player through a three-page tutorial for the plane shooting game and then hands
 * control to that game. The constructor keeps the game window it is given. The page buttons swap
 * which of three page panels is visible. Both the final Next button and the close button close
 * this window and then call StartGame, which either shows that game or sends it back to its
 * beginning state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenviLix
{
    /// <summary>
    /// Tutorial_PlaneShooting.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class Tutorial_PlaneShooting : Window
    {
        /// <summary>
        /// Game window received from the caller. StartGame reads it after this tutorial has closed,
        /// so it has to be set by the constructor.
        /// </summary>
        ShootingPlane ShootingPlane;
        public Tutorial_PlaneShooting(ShootingPlane _shootingPlane)
        {
            InitializeComponent();
            this.ShootingPlane = _shootingPlane;
        }

        /// <summary>
        /// Only one page panel is meant to be visible at a time. Each navigation handler collapses
        /// the current page and shows its neighbour, here moving from the first page to the second.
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
        /// The tutorial is closed before the game is started, so it is gone by the time the game
        /// window is shown or reset.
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
        /// A hidden game window is opened through its own ShootingPlaneShow method. A window that
        /// is already visible is not shown again; instead its gameStatus is set back to Begining.
        /// Any exception is logged rather than thrown back to the button handler.
        /// </summary>
        private void StartGame()
        {
            try
            {
                if (!this.ShootingPlane.IsVisible)
                {
                    this.ShootingPlane.ShootingPlaneShow();
                }
                else
                {
                    this.ShootingPlane.gameStatus = MiniGameWindow.GameStatus.Begining;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Lets the window be dragged while the left button is held down. An exception from
        /// DragMove is written to the error log instead of propagating.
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
