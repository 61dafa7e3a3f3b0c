/*
 * Extends the layer player to mirror frames onto an LED matrix. Its tick handler repeats the base
 * stepping logic and, after each forward step, sends the new frame's bitmap to
 * MatrixHelper.ShowMatrix when isLedMatrix and isLSVersion are both true. The two flags are copied
 * into matrixHelper whenever they change. Unlike the base handler, the end of an animation does
 * not raise AnimationEndEventHandler.
 */
using System;
using System.Linq;
using static RenviLix.MainWindowViewModel;

namespace RenviLix
{
    public class AnimationHandler_Matrix : AnimationHandler
    {
        public AnimationHandler_Matrix(AnimationLayer layerKey, AnimationHelper animationLibraryHandler) : base(layerKey, animationLibraryHandler)
        {
        }


        bool _isLedMatrix;
        /// <summary>
        /// Setting a new value copies it into matrixHelper and raises this class's own
        /// PropertyChanged.
        /// </summary>
        public bool isLedMatrix
        {
            get
            {
                return this._isLedMatrix;
            }
            set
            {
                if (this._isLedMatrix != value)
                {
                    this._isLedMatrix = value;
                    this.matrixHelper.isLedMatrix = this._isLedMatrix;
                    this.OnPropertyChanged("isLedMatrix");
                }
            }
        }
        bool _isLSVersion;
        /// <summary>
        /// Same pattern as isLedMatrix: a change is copied into matrixHelper and announced.
        /// </summary>
        public bool isLSVersion
        {
            get
            {
                return this._isLSVersion;
            }
            set
            {
                if (this._isLSVersion != value)
                {
                    this._isLSVersion = value;
                    this.matrixHelper.isLSVersion = this._isLSVersion;
                    this.OnPropertyChanged("isLSVersion");
                }
            }
        }

        /// <summary>
        /// This new event hides the base PropertyChanged. Listeners attached through an
        /// AnimationHandler reference get the base notifications, but not isLedMatrix or
        /// isLSVersion changes.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propertyName = "")
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Created with the object and shared by both flag setters and the tick handler.
        /// </summary>
        public MatrixHelper matrixHelper = new MatrixHelper();

        /// <summary>
        /// Override of the timer tick; empty-list recovery and repeat counting behave as in the
        /// base method.
        /// </summary>
        public override void UpdateAnimationFrame(object sender, EventArgs e)
        {
            try
            {
                if (isFrozen)
                {
                    PlayAnimationFrameTimer.Stop();
                    Logger.WriteLog(LogType.DEBUG_LOG, "isFrozen : {0}, Stop the timer.", LayerKey.ToString());
                    return;
                }
                else if(AnimationFrameList == null  || AnimationFrameList.Frames.Count() == 0)
                {
                    Logger.WriteLog(LogType.INFO_LOG, "Layer : {0}, AnimationFrameList is null : {1}, or Frame count is 0. Try to get next animation", LayerKey.ToString(), AnimationFrameList == null ? "True" : "False");
                    if (!TryGetNextAnimation())
                    {
                        PlayAnimationFrameTimer.Stop();
                        Logger.WriteLog(LogType.ERROR_LOG, "Layer : {0}, AnimationFrameList is null : {1}, Fail to get the next animation. Stop the timer.", LayerKey.ToString(), AnimationFrameList == null ? "True" : "False");
                        return;
                    }
                    else
                    {
                        Logger.WriteLog(LogType.INFO_LOG, "Layer : {0}, Get next animation sucess", LayerKey.ToString());
                        return;
                    }
                }

                if ((SelectedIndex + 1) < AnimationFrameList.Frames.Count())
                {
                    SelectedIndex += 1;

                    // Only frames with a bitmap are sent, and only when both flags are set.
                    if (AnimationFrameList.Frames[SelectedIndex][0].BitmapImageSource != null && isLedMatrix==true && isLSVersion==true)
                    {
                        matrixHelper.ShowMatrix(AnimationFrameList.Frames[SelectedIndex][0].BitmapImageSource,"OMNI");

                    }
                }
                else
                {
                    if (repeatCounter == 0)
                    {
                        // No AnimationEndEventHandler call here, unlike the base handler.
                        TryGetNextAnimation();
                       
                    }
                    else
                    {
                        repeatCounter -= 1;


                    }
                    // Wrapping to 0 shows the first frame through the SelectedIndex setter but
                    // does not send it to the matrix.
                    SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not the full exception text.
                Logger.log_error("PutImagetoMatrix: " + ex.Message, 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }
    }
}
