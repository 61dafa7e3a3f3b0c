/*
 * Declares the enums and constant ints shared across the app: animation names and layers, posture,
 * image kinds, event and time types, effect status codes, usage and score record tags, and
 * achievement and badge types.
 */
namespace RenviLix
{
    /// <summary>Animation names; ToString() gives the dll/folder name of the animation.</summary>
    public enum AnimationTag_Action
    {
        /// <summary>
        /// unknown and none are pinned at -1 and 0. Every later member counts up from none without
        /// explicit values, so Stand is 1 and Sit is 2, and inserting a member anywhere shifts the
        /// number of every member after it.
        /// </summary>
        unknown = -1,
        none = 0,
        Stand, Sit, Appear, Disappear, Alarm, Brick, OClock, Charging, FullPower, LowPower, Angry, Happy, Jump, Mask, SprayPaint,
        Walk_Left, Walk_Right, Dance, Gun, Stepping_Left, Stepping_Right, Stand_2, PlayGame, TakeOutHead, Relieved, Music, Cool, MakeItRain,
        CustomizedPath,
        Minimized, Minimized_2, Minimized_Revert, Minimized_Revert_2,
        /// <summary>
        /// These eight are the keys of Parameter's walk step table, and all of them must be
        /// installed for walk-around support. The two Run members below form the interactive walk
        /// check on their own.
        /// </summary>
        WalkAround_Up, WalkAround_RU, WalkAround_Right, WalkAround_RD, WalkAround_Down, WalkAround_LD, WalkAround_Left, WalkAround_LU,
        WalkAround_Right_Run, WalkAround_Left_Run,
        Feed_Covet, Feed_Hungry, Feed_Sulkily, Feed_Feeding, Feed_Foraging, Feed_Lightning, Feed_ElectromagneticBall,
        DestroyMode_HammerTime_Big_Force, DestroyMode_HammerTime_Samll_Force, DestroyMode_Graffiti,
        Shattered_Animation_Big, Shattered_Animation_Small, Eager_To_Try, Mission_Monitoring, OMNI_Airplane,
        SlotDebut, SlotLeave, SlotLose_Machine, SlotLose_Pointer, SlotLose_Pole,
        SlotOperation_Machine, SlotOperation_Pointer, SlotOperation_Pole,
        SlotPullDown_Effect, SlotPullDown_Machine, SlotPullDown_OMNI, SlotPullDown_OMNI_Effect, SlotPullDown_Pointer, SlotPullDown_Pole,
        SlotRelease_Machine, SlotRelease_Pointer, SlotRelease_Pole, SlotWin_Machine, SlotWin_Pointer, SlotWin_Pole,
        SlotStandBy_Machine, SlotStandBy_Pointer, SlotStandBy_Pole, SlotResult_Pointer,
        /// <summary>
        /// WAM_OMNIAppear, WAM_OMNIHit and WAM_OMNIMissHit together decide whether the hammer game
        /// is supported on a layer.
        /// </summary>
        WAM_HammerDebut, WAM_HammerHit, WAM_HammerHitMiss, WAM_HammerLeave, WAM_OMNIAppear, WAM_OMNIHit, WAM_OMNIMissHit,
        ShootingPlaneGameOver_01, ShootingPlaneGameOver_02, ShootingPlaneDebut, ShootingPlaneLeave,
        IntroWindowPage3, IntroWindowMouse,
    }

    /// <summary>Layers; the names are also the AnimationQueue keys.</summary>
    public enum AnimationLayer { Background, Character, Foreground, Character_Matrix, SimpleMode }

    public enum AnimationTag_CurrentPosture { Stand, WalkAround }

    public enum AnimationTag_Background { }

    public enum AnimationTag_Foreground { }

    /// <summary>
    /// dll selects the packed animation file; image selects the folder form, which
    /// SupportedModeHelper recognises by its Config.json.
    /// </summary>
    public enum ImageType { dll, image }

    /// <summary>
    /// none is 0, so an unset field of this type reads as none.
    /// </summary>
    public enum SlotImageType { none, machine, pointer, pole, effect }

    /// <summary>Keys of DialogContentConfig*.json and CustomizeConfig.json.</summary>
    public enum EventType { Random, Random_Stand }

    /// <summary>Any other value means always on.</summary>
    public enum TimeType { SpecifiedDate, CycleDate }

    /// <summary>States of MainWindowViewModel.ApplyEffectStatus (an int).</summary>
    public enum APPLY_EFFECT_STATUS { Init = 0, FirstInitCheckMatrix = 1, InitCompleted = 2 }

    /// <summary>Values the socket client writes into the same int as APPLY_EFFECT_STATUS.</summary>
    public static class STATUS_Renew
    {
        /// <summary>
        /// CAN_APPLY equals InitCompleted (2), and the two disable codes take 3 and 4, right after
        /// the status values. This lets one int hold either kind without the values clashing.
        /// </summary>
        public const int CAN_APPLY = (int)APPLY_EFFECT_STATUS.InitCompleted;
        public const int DISABLE_NOT_LED_SUPPORT = 3;
        public const int DISABLE_LED_SWITCH = 4;
    }

    /// <summary>Usage records, stored by name; the prefix before the first '_' is the classification.</summary>
    public enum UserUsageRecord_Tag
    {
        /// <summary>
        /// SysInfo_OpenAllSystemStatus is counted when all four system status windows are open
        /// together.
        /// </summary>
        CM_AdjustScale, CM_FindOmni, CM_OpenedApplyEffect, CM_OpenedOnDesktopTop, CM_ToMinimized, CM_ToNormal, CM_ToQuickAccess, CM_ToWalkingAround,
        OMNI_FirstOpenTime, OMNI_LastLaunchDate, OMNI_OpenDays, OMNI_OpenTimes, OMNI_TotalUseTime,
        SysInfo_OpenAllSystemStatus, SysInfo_SupportMatrix, SysInfo_SyncCharging, SysInfo_SyncGamePlaying, SysInfo_SyncHighBattery, SysInfo_SyncLowBattery,
        SC_FastSwitchSetting, SC_FastSwitchUsing,
        PI_DestroyMode_DestroyInteractive, PI_EndHungryTimes, PI_FeedMode_TriggerTimes, PI_FeedTimes, PI_JumpInteractive,
        PI_WalkAround_WAM_HitTimes, PI_WalkAround_WAM_TriggerTimes, PI_WalkingInteractive,
        SM_AccCostMoney, SM_AccLossTimes, SM_AccPlayTimes, SM_AccPlayingTime, SM_AccWinTimes,
        SM_LOGO1Times, SM_LOGO2Times, SM_LOGO3Times, SM_LOGO4Times, SM_LOGO5Times, SM_LOGO6Times,
        SM_MaxScore, SM_MinScore, SM_OpenedTimes, SM_PlayingMaxTimes,
        SP_AccPlayTimes, SP_AccPlayingTime, SP_AccStartTimes, SP_HitCounts, SP_HitMaxCounts, SP_PlayingMaxTime,
        WAM_AccHitCounts, WAM_AccPlayTimes, WAM_AccPlayingTime, WAM_AccStartTimes, WAM_HitMaxCounts,
    }

    /// <summary>
    /// Uses the same SM, SP and WAM prefixes as the usage records.
    /// </summary>
    public enum UserScoreRecord_Tag { SM_ScoreBoard, SP_ScoreBoard, WAM_ScoreBoard }

    /// <summary>Stored as an int in the achievement data, so the values are pinned.</summary>
    public enum Achievement_Tag
    {
        /// <summary>
        /// Sixteen achievements numbered 0 to 15; a new one needs a fresh number rather than one
        /// already saved.
        /// </summary>
        Filthy_Rich = 0, Play_Within_My_Limit = 1, Hammer_Time = 2, Get_Over_Here = 3, Blast_Off = 4, Ace_Pilot = 5,
        Drama_Queen_Much = 6, Pet_bot_101 = 7, Easy_Mode = 8, Walk_It_Off = 9, I_Got_The_Power = 10, Synchronized = 11,
        Co_Op_Buddy = 12, Power_Down = 13, Shock_To_The_System = 14, Heres_OMNI = 15,
    }

    /// <summary>
    /// Implicit values run from none = 0 to WhackAMole = 8.
    /// </summary>
    public enum Achievement_Classification { none = 0, ContextMenu, OMNI, SystemStatus, StyleChange, PetInteractive, SlotMachine, ShootingPlane, WhackAMole }

    public enum AchievementCondition_TargetType { Completedtimes = 0, MaxValue, minValue, MaxValue_Times, minValue_Times }

    /// <summary>
    /// Both award enums start with Animation = 0, so a default value means an animation.
    /// </summary>
    public enum AchievementAwardType { Animation = 0, Function = 1 }

    public enum AchievementAwardPreviewType { Animation = 0, Image = 1 }
}

namespace RenviLix.UserControl_Mascot.Achievement
{
    /// <summary>Names go into icon files and resource keys; values match saved badges.</summary>
    public enum AchievementBadgeLevel { Level_1, Level_2, Level_3 }

    /// <summary>
    /// off is 0, so a badge status left at its default reads as off.
    /// </summary>
    public enum AchievementBadgeStatus { off, on, Complete }
}
