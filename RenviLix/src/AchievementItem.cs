/*
 * Holds one achievement: its tag, its classifications, a dictionary of conditions keyed by
 * usage-record tag, and its award, plus flags for whether it is accomplished or unlocked. The
 * condition dictionary, Accomplished, IsUnlocked and TriggerUICounter raise PropertyChanged only
 * when they get a different value, so bound listeners see only real changes. Newtonsoft.Json
 * serializes the item, with a custom converter for the award and TriggerUICounter excluded.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RenviLix
{
    public class AchievementItem : INotifyPropertyChanged
    {
        private bool _Accomplished;
        private bool _IsUnlocked;
        private int _TriggerUICounter;
        /// <summary>
        /// Starts empty, but the constructor replaces it with whatever dictionary is passed in,
        /// null included.
        /// </summary>
        private Dictionary<UserUsageRecord_Tag, AchievementConditionClass> _AchievementCondition = new Dictionary<UserUsageRecord_Tag, AchievementConditionClass>();

        public AchievementItem(
            Achievement_Tag achievementName,
            List<Achievement_Classification> achievementClassifications,
            Dictionary<UserUsageRecord_Tag, AchievementConditionClass> achievementCondition,
            AchievementAwardClass achievementAward)
        {
            AchievementName = achievementName;
            AchievementClassifies = achievementClassifications;
            AchievementCondition = achievementCondition;
            AchievementAward = achievementAward;
        }

        /// <summary>
        /// AchievementName and AchievementClassifies are plain auto-properties and raise no
        /// PropertyChanged.
        /// </summary>
        public Achievement_Tag AchievementName { get; set; }
        public List<Achievement_Classification> AchievementClassifies { get; set; }

        public Dictionary<UserUsageRecord_Tag, AchievementConditionClass> AchievementCondition
        {
            get { return _AchievementCondition; }
            set
            {
                // This compares references, so assigning a different dictionary notifies, while
                // adding or removing entries in the current one does not.
                if (_AchievementCondition != value)
                {
                    _AchievementCondition = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The award is read and written through AchievementAwardClassConverter, not the default
        /// JSON handling.
        /// </summary>
        [JsonConverter(typeof(AchievementAwardClassConverter))]
        public AchievementAwardClass AchievementAward { get; set; }

        public bool Accomplished
        {
            get { return _Accomplished; }
            set
            {
                if (_Accomplished != value)
                {
                    _Accomplished = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public bool IsUnlocked
        {
            get { return _IsUnlocked; }
            set
            {
                if (_IsUnlocked != value)
                {
                    _IsUnlocked = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Not saved to JSON. Setting a different value, for example 3 to 4, raises
        /// PropertyChanged, which bound listeners can use as a refresh signal.
        /// </summary>
        [JsonIgnore]
        public int TriggerUICounter
        {
            get { return _TriggerUICounter; }
            set
            {
                if (_TriggerUICounter != value)
                {
                    _TriggerUICounter = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling setter's name, such as "Accomplished", and the
        /// null-conditional call skips raising the event when nothing is subscribed.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
