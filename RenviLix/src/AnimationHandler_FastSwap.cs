/*
 * Plays one animation layer as a frame sequence, advancing a frame index each time
 * UpdateAnimationFrame runs. At the end of a pass it loops, repeats, or holds a chosen frame.
 * UpdateAnimationImmediately swaps in a new animation only when its level is at least the current
 * one, and otherwise queues it through the helper. SetNextAnimation first lowers the current level
 * so that its swap to the layer's normal animation is accepted. The eventParameter field, set on
 * each accepted swap, is what the end-of-pass rebuild reads.
 */
using System;
using System.Linq;
using System.Reflection;

namespace RenviLix
{
    public class AnimationHandler_FastSwap : AnimationHandler
    {
        public Boolean isDisplayDelegateFrame; // 是否在顯示 delegate 的 Frame
        public Boolean isRepeatForever; // Loop forever
        public int delegateSelectIndex;
        public EventParameter eventParameter;
        /// <summary>
        /// This parameter replaces any request whose character action is none, so such a request
        /// plays Stand on the Character layer.
        /// </summary>
        public EventParameter defaultEventParameter;

        public AnimationHandler_FastSwap(AnimationLayer layerKey, AnimationHelper animationLibraryHandler) : base(layerKey, animationLibraryHandler)
        {
            defaultEventParameter = new EventParameter
            {
                AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.Stand)
            };
        }

        public override void UpdateAnimationFrame(object sender, EventArgs e)
        {
            try
            {
                // An empty or missing sequence stops the timer, and nothing in this method starts
                // it again.
                if (this.AnimationFrameList == null || this.AnimationFrameList.Frames.Count() == 0)
                {
                    this.PlayAnimationFrameTimer.Stop();

                    Logger.WriteLog(LogType.ERROR_LOG, "AnimationFrameList is null : {0}, or Frame count is 0. Stop the timer.", (this.AnimationFrameList == null ? "True" : "False"));
                    return;
                }

                // While the delegated frame is held, the index is reassigned to itself, so every
                // call stays on that frame.
                if (this.isDisplayDelegateFrame)
                {
                    this.SelectedIndex = this.SelectedIndex;
                }
                else if ((this.SelectedIndex + 1) < this.AnimationFrameList.Frames.Count())
                {
                    this.SelectedIndex++;
                }
                else
                {
                    // At the end of a pass the sequence is rebuilt from the last accepted
                    // eventParameter, and the rebuilt one is kept only if it has frames.
                    Animation_CombinedData newAnimation = new Animation_CombinedData(this.eventParameter);

                    if (newAnimation.Frames.Count != 0)
                    {
                        this.AnimationFrameList = newAnimation;
                    }

                    if (this.isRepeatForever)
                    {
                        this.SelectedIndex = 0;
                        this.isDisplayDelegateFrame = false;
                    }
                    else
                    {
                        // With repeatCounter 2, the sequence restarts twice more while counting
                        // down to 0. The pass after that parks on DelegatedSelectedIndex and sets
                        // the hold flag.
                        if (this.repeatCounter == 0)
                        {
                            this.SelectedIndex = this.eventParameter.DelegatedSelectedIndex;
                            this.isDisplayDelegateFrame = true;
                        }
                        else
                        {
                            this.SelectedIndex = 0;
                            this.repeatCounter--;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Layer : " + LayerKey.ToString() + ", Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        public void UpdateAnimationImmediately(EventParameter eventParameter, Boolean isSettingFS = false)
        {
            try
            {
                // The substitution happens before the level check, so the level compared is the
                // default parameter's.
                if (eventParameter.AnimationGroupParameter.Character_Action == AnimationTag_Action.none)
                {
                    eventParameter = this.defaultEventParameter;
                }

                Animation_CombinedData AnimationFrameList = new Animation_CombinedData();
                AnimationFrameList.Event_Parameter = eventParameter;

                // Equal levels pass, so a request of the same level replaces the current
                // animation, while a lower one is queued.
                if (AnimationFrameList.Event_Parameter.Level >= this.AnimationFrameList.Event_Parameter.Level)
                {
                    // The field holds the parameter that plays, the Stand default in place of an
                    // action of none, and not one that is only queued. The end-of-pass rebuild in
                    // UpdateAnimationFrame reads this field.
                    this.eventParameter = eventParameter;
                    AnimationFrameList = AnimationLibraryHandler.GetAnimation_Combined(AnimationFrameList);

                    this.PlayAnimationFrameTimer.Stop();
                    if (AnimationFrameList != null)
                    {
                        // The parameter is written onto the looked-up data again so the stored
                        // sequence carries the caller's parameter, whatever the lookup put there.
                        AnimationFrameList.Event_Parameter = eventParameter;
                        this.AnimationFrameList = AnimationFrameList;

                        // A layer that was holding its delegated frame jumps to the new
                        // parameter's delegated frame instead of restarting at 0. The hold flag is
                        // left as it was.
                        if (this.isDisplayDelegateFrame)
                        {
                            this.SelectedIndex = eventParameter.DelegatedSelectedIndex;
                        }
                        else
                        {
                            this.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        Logger.log_error("Layer : " + LayerKey.ToString() + ", Error : Can not get the animation", 0, MethodBase.GetCurrentMethod());
                    }

                    // The timer restarts even when the lookup failed, in which case the previous
                    // sequence keeps playing.
                    this.PlayAnimationFrameTimer.Interval = TimeSpan.FromMilliseconds(0);
                    this.PlayAnimationFrameTimer.Start();
                }
                else
                {
                    Logger.log_trace(string.Format("Layer : {0}, Animation : {1}, level is lower. Add to queue",
                        LayerKey.ToString(), AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action), MethodBase.GetCurrentMethod());

                    AnimationLibraryHandler.AddAnimationToQueue(LayerKey, eventParameter);
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Layer : " + LayerKey.ToString() + ", Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());

                this.Handle_PlayAnimationFrameTimer(); // if there is an error, stop the animation
            }
        }

        public void SetNextAnimation(int level, AnimationTag_Action animationTag_Action = AnimationTag_Action.none)
        {
            try
            {
                AnimationTag_Action currentAction = this.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action;

                // The method proceeds only for a generic request (none) or one naming the action
                // now playing. A request tied to an action that has since been replaced does
                // nothing.
                if ((animationTag_Action == AnimationTag_Action.none) ||
                    (currentAction == animationTag_Action))
                {
                    Animation_CombinedData AnimationFrameList = AnimationLibraryHandler.GetNormalAnimation(this.LayerKey);

                    AnimationFrameList.Event_Parameter.Level = level;

                    if (AnimationFrameList.Frames.Count != 0)
                    {
                        // Lowering the current level to the requested one lets the level check in
                        // UpdateAnimationImmediately pass. For example, with a current level of 5
                        // and a request of 2, both become 2, so the normal animation plays instead
                        // of being queued.
                        this.AnimationFrameList.Event_Parameter.Level = level;
                        UpdateAnimationImmediately(AnimationFrameList.Event_Parameter, false);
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
