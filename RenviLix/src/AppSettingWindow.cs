using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;

namespace RenviLix
{
    /// <summary>Shows the current settings as they are saved in Config.json.</summary>
    public class AppSettingWindow : Window
    {
        public AppSettingWindow()
        {
            Title = "Settings";
            Width = 400;
            Height = 500;
            TextBox textBox = new TextBox { IsReadOnly = true, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            Content = textBox;
            // Serialised again on every activation, so the text shows changes made while the
            // window was hidden or in the background.
            Activated += (s, e) => textBox.Text = JsonConvert.SerializeObject(MainWindowViewModel.MainWindowViewModelHelper.appConfig, Formatting.Indented);
        }
    }
}
