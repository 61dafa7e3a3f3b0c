/*
 * Holds static tuning values for walking around and a set of ready-made event animation requests.
 * Parameter_Init fills the per-direction step table, which stays empty until it runs. Each
 * EventAnimation_* property goes through Event, which wraps a layer and action in an
 * AnimationGroup and stamps a level and an expiry taken from the current time. Callers read a
 * preset and hand the returned object on; nothing here keeps a reference to it.
 */
using System;
using System.Collections.Generic;

namespace RenviLix
{
    /// <summary>
    /// Tuning values and the event animation presets. Each preset property returns a new EventParameter, so
    /// queued copies never share state and ExpireTime counts from the moment of use.
    /// </summary>
    public static class Parameter
    {
        /// <summary>
        /// Event level for simple mode. For scale, the presets below use 200 (low power), 300
        /// (feed) and 600 (hammer game and destroy mode).
        /// </summary>
        public static int AnimationLevel_SimpleMode = 500;
        /// <summary>How far (unscaled px) a run may pass the screen edge before it counts as hitting the wall.</summary>
        public static double CollisionValue_HitTheWall_Width = 40;
        /// <summary>% chance to stop and stand when a walk target is reached.</summary>
        public static int WalkAround_ChangeToStand_ReachTarget_Probability = 30;
        /// <summary>Shortest walk as a share of the working area's smaller side.</summary>
        public static double WalkAround_minDistance_Ratio = 0.1;
        /// <summary>
        /// A fixed shortest walk in pixels, kept beside the ratio above. For a 1920x1080 working
        /// area, the ratio alone gives 0.1 x 1080 = 108.
        /// </summary>
        public static double WalkAround_minDistance = 50;
        /// <summary>% chance that a walk goes as far as the screen allows.</summary>
        public static int WalkAround_MaxDistance_Probability = 20;
        /// <summary>Step presets (Left, Top, FrameDelay, MoveDelay) per walk direction.</summary>
        public static Dictionary<AnimationTag_Action, List<MoveParameters>> WalkAround_MoveParametersList = new Dictionary<AnimationTag_Action, List<MoveParameters>>();

        /// <summary>
        /// Replaces the table with ten entries: the eight WalkAround directions and the two runs,
        /// matching the action sets SupportedModeHelper checks. Until this runs, the table is the
        /// empty dictionary from its initializer, so a lookup by direction finds no entry; it has
        /// to run before the first walk.
        /// </summary>
        public static void Parameter_Init()
        {
            // Diagonal directions carry two presets whose Top step is 1 or 2, giving a shallower
            // and a steeper slant; straight directions carry one. The run entries move 6 instead
            // of 2 per step and halve a walk's 82 and 18 to 41 and 9.
            WalkAround_MoveParametersList = new Dictionary<AnimationTag_Action, List<MoveParameters>>
            {
                { AnimationTag_Action.WalkAround_Up, new List<MoveParameters> { new MoveParameters(0, -2, 82, 18, 3) } },
                { AnimationTag_Action.WalkAround_RU, new List<MoveParameters> { new MoveParameters(2, -1, 82, 18, 3), new MoveParameters(2, -2, 82, 18, 3) } },
                { AnimationTag_Action.WalkAround_Right, new List<MoveParameters> { new MoveParameters(2, 0, 82, 18, 3) } },
                { AnimationTag_Action.WalkAround_RD, new List<MoveParameters> { new MoveParameters(2, 1, 82, 18, 3), new MoveParameters(2, 2, 82, 18, 3) } },
                { AnimationTag_Action.WalkAround_Down, new List<MoveParameters> { new MoveParameters(0, 2, 82, 18, 3) } },
                { AnimationTag_Action.WalkAround_LD, new List<MoveParameters> { new MoveParameters(-2, 1, 82, 18, 3), new MoveParameters(-2, 2, 82, 18, 3) } },
                { AnimationTag_Action.WalkAround_Left, new List<MoveParameters> { new MoveParameters(-2, 0, 82, 18, 3) } },
                { AnimationTag_Action.WalkAround_LU, new List<MoveParameters> { new MoveParameters(-2, -1, 82, 18, 3), new MoveParameters(-2, -2, 82, 18, 3) } },
                { AnimationTag_Action.WalkAround_Right_Run, new List<MoveParameters> { new MoveParameters(6, 0, 41, 9, 3) } },
                { AnimationTag_Action.WalkAround_Left_Run, new List<MoveParameters> { new MoveParameters(-6, 0, 41, 9, 3) } },
            };
        }

        /// <summary>
        /// Builds one request: the layer and action become an AnimationGroup, and ExpireTime is the
        /// current local time plus timeOut. With the default 60000, a preset read now expires 60
        /// seconds later.
        /// </summary>
        private static EventParameter Event(AnimationLayer layer, AnimationTag_Action action, int level, int timeOut = 60000)
        {
            return new EventParameter
            {
                AnimationGroupParameter = new AnimationGroup(layer, action),
                Level = level,
                TimeOut = timeOut,
                ExpireTime = DateTime.Now.AddMilliseconds(timeOut),
            };
        }

        /// <summary>
        /// Most presets come in pairs, one for the Character layer and one for Character_Matrix,
        /// with the same action and level. None passes a timeout, so each expires one minute after
        /// it is read.
        /// </summary>
        public static EventParameter EventAnimation_LowPower => Event(AnimationLayer.Character, AnimationTag_Action.LowPower, 200);
        public static EventParameter EventAnimation_LowPower_Matrix => Event(AnimationLayer.Character_Matrix, AnimationTag_Action.LowPower, 200);
        /// <summary>
        /// The hammer game entry, exit and OMNI presets use level 600, the highest among these
        /// presets, which they share with destroy mode.
        /// </summary>
        public static EventParameter EventAnimation_WAM_Enter => Event(AnimationLayer.Character, AnimationTag_Action.WAM_HammerDebut, 600);
        public static EventParameter EventAnimation_WAM_Enter_Matrix => Event(AnimationLayer.Character_Matrix, AnimationTag_Action.WAM_HammerDebut, 600);
        public static EventParameter EventAnimation_WAM_Exit => Event(AnimationLayer.Character, AnimationTag_Action.WAM_HammerLeave, 600);
        public static EventParameter EventAnimation_WAM_Exit_Matrix => Event(AnimationLayer.Character_Matrix, AnimationTag_Action.WAM_HammerLeave, 600);
        public static EventParameter EventAnimation_WAM_OMNIAppear => Event(AnimationLayer.Character, AnimationTag_Action.WAM_OMNIAppear, 600);
        public static EventParameter EventAnimation_WAM_OMNIAppear_Matrix => Event(AnimationLayer.Character_Matrix, AnimationTag_Action.WAM_OMNIAppear, 600);
        public static EventParameter EventAnimation_WAM_OMNIMissHit => Event(AnimationLayer.Character, AnimationTag_Action.WAM_OMNIMissHit, 600);
        public static EventParameter EventAnimation_WAM_OMNIMissHit_Matrix => Event(AnimationLayer.Character_Matrix, AnimationTag_Action.WAM_OMNIMissHit, 600);
        /// <summary>
        /// Feed presets use level 300, above low power's 200 and below the 600 of the hammer and
        /// destroy presets.
        /// </summary>
        public static EventParameter EventAnimation_Feed_Covet => Event(AnimationLayer.Character, AnimationTag_Action.Feed_Covet, 300);
        public static EventParameter EventAnimation_Feed_Covet_Matrix => Event(AnimationLayer.Character_Matrix, AnimationTag_Action.Feed_Covet, 300);
        public static EventParameter EventAnimation_Feed_Hungry => Event(AnimationLayer.Character, AnimationTag_Action.Feed_Hungry, 300);
        public static EventParameter EventAnimation_Feed_Hungry_Matrix => Event(AnimationLayer.Character_Matrix, AnimationTag_Action.Feed_Hungry, 300);
        public static EventParameter EventAnimation_Feed_Sulkily => Event(AnimationLayer.Character, AnimationTag_Action.Feed_Sulkily, 300);
        public static EventParameter EventAnimation_Feed_Sulkily_Matrix => Event(AnimationLayer.Character_Matrix, AnimationTag_Action.Feed_Sulkily, 300);
        public static EventParameter EventAnimation_Feed_Foraging => Event(AnimationLayer.Character, AnimationTag_Action.Feed_Foraging, 300);
        public static EventParameter EventAnimation_Feed_Foraging_Matrix => Event(AnimationLayer.Character_Matrix, AnimationTag_Action.Feed_Foraging, 300);
        public static EventParameter EventAnimation_DestroyMode_DestroyMode_Graffiti => Event(AnimationLayer.Character, AnimationTag_Action.DestroyMode_Graffiti, 600);
        public static EventParameter EventAnimation_DestroyMode_DestroyMode_Graffiti_Matrix => Event(AnimationLayer.Character_Matrix, AnimationTag_Action.DestroyMode_Graffiti, 600);
        public static EventParameter EventAnimation_DestroyMode_HammerTime_Big_Force => Event(AnimationLayer.Character, AnimationTag_Action.DestroyMode_HammerTime_Big_Force, 600);
        public static EventParameter EventAnimation_DestroyMode_HammerTime_Big_Force_Matrix => Event(AnimationLayer.Character_Matrix, AnimationTag_Action.DestroyMode_HammerTime_Big_Force, 600);
        public static EventParameter EventAnimation_DestroyMode_HammerTime_Samll_Force => Event(AnimationLayer.Character, AnimationTag_Action.DestroyMode_HammerTime_Samll_Force, 600);
    }
}
