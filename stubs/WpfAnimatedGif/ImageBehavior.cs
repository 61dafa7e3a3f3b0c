// Stands in for the WpfAnimatedGif package (not served by NuGet): the ImageBehavior attached properties
// AnimatedSource, RepeatBehavior and AutoStart play a GIF's frames (decoded with GifBitmapDecoder and
// composed to full frames) in an Image; ImageAnimationController plays, pauses and seeks them.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

[assembly: XmlnsDefinition("http://wpfanimatedgif.codeplex.com", "WpfAnimatedGif")]

namespace WpfAnimatedGif
{
    public static class ImageBehavior
    {
        public static readonly DependencyProperty AnimatedSourceProperty = DependencyProperty.RegisterAttached("AnimatedSource", typeof(ImageSource), typeof(ImageBehavior), new PropertyMetadata(null, OnChanged));
        public static readonly DependencyProperty RepeatBehaviorProperty = DependencyProperty.RegisterAttached("RepeatBehavior", typeof(RepeatBehavior), typeof(ImageBehavior), new PropertyMetadata(default(RepeatBehavior), OnChanged));
        public static readonly DependencyProperty AutoStartProperty = DependencyProperty.RegisterAttached("AutoStart", typeof(bool), typeof(ImageBehavior), new PropertyMetadata(true, OnChanged));
        private static readonly DependencyProperty AnimationControllerProperty = DependencyProperty.RegisterAttached("AnimationController", typeof(ImageAnimationController), typeof(ImageBehavior));
        private static readonly DependencyProperty PendingProperty = DependencyProperty.RegisterAttached("Pending", typeof(bool), typeof(ImageBehavior));
        public static readonly RoutedEvent AnimationCompletedEvent = EventManager.RegisterRoutedEvent("AnimationCompleted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ImageBehavior));

        public static ImageSource GetAnimatedSource(Image obj) => (ImageSource)obj.GetValue(AnimatedSourceProperty);
        public static void SetAnimatedSource(Image obj, ImageSource value) => obj.SetValue(AnimatedSourceProperty, value);
        public static RepeatBehavior GetRepeatBehavior(Image obj) => (RepeatBehavior)obj.GetValue(RepeatBehaviorProperty);
        public static void SetRepeatBehavior(Image obj, RepeatBehavior value) => obj.SetValue(RepeatBehaviorProperty, value);
        public static bool GetAutoStart(Image obj) => (bool)obj.GetValue(AutoStartProperty);
        public static void SetAutoStart(Image obj, bool value) => obj.SetValue(AutoStartProperty, value);

        public static void AddAnimationCompletedHandler(Image image, RoutedEventHandler handler) => image.AddHandler(AnimationCompletedEvent, handler);
        public static void RemoveAnimationCompletedHandler(Image image, RoutedEventHandler handler) => image.RemoveHandler(AnimationCompletedEvent, handler);

        public static ImageAnimationController GetAnimationController(Image image)
        {
            // Unlike WpfAnimatedGif, which only returns a controller that has already been built
            // (null until the image has loaded), this stub first runs any pending setup at once.
            Setup(image);
            return (ImageAnimationController)image.GetValue(AnimationControllerProperty);
        }

        // XAML sets the three properties one after another, so the animation is built once they are all set.
        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Image image && !(bool)image.GetValue(PendingProperty))
            {
                image.SetValue(PendingProperty, true);
                image.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => Setup(image)));
            }
        }

        private static void Setup(Image image)
        {
            if (!(bool)image.GetValue(PendingProperty))
                return;
            image.SetValue(PendingProperty, false);
            ((ImageAnimationController)image.GetValue(AnimationControllerProperty))?.Dispose();
            image.ClearValue(AnimationControllerProperty);
            ImageSource source = GetAnimatedSource(image);
            image.Source = source;
            BitmapDecoder decoder = Decoder(source);
            if (decoder == null || decoder.Frames.Count < 2)
                return;
            image.SetValue(AnimationControllerProperty, new ImageAnimationController(image, decoder, GetRepeatBehavior(image), GetAutoStart(image)));
        }

        private static BitmapDecoder Decoder(ImageSource source)
        {
            if (source is BitmapFrame frame && frame.Decoder is GifBitmapDecoder)
                return frame.Decoder;
            if (source is BitmapImage bitmap && bitmap.UriSource != null)
            {
                Uri uri = bitmap.UriSource.IsAbsoluteUri ? bitmap.UriSource : new Uri(bitmap.BaseUri ?? new Uri("pack://application:,,,/"), bitmap.UriSource);
                return uri.Scheme == "pack" && Application.GetResourceStream(uri) is var info && info != null
                    ? new GifBitmapDecoder(info.Stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad)
                    : new GifBitmapDecoder(uri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            }
            return null;
        }

        internal static void RaiseCompleted(Image image) => image.RaiseEvent(new RoutedEventArgs(AnimationCompletedEvent, image));
    }

    public class ImageAnimationController : IDisposable
    {
        private readonly Image image;
        private readonly List<TimeSpan> frameTimes = new List<TimeSpan>();
        private readonly AnimationClock clock;
        private bool isPaused;

        internal ImageAnimationController(Image image, BitmapDecoder decoder, RepeatBehavior repeat, bool autoStart)
        {
            this.image = image;
            // When no RepeatBehavior is set, this stub plays the frames once. WpfAnimatedGif
            // instead takes the repeat count from the GIF's own metadata in that case.
            var animation = new ObjectAnimationUsingKeyFrames { RepeatBehavior = repeat == default(RepeatBehavior) ? new RepeatBehavior(1) : repeat };
            int width = Meta(decoder.Metadata, "/logscrdesc/Width", decoder.Frames[0].PixelWidth);
            int height = Meta(decoder.Metadata, "/logscrdesc/Height", decoder.Frames[0].PixelHeight);
            BitmapSource previous = null;
            TimeSpan time = TimeSpan.Zero;
            foreach (BitmapFrame frame in decoder.Frames)
            {
                var meta = frame.Metadata;
                var rect = new Rect(Meta(meta, "/imgdesc/Left", 0), Meta(meta, "/imgdesc/Top", 0), frame.PixelWidth, frame.PixelHeight);
                var visual = new DrawingVisual();
                using (DrawingContext dc = visual.RenderOpen())
                {
                    if (previous != null)
                        dc.DrawImage(previous, new Rect(0, 0, width, height));
                    dc.DrawImage(frame, rect);
                }
                var full = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                full.Render(visual);
                full.Freeze();
                frameTimes.Add(time);
                animation.KeyFrames.Add(new DiscreteObjectKeyFrame(full, KeyTime.FromTimeSpan(time)));
                int disposal = Meta(meta, "/grctlext/Disposal", 0);
                previous = disposal == 2 ? Cleared(full, rect) : disposal == 3 ? previous : full;
                int delay = Meta(meta, "/grctlext/Delay", 10);
                time += TimeSpan.FromMilliseconds((delay == 0 ? 10 : delay) * 10);
            }
            animation.Duration = time;
            clock = animation.CreateClock();
            clock.Completed += (s, e) => ImageBehavior.RaiseCompleted(image);
            image.ApplyAnimationClock(Image.SourceProperty, clock);
            clock.Controller.Begin();
            if (!autoStart)
                Pause();
        }

        private static int Meta(ImageMetadata meta, string query, int fallback)
        {
            try { return (meta as BitmapMetadata)?.GetQuery(query) is object v ? Convert.ToInt32(v) : fallback; } catch (Exception) { return fallback; }
        }

        private static BitmapSource Cleared(BitmapSource full, Rect rect)
        {
            var visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                dc.PushClip(new CombinedGeometry(GeometryCombineMode.Exclude, new RectangleGeometry(new Rect(0, 0, full.PixelWidth, full.PixelHeight)), new RectangleGeometry(rect)));
                dc.DrawImage(full, new Rect(0, 0, full.PixelWidth, full.PixelHeight));
            }
            var bitmap = new RenderTargetBitmap(full.PixelWidth, full.PixelHeight, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            bitmap.Freeze();
            return bitmap;
        }

        public bool IsComplete => clock.CurrentState == ClockState.Filling;

        public void GotoFrame(int index)
        {
            clock.Controller.Seek(frameTimes[index], TimeSeekOrigin.BeginTime);
        }

        public void Play()
        {
            if (IsComplete || clock.CurrentState == ClockState.Stopped)
                clock.Controller.Begin();
            else if (isPaused)
                clock.Controller.Resume();
            isPaused = false;
        }

        public void Pause()
        {
            clock.Controller.Pause();
            isPaused = true;
        }

        public void Dispose()
        {
            clock.Controller.Stop();
            image.ApplyAnimationClock(Image.SourceProperty, null);
        }
    }
}
