/*
 * Declares the fixed achievement catalogue as static lists: the achievements, the badge levels,
 * and a list of usage-record tags. Each achievement has a classification, a condition keyed by a
 * UserUsageRecord_Tag, and a reward. It builds its condition and reward through
 * AchievementConditionClass and AchievementAwardClass, so the checks in those constructors apply
 * to every entry here. All members are static and filled by field initializers, which run in
 * declaration order the first time the class is used.
 */
using System.Collections.Generic;

namespace RenviLix
{
    public class AchievementDataList
    {
        /// <summary>
        /// This field must stay declared above AchievementItemList. Static initializers run in
        /// textual order, so moving it below would leave it null when the Blast_Off entry reads it.
        /// The value is a WPF pack URI to an application resource image, stored as a Function
        /// award's payload, which matches the converter's Function branch that reads Award as a
        /// string.
        /// </summary>
        private static string PreviewIcon_Blast_Off = "pack://application:,,,/Resource/Achievement/PreviewIcon_Image/Blast_Off.png";
        /// <summary>
        /// The list holds sixteen entries, each with one classification, one condition and one
        /// reward. Conditions are checked while the list is built, so a mismatched pair such as
        /// Completedtimes with a targetValue throws inside the static initializer and surfaces as a
        /// TypeInitializationException on first access to AchievementDataList. Filthy_Rich uses
        /// MaxValue with 6666, so its TargetCompletedtimes reads null. I_Got_The_Power uses
        /// MaxValue_Times with 100 and 5 and keeps both numbers. Hammer_Time and Get_Over_Here
        /// share WAM_AccPlayTimes with counts 10 and 20, and Blast_Off is the only Function award
        /// and the only Image preview.
        /// </summary>
        public static List<AchievementItem> AchievementItemList = new List<AchievementItem>()
        {
            new AchievementItem(Achievement_Tag.Filthy_Rich, new List<Achievement_Classification>(){Achievement_Classification.SlotMachine},
                new Dictionary<UserUsageRecord_Tag, AchievementConditionClass>(){{UserUsageRecord_Tag.SM_MaxScore,new AchievementConditionClass(AchievementCondition_TargetType.MaxValue,targetValue:6666)}},
                new AchievementAwardClass(AchievementAwardType.Animation, AchievementAwardPreviewType.Animation, AnimationTag_Action.MakeItRain)),
            new AchievementItem(Achievement_Tag.Play_Within_My_Limit, new List<Achievement_Classification>(){ Achievement_Classification.SlotMachine},
                new Dictionary<UserUsageRecord_Tag, AchievementConditionClass>(){ { UserUsageRecord_Tag.SM_AccPlayTimes,new AchievementConditionClass( AchievementCondition_TargetType.Completedtimes, targetCompletedtimes:88) } },
                new AchievementAwardClass(AchievementAwardType.Animation, AchievementAwardPreviewType.Animation, AnimationTag_Action.Happy)),

            new AchievementItem(Achievement_Tag.Hammer_Time, new List<Achievement_Classification>(){Achievement_Classification.WhackAMole},
                new Dictionary<UserUsageRecord_Tag, AchievementConditionClass>(){ { UserUsageRecord_Tag.WAM_AccPlayTimes,new AchievementConditionClass( AchievementCondition_TargetType.Completedtimes, targetCompletedtimes:10) } },
                new AchievementAwardClass(AchievementAwardType.Animation, AchievementAwardPreviewType.Animation, AnimationTag_Action.Eager_To_Try)),
            new AchievementItem(Achievement_Tag.Get_Over_Here, new List<Achievement_Classification>(){Achievement_Classification.WhackAMole},
                new Dictionary<UserUsageRecord_Tag, AchievementConditionClass>(){ { UserUsageRecord_Tag.WAM_AccPlayTimes,new AchievementConditionClass( AchievementCondition_TargetType.Completedtimes, targetCompletedtimes:20) } },
                new AchievementAwardClass(AchievementAwardType.Animation, AchievementAwardPreviewType.Animation, AnimationTag_Action.WAM_OMNIAppear)),

            new AchievementItem(Achievement_Tag.Blast_Off, new List<Achievement_Classification>(){Achievement_Classification.ShootingPlane},
                new Dictionary<UserUsageRecord_Tag, AchievementConditionClass>(){ { UserUsageRecord_Tag.SP_HitMaxCounts,new AchievementConditionClass( AchievementCondition_TargetType.MaxValue, targetValue:200) } },
                new AchievementAwardClass(AchievementAwardType.Function, AchievementAwardPreviewType.Image, PreviewIcon_Blast_Off)),
            new AchievementItem(Achievement_Tag.Ace_Pilot, new List<Achievement_Classification>(){Achievement_Classification.ShootingPlane},
                new Dictionary<UserUsageRecord_Tag, AchievementConditionClass>(){ { UserUsageRecord_Tag.SP_PlayingMaxTime,new AchievementConditionClass( AchievementCondition_TargetType.MaxValue, targetValue:60) } },
                new AchievementAwardClass(AchievementAwardType.Animation, AchievementAwardPreviewType.Animation, AnimationTag_Action.PlayGame)),

            new AchievementItem(Achievement_Tag.Drama_Queen_Much, new List<Achievement_Classification>(){Achievement_Classification.PetInteractive},
                new Dictionary<UserUsageRecord_Tag, AchievementConditionClass>(){ { UserUsageRecord_Tag.PI_EndHungryTimes,new AchievementConditionClass( AchievementCondition_TargetType.Completedtimes, targetCompletedtimes:10) } },
                new AchievementAwardClass(AchievementAwardType.Animation, AchievementAwardPreviewType.Animation, AnimationTag_Action.Feed_Covet)),
            new AchievementItem(Achievement_Tag.Pet_bot_101, new List<Achievement_Classification>(){Achievement_Classification.PetInteractive},
                new Dictionary<UserUsageRecord_Tag, AchievementConditionClass>(){ { UserUsageRecord_Tag.PI_FeedTimes,new AchievementConditionClass( AchievementCondition_TargetType.Completedtimes, targetCompletedtimes:10) } },
                new AchievementAwardClass(AchievementAwardType.Animation, AchievementAwardPreviewType.Animation, AnimationTag_Action.Feed_Hungry)),

            new AchievementItem(Achievement_Tag.Easy_Mode, new List<Achievement_Classification>(){Achievement_Classification.PetInteractive},
                new Dictionary<UserUsageRecord_Tag, AchievementConditionClass>(){ { UserUsageRecord_Tag.PI_WalkingInteractive,new AchievementConditionClass( AchievementCondition_TargetType.Completedtimes, targetCompletedtimes:10) } },
                new AchievementAwardClass(AchievementAwardType.Animation, AchievementAwardPreviewType.Animation, AnimationTag_Action.WalkAround_RD)),
            new AchievementItem(Achievement_Tag.Walk_It_Off, new List<Achievement_Classification>(){Achievement_Classification.PetInteractive},
                new Dictionary<UserUsageRecord_Tag, AchievementConditionClass>(){ { UserUsageRecord_Tag.PI_JumpInteractive,new AchievementConditionClass( AchievementCondition_TargetType.Completedtimes, targetCompletedtimes:10) } },
                new AchievementAwardClass(AchievementAwardType.Animation, AchievementAwardPreviewType.Animation, AnimationTag_Action.Jump)),

            new AchievementItem(Achievement_Tag.I_Got_The_Power, new List<Achievement_Classification>(){Achievement_Classification.SystemStatus},
                new Dictionary<UserUsageRecord_Tag, AchievementConditionClass>(){ { UserUsageRecord_Tag.SysInfo_SyncHighBattery,new AchievementConditionClass( AchievementCondition_TargetType.MaxValue_Times, targetValue:100, targetCompletedtimes:5) } },
                new AchievementAwardClass(AchievementAwardType.Animation, AchievementAwardPreviewType.Animation, AnimationTag_Action.FullPower)),
            new AchievementItem(Achievement_Tag.Synchronized, new List<Achievement_Classification>(){Achievement_Classification.SystemStatus},
                new Dictionary<UserUsageRecord_Tag, AchievementConditionClass>(){ { UserUsageRecord_Tag.SysInfo_OpenAllSystemStatus,new AchievementConditionClass( AchievementCondition_TargetType.Completedtimes, targetCompletedtimes:1) } },
                new AchievementAwardClass(AchievementAwardType.Animation, AchievementAwardPreviewType.Animation, AnimationTag_Action.Mission_Monitoring)),
            new AchievementItem(Achievement_Tag.Co_Op_Buddy, new List<Achievement_Classification>(){Achievement_Classification.SystemStatus},
                new Dictionary<UserUsageRecord_Tag, AchievementConditionClass>(){ { UserUsageRecord_Tag.SysInfo_SyncGamePlaying,new AchievementConditionClass( AchievementCondition_TargetType.Completedtimes, targetCompletedtimes:10) } },
                new AchievementAwardClass(AchievementAwardType.Animation, AchievementAwardPreviewType.Animation, AnimationTag_Action.Brick)),
            new AchievementItem(Achievement_Tag.Power_Down, new List<Achievement_Classification>(){Achievement_Classification.SystemStatus},
                new Dictionary<UserUsageRecord_Tag, AchievementConditionClass>(){ { UserUsageRecord_Tag.SysInfo_SyncLowBattery,new AchievementConditionClass( AchievementCondition_TargetType.minValue_Times, targetValue:10, targetCompletedtimes:1) } },
                new AchievementAwardClass(AchievementAwardType.Animation, AchievementAwardPreviewType.Animation, AnimationTag_Action.LowPower)),
            new AchievementItem(Achievement_Tag.Shock_To_The_System, new List<Achievement_Classification>(){Achievement_Classification.SystemStatus},
                new Dictionary<UserUsageRecord_Tag, AchievementConditionClass>(){ { UserUsageRecord_Tag.SysInfo_SyncCharging,new AchievementConditionClass( AchievementCondition_TargetType.Completedtimes, targetCompletedtimes:5) } },
                new AchievementAwardClass(AchievementAwardType.Animation, AchievementAwardPreviewType.Animation, AnimationTag_Action.Charging)),
            new AchievementItem(Achievement_Tag.Heres_OMNI, new List<Achievement_Classification>(){Achievement_Classification.SystemStatus},
                new Dictionary<UserUsageRecord_Tag, AchievementConditionClass>(){ { UserUsageRecord_Tag.OMNI_OpenDays,new AchievementConditionClass( AchievementCondition_TargetType.Completedtimes, targetCompletedtimes:10) } },
                new AchievementAwardClass(AchievementAwardType.Animation, AchievementAwardPreviewType.Animation, AnimationTag_Action.Appear))
        };

        /// <summary>
        /// There is one entry per badge level, Level_1 to Level_3, each passing three integers and
        /// an animation tag positionally to AchievementBadgeItem, so their order must follow that
        /// constructor's parameters. All three integers rise from one level to the next; the third,
        /// for example, goes 100, 480, 2000.
        /// </summary>
        public static List<AchievementBadgeItem> AchievementBadgeItemList = new List<AchievementBadgeItem>()
        {
            new AchievementBadgeItem(UserControl_Mascot.Achievement.AchievementBadgeLevel.Level_1,2,4, 100 ,AnimationTag_Action.Dance),
            new AchievementBadgeItem(UserControl_Mascot.Achievement.AchievementBadgeLevel.Level_2,7,9, 480 , AnimationTag_Action.TakeOutHead),
            new AchievementBadgeItem(UserControl_Mascot.Achievement.AchievementBadgeLevel.Level_3,21,15, 2000 , AnimationTag_Action.Gun)
        };

        /// <summary>
        /// This is a separate list of tags, not part of any item above. OMNI_OpenDays appears both
        /// here and as the condition key of Heres_OMNI. Because a List accepts repeats, nothing
        /// here stops a tag from being added twice.
        /// </summary>
        public static List<UserUsageRecord_Tag> MilestoneCondition_TagList = new List<UserUsageRecord_Tag>()
        {
            UserUsageRecord_Tag.OMNI_OpenDays,
            UserUsageRecord_Tag.OMNI_TotalUseTime,
            UserUsageRecord_Tag.PI_FeedMode_TriggerTimes,
            UserUsageRecord_Tag.PI_WalkAround_WAM_HitTimes,
            UserUsageRecord_Tag.PI_DestroyMode_DestroyInteractive,
        };
    }
}
