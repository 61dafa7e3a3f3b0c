// Stands in for AlarmClock_Chime.dll (the maker's hourly chime library): OClockNotify raises OClockChanged
// on each full hour with the hour (0-23) as NewValue, on the thread that called Start.
using System;
using System.Windows;
using System.Windows.Threading;

namespace AlarmClock_Chime
{
    public class OClockNotify : DependencyObject
    {
        public static readonly DependencyProperty OClockProperty = DependencyProperty.Register("OClock", typeof(int), typeof(OClockNotify),
            new PropertyMetadata(-1, (d, e) => ((OClockNotify)d).OClockChanged?.Invoke(d, e)));

        public event DependencyPropertyChangedEventHandler OClockChanged;

        private DispatcherTimer timer;

        public bool Start()
        {
            timer = new DispatcherTimer();
            timer.Tick += (s, e) =>
            {
                DateTime now = DateTime.Now;
                if (now.Minute == 0)
                    SetValue(OClockProperty, now.Hour);
                timer.Interval = NextHour(DateTime.Now);
            };
            timer.Interval = NextHour(DateTime.Now);
            timer.Start();
            return true;
        }

        private static TimeSpan NextHour(DateTime now)
        {
            return now.Date.AddHours(now.Hour + 1) - now + TimeSpan.FromMilliseconds(100);
        }

        public void Uninitialize()
        {
            timer?.Stop();
            timer = null;
        }
    }

    /// <summary>The callers only declare a field of this type.</summary>
    public class AlarmNotify
    {
    }
}
