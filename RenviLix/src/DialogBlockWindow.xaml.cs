using System.Windows;

namespace RenviLix
{
    /// <summary>
    /// The speech bubble next to the mascot. Its 250 x 100 layout is drawn at the mascot's scale
    /// relative to the default scale.
    /// </summary>
    public partial class DialogBlockWindow : Window
    {
        /// <summary>
        /// False while the scale slider is shown; the bubble is then dropped.
        /// </summary>
        public bool canShow = true;

        public DialogBlockWindow(double scale)
        {
            InitializeComponent();
            UpdateScale(scale);
        }

        public void UpdateScale(double scale)
        {
            Width = 250 * scale / AppInfo.DefaultScale;
            Height = 100 * scale / AppInfo.DefaultScale;
        }

        /// <summary>
        /// Shows the line with its text setting; null leaves the bubble as it is.
        /// </summary>
        public void UpdateText(ContentItem contentItem)
        {
            if (contentItem == null)
                return;
            DialogText.Text = contentItem.Content;
            DialogContentTextSetting setting = contentItem.TextSetting ?? new DialogContentTextSetting();
            DialogText.FontFamily = new System.Windows.Media.FontFamily(setting.FontFamily);
            DialogText.FontWeight = setting.FontWeight;
            DialogText.FontSize = setting.FontSize;
            DialogText.Foreground = setting.Foreground;
            DialogText.FontStyle = setting.FontStyle;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            (Owner as MainWindow)?.UpdateDialogBlockWindowLocation();
        }
    }
}
