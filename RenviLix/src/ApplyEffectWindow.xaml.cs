/*
 * Confirm tells the server through the socket client that the effect notice was read, then hides
 * the window rather than closing it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenviLix
{
    /// <summary>
    /// Interaction logic for ApplyEffectWindow.xaml
    /// </summary>
    public partial class ApplyEffectWindow : Window
    {
        public ApplyEffectWindow()
        {
            InitializeComponent();
        }

        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If sending throws, Hide is skipped and the window stays open with the error
                // logged.
                SocketClient.GetInstance().SendToServer(SocketClient.ACMSG_TYPE.ACMSG_CONFIRM_EFFECT_READ, "");
                Hide();
            }
            catch(Exception ex)
            {
                Logger.log_error("Error : " + ex.Message, 0, System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }
    }
}
