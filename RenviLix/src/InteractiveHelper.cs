using System.Windows;

namespace RenviLix
{
    /// <summary>
    /// What the mascot plays when it is clicked.
    /// </summary>
    public static class InteractiveHelper
    {
        /// <summary>
        /// Standing or sitting: a click above levelHeight (the head) puts on the mask, a lower one
        /// sprays paint. While walking around, a click makes it stand.
        /// </summary>
        public static DialogContentItem MouseLeftInteractive_GetAnimation(AnimationLayer layer, AnimationTag_CurrentPosture posture, double levelHeight, Point clickedPoint)
        {
            AnimationTag_Action action = AnimationTag_Action.Stand;
            if (posture == AnimationTag_CurrentPosture.Stand)
                action = clickedPoint.Y < levelHeight ? AnimationTag_Action.Mask : AnimationTag_Action.SprayPaint;
            return new DialogContentItem(action) { Layer = layer, Level = AppInfo.AnimationLevel_3 };
        }

        /// <summary>
        /// A hungry mascot is fed, a whack-a-mole pop-up is hit and a destroying mascot comes back;
        /// any other action gives null.
        /// </summary>
        public static EventParameter MouseLeftInteractive_GetAnimation(AnimationLayer layer, AnimationTag_CurrentPosture posture, AnimationTag_Action currentAction)
        {
            // Each reaction takes the level of the event it answers, so it replaces that event at once.
            EventParameter eventParameter;
            switch (currentAction)
            {
                case AnimationTag_Action.Feed_Covet:
                case AnimationTag_Action.Feed_Hungry:
                    eventParameter = Parameter.EventAnimation_Feed_Covet;
                    eventParameter.AnimationGroupParameter.Character_Action = AnimationTag_Action.Feed_Feeding;
                    break;
                case AnimationTag_Action.WAM_OMNIAppear:
                case AnimationTag_Action.WAM_OMNIMissHit:
                    eventParameter = Parameter.EventAnimation_WAM_OMNIAppear;
                    eventParameter.AnimationGroupParameter.Character_Action = AnimationTag_Action.WAM_OMNIHit;
                    break;
                case AnimationTag_Action.DestroyMode_HammerTime_Big_Force:
                case AnimationTag_Action.DestroyMode_HammerTime_Samll_Force:
                case AnimationTag_Action.DestroyMode_Graffiti:
                    eventParameter = Parameter.EventAnimation_DestroyMode_DestroyMode_Graffiti;
                    eventParameter.AnimationGroupParameter.Character_Action = AnimationTag_Action.Appear;
                    break;
                default:
                    return null;
            }
            eventParameter.AnimationGroupParameter.Layer = layer;
            return eventParameter;
        }
    }
}
