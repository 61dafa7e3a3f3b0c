/*
 * Plays slot-machine animations frame by frame on one layer, using the frame list, SelectedIndex,
 * timer and repeatCounter of the AnimationHandler base. UpdateAnimationFrame is the timer tick. It
 * advances SelectedIndex, stops the timer to hold the pull-down and standby animations until
 * PullRelease sets isPullRelease, and mirrors Character_Matrix frames to MatrixHelper. At the end
 * of a pass it either counts down repeatCounter or raises the end event.
 * UpdateAnimationImmediately swaps in a new animation when its Level is at least the current one,
 * and otherwise queues it. SetNextAnimation uses it to go back to the layer's normal animation.
 */
using System;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Forms.VisualStyles;
using System.Windows.Media.Animation;
using System.Net.Http.Headers;
using System.Windows;
using System.Reflection;

namespace RenviLix
{
    public class AnimationHandler_SlotGame : AnimationHandler
    {
        //存放擺動事件
        public EventParameter eventParameter;
        /// <summary>
        /// Built by the three-argument constructor for the machine, pointer and pole types; it
        /// stays null for none or the two-argument constructor.
        /// </summary>
        public EventParameter defaultEventParameter;

        //存放下拉框事件
        public bool isPullRelease = false;
        /// <summary>
        /// Makes Dispose run its body only once.
        /// </summary>
        private bool _disposed;
        public MatrixHelper matrixHelper = new MatrixHelper();
        /// <summary>
        /// Besides choosing the default animation, this decides at the end of a pass whether the
        /// end event is raised: none, machine and pointer raise it, pole does not.
        /// </summary>
        public SlotImageType SlotImageType = SlotImageType.none;
        /// <summary>
        /// When false, Character_Matrix frames keep advancing but are not sent to MatrixHelper.
        /// </summary>
        public bool matrixAnimationPlay = true;

        /// <summary>
        /// Leaves SlotImageType as none and defaultEventParameter null.
        /// </summary>
        public AnimationHandler_SlotGame(AnimationLayer layerKey, AnimationHelper animationLibraryHandler) : base(layerKey, animationLibraryHandler)
        {
        }

        public AnimationHandler_SlotGame(AnimationLayer layerKey, AnimationHelper animationLibraryHandler, SlotImageType slotImageType) : base(layerKey, animationLibraryHandler)
        {
            SlotImageType = slotImageType;
            // Each slot part gets a default with Repeat_Count -1 and its matching SlotOperation
            // action on this layer.
            switch (slotImageType)
            {
                case SlotImageType.none:
                    break;

                case SlotImageType.machine:
                    defaultEventParameter = new EventParameter { Repeat_Count = -1, AnimationGroupParameter = new AnimationGroup(layerKey, AnimationTag_Action.SlotOperation_Machine) };
                    break;

                case SlotImageType.pointer:
                    defaultEventParameter = new EventParameter { Repeat_Count = -1, AnimationGroupParameter = new AnimationGroup(layerKey, AnimationTag_Action.SlotOperation_Pointer) };
                    break;

                case SlotImageType.pole:
                    defaultEventParameter = new EventParameter { Repeat_Count = -1, AnimationGroupParameter = new AnimationGroup(layerKey, AnimationTag_Action.SlotOperation_Pole) };
                    break;
            }
        }

        //將下拉框強行拉下
        public void PullRelease()
        {
            try
            {
                // The flag lets the pull-down holds in UpdateAnimationFrame pass, and the index
                // restarts playback at the first frame. The flag is cleared again at the end of a
                // pass or when a new animation is loaded.
                isPullRelease = true;
                SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                Logger.log_error("Layer : " + LayerKey.ToString() + ", Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        public override void UpdateAnimationFrame(object sender, EventArgs e)
        {
            try
            {
                // An empty or missing frame list stops playback instead of indexing into it.
                if (AnimationFrameList == null || AnimationFrameList.Frames.Count() == 0)
                {
                    PlayAnimationFrameTimer.Stop();
                    Logger.WriteLog(LogType.ERROR_LOG, "AnimationFrameList is null : {0}, or Frame count is 0. Stop the timer.", AnimationFrameList == null ? "True" : "False");
                }
                else
                {
                    //是否已經釋放Pole or Effect
                    if (LayerKey == AnimationLayer.Character &&
                        (
                            ((eventParameter.AnimationGroupParameter.Character_Action == AnimationTag_Action.SlotPullDown_Pole ||
                         eventParameter.AnimationGroupParameter.Character_Action == AnimationTag_Action.SlotPullDown_Effect) &&
                         !isPullRelease && SelectedIndex == 6)

                            ||

                            ((eventParameter.AnimationGroupParameter.Character_Action == AnimationTag_Action.SlotPullDown_Pointer ||
                         eventParameter.AnimationGroupParameter.Character_Action == AnimationTag_Action.SlotPullDown_Machine) &&
                         !isPullRelease)

                            ||

                            (eventParameter.AnimationGroupParameter.Character_Action == AnimationTag_Action.SlotStandBy_Pole ||
                             eventParameter.AnimationGroupParameter.Character_Action == AnimationTag_Action.SlotOperation_Pointer)
                            )
                       )
                    {
                        // This check applies only on the Character layer and reads the stored
                        // eventParameter, not AnimationFrameList's. Pole or Effect pull-down stops
                        // at frame 6 until released. Pointer or Machine pull-down stops on any
                        // tick before release. StandBy_Pole and SlotOperation_Pointer always stop.
                        PlayAnimationFrameTimer.Stop();
                    }
                    else
                    {
                        // With 10 frames, indexes 0 to 8 step forward; at index 9, 9 + 1 is not
                        // below 10, so the pass ends.
                        if (SelectedIndex + 1 < AnimationFrameList.Frames.Count())
                        {
                            SelectedIndex++;
                            // A frame is mirrored only on the Character_Matrix layer, only when
                            // its first image is non-null, and only while matrixAnimationPlay is
                            // set.
                            if (LayerKey == AnimationLayer.Character_Matrix && AnimationFrameList.Frames[SelectedIndex][0].BitmapImageSource != null && matrixAnimationPlay)
                            {
                                matrixHelper.ShowMatrix(AnimationFrameList.Frames[SelectedIndex][0].BitmapImageSource, "SlotMachine");
                            }
                        }
                        else
                        {
                            // Clearing the release means the next pass of a pull-down animation is
                            // held again.
                            isPullRelease = false;
                            // Zero marks the last pass. Starting from 2, the first two pass ends
                            // count down to 1 and then 0, and the third raises the end event.
                            if (repeatCounter == 0)
                            {
                                // For the pole type the last pass raises no end event and simply
                                // loops from frame 0.
                                if (SlotImageType == SlotImageType.none || SlotImageType == SlotImageType.machine || SlotImageType == SlotImageType.pointer)
                                {
                                    AnimationEndEventHandler(sender, new AnimationEndEventArgs(AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action));
                                }
                            }
                            else
                            {
                                repeatCounter--;
                            }
                            // Every pass end wraps to frame 0, including after the end event, and
                            // the timer is not stopped here.
                            SelectedIndex = 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Layer : " + LayerKey.ToString() + ", Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        public void UpdateAnimationImmediately(EventParameter eventParameter)
        {
            try
            {
                Animation_CombinedData animation_CombinedData = new Animation_CombinedData();
                animation_CombinedData.Event_Parameter = eventParameter;
                // Equal levels replace the animation, so a level-2 request replaces a playing
                // level-2 one, while a level-1 request is queued.
                if (animation_CombinedData.Event_Parameter.Level >= AnimationFrameList.Event_Parameter.Level)
                {
                    // Stored only for a request that replaces the animation, so the hold checks
                    // keep reading the playing one while a lower request waits in the queue.
                    this.eventParameter = eventParameter;
                    // The lookup takes a wrapper holding only the event parameter. The result's
                    // Event_Parameter is overwritten with the caller's one before use.
                    animation_CombinedData = AnimationLibraryHandler.GetAnimation_Combined(animation_CombinedData);
                    // If the lookup returns null, the old frames stay in place and the timer still
                    // restarts, with a zero interval, from the current index.
                    PlayAnimationFrameTimer.Stop();
                    if (animation_CombinedData != null)
                    {
                        animation_CombinedData.Event_Parameter = eventParameter;
                        AnimationFrameList = animation_CombinedData;
                        SelectedIndex = 0;
                        isPullRelease = false;
                    }
                    else
                    {
                        Logger.log_error("Layer : " + LayerKey.ToString() + ", Error : Can not get the animation", 0, MethodBase.GetCurrentMethod());
                    }
                    PlayAnimationFrameTimer.Interval = TimeSpan.FromMilliseconds(0);
                    PlayAnimationFrameTimer.Start();
                }
                else
                {
                    Logger.log_trace(string.Format("Layer : {0}, Animation : {1}, level is lower. Add to queue", LayerKey.ToString(), animation_CombinedData.Event_Parameter.AnimationGroupParameter.Character_Action), MethodBase.GetCurrentMethod());
                    // The lower-level request goes to AnimationHelper's queue for this layer and
                    // does not touch the playing frames.
                    AnimationLibraryHandler.AddAnimationToQueue(LayerKey, eventParameter);
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Layer : " + LayerKey.ToString() + ", Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
                // After logging, control passes to the base class's
                // Handle_PlayAnimationFrameTimer.
                Handle_PlayAnimationFrameTimer();
            }
        }

        #region ~/Dispose

        ~AnimationHandler_SlotGame()
        {
            Dispose(false);
        }

        /// <summary>
        /// Only an explicit Dispose clears the references. The finalizer path just sets the flag
        /// and calls the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                eventParameter = null;
                matrixHelper = null;
                defaultEventParameter = null;
            }

            _disposed = true;

            base.Dispose(disposing);
        }

        #endregion ~/Dispose

        /// <summary>
        /// Acts only when no action is given or the given one is the one playing. The catch here
        /// logs without the layer name.
        /// </summary>
        public void SetNextAnimation(int level, AnimationTag_Action animationTag_Action = AnimationTag_Action.none)
        {
            try
            {
                AnimationTag_Action animationTag_Action_current = AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action;
                if (animationTag_Action == AnimationTag_Action.none || animationTag_Action_current == animationTag_Action)
                {
                    Animation_CombinedData animation_CombinedData = AnimationLibraryHandler.GetNormalAnimation(LayerKey);
                    animation_CombinedData.Event_Parameter.Level = level;
                    if (animation_CombinedData.Frames.Count != 0)
                    {
                        // Lowering the playing animation to the same level makes the >= check in
                        // UpdateAnimationImmediately pass. For example, playing level 5 with level
                        // 1 requested gives 1 >= 1, so the normal animation replaces it.
                        AnimationFrameList.Event_Parameter.Level = level;
                        UpdateAnimationImmediately(animation_CombinedData.Event_Parameter);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }
    }
}
