/*
 * Shows a click-through overlay window that covers the working area of the main window's screen
 * and stamps damage images onto it. UpdateWindow receives an animation tag, a frame index, a
 * window rect and a scale. When the tag has a destroy animation and the frame index matches one of
 * its frames, the frame's image is recorded as a DamagedItem at a rect derived from those inputs.
 * DrawDestructibleWindow composes all recorded items into one clipped image. A 500 ms
 * DispatcherTimer repeatedly drops items whose expiry has passed and redraws. UpdateWindowLocation
 * discards existing damage and re-fits the overlay whenever the main window's screen or its rect
 * no longer matches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace RenviLix
{
    /// <summary>
    /// DestructibleWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class DestructibleWindow : Window
    {
        /// <summary>
        /// One stamped damage image: the bitmap, the rect it is drawn into (in the window's own
        /// coordinates), and the moment it stops being valid.
        /// </summary>
        public class DamagedItem
        {
            public BitmapImage DamagedImage;
            public Rect DamagedRect;
            public DateTime ExpireTime;

            public DamagedItem(BitmapImage damagedImage, Rect damagedRect, TimeSpan lifeTime)
            {
                this.DamagedImage = damagedImage;
                this.DamagedRect = damagedRect;
                // Expiry is fixed at creation from the local clock. Grid_PreviewMouseUp can later
                // force it to DateTime.MinValue so that the next recovery pass drops the item.
                this.ExpireTime = DateTime.Now.Add(lifeTime);
            }
        }

        /// <summary>
        /// One step of a destroy animation: the bitmap to stamp, the animation frame index that
        /// triggers it, and an offset from the top-left corner of the given window rect.
        /// </summary>
        public class DestroyFrame
        {
            public BitmapImage Image;
            public int Index;
            /// <summary>
            /// Only Left and Top are read. UpdateWindow multiplies them by the scale it receives,
            /// so Left -100 at scale 0.5 shifts the stamp 50 units to the left.
            /// </summary>
            public Thickness Margin;

            public DestroyFrame(BitmapImage image, int index, Thickness margin)
            {
                this.Image = image;
                this.Index = index;
                this.Margin = margin;
            }
        }

        /// <summary>
        /// Ties an AnimationTag_Action to the frames stamped while that animation plays. Several
        /// entries can share one tag, and UpdateWindow picks one of them at random for each
        /// playback.
        /// </summary>
        public class DestroyAnimation
        {
            public AnimationTag_Action AnimationTag_Action;
            public List<DestroyFrame> DestroyFrameList;
            /// <summary>
            /// Milliseconds that each stamped item lives, taken from the outer constant; 10000
            /// gives 10 seconds.
            /// </summary>
            public double LifeTime = lifeTime;

            public DestroyAnimation(AnimationTag_Action animationTag_Action, List<DestroyFrame> destroyFrames)
            {
                this.AnimationTag_Action = animationTag_Action;
                this.DestroyFrameList = destroyFrames;
            }
        }

        /// <summary>
        /// Once the constructor sets it up, it ticks on the dispatcher thread every 500 ms. It is
        /// started while damage exists, and stopped when the collection empties, when the window
        /// moves, or when the window closes.
        /// </summary>
        DispatcherTimer recovery_Timer = new DispatcherTimer();
        /// <summary>
        /// Items currently drawn on the overlay. Its CollectionChanged handler starts or stops the
        /// recovery timer depending on whether any items remain.
        /// </summary>
        ObservableCollection<DamagedItem> damagedItem_List = new ObservableCollection<DamagedItem>();

        /// <summary>
        /// Replaced in the constructor by the full table. UpdateWindow only acts on tags that
        /// appear here.
        /// </summary>
        List<DestroyAnimation> destroyAnimation_List = new List<DestroyAnimation>();
        /// <summary>
        /// Kept between UpdateWindow calls so that every frame of one playback uses the same
        /// randomly chosen variant.
        /// </summary>
        DestroyAnimation currentDestroyAnimation;

        /// <summary>
        /// Used as the default LifeTime of every DestroyAnimation, in milliseconds.
        /// </summary>
        const double lifeTime = 10000;

        // 破壊のアニメーション画像(360*360のサイズで作成。ウィンドウサイズに対して小さい場合はMarginで任意のピクセル数オフセットする)
        BitmapImage DestroyImage_1_1 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/1-01.png", UriKind.Absolute));
        BitmapImage DestroyImage_1_2 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/1-02.png", UriKind.Absolute));
        BitmapImage DestroyImage_1_3 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/1-03.png", UriKind.Absolute));
        BitmapImage DestroyImage_2_1 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/2-01.png", UriKind.Absolute));
        BitmapImage DestroyImage_2_2 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/2-02.png", UriKind.Absolute));
        BitmapImage DestroyImage_2_3 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/2-03.png", UriKind.Absolute));
        BitmapImage DestroyImage_3_1 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/3-01.png", UriKind.Absolute));
        BitmapImage DestroyImage_3_2 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/3-02.png", UriKind.Absolute));
        BitmapImage DestroyImage_3_3 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/3-03.png", UriKind.Absolute));
        BitmapImage DestroyImage_4_1 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/4-01.png", UriKind.Absolute));
        BitmapImage DestroyImage_4_2 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/4-02.png", UriKind.Absolute));
        BitmapImage DestroyImage_4_3 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/4-03.png", UriKind.Absolute));

        // Graffiti
        BitmapImage DestroyImage_5_1 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/Graffiti/1.png", UriKind.Absolute));
        BitmapImage DestroyImage_5_2 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/Graffiti/2.png", UriKind.Absolute));
        BitmapImage DestroyImage_5_3 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/Graffiti/3.png", UriKind.Absolute));
        BitmapImage DestroyImage_5_4 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/Graffiti/4.png", UriKind.Absolute));
        BitmapImage DestroyImage_5_5 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/Graffiti/5.png", UriKind.Absolute));
        BitmapImage DestroyImage_5_6 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/Graffiti/6.png", UriKind.Absolute));
        BitmapImage DestroyImage_5_7 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/Graffiti/7.png", UriKind.Absolute));
        BitmapImage DestroyImage_5_8 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/Graffiti/8.png", UriKind.Absolute));
        BitmapImage DestroyImage_5_9 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/Graffiti/9.png", UriKind.Absolute));
        BitmapImage DestroyImage_5_10 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/Graffiti/10.png", UriKind.Absolute));
        BitmapImage DestroyImage_5_11 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/Graffiti/11.png", UriKind.Absolute));
        BitmapImage DestroyImage_5_12 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/Graffiti/12.png", UriKind.Absolute));
        BitmapImage DestroyImage_5_13 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/Graffiti/13.png", UriKind.Absolute));
        BitmapImage DestroyImage_5_14 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/Graffiti/14.png", UriKind.Absolute));
        BitmapImage DestroyImage_5_15 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/Graffiti/15.png", UriKind.Absolute));
        BitmapImage DestroyImage_5_16 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/Graffiti/16.png", UriKind.Absolute));
        BitmapImage DestroyImage_5_17 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/Graffiti/17.png", UriKind.Absolute));
        BitmapImage DestroyImage_5_18 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/Graffiti/18.png", UriKind.Absolute));
        BitmapImage DestroyImage_5_19 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/Graffiti/19.png", UriKind.Absolute));
        BitmapImage DestroyImage_5_20 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/Graffiti/20.png", UriKind.Absolute));
        BitmapImage DestroyImage_5_21 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/Graffiti/21.png", UriKind.Absolute));
        BitmapImage DestroyImage_5_22 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/Graffiti/22.png", UriKind.Absolute));
        BitmapImage DestroyImage_5_23 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/Graffiti/23.png", UriKind.Absolute));
        BitmapImage DestroyImage_5_24 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/Graffiti/24.png", UriKind.Absolute));
        BitmapImage DestroyImage_5_25 = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/Graffiti/25.png", UriKind.Absolute));

        // 空のイメージ
        BitmapImage DestroyImage_Empty = new BitmapImage(new Uri(@"pack://application:,,,/Resource/DestroyMode/Empty.png", UriKind.Absolute));

        /// <summary>
        /// Fits the overlay to the main window's working area, wires the timer tick and collection
        /// events, and then builds the animation table that UpdateWindow searches.
        /// </summary>
        public DestructibleWindow(MainWindowViewModel.ScreenInfo mainWindowScreenInfo)
        {
            Logger.WriteLog(LogType.DEBUG_LOG, "Init start");

            InitializeComponent();

            UpdateWindowRect(mainWindowScreenInfo);

            // Timerを定義する
            recovery_Timer.Interval = TimeSpan.FromMilliseconds(500);
            recovery_Timer.Tick += recoveryTicker;

            damagedItem_List.CollectionChanged += damagedItem_List_CollectionChanged;

            // Each hammer tag has two single-frame variants, so each playback stamps exactly one
            // image. The graffiti entry stamps 25 images between frames 18 and 50. All graffiti
            // frames share one margin, so while the window rect stays the same, each new frame
            // yields an equal rect and replaces the previous image instead of stacking on it.
            // Indices with no entry, such as 20 or 22, leave the last image in place.
            destroyAnimation_List = new List<DestroyAnimation>
            {
                new DestroyAnimation(AnimationTag_Action.DestroyMode_HammerTime_Samll_Force, new List<DestroyFrame>
                {
                    new DestroyFrame(DestroyImage_1_3, 14, new Thickness(-100, 60, 0, 0)),
                }),
                new DestroyAnimation(AnimationTag_Action.DestroyMode_HammerTime_Samll_Force, new List<DestroyFrame>
                {
                    new DestroyFrame(DestroyImage_2_3, 14, new Thickness(-100, 40, 0, 0)),
                }),
                new DestroyAnimation(AnimationTag_Action.DestroyMode_HammerTime_Big_Force, new List<DestroyFrame>
                {
                    new DestroyFrame(DestroyImage_3_3, 16, new Thickness(-100, 100, 0, 0)),
                }),
                new DestroyAnimation(AnimationTag_Action.DestroyMode_HammerTime_Big_Force, new List<DestroyFrame>
                {
                    new DestroyFrame(DestroyImage_4_3, 16, new Thickness(-100, 100, 0, 0)),
                }),
                new DestroyAnimation(AnimationTag_Action.DestroyMode_Graffiti, new List<DestroyFrame>
                {
                    new DestroyFrame(DestroyImage_5_1, 18, new Thickness(-120, 15, 0, 0)),
                    new DestroyFrame(DestroyImage_5_2, 19, new Thickness(-120, 15, 0, 0)),
                    new DestroyFrame(DestroyImage_5_3, 21, new Thickness(-120, 15, 0, 0)),
                    new DestroyFrame(DestroyImage_5_4, 24, new Thickness(-120, 15, 0, 0)),
                    new DestroyFrame(DestroyImage_5_5, 27, new Thickness(-120, 15, 0, 0)),
                    new DestroyFrame(DestroyImage_5_6, 29, new Thickness(-120, 15, 0, 0)),
                    new DestroyFrame(DestroyImage_5_7, 30, new Thickness(-120, 15, 0, 0)),
                    new DestroyFrame(DestroyImage_5_8, 31, new Thickness(-120, 15, 0, 0)),
                    new DestroyFrame(DestroyImage_5_9, 32, new Thickness(-120, 15, 0, 0)),
                    new DestroyFrame(DestroyImage_5_10, 33, new Thickness(-120, 15, 0, 0)),
                    new DestroyFrame(DestroyImage_5_11, 34, new Thickness(-120, 15, 0, 0)),
                    new DestroyFrame(DestroyImage_5_12, 36, new Thickness(-120, 15, 0, 0)),
                    new DestroyFrame(DestroyImage_5_13, 37, new Thickness(-120, 15, 0, 0)),
                    new DestroyFrame(DestroyImage_5_14, 38, new Thickness(-120, 15, 0, 0)),
                    new DestroyFrame(DestroyImage_5_15, 39, new Thickness(-120, 15, 0, 0)),
                    new DestroyFrame(DestroyImage_5_16, 40, new Thickness(-120, 15, 0, 0)),
                    new DestroyFrame(DestroyImage_5_17, 41, new Thickness(-120, 15, 0, 0)),
                    new DestroyFrame(DestroyImage_5_18, 42, new Thickness(-120, 15, 0, 0)),
                    new DestroyFrame(DestroyImage_5_19, 43, new Thickness(-120, 15, 0, 0)),
                    new DestroyFrame(DestroyImage_5_20, 44, new Thickness(-120, 15, 0, 0)),
                    new DestroyFrame(DestroyImage_5_21, 45, new Thickness(-120, 15, 0, 0)),
                    new DestroyFrame(DestroyImage_5_22, 47, new Thickness(-120, 15, 0, 0)),
                    new DestroyFrame(DestroyImage_5_23, 48, new Thickness(-120, 15, 0, 0)),
                    new DestroyFrame(DestroyImage_5_24, 49, new Thickness(-120, 15, 0, 0)),
                    new DestroyFrame(DestroyImage_5_25, 50, new Thickness(-120, 15, 0, 0)),
                })
            };

            Logger.WriteLog(LogType.DEBUG_LOG, "Init end");
        }

        /// <summary>
        /// Keeps the timer running only while something can expire. Any add, remove or clear that
        /// leaves items starts it, and one that leaves none stops it.
        /// </summary>
        private void damagedItem_List_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                if (damagedItem_List.Count > 0)
                {
                    // 回復が必要なデータがあるのでTimer動作開始
                    recovery_Timer.Start();
                }
                else
                {
                    recovery_Timer.Stop();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// The HWND exists once the window has loaded. OR-ing WS_EX_TRANSPARENT into the current
        /// extended style keeps the other bits and lets mouse input pass through the overlay to the
        /// windows beneath it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                IntPtr hwnd = new WindowInteropHelper(this).Handle;

                int exstyle = WinApiHelper.GetWindowLong(hwnd, (int)WindowLongsFlags.GWL_EXSTYLE);
                exstyle |= (int)WindowHelper.ExtendedWindowStyles.WS_EX_TRANSPARENT; // クリックスルー
                WindowHelper.SetWindowLong(hwnd, (int)WindowLongsFlags.GWL_EXSTYLE, (IntPtr)exstyle);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        // クリックされたときに回復させる
        private void Grid_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The position is taken relative to this window, which is the same space as
                // DamagedRect, so Contains compares like with like. Only the first item containing
                // the point is expired. The item is not removed here; it disappears at the next
                // recovery pass and redraw.
                Point HitPosition = Mouse.GetPosition(this);
                if (damagedItem_List.Any(x => x.DamagedRect.Contains(HitPosition)))
                {
                    // 該当する要素を見つける
                    damagedItem_List.FirstOrDefault(x => x.DamagedRect.Contains(HitPosition)).ExpireTime = DateTime.MinValue;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// The handler is detached before Clear so that clearing does not call back into it,
        /// because it would then touch the timer field that was just set to null.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // タイマー解放
                recovery_Timer.Stop();
                recovery_Timer.Tick -= recoveryTicker;
                recovery_Timer = null;

                // ObservableCollection
                damagedItem_List.CollectionChanged -= damagedItem_List_CollectionChanged;
                damagedItem_List.Clear();

                destroyAnimation_List.Clear();
                currentDestroyAnimation = null;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Entry point for animation progress. It chooses a variant for the tag, and on a listed
        /// frame it records that frame's image at a rect derived from windowRect, the screen's
        /// working area, the frame margin and scale. It then prunes expired items, restarts the
        /// timer and redraws.
        /// </summary>
        public void UpdateWindow(Rect windowRect, MainWindowViewModel.ScreenInfo screenInfo, AnimationTag_Action animationTag_Action, int frameIndex, double scale)
        {
            try
            {
                // The tag check runs on the caller's thread. The real work is queued with
                // BeginInvoke, so it runs later on the window's dispatcher thread and this method
                // returns at once.
                if (destroyAnimation_List.Any(x => x.AnimationTag_Action == animationTag_Action))
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        // 指定フレーム始めの場合、取得方法をランダムにして破壊対象を絞り込む
                        if (currentDestroyAnimation == null || currentDestroyAnimation.AnimationTag_Action != animationTag_Action || frameIndex == 0)
                        {
                            List<DestroyAnimation> destroyAnimationRandomList = destroyAnimation_List.FindAll(x => x.AnimationTag_Action == animationTag_Action);
                            currentDestroyAnimation = destroyAnimationRandomList[MathExtension.GetRandomValue(0, destroyAnimationRandomList.Count() - 1)];
                        }

                        // 破壊対象について
                        DestroyAnimation destroyAnimation = currentDestroyAnimation;

                        // 破壊するフレームであるかどうか
                        if (destroyAnimation.DestroyFrameList.Any(x => x.Index == frameIndex))
                        {
                            DestroyFrame destroyFrame = destroyAnimation.DestroyFrameList.FirstOrDefault(x => x.Index == frameIndex);

                            // param.frameが動いている間は時間をストップさせる
                            recovery_Timer.Stop();

                            // 比較用のRect
                            Rect calWindowRect = new Rect(
                            windowRect.Left - screenInfo.screen.WorkingArea.Left / screenInfo.mDpiScale.DpiScaleX + destroyFrame.Margin.Left * scale,
                            windowRect.Top - screenInfo.screen.WorkingArea.Top / screenInfo.mDpiScale.DpiScaleY + destroyFrame.Margin.Top * scale,
                            windowRect.Width,
                            windowRect.Height);

                            // An item with exactly the same rect is removed first, so each
                            // position holds one item, and the new image brings a fresh expiry.
                            if (damagedItem_List.Any(x => x.DamagedRect.Equals(calWindowRect)))
                            {
                                DamagedItem damagedItem = damagedItem_List.FirstOrDefault(x => x.DamagedRect.Equals(calWindowRect));
                                damagedItem_List.Remove(damagedItem);
                            }

                            damagedItem_List.Add(new DamagedItem(destroyFrame.Image, calWindowRect, TimeSpan.FromMilliseconds(destroyAnimation.LifeTime)));

                            // Prunes expired items before drawing so that the redraw shows only
                            // live damage.
                            recoveryWindow();

                            // タイマー動作開始
                            recovery_Timer.Start();

                            DrawDestructibleWindow();
                        }
                    }));
                }
                else
                {
                    // A tag without destroy animations clears the selection, so the next matching
                    // tag starts from a freshly chosen variant.
                    currentDestroyAnimation = null;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Re-fits the overlay when isNeedUpdateWindow reports a different screen or a different
        /// rect. It does nothing when they still match or when that check fails.
        /// </summary>
        public void UpdateWindowLocation(MainWindowViewModel.ScreenInfo mainWindowScreenInfo)
        {
            try
            {
                System.Windows.Forms.Screen screen = DpiHelper.GetScreenFromWindow(this);

                if (isNeedUpdateWindow(mainWindowScreenInfo))
                {
                    Logger.WriteLog(LogType.INFO_LOG, "Change the window location. Screen of the main window : {0}, this window : {1}", mainWindowScreenInfo.screen.DeviceName, screen.DeviceName);

                    // Damage rects are relative to the old working area. They are dropped, the
                    // timer is stopped and an empty image is drawn before the window is moved, so
                    // no stale stamps appear at the new place.
                    damagedItem_List.Clear();
                    recovery_Timer.Stop();
                    DrawDestructibleWindow();

                    UpdateWindowRect(mainWindowScreenInfo);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Converts the working area of the main window's screen from physical pixels to DIPs by
        /// dividing by the DPI scale. For example, a 3840x2160 area at scale 2.0 becomes 1920x1080,
        /// and this becomes the overlay's position and size.
        /// </summary>
        private void UpdateWindowRect(MainWindowViewModel.ScreenInfo mainWindowScreenInfo)
        {
            try
            {
                // A null screen or a zero scale cannot be converted, so the method logs the values
                // and leaves the window where it is.
                if (mainWindowScreenInfo.screen == null
                    || mainWindowScreenInfo.mDpiScale.DpiScaleX == 0 || mainWindowScreenInfo.mDpiScale.DpiScaleY == 0)
                {
                    Logger.WriteLog(LogType.WARNING_LOG, "UpdateWindowRect fail. mainWindowScreenInfo.screen is null : {0}, DpiScaleX : {1}, DpiScaleY : {2}",
                        mainWindowScreenInfo.screen == null ? "True" : "False", mainWindowScreenInfo.mDpiScale.DpiScaleX, mainWindowScreenInfo.mDpiScale.DpiScaleY);
                    return;
                }

                // The window stays invisible while Left, Top, Width and Height are set one by one,
                // so intermediate positions and sizes are not shown.
                this.Opacity = 0;

                this.Left = mainWindowScreenInfo.screen.WorkingArea.Left / mainWindowScreenInfo.mDpiScale.DpiScaleX;
                this.Top = mainWindowScreenInfo.screen.WorkingArea.Top / mainWindowScreenInfo.mDpiScale.DpiScaleY;
                this.Width = mainWindowScreenInfo.screen.WorkingArea.Width / mainWindowScreenInfo.mDpiScale.DpiScaleX;
                this.Height = mainWindowScreenInfo.screen.WorkingArea.Height / mainWindowScreenInfo.mDpiScale.DpiScaleY;

                this.Opacity = 1;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        #region 破壊した跡地

        // 定期的に回復させる
        public void recoveryTicker(object sender, EventArgs e)
        {
            try
            {
                // Runs on each 500 ms tick: prune first, then redraw. An expired or clicked item
                // therefore vanishes within about half a second.
                recoveryWindow();
                DrawDestructibleWindow();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Collects the items whose ExpireTime is still later than now into a new collection and
        /// assigns it to damagedItem_List in place of the old one. This avoids removing from the
        /// collection while it is being enumerated.
        /// </summary>
        private void recoveryWindow()
        {
            try
            {
                // 有効な時間とそうでないものを分ける
                ObservableCollection<DamagedItem> validItems = new ObservableCollection<DamagedItem>();
                foreach (DamagedItem damageItem in damagedItem_List)
                {
                    if (damageItem.ExpireTime > DateTime.Now)
                    {
                        validItems.Add(damageItem);
                    }
                }

                damagedItem_List = validItems;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// The full-window empty image fixes the drawing's bounds from (0,0) to the window size,
        /// because a DrawingImage is sized by the bounds of its content. Without it, the damage
        /// rects would not line up with window coordinates. The clip then cuts away any part of a
        /// stamp that extends past the window edges, such as stamps shifted by a negative margin.
        /// </summary>
        private void DrawDestructibleWindow()
        {
            try
            {
                // ウィンドウ全体のDrawingGroupを作成
                DrawingGroup drawingGroup = new DrawingGroup();

                // 空の画像をWindow全体のサイズで描画
                drawingGroup.Children.Add(new ImageDrawing(DestroyImage_Empty, new Rect(0, 0, this.Width, this.Height)));

                // 破壊の画像を個別で描画
                foreach (DamagedItem damagedItem in damagedItem_List)
                {
                    // Items are drawn in collection order, so later hits paint over earlier ones
                    // where they overlap.
                    drawingGroup.Children.Add(new ImageDrawing(damagedItem.DamagedImage, damagedItem.DamagedRect));
                }

                // Windowの大きさ分切り取ったものを表示
                DrawingImage drawingImage = new DrawingImage(new DrawingGroup()
                {
                    Children = { drawingGroup },
                    ClipGeometry = new RectangleGeometry(new Rect(0, 0, this.Width, this.Height))
                });

                // A new DrawingImage is built and assigned on every redraw; nothing is updated in
                // place.
                Image_Destructible.Source = drawingImage;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Returns true when the overlay is on a different screen from the main window, or when its
        /// Left, Top, Width or Height differs from the rect DpiHelper derives from the main
        /// window's screen info. Comparisons are exact on doubles. If any step throws, the error is
        /// logged and false is returned, so no move happens.
        /// </summary>
        private bool isNeedUpdateWindow(MainWindowViewModel.ScreenInfo mainWindowScreenInfo)
        {
            bool isNeedUpdate = false;
            try
            {
                System.Windows.Forms.Screen screen = DpiHelper.GetScreenFromWindow(this);

                Rect currentWindowRect = DpiHelper.GetScreenRectFromScreenInfo(mainWindowScreenInfo);
                if (screen.DeviceName != mainWindowScreenInfo.screen.DeviceName ||
                    this.Left != currentWindowRect.Left ||
                    this.Top != currentWindowRect.Top ||
                    this.Width != currentWindowRect.Width ||
                    this.Height != currentWindowRect.Height)
                {
                    // もし差異があった場合はアップデートする。
                    isNeedUpdate = true;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return isNeedUpdate;
        }

        #endregion
    }
}
