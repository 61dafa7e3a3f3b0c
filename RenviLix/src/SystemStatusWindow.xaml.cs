using System.Windows;
using System.Windows.Input;

namespace RenviLix
{
    /// <summary>
    /// A small floating window showing one system value. It is dragged with the left button and
    /// keeps its position in its SystemInfowindowData, which Config.json saves.
    /// </summary>
    public partial class SystemStatusWindow : Window
    {
        public SystemInfoHelper.SystemInfoType InfoType { get; }
        public SystemStatusUIData UIData { get; } = new SystemStatusUIData();
        private readonly SystemInfoHelper.SystemInfowindowData windowData;

        public SystemStatusWindow(SystemInfoHelper.SystemInfowindowData data)
        {
            InitializeComponent();
            windowData = data;
            InfoType = data.systemInfoType;
            UIData.StatusName = (InfoType == SystemInfoHelper.SystemInfoType.DISK ? "Storage" : InfoType == SystemInfoHelper.SystemInfoType.NET ? "Network" : InfoType.ToString()) + ": ";
            UIData.InfoValue = "-";
            StatusControl.SystemStatusData = UIData;
            // Without a saved position the windows line up below each other at the top right.
            Left = data.Left ?? SystemParameters.WorkArea.Right - 200;
            Top = data.Top ?? SystemParameters.WorkArea.Top + 40 * (int)InfoType;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
            windowData.Left = Left;
            windowData.Top = Top;
        }
    }
}
