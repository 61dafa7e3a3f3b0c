// Stands in for PowerNotifyLibrary.dll (the maker's power library): polls SystemInformation.PowerStatus
// (and checks at once on SystemEvents.PowerModeChanged) and raises RemainingBatteryChanged (percent, int)
// and RunningOnBatteryChanged (bool) on the thread that called init.
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using Microsoft.Win32;

namespace PowerNotifyLibrary
{
    public class PowerNotify : DependencyObject
    {
        public static readonly DependencyProperty RemainingBatteryProperty = DependencyProperty.Register("RemainingBattery", typeof(int), typeof(PowerNotify),
            new PropertyMetadata(0, (d, e) => ((PowerNotify)d).RemainingBatteryChanged?.Invoke(d, e)));
        public static readonly DependencyProperty RunningOnBatteryProperty = DependencyProperty.Register("RunningOnBattery", typeof(bool), typeof(PowerNotify),
            new PropertyMetadata(false, (d, e) => ((PowerNotify)d).RunningOnBatteryChanged?.Invoke(d, e)));

        public event DependencyPropertyChangedEventHandler RemainingBatteryChanged;
        public event DependencyPropertyChangedEventHandler RunningOnBatteryChanged;

        private DispatcherTimer timer;

        public bool init(Window window)
        {
            try
            {
                timer = new DispatcherTimer(TimeSpan.FromSeconds(2), DispatcherPriority.Normal, (s, e) => Update(), Dispatcher);
                SystemEvents.PowerModeChanged += OnPowerModeChanged;
                timer.Start();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(Update));
        }

        private void Update()
        {
            PowerStatus status = SystemInformation.PowerStatus;
            if (status.BatteryChargeStatus.HasFlag(BatteryChargeStatus.NoSystemBattery) || status.BatteryChargeStatus == BatteryChargeStatus.Unknown)
                return;
            SetValue(RemainingBatteryProperty, (int)Math.Round(status.BatteryLifePercent * 100));
            SetValue(RunningOnBatteryProperty, status.PowerLineStatus == System.Windows.Forms.PowerLineStatus.Offline);
        }

        public void Uninitialize()
        {
            SystemEvents.PowerModeChanged -= OnPowerModeChanged;
            timer?.Stop();
            timer = null;
        }
    }
}
