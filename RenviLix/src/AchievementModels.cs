using RenviLix.UserControl_Mascot.Achievement;

namespace RenviLix
{
    /// <summary>A badge level, its targets and its award animation.</summary>
    public class AchievementBadgeItem
    {
        public AchievementBadgeLevel BadgeLevel { get; set; }
        public int Opendays_Target { get; set; }
        public int UnlockCount_Target { get; set; }
        public int Point_Target { get; set; }
        /// <summary>
        /// An animation tag, unlike the AchievementAwardClass on AchievementItem.
        /// </summary>
        public AnimationTag_Action AchievementAward { get; set; }
        /// <summary>
        /// Not set by the constructor, so a new badge starts locked. CompareMilstone sets it, and
        /// the merge carries it over by level.
        /// </summary>
        public bool isUnlocked { get; set; }

        public AchievementBadgeItem(AchievementBadgeLevel badgeLevel, int opendays_Target, int unlockCount_Target, int point_Target, AnimationTag_Action achievementAward)
        {
            BadgeLevel = badgeLevel;
            Opendays_Target = opendays_Target;
            UnlockCount_Target = unlockCount_Target;
            Point_Target = point_Target;
            AchievementAward = achievementAward;
        }
    }
}
