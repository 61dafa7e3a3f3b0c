using System;
using System.Reflection;

namespace RenviLix
{
    /// <summary>
    /// Layer handler of the main window (Background, Character, Foreground, SimpleMode).
    /// </summary>
    public class AnimationHandler_Main : AnimationHandler
    {
        public AnimationHandler_Main(AnimationLayer layerKey, AnimationHelper animationLibraryHandler) : base(layerKey, animationLibraryHandler)
        {
        }

        /// <summary>
        /// Acts only when no action is given or the given action is the one now playing. It then
        /// switches the layer to its normal animation at the given level; force skips the level check.
        /// </summary>
        public void SetNextAnimation(int level, AnimationTag_Action animationTag_Action = AnimationTag_Action.none, bool isForceUpdate = false)
        {
            try
            {
                AnimationTag_Action currentAction = this.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action;
                if (animationTag_Action == AnimationTag_Action.none || currentAction == animationTag_Action)
                {
                    Animation_CombinedData normalAnimation = AnimationLibraryHandler.GetNormalAnimation(this.LayerKey);
                    normalAnimation.Event_Parameter.Level = level;
                    if (normalAnimation.Frames.Count != 0)
                    {
                        this.AnimationFrameList.Event_Parameter.Level = level;
                        UpdateAnimationImmediately(normalAnimation.Event_Parameter, isForceUpdate);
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
