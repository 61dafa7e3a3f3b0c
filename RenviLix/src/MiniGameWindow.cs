/*
 * A WPF window base for mini games that holds a game status, a pause flag, a play timer, digit
 * images and score coordinates, plus helpers for rendering, image export and sound. Setting
 * gameStatus first runs the overridable GameStatusChanged hook and then raises PropertyChanged,
 * but only when the value actually differs. DrawTextImage composes texts into printDrawingImage,
 * which PrintImage renders at 276 by 168 pixels and saves as a PNG; TranslateToBitmap renders any
 * DrawingImage the same way into a GDI+ bitmap. Sounds listed in sounds_path are loaded into one
 * shared MediaHelper by LoadSoundPlayers, then played, stopped, muted or paused on the application
 * dispatcher. Closing detaches the window's own handlers and drops its references to the view
 * model, helper and drawing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Media;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Drawing;
using System.Drawing.Imaging;

using Image = System.Windows.Controls.Image;
using PointF = System.Windows.Point;

namespace RenviLix
{
    public class MiniGameWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Pixel size of every rendered frame: TranslateToBitmap and PrintImage render at 276 by
        /// 168, and DrawTextImage stretches its background to the same rectangle.
        /// </summary>
        public const int matrix_width = 276;
        public const int matrix_height = 168;

        /// <summary>
        /// Only GameOver is used in this class, as the starting value; the class does not enforce
        /// any order of transitions between these values.
        /// </summary>
        public enum GameStatus
        {
            Begining,
            GetReady,
            Playing,
            GameOverDisplay,
            GameOver
        }

        /// <summary>
        /// Starts at GameOver, so the first assignment of any other status fires the hook and the
        /// notification.
        /// </summary>
        private GameStatus _gameStatus = GameStatus.GameOver;
        public GameStatus gameStatus
        {
            get { return _gameStatus; }
            set
            {
                // Assigning the status it already has does nothing, so neither GameStatusChanged
                // nor PropertyChanged runs for a repeated status.
                if (_gameStatus != value)
                {
                    _gameStatus = value;
                    // The hook runs before the notification, so bound listeners see any state the
                    // override changed.
                    GameStatusChanged();
                    OnPropertyChanged("gameStatus");
                }
            }
        }

        /// <summary>
        /// Empty by default; an override runs synchronously inside the gameStatus setter on every
        /// real change.
        /// </summary>
        public virtual void GameStatusChanged()
        {

        }

        private bool _isPaused = false;
        public bool isPaused
        {
            get { return _isPaused; }
            set
            {
                // Same guard as gameStatus: PropertyChanged fires only when the flag flips.
                if (_isPaused != value)
                {
                    _isPaused = value;
                    OnPropertyChanged("isPaused");
                }
            }
        }

        /// <summary>
        /// The base version only sets the flag; it does not stop playing_timer or pause sounds, so
        /// an override must do that itself.
        /// </summary>
        public virtual void GamePause()
        {
            isPaused = true;
        }

        /// <summary>
        /// Only clears the flag; restarting the timer or sounds is left to an override.
        /// </summary>
        public virtual void GameRestart()
        {
            isPaused = false;
        }

        /// <summary>
        /// No Interval or Tick handler is set here; ExitGame is the only place in this class that
        /// touches it, by stopping it.
        /// </summary>
        public DispatcherTimer playing_timer = new DispatcherTimer();
        /// <summary>
        /// Set to null in MiniGame_Closed, so any use after the window closes throws.
        /// </summary>
        public MatrixHelper matrixHelper = new MatrixHelper();

        public bool isClosing = false;
        public MainWindowViewModel mainWindowViewModel;
        /// <summary>
        /// Null until DrawTextImage succeeds and set back to null on close; PrintImage renders
        /// whatever it holds at the time.
        /// </summary>
        public DrawingImage printDrawingImage;

        /// <summary>
        /// Ten images in digit order, so the image for digit d is at index d, from 0 to 9.
        /// </summary>
        public List<BitmapImage> NumMatrixImageList = new List<BitmapImage>()
                {
                    new BitmapImage(new Uri(@"pack://application:,,,/Resource/SlotImage/0.png", UriKind.Absolute)),
                    new BitmapImage(new Uri(@"pack://application:,,,/Resource/SlotImage/1.png", UriKind.Absolute)),
                    new BitmapImage(new Uri(@"pack://application:,,,/Resource/SlotImage/2.png", UriKind.Absolute)),
                    new BitmapImage(new Uri(@"pack://application:,,,/Resource/SlotImage/3.png", UriKind.Absolute)),
                    new BitmapImage(new Uri(@"pack://application:,,,/Resource/SlotImage/4.png", UriKind.Absolute)),
                    new BitmapImage(new Uri(@"pack://application:,,,/Resource/SlotImage/5.png", UriKind.Absolute)),
                    new BitmapImage(new Uri(@"pack://application:,,,/Resource/SlotImage/6.png", UriKind.Absolute)),
                    new BitmapImage(new Uri(@"pack://application:,,,/Resource/SlotImage/7.png", UriKind.Absolute)),
                    new BitmapImage(new Uri(@"pack://application:,,,/Resource/SlotImage/8.png", UriKind.Absolute)),
                    new BitmapImage(new Uri(@"pack://application:,,,/Resource/SlotImage/9.png", UriKind.Absolute))
                };

        /// <summary>
        /// Seven positions that step up and to the left, by 15 by 12 units for most steps and 18 by
        /// 14 for the first.
        /// </summary>
        public List<PointF> ScorePositionPoints = new List<PointF>()
            {
                new PointF(203, 132), new PointF(185, 118), new PointF(170, 106), new PointF(155, 94)
                , new PointF(140, 82), new PointF(124, 70), new PointF(108, 58)
            };

        /// <summary>
        /// Seven positions spaced evenly, each 24 units left of and 18 units above the one before.
        /// </summary>
        public List<PointF> ShootingPlaneScorePositionPoints = new List<PointF>()
            {
                new PointF(188, 132), new PointF(164, 114), new PointF(140, 96), new PointF(116, 78)
                , new PointF(92, 60), new PointF(68, 42), new PointF(44, 24)
            };

        /// <summary>
        /// A public delegate field rather than an event, so assigning it with = replaces any
        /// handler already set; MiniGame_Activated forwards to it.
        /// </summary>
        public EventHandler Game_Activated;

        #region Sound
        /// <summary>
        /// Created on first call to LoadSoundPlayers; every sound method does nothing while it is
        /// null.
        /// </summary>
        public MediaHelper mediaPlayers;
        /// <summary>
        /// Passed to PlayAudio on each SoundPlay; SoundMute does not change it.
        /// </summary>
        public bool isMute = false;
        /// <summary>
        /// SoundPlay finds entries by AudioName, while stop, mute and pause walk every entry by
        /// Path.
        /// </summary>
        public List<AudioPlayerSetting> sounds_path = new List<AudioPlayerSetting>();
        #endregion

        /// <summary>
        /// Both handlers are removed again in MiniGame_Closed.
        /// </summary>
        public MiniGameWindow()
        {
            Closed += MiniGame_Closed;
            Activated += MiniGame_Activated;
        }

        ~MiniGameWindow()
        {

        }

        private void MiniGame_Closed(object sender, EventArgs e)
        {
            try
            {
                Closed -= MiniGame_Closed;
                Activated -= MiniGame_Activated;
                // After this point ExitGame must not be relied on: it dereferences
                // mainWindowViewModel, so the removal would throw and be logged, leaving the timer
                // running.
                printDrawingImage = null;
                mainWindowViewModel = null;
                matrixHelper = null;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void MiniGame_Activated(object sender, EventArgs e)
        {
            // The field may never have been assigned, hence the null check before forwarding.
            if (Game_Activated != null)
                Game_Activated(sender, e);
        }

        #region 遊戲畫面邊界
        /// <summary>
        /// Sizes this window to the full bounds of the screen that shows current_main_window,
        /// converted from pixels to WPF units; position is not changed. For example a 1920 by 1080
        /// screen at 144 DPI gives a factor of 1.5, so Width 1280 and Height 720.
        /// </summary>
        public void GetPlayBound(Window current_main_window)
        {
            try
            {
                IntPtr hwnd = new WindowInteropHelper(current_main_window).Handle;
                var screen = System.Windows.Forms.Screen.FromHandle(hwnd);
                using var graphics = Graphics.FromHwnd(hwnd);
                // WPF units are 1/96 inch, so dividing the window's DPI by 96 gives pixels per
                // unit.
                double dpi_scale_factor_x = graphics.DpiX / 96.0f;
                double dpi_scale_factor_y = graphics.DpiY / 96.0f;

                this.Width = (screen.Bounds.Width / dpi_scale_factor_x);
                this.Height = (screen.Bounds.Height / dpi_scale_factor_y);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        #endregion

        #region 通訊
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With the default empty name, WPF bindings treat the event as a change to all properties.
        /// </summary>
        public void OnPropertyChanged(string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region 文字轉影像
        /// <summary>
        /// Renders the drawing into a 276 by 168 WPF bitmap and copies its pixels into a new GDI+
        /// bitmap, which the caller then owns. Returns null if anything fails, so callers must
        /// check.
        /// </summary>
        public Bitmap TranslateToBitmap(DrawingImage drawing)
        {
            try
            {
                Image drawings_image = new Image()
                {
                    Source = drawing
                };
                // Arranging gives the element a layout box of the frame size, so Render has a size
                // to draw at.
                drawings_image.Arrange(new Rect(0, 0, matrix_width, matrix_height));
                // At 96 DPI one WPF unit maps to one pixel, so the bitmap is exactly 276 by 168
                // pixels.
                RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(matrix_width, matrix_height, 96, 96, PixelFormats.Pbgra32);
                renderTargetBitmap.Render(drawings_image);

                // Format32bppPArgb has the same premultiplied byte order as Pbgra32, so the pixels
                // can be copied without conversion.
                Bitmap bitmap = new Bitmap(renderTargetBitmap.PixelWidth, renderTargetBitmap.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                BitmapData data = bitmap.LockBits(new Rectangle(System.Drawing.Point.Empty, bitmap.Size),
                                                     ImageLockMode.WriteOnly,
                                                     System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                // Int32Rect.Empty copies the whole image; the buffer length is the locked height
                // times its stride.
                renderTargetBitmap.CopyPixels(Int32Rect.Empty, data.Scan0, data.Height * data.Stride, data.Stride);
                bitmap.UnlockBits(data);
                if (renderTargetBitmap != null)
                {
                    renderTargetBitmap.Clear();
                    renderTargetBitmap = null;
                }

                return bitmap;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Renders printDrawingImage at the frame size and writes it as a PNG named from the local
        /// time, to a relative path, so it lands in the current working directory.
        /// </summary>
        public void PrintImage()
        {
            try
            {
                Image drawings_image = new Image()
                {
                    Source = printDrawingImage
                };
                drawings_image.Arrange(new Rect(0, 0, matrix_width, matrix_height));
                RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(matrix_width, matrix_height, 96, 96, PixelFormats.Pbgra32);
                renderTargetBitmap.Render(drawings_image);
                BitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));

                using (MemoryStream ms = new MemoryStream())
                {
                    encoder.Save(ms);
                    // A MemoryStream still returns its contents from ToArray after Close.
                    ms.Close();
                    // The name is year then zero-padded month, day, hour, minute, second and
                    // three-digit millisecond; hour 9 becomes 09 and millisecond 7 becomes 007.
                    File.WriteAllBytes(DateTime.Now.Year.ToString()
                        + DateTime.Now.Month.ToString().PadLeft(2, '0')
                        + DateTime.Now.Day.ToString().PadLeft(2, '0')
                        + DateTime.Now.Hour.ToString().PadLeft(2, '0')
                        + DateTime.Now.Minute.ToString().PadLeft(2, '0')
                        + DateTime.Now.Second.ToString().PadLeft(2, '0')
                        + DateTime.Now.Millisecond.ToString().PadLeft(3, '0') + ".png", ms.ToArray());
                    Console.WriteLine("Done");

                }
                if (renderTargetBitmap != null)
                {
                    renderTargetBitmap.Clear();
                    renderTargetBitmap = null;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Pairs a formatted text with the point at which DrawTextImage draws its top-left corner.
        /// </summary>
        public class TextToImage
        {

            public TextToImage(FormattedText _formatted_text, PointF _point)
            {
                formattedText = _formatted_text;
                point = _point;
            }

            public FormattedText formattedText { get; set; }
            public PointF point { get; set; }
        }

        /// <summary>
        /// Builds a black background and draws each text over it, then stores the result. The
        /// background is a blank 128 by 128 one-bit image, stretched to 276 by 168.
        /// </summary>
        public void DrawTextImage(List<TextToImage> textToImages)
        {
            try
            {
                //Create a BitmapSource  
                int width = 128;
                int height = width;
                // Bytes per row at one bit per pixel, rounded up to whole bytes: (128 + 7) / 8 =
                // 16.
                int rawStride = (width + 7) / 8;

                // 16 by 128 gives 2048 zero bytes, so every pixel is palette index 0.
                byte[] rawImage = new byte[rawStride * height];



                // A one-entry palette makes index 0 black, so the whole background is black.
                BitmapPalette myPalette = new BitmapPalette(new List<System.Windows.Media.Color> { Colors.Black });
                BitmapSource bitmap = BitmapSource.Create(width, height, 96, 96, PixelFormats.Indexed1, myPalette,
                    rawImage, rawStride);


                // Create DrawingVisual and draw the texts  
                DrawingVisual drawingVisual = new DrawingVisual();
                using (var drawingContext = drawingVisual.RenderOpen())
                {
                    drawingContext.DrawImage(bitmap, new Rect(0, 0, matrix_width, matrix_height));
                    // Texts are drawn in list order, so a later entry paints over an earlier one
                    // where they overlap.
                    foreach (TextToImage text_to_image in textToImages)
                        drawingContext.DrawText(text_to_image.formattedText, text_to_image.point);
                }

                // Kept as the current image, the one PrintImage writes out.
                printDrawingImage = new DrawingImage(drawingVisual.Drawing);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        #endregion

        #region 遊戲音樂方法
        /// <summary>
        /// Builds a new player for each call; anything Play throws is logged rather than passed on.
        /// </summary>
        public void PlayMusic(string file_name)
        {
            try
            {
                new SoundPlayer { SoundLocation = file_name }.Play();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }


        /// <summary>
        /// Removes every entry equal to removeMatrix, duplicates included, then stops the timer.
        /// </summary>
        public void ExitGame(string removeMatrix)
        {
            try
            {
                mainWindowViewModel.RecentMatrixDisplay.RemoveAll(x => x == removeMatrix);

                // Runs after the removal, so if the removal throws, the timer keeps running and
                // the error is only logged.
                playing_timer.Stop();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Returns a copy of the image in which every pixel with any colour becomes white at its
        /// own alpha, and also writes that copy as a timestamped PNG to the working directory on
        /// each call. Returns null on failure.
        /// </summary>
        public BitmapSource ChangeColorToWhite(BitmapImage source)
        {
            try
            {
                int width = source.PixelWidth;
                int height = source.PixelHeight;
                // Bytes per row, rounding bits per pixel up to whole bytes; a 10-pixel-wide 32 bpp
                // image gives 10 × 4 = 40.
                int stride = width * ((source.Format.BitsPerPixel + 7) / 8);

                byte[] pixels = new byte[height * stride];
                source.CopyPixels(pixels, stride, 0);

                // Walks 4 bytes per pixel and, where a pixel has any colour, sets the first three
                // (blue, green, red) to its alpha, which is white in premultiplied Pbgra32.
                // Transparent and black pixels stay as they are. The source must be 32 bpp for the
                // offsets to line up.
                for (int pixelOffset = 0; pixelOffset < stride * source.PixelHeight; pixelOffset += 4)
                {
                    // For example bytes 10, 0, 0, 200 become 200, 200, 200, 200, while 0, 0, 0,
                    // 200 stays unchanged.
                    if (pixels[pixelOffset] > 0 || pixels[pixelOffset + 1] > 0 || pixels[pixelOffset + 2] > 0)
                    {
                        for (int i = pixelOffset; i < pixelOffset + 3; i++)
                        {
                            pixels[i] = pixels[pixelOffset + 3];
                        }
                    }
                }

                PngBitmapEncoder encoder = new PngBitmapEncoder();
                // Pbgra32 is not an indexed format, so no palette is passed.
                encoder.Frames.Add(BitmapFrame.Create(BitmapSource.Create(source.PixelWidth, source.PixelHeight,
                                        source.DpiX, source.DpiY,
                                        PixelFormats.Pbgra32, null,
                                        pixels, stride)));

                using (MemoryStream ms = new MemoryStream())
                {
                    encoder.Save(ms);
                    ms.Close();
                    File.WriteAllBytes(DateTime.Now.Year.ToString()
                        + DateTime.Now.Month.ToString().PadLeft(2, '0')
                        + DateTime.Now.Day.ToString().PadLeft(2, '0')
                        + DateTime.Now.Hour.ToString().PadLeft(2, '0')
                        + DateTime.Now.Minute.ToString().PadLeft(2, '0')
                        + DateTime.Now.Second.ToString().PadLeft(2, '0')
                        + DateTime.Now.Millisecond.ToString().PadLeft(3, '0') + ".png", ms.ToArray());
                    Console.WriteLine("Done");

                }

                // A second BitmapSource is built from the same edited pixels for the caller, apart
                // from the one that was encoded.
                return BitmapSource.Create(source.PixelWidth, source.PixelHeight,
                                        source.DpiX, source.DpiY,
                                        PixelFormats.Pbgra32, null,
                                        pixels, stride);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
                return null;
            }

        }

        /// <summary>
        /// Loads each entry of sounds_path into the shared MediaHelper, creating it if needed;
        /// entries already flagged as loaded are skipped, so calling it again after adding entries
        /// loads only the new ones.
        /// </summary>
        public void LoadSoundPlayers()
        {
            try
            {
                if (mediaPlayers == null)
                {
                    mediaPlayers = new MediaHelper();
                }

                List<string> list = new List<string>();

                foreach (AudioPlayerSetting AudioPlayerSetting in this.sounds_path)
                {
                    if (!AudioPlayerSetting.isLoadComplete)
                    {
                        mediaPlayers.LoadAudio(AudioPlayerSetting.Path, AudioPlayerSetting.SupportPlayers, AudioPlayerSetting.isRepeatly, AudioPlayerSetting.Volume);
                        // The flag is set only after LoadAudio returns, so if it throws, that
                        // entry and the rest of the loop stay unloaded and the next call retries
                        // them.
                        AudioPlayerSetting.isLoadComplete = true;
                    }
                }


                if (list.Count != 0)
                {
                    Logger.WriteLog(LogType.DEBUG_LOG, "list.Count : {0}", list.Count.ToString());
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Returns at once; the task's result tells, once the dispatcher has run the play, whether
        /// the sound started.
        /// </summary>
        public async Task<bool> SoundPlay(string sound)
        {
            bool playAudioSuccess = false;
            try
            {
                await Task.Run(async () => {
                    // Awaiting the dispatcher operation waits until the action has run, so
                    // playAudioSuccess is set before the method returns it.
                    await Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                        if (mediaPlayers != null)
                        {
                            // Takes the first entry with a matching name; an unknown name leaves
                            // path null and the result false.
                            string path = sounds_path.Find(x => x.AudioName == sound)?.Path;
                            if (path != null)
                            {
                                playAudioSuccess = mediaPlayers.PlayAudio(path, isMute);
                            }

                            Logger.WriteLog(LogType.DEBUG_LOG, "PlayAudio : {0}", path);
                        }
        
                    }));
                });
                
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            // False when no MediaHelper exists yet, the name is not found, PlayAudio reports
            // failure, or an exception was logged.
            return playAudioSuccess;
        }

        /// <summary>
        /// Stops every entry in sounds_path by path. The stop is only queued on the dispatcher and
        /// not awaited, so the returned task can finish before the audio has stopped.
        /// </summary>
        public async Task SoundStop()
        {
            try
            {
                if (mediaPlayers != null)
                {
                    await Task.Run(() => {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            for (int i = 0; i < this.sounds_path.Count; i++)
                            {
                                mediaPlayers.StopAudio(sounds_path[i].Path);
                            }
                        }));

                        return Task.CompletedTask;
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// The parameter shadows the isMute field, which stays unchanged, so later SoundPlay calls
        /// still use the field's value. As in SoundStop, the work is queued but not awaited.
        /// </summary>
        public async Task SoundMute(bool isMute)
        {
            try
            {
                if (mediaPlayers != null)
                {
                    await Task.Run(() => {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            for (int i = 0; i < this.sounds_path.Count; i++)
                            {
                                mediaPlayers.MuteAudio(sounds_path[i].Path, isMute);
                            }
                        }));

                        return Task.CompletedTask;
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Hands the flag to PauseAudio for every entry in sounds_path; like SoundStop, it returns
        /// once the work is queued, not once it has run.
        /// </summary>
        public async Task SoundPause(bool pause = true)
        {
            try
            {
                if (mediaPlayers != null)
                {
                    await Task.Run(() => {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            for (int i = 0; i < this.sounds_path.Count; i++)
                            {
                                mediaPlayers.PauseAudio(sounds_path[i].Path, pause);
                            }
                        }));

                        return Task.CompletedTask;
                    });
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// The task is not awaited, so the handler returns at once and the play result is ignored;
        /// nothing plays if this name is not in sounds_path.
        /// </summary>
        public void MouseEnterSound(object sender, MouseEventArgs e)
        {
            SoundPlay("SFX_UI_Hover");
        }

        /// <summary>
        /// Same fire-and-forget call as MouseEnterSound, for the click sound.
        /// </summary>
        public void MouseDownSound(object sender, MouseButtonEventArgs e)
        {
            SoundPlay("SFX_UI_Click");
        }
        #endregion
    }
}
