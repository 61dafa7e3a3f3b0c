using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace RenviLix
{
    /// <summary>
    /// Watches the keys pressed on the mascot. A key within DifficultyDelay ms of the previous one
    /// raises "Count"; a pause longer than that after such a run raises "Timeout". A key that
    /// completes one of the sequences below raises its name. Arrow keys arrive as L, R, U, D.
    /// Events are raised on the thread that created the helper.
    /// </summary>
    public class SecretKeyHelper
    {
        private static readonly DependencyProperty SecretKeyProperty = DependencyProperty.Register("SecretKey", typeof(string), typeof(SecretKeyHelper));

        private static readonly Dictionary<string, string> Sequences = new Dictionary<string, string>
        {
            { "UUDDLRLRBA", "PlayWindow" },
            { "SQTEST", "TestWindow_Entrance" },
        };

        public event DependencyPropertyChangedEventHandler SecretKeyChanged;

        private readonly DispatcherTimer timeoutTimer = new DispatcherTimer();
        private readonly List<string> keys = new List<string>();
        private DateTime lastKeyTime = DateTime.MinValue;
        private bool isCounting;
        private string lastEvent = string.Empty;

        public int DifficultyDelay
        {
            get { return (int)timeoutTimer.Interval.TotalMilliseconds; }
            set { timeoutTimer.Interval = TimeSpan.FromMilliseconds(value); }
        }

        public SecretKeyHelper()
        {
            DifficultyDelay = 500;
            timeoutTimer.Tick += (s, e) =>
            {
                timeoutTimer.Stop();
                if (isCounting)
                {
                    isCounting = false;
                    Raise("Timeout");
                }
            };
        }

        /// <summary>Returns true when the key completed a sequence, so it plays no animation.</summary>
        public bool AddKey(string key)
        {
            DateTime now = DateTime.Now;
            if ((now - lastKeyTime).TotalMilliseconds <= DifficultyDelay)
            {
                isCounting = true;
                Raise("Count");
            }
            lastKeyTime = now;
            timeoutTimer.Stop();
            timeoutTimer.Start();

            keys.Add(key);
            int maxLength = Sequences.Keys.Max(x => x.Length);
            if (keys.Count > maxLength)
            {
                keys.RemoveAt(0);
            }
            foreach (KeyValuePair<string, string> sequence in Sequences)
            {
                if (keys.Count >= sequence.Key.Length && keys.Skip(keys.Count - sequence.Key.Length).SequenceEqual(sequence.Key.Select(x => x.ToString())))
                {
                    keys.Clear();
                    Raise(sequence.Value);
                    return true;
                }
            }
            return false;
        }

        private void Raise(string name)
        {
            SecretKeyChanged?.Invoke(this, new DependencyPropertyChangedEventArgs(SecretKeyProperty, lastEvent, name));
            lastEvent = name;
        }
    }
}
