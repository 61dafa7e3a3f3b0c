/*
 * Holds a SystemStatusUIData value in a WPF dependency property, so that XAML can set or bind it
 * on this user control.
 */
using System.Windows;
using System.Windows.Controls;

namespace RenviLix
{
    /// <summary>
    /// SystemStatusUserControl.xaml の相互作用ロジック
    /// </summary>
    public partial class SystemStatusUserControl : UserControl
    {
        /// <summary>
        /// Registered without metadata, so the value starts as null and no callback runs when it
        /// changes.
        /// </summary>
        public static DependencyProperty SystemStatusDataProperty = DependencyProperty.Register("SystemStatusData", typeof(SystemStatusUIData), typeof(SystemStatusUserControl));
        public SystemStatusUIData SystemStatusData
        {
            get { return (SystemStatusUIData)GetValue(SystemStatusDataProperty); }
            set { SetValue(SystemStatusDataProperty, value); }
        }

        public SystemStatusUserControl()
        {
            // Loads the control's XAML markup.
            InitializeComponent();
        }

    }
}
