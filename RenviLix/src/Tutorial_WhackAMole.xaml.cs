/*
 * A three-step tutorial window that shows one page at a time by swapping the Visibility of
 * First_Page, Second_Page and Third_Page from the Next and Previous handlers. Finishing on the
 * third page and pressing the close button follow the same sequence: hide the window, raise
 * StartButtonClick for whoever subscribed, then close it in a finally block, so the window closes
 * even when a subscriber throws and the exception is only logged. Holding the left mouse button on
 * the window drags it.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace RenviLix
{
    /// <summary>
    /// Tutorial_WhackAMole.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class Tutorial_WhackAMole : Window
    {
        /// <summary>
        /// Raised with EventArgs.Empty when the tutorial is finished or dismissed; if no handler is
        /// attached it is null and the null-conditional call skips it.
        /// </summary>
        public EventHandler StartButtonClick;
        public Tutorial_WhackAMole()
        {
            InitializeComponent();
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            First_Page.Visibility = Visibility.Hidden;
            Second_Page.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Each page handler hides the current page before or after showing its neighbour, so
        /// exactly one of the three pages stays visible.
        /// </summary>
        private void Second_Page_Next_Click(object sender, RoutedEventArgs e)
        {
            Second_Page.Visibility = Visibility.Hidden;
            Third_Page.Visibility = Visibility.Visible;
        }

        private void Second_Page_Previous_Click(object sender, RoutedEventArgs e)
        {
            Second_Page.Visibility = Visibility.Hidden;
            First_Page.Visibility = Visibility.Visible;
        }

        private void Third_Page_Previous_Click(object sender, RoutedEventArgs e)
        {
            Second_Page.Visibility = Visibility.Visible;
            Third_Page.Visibility = Visibility.Hidden;
        }

        private void Third_Page_Next_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hiding first takes the tutorial off screen before the subscriber's handler runs.
                Hide();

                StartButtonClick?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            finally
            {
                Close();
            }
        }

        /// <summary>
        /// Closing early runs the same hide, raise and close sequence as finishing, so subscribers
        /// cannot tell the two apart.
        /// </summary>
        private void Close_Button_Click( object sender, RoutedEventArgs e)
        {
            try
            {
                Hide();

                StartButtonClick?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            finally
            {
                Close();
            }
        }

        /// <summary>
        /// 윈도우 강제이동
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove needs the left button held down, so presses of other buttons are
                // ignored.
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
    }
}
