using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RenviLix
{
    /// <summary>
    /// Plays the plane game's clips on the LED matrix. A clip stops on its last frame once its
    /// repeats are done. An overlay given with the request is drawn over every frame.
    /// </summary>
    class AnimationHandler_ShootingPlane : AnimationHandler
    {
        private bool _disposed = false;

        public MatrixHelper matrixHelper = new MatrixHelper();

        /// <summary>
        /// Owned by this handler. It is disposed when a new request replaces it and on explicit
        /// disposal.
        /// </summary>
        private System.Drawing.Bitmap overlayBitmap;

        public AnimationHandler_ShootingPlane(AnimationLayer layerKey, AnimationHelper animationLibraryHandler) : base(layerKey, animationLibraryHandler)
        {
        }

        public override void UpdateAnimationFrame(object sender, EventArgs e)
        {
            try
            {
                if (AnimationFrameList == null || AnimationFrameList.Frames.Count() == 0)
                {
                    PlayAnimationFrameTimer.Stop();
                    Logger.WriteLog(LogType.ERROR_LOG, "AnimationFrameList is null : {0}, or Frame count is 0. Stop the timer.",
                        AnimationFrameList == null ? "True" : "False");
                    return;
                }

                if (SelectedIndex + 1 < AnimationFrameList.Frames.Count())
                {
                    SelectedIndex++;
                    System.Drawing.Bitmap frame = AnimationFrameList.Frames[SelectedIndex][0].BitmapImageSource;
                    // Only the matrix layer draws. Other layers advance the index without output.
                    if (this.LayerKey == AnimationLayer.Character_Matrix && frame != null)
                    {
                        if (overlayBitmap == null)
                        {
                            matrixHelper.ShowMatrix(frame, "ShootingPlane");
                        }
                        else
                        {
                            // Drawing into a copy keeps the overlay off the stored frame, which is
                            // shown again on each repeat. The copy is disposed as soon as
                            // ShowMatrix returns, so ShowMatrix must not keep it.
                            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(frame))
                            {
                                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
                                {
                                    // The overlay is drawn at its own size from the top-left
                                    // corner. Its transparent pixels leave the frame visible.
                                    graphics.DrawImage(overlayBitmap, 0, 0, overlayBitmap.Width, overlayBitmap.Height);
                                }
                                matrixHelper.ShowMatrix(bitmap, "ShootingPlane");
                            }
                        }
                    }
                }
                else if (repeatCounter == 0)
                {
                    // The timer stops with the index on the last frame, which keeps the clip on
                    // its final image. Only a new request starts the timer again.
                    PlayAnimationFrameTimer.Stop();
                }
                else
                {
                    repeatCounter--;
                    // With repeatCounter 1 the clip plays twice. Frame 0 is never sent, because it
                    // is reached only by this reset.
                    SelectedIndex = 0;
                }
            }
            catch (Exception exc)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", exc.ToString());
            }
        }

        public void UpdateAnimationImmediately(EventParameter eventParameter)
        {
            // Passing no overlay also disposes and clears any overlay set earlier.
            UpdateAnimationImmediately(eventParameter, null);
        }

        public void UpdateAnimationImmediately(EventParameter eventParameter, DrawingGroup overlay)
        {
            try
            {
                // The overlay is swapped before the level check. A request that is only queued
                // still changes the overlay drawn on the playing clip.
                overlayBitmap?.Dispose();
                overlayBitmap = overlay == null ? null : RenderOverlay(overlay);

                Animation_CombinedData result = new Animation_CombinedData();
                result.Event_Parameter = eventParameter;
                // An equal level replaces the playing clip, and only a strictly lower level is
                // queued.
                if (result.Event_Parameter.Level >= AnimationFrameList.Event_Parameter.Level)
                {
                    result = AnimationLibraryHandler.GetAnimation_Combined(result);
                    PlayAnimationFrameTimer.Stop();
                    if (result != null)
                    {
                        result.Event_Parameter = eventParameter;
                        AnimationFrameList = result;
                        SelectedIndex = 0;
                    }
                    else
                    {
                        Logger.WriteLog(LogType.ERROR_LOG, "Layer : {0}, Error : Can not get the animation", LayerKey.ToString());
                    }
                    // A zero interval makes the first tick of the new clip come as soon as the
                    // timer allows. After a failed lookup the previous clip carries on.
                    PlayAnimationFrameTimer.Interval = TimeSpan.FromMilliseconds(0);
                    PlayAnimationFrameTimer.Start();
                }
                else
                {
                    AnimationLibraryHandler.AddAnimationToQueue(LayerKey, eventParameter);
                }
            }
            catch (Exception exc)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", exc.ToString());
                Handle_PlayAnimationFrameTimer();
            }
        }

        /// <summary>
        /// Renders the overlay at matrix size into a bitmap that can be drawn over the frames.
        /// </summary>
        private static System.Drawing.Bitmap RenderOverlay(DrawingGroup overlay)
        {
            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                drawingContext.DrawDrawing(overlay);
            }
            // At 96 DPI one device-independent unit is one pixel. The overlay is drawn in matrix
            // pixels, and anything outside matrix_width by matrix_height is cut off.
            RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(MiniGameWindow.matrix_width, MiniGameWindow.matrix_height, 96, 96, PixelFormats.Pbgra32);
            renderTargetBitmap.Render(drawingVisual);
            // Pbgra32 and Format32bppPArgb both store premultiplied 32-bit pixels in the same byte
            // order, so CopyPixels can write straight into the locked bits.
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(MiniGameWindow.matrix_width, MiniGameWindow.matrix_height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            System.Drawing.Imaging.BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
                System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            // Int32Rect.Empty copies the whole image. The buffer is Height × Stride bytes; at 4
            // bytes per pixel, e.g. a 32-pixel-wide matrix gives 128-byte rows.
            renderTargetBitmap.CopyPixels(Int32Rect.Empty, data.Scan0, data.Height * data.Stride, data.Stride);
            bitmap.UnlockBits(data);
            return bitmap;
        }

        ~AnimationHandler_ShootingPlane()
        {
            Dispose(false);
        }

        /// <summary>
        /// Repeated calls do nothing. The overlay bitmap is released only on explicit disposal, not
        /// by the finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // Any tick that still runs after disposal fails inside its try block and is only
                // logged.
                matrixHelper = null;
                overlayBitmap?.Dispose();
                overlayBitmap = null;
            }

            _disposed = true;
            base.Dispose(disposing);
        }
    }
}
