/*
 * Answers whether optional modes can run by probing the disk for every animation a mode needs. The
 * nullable fields hold the last answer. The walk and simple mode properties fall back to their
 * check methods, which write the field. The two hammer game properties assign their field inline
 * with ??=.
 */
using System.IO;
using System.Linq;

namespace RenviLix
{
    /// <summary>
    /// A mode is supported when the animations it plays are installed (as a dll or as a folder).
    /// Each flag is worked out on first read and again by its check method.
    /// </summary>
    public static class SupportedModeHelper
    {
        /// <summary>
        /// null means not checked yet; once a field is set, its property returns the stored value
        /// without touching the disk.
        /// </summary>
        private static bool? _WalkAround, _WalkAroundInteractive, _LongPress, _SimpleMode, _WAM, _WAM_Matrix;

        public static bool isSupport_WalkAround { get { return _WalkAround ?? WalkAroundModeCheck(); } }
        public static bool isSupport_WalkAroundInteractive { get { return _WalkAroundInteractive ?? WalkAroundInteractiveModeCheck(); } }
        public static bool isSupport_SimpleMode { get { return _SimpleMode ?? SimpleModeCheck(); } }
        public static bool isSupport_WAM { get { return _WAM ??= IsInstalled("", AnimationLayer.Character, AnimationTag_Action.WAM_OMNIAppear, AnimationTag_Action.WAM_OMNIHit, AnimationTag_Action.WAM_OMNIMissHit); } }
        public static bool isSupport_WAM_Matrix { get { return _WAM_Matrix ??= IsInstalled("", AnimationLayer.Character_Matrix, AnimationTag_Action.WAM_OMNIAppear, AnimationTag_Action.WAM_OMNIHit, AnimationTag_Action.WAM_OMNIMissHit); } }

        public static bool WalkAroundModeCheck()
        {
            _WalkAround = IsInstalled("", AnimationLayer.Character, AnimationTag_Action.WalkAround_Up, AnimationTag_Action.WalkAround_RU, AnimationTag_Action.WalkAround_Right,
                AnimationTag_Action.WalkAround_RD, AnimationTag_Action.WalkAround_Down, AnimationTag_Action.WalkAround_LD, AnimationTag_Action.WalkAround_Left, AnimationTag_Action.WalkAround_LU);
            return _WalkAround.Value;
        }

        public static bool WalkAroundInteractiveModeCheck()
        {
            // Checks only the two run animations; the eight walk directions are covered by
            // WalkAroundModeCheck.
            _WalkAroundInteractive = IsInstalled("", AnimationLayer.Character, AnimationTag_Action.WalkAround_Left_Run, AnimationTag_Action.WalkAround_Right_Run);
            return _WalkAroundInteractive.Value;
        }

        /// <summary>
        /// Holding the mouse button plays the Alarm animation.
        /// </summary>
        public static bool LongPressModeCheck()
        {
            _LongPress = IsInstalled("", AnimationLayer.Character, AnimationTag_Action.Alarm);
            return _LongPress.Value;
        }

        public static bool SimpleModeCheck()
        {
            // Simple mode loads its animations in parts, "Role" first.
            _SimpleMode = IsInstalled("Role", AnimationLayer.Character, AnimationTag_Action.Minimized, AnimationTag_Action.Minimized_2, AnimationTag_Action.Minimized_Revert, AnimationTag_Action.Minimized_Revert_2);
            return _SimpleMode.Value;
        }

        /// <summary>
        /// Every action must pass, and an empty list passes. An action passes when its dll exists
        /// at the path built with parameter, or when its image folder holds a Config.json.
        /// </summary>
        private static bool IsInstalled(string parameter, AnimationLayer layer, params AnimationTag_Action[] actions)
        {
            return actions.All(action =>
            {
                AnimationGroup group = new AnimationGroup(layer, action);
                // parameter is passed only when building the dll path; the folder path is built
                // without it.
                return File.Exists(AnimationGroup.GetAnimationPath(group, ImageType.dll, AppInfo.BaseDir, parameter))
                    || File.Exists(Path.Combine(AnimationGroup.GetAnimationPath(group, ImageType.image, AppInfo.BaseDir), "Config.json"));
            });
        }
    }
}
