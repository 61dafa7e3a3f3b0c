/*
 * A dialog for a failed update whose two buttons both hide the window rather than close it, so the
 * same instance remains and can be shown again; any error while handling a click is logged instead
 * of thrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenviLix
{
    /// <summary>
    /// UpdateFailDialog.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UpdateFailDialog : Window
    {
        public UpdateFailDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Button 클릭 이벤트
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A sender that is not a Button yields null here, and the resulting exception is
                // caught and logged.
                Button button = sender as Button;

                // Buttons are told apart by their XAML Name, and a button with any other name does
                // nothing.
                if (button.Name == "Retry_BTN")
                {
                    Hide();
                }

                else if (button.Name == "Cancel_BTN")
                {
                    Hide();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
    }
}
