/*
 * Describes the target an achievement condition must reach, in one of five modes: a completion
 * count, a maximum or minimum value, or a value combined with a count. The getters return null for
 * the number a mode does not use, and the setters reject it with NotSupportedException. The
 * constructor checks the arguments against the mode before storing them, and it assigns TargetType
 * before either property because both setters consult it.
 */
using Newtonsoft.Json;
using System;

namespace RenviLix
{
    public class AchievementConditionClass
    {
        public AchievementCondition_TargetType TargetType;

        private int? _TargetCompletedtimes = null;

        /// <summary>
        /// Ignore drops the property from serialized JSON when it is null, which is always the case
        /// for MaxValue and minValue targets because the getter returns null for them.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? TargetCompletedtimes
        {
            get
            {
                if (TargetType == AchievementCondition_TargetType.MaxValue || TargetType == AchievementCondition_TargetType.minValue)
                {
                    return null;
                }
                else
                {
                    return _TargetCompletedtimes;
                }
            }
            set
            {
                // Writing even null throws for these modes, so callers must check TargetType
                // before setting the count.
                if (TargetType == AchievementCondition_TargetType.MaxValue || TargetType == AchievementCondition_TargetType.minValue)
                {
                    throw new NotSupportedException(string.Format("({0}) Not Supported because TargetType is {1}.", nameof(TargetCompletedtimes), TargetType.ToString()));
                }
                else
                {
                    if (_TargetCompletedtimes != value)
                    {
                        _TargetCompletedtimes = value;
                    }
                }
            }
        }

        private int? _TargetValue = null;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? TargetValue
        {
            get
            {
                if (TargetType == AchievementCondition_TargetType.Completedtimes)
                {
                    return null;
                }
                else
                {
                    return _TargetValue;
                }
            }
            set
            {
                // Any write, null included, is rejected while the mode is Completedtimes.
                if (TargetType == AchievementCondition_TargetType.Completedtimes)
                {
                    throw new NotSupportedException(string.Format("({0}) Not Supported because TargetType is {1}.", nameof(TargetValue), TargetType.ToString()));
                }
                else
                {
                    if (_TargetValue != value)
                    {
                        _TargetValue = value;
                    }
                }
            }
        }

        public AchievementConditionClass(AchievementCondition_TargetType targetType, int? targetValue = null, int? targetCompletedtimes = null)
        {
            // The _Times modes keep both numbers. For example, MaxValue_Times with targetValue 100
            // and targetCompletedtimes 5 stores both, and nulls are accepted here as well because
            // nothing checks them.
            if (targetType == AchievementCondition_TargetType.MaxValue_Times || targetType == AchievementCondition_TargetType.minValue_Times)
            {
                // TargetType is assigned first because the property setters below test it and
                // would otherwise see the field's default enum value.
                TargetType = targetType;
                TargetValue = targetValue;
                TargetCompletedtimes = targetCompletedtimes;
            }
            else if (targetType == AchievementCondition_TargetType.Completedtimes)
            {
                // A value passed with Completedtimes raises an error instead of being dropped, and
                // the check runs before TargetType is set.
                if (targetValue != null)
                {
                    throw new TypeInitializationException("AchievementConditionClass", new Exception(string.Format("{0} should be null, TargetType is {1}.", nameof(targetValue), targetType.ToString())));
                }

                TargetType = targetType;
                TargetCompletedtimes = targetCompletedtimes;
            }
            else if (targetType == AchievementCondition_TargetType.MaxValue || targetType == AchievementCondition_TargetType.minValue)
            {
                // Mirrors the check above: a count passed with a pure value target throws.
                // MaxValue with targetValue 6666 and no count is accepted, and
                // TargetCompletedtimes then reads null.
                if (targetCompletedtimes != null)
                {
                    throw new TypeInitializationException("AchievementConditionClass", new Exception(string.Format("{0} should be null, TargetType is {1}.", nameof(TargetCompletedtimes), targetType.ToString())));
                }

                TargetType = targetType;
                TargetValue = targetValue;
            }
            else
            {
                // Any mode outside the five handled ones fails construction.
                throw new TypeInitializationException("AchievementConditionClass", new Exception(string.Format("Not Supported because TargetType is {0}.", targetType.ToString())));
            }
        }
    }
}
