/*
 * Plays a matrix-layer animation that keeps choosing one of three actions at random and sends each
 * frame's image to the matrix display. On each call, UpdateAnimationFrame advances SelectedIndex
 * and shows the frame through matrixHelper. At the end of the sequence it either counts down
 * repeatCounter or, once that is zero, loads a new random action. StartPlay begins the cycle when
 * the matrix mode is supported. UpdateAnimationImmediately swaps in an event whose level is at
 * least the current one and restarts PlayAnimationFrameTimer; a lower-level event is queued
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenviLix
{
    class AnimationHandler_WAM : AnimationHandler
    {
        // To detect redundant calls
        private bool _disposed = false;

        /// <summary>
        /// Set by the constructor and cleared in Dispose(true), so it is only usable between those
        /// two points.
        /// </summary>
        public MatrixHelper matrixHelper;

        /// <summary>
        /// These are the candidates for every random pick. All share AnimationLevel_1 and the same
        /// TimeOut, so a newly picked action always passes the level check in
        /// UpdateAnimationImmediately against a current action from this list.
        /// </summary>
        private List<EventParameter> PlayList = new List<EventParameter>()
        {
            new EventParameter() {
                AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character_Matrix, AnimationTag_Action.WAM_OMNIAppear),
                Level = AppInfo.AnimationLevel_1,
                TimeOut = 120000
            },
            new EventParameter() {
                AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character_Matrix, AnimationTag_Action.WAM_OMNIHit),
                Level = AppInfo.AnimationLevel_1,
                TimeOut = 120000
            },
            new EventParameter() {
                AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character_Matrix, AnimationTag_Action.WAM_OMNIMissHit),
                Level = AppInfo.AnimationLevel_1,
                TimeOut = 120000
            },
        };

        public AnimationHandler_WAM(AnimationLayer layerKey, AnimationHelper animationLibraryHandler, MatrixHelper _matrixHelper) : base(layerKey, animationLibraryHandler)
        {
            matrixHelper = _matrixHelper;
        }

        /// <summary>
        /// ///////////////////////////////////////////////////////////////////////////////////////
        /// public Function
        /// ///////////////////////////////////////////////////////////////////////////////////////
        /// </summary>

        public override void UpdateAnimationFrame(object sender, EventArgs e)
        {
            try
            {
                if (AnimationFrameList == null || AnimationFrameList.Frames.Count() == 0)
                {
                    // The timer is stopped so it does not keep firing while there is nothing to
                    // show; it runs again only after UpdateAnimationImmediately restarts it.
                    PlayAnimationFrameTimer.Stop();
                    Logger.WriteLog(LogType.ERROR_LOG, "AnimationFrameList is null : {0}, or Frame count is 0. Stop the timer.",
                        AnimationFrameList == null ? "True" : "False");
                    return;
                }

                // For example, with 5 frames and SelectedIndex 3, the index becomes 4 and that
                // frame is shown; at index 4, 5 is not below 5, so the end-of-sequence branch
                // runs.
                if (SelectedIndex + 1 < AnimationFrameList.Frames.Count())
                {
                    SelectedIndex++;
                    if (this.LayerKey == AnimationLayer.Character_Matrix)
                    {
                        // Only the first image of each frame goes to the matrix; a null image is
                        // skipped, but the index has still advanced.
                        if (AnimationFrameList.Frames[SelectedIndex][0].BitmapImageSource != null)
                        {
                            matrixHelper.ShowMatrix(AnimationFrameList.Frames[SelectedIndex][0].BitmapImageSource, "WAM");
                        }
                    }
                }
                else
                {
                    #region play random action
                    // A nonzero repeatCounter makes the same sequence replay from index 0 until it
                    // reaches zero, and only then is a new action picked.
                    if (repeatCounter == 0)
                    {
                        EventParameter nextEventParameter = this.PlayList[MathExtension.GetRandomValue(0, this.PlayList.Count() - 1)];
                        UpdateAnimationImmediately(nextEventParameter);
                    }
                    else
                    {
                        repeatCounter--;
                    }
                    #endregion
                    // This resets the index for the replay case; after a successful pick,
                    // UpdateAnimationImmediately has already set it to 0.
                    SelectedIndex = 0;
                }
            }
            catch (Exception exc)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}",
                    exc.ToString());
            }
        }

        public void StartPlay()
        {
            try
            {
                // If the mode is unsupported, nothing is loaded or started and only an error is
                // logged.
                if (SupportedModeHelper.isSupport_WAM_Matrix)
                {
                    #region play random action
                    EventParameter nextEventParameter = this.PlayList[MathExtension.GetRandomValue(0, this.PlayList.Count() - 1)];
                    UpdateAnimationImmediately(nextEventParameter);
                    #endregion
                }
                else
                {
                    Logger.WriteLog(LogType.ERROR_LOG, "Error : Some matrix images of the WAM are missing");
                }
            }
            catch (Exception exc)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}",
                    exc.ToString());
            }
        }
        public void UpdateAnimationImmediately(EventParameter eventParameter)
        {
            try
            {
                Animation_CombinedData result = new Animation_CombinedData();
                result.Event_Parameter = eventParameter;
                // The new event replaces the current animation only if its level is equal or
                // higher; otherwise it goes to the queue below.
                if (result.Event_Parameter.Level >= AnimationFrameList.Event_Parameter.Level)
                {
                    result = AnimationLibraryHandler.GetAnimation_Combined(result);
                    // The timer is stopped before AnimationFrameList and SelectedIndex change, so
                    // no tick runs in between.
                    PlayAnimationFrameTimer.Stop();//Interrupt the current animation timer
                    if (result != null)
                    {
                        // The requesting event is written back onto the result, so the next level
                        // comparison above uses this event's level.
                        result.Event_Parameter = eventParameter;
                        AnimationFrameList = result;
                        SelectedIndex = 0;
                    }
                    else
                    {
                        Logger.WriteLog(LogType.ERROR_LOG, "Layer : {0}, Error : Can not get the animation",
                            LayerKey.ToString());
                    }
                    // Zero interval so the first tick comes at once; the timer is restarted even
                    // when fetching failed, which resumes the previous animation.
                    PlayAnimationFrameTimer.Interval = TimeSpan.FromMilliseconds(0);
                    PlayAnimationFrameTimer.Start();
                }
                else
                {
                    Logger.WriteLog(LogType.DEBUG_LOG, "Layer : {0}, Animation : {1}, level is lower. Add to queue",
                        LayerKey.ToString(), result.Event_Parameter.AnimationGroupParameter.Character_Action.ToString());
                    // A lower-level request is handed to the library's queue for this layer
                    // instead of being dropped.
                    AnimationLibraryHandler.AddAnimationToQueue(LayerKey, eventParameter);
                }
            }
            catch (Exception exc)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}",
                    exc.ToString());

                // On any failure, timer handling is passed to the base class helper.
                Handle_PlayAnimationFrameTimer();
            }
        }

        ~AnimationHandler_WAM()
        {
            // The finalizer passes false, so matrixHelper is left alone and only the base cleanup
            // for that case runs.
            Dispose(false);
        }

        protected override void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here, so base.Dispose runs at most once through this
            // override.
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                matrixHelper = null;
            }

            _disposed = true;
            base.Dispose(disposing);
        }
    }
}
