using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace RenviLix
{
    /// <summary>
    /// Plays an Animation_CombinedData on its own timer (all parts of a frame stacked). The data is
    /// often shared between controls, so the control never disposes it.
    /// </summary>
    public partial class AnimationUserControl : UserControl, IDisposable
    {
        public enum AnimationPlayType
        {
            OneTime,
            Loop
        }

        public AnimationPlayType PlayType = AnimationPlayType.Loop;
        public bool isAutoStart;
        /// <summary>
        /// A nonzero value overrides every frame's own Delay (ms).
        /// </summary>
        public int frameDelay = 0;
        /// <summary>
        /// Raised with this control as sender when a OneTime play has shown its last frame.
        /// </summary>
        public event EventHandler AnimationEndEventHandler;

        private DispatcherTimer frameTimer = new DispatcherTimer(DispatcherPriority.Send);
        private int frameIndex = 0;
        private int repeatCounter = 0;

        public static readonly DependencyProperty AnimationTagProperty = DependencyProperty.Register(
            "AnimationTag", typeof(AnimationTag_Action), typeof(AnimationUserControl), new PropertyMetadata(AnimationTag_Action.unknown));

        public AnimationTag_Action AnimationTag
        {
            get { return (AnimationTag_Action)GetValue(AnimationTagProperty); }
            set { SetValue(AnimationTagProperty, value); }
        }

        private Animation_CombinedData _AnimationData;
        /// <summary>
        /// Null means nothing is loaded. Setting it rewinds to frame 0 and takes the tag from it.
        /// </summary>
        public Animation_CombinedData AnimationData
        {
            get { return _AnimationData; }
            set
            {
                _AnimationData = value;
                frameIndex = 0;
                if (value != null)
                    SetCurrentValue(AnimationTagProperty, value.Event_Parameter.AnimationGroupParameter.Character_Action);
            }
        }

        public AnimationUserControl() : this(true)
        {
        }

        public AnimationUserControl(bool isAutoStart)
        {
            InitializeComponent();
            this.isAutoStart = isAutoStart;
            frameTimer.Tick += FrameTimer_Tick;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (isAutoStart)
                Start();
        }

        /// <summary>
        /// Plays on from the current frame; after a finished OneTime play that is frame 0 again.
        /// </summary>
        public void Start()
        {
            if (AnimationData == null || AnimationData.Frames.Count == 0 || frameTimer.IsEnabled)
                return;
            if (frameIndex == 0)
                repeatCounter = AnimationData.Event_Parameter.Repeat_Count;
            ShowFrame(frameIndex);
            frameTimer.Start();
        }

        public void Stop()
        {
            frameTimer.Stop();
        }

        public void Restart()
        {
            Stop();
            frameIndex = 0;
            Start();
        }

        /// <summary>
        /// Shows the given image, or frame 0 of AnimationData when it is null, without playing.
        /// </summary>
        public void ShowFirstFrame(ImageSource image)
        {
            if (image != null)
                FrameItems.ItemsSource = new List<AnimationFrame>() { new AnimationFrame() { ImageSource = image } };
            else if (AnimationData != null && AnimationData.Frames.Count != 0)
                ShowFrame(0);
        }

        private void ShowFrame(int index)
        {
            List<AnimationFrame> frame = AnimationData.Frames[index];
            FrameItems.ItemsSource = frame;
            frameTimer.Interval = TimeSpan.FromMilliseconds(frameDelay != 0 ? frameDelay : frame[0].Delay);
        }

        private void FrameTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (AnimationData == null || AnimationData.Frames.Count == 0)
                {
                    Stop();
                    return;
                }
                if (frameIndex + 1 < AnimationData.Frames.Count)
                {
                    frameIndex++;
                }
                else if (repeatCounter > 0 || PlayType == AnimationPlayType.Loop)
                {
                    // Repeat_Count N gives N+1 passes; Loop plays forever.
                    if (repeatCounter > 0)
                        repeatCounter--;
                    frameIndex = 0;
                }
                else
                {
                    // The last frame stays on screen.
                    Stop();
                    frameIndex = 0;
                    AnimationEndEventHandler?.Invoke(this, EventArgs.Empty);
                    return;
                }
                ShowFrame(frameIndex);
            }
            catch (Exception ex)
            {
                Stop();
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        public void Dispose()
        {
            Stop();
            frameTimer.Tick -= FrameTimer_Tick;
            AnimationEndEventHandler = null;
            FrameItems.ItemsSource = null;
            _AnimationData = null;
        }
    }
}
