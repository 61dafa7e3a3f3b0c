using System.Collections.Generic;

namespace RenviLix
{
    /// <summary>The JSON root of the user's achievement data.</summary>
    public class AchievementData
    {
        /// <summary>
        /// Both lists start empty, so a default instance, or JSON lacking either property, never
        /// leaves a list null.
        /// </summary>
        public List<AchievementItem> UserAchievementItemList { get; set; } = new List<AchievementItem>();
        public List<AchievementBadgeItem> AchievementBadgeItemList { get; set; } = new List<AchievementBadgeItem>();

        public AchievementData()
        {
        }

        public AchievementData(List<AchievementItem> userAchievementItemList, List<AchievementBadgeItem> achievementBadgeItemList)
        {
            UserAchievementItemList = userAchievementItemList;
            AchievementBadgeItemList = achievementBadgeItemList;
        }
    }
}
