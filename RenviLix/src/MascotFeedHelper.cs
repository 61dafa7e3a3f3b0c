using System;
using System.Collections.Generic;
using System.Linq;

namespace RenviLix
{
    /// <summary>
    /// The mascot gets hungry once per meal time.
    /// </summary>
    public static class MascotFeedHelper
    {
        /// <summary>
        /// Meal times (start, end) of each day.
        /// </summary>
        private static readonly List<Tuple<TimeSpan, TimeSpan>> FeedingTime_List = new List<Tuple<TimeSpan, TimeSpan>>()
        {
            Tuple.Create(new TimeSpan(7, 0, 0), new TimeSpan(9, 0, 0)),
            Tuple.Create(new TimeSpan(11, 30, 0), new TimeSpan(13, 30, 0)),
            Tuple.Create(new TimeSpan(17, 30, 0), new TimeSpan(19, 30, 0)),
        };

        /// <summary>
        /// Chance (%) that a random-animation tick in meal time starts the feeding event.
        /// </summary>
        private const int FeedingEvent_Probability = 30;

        /// <summary>
        /// Chance (%) that a hungry mascot nobody feeds goes foraging by itself.
        /// </summary>
        private const int FindFood_Probability = 50;

        /// <summary>
        /// True when rnd (1..100) falls in the chance and it is meal time, not yet fed in this meal.
        /// </summary>
        public static bool CanTriggerFeedingEvent(DateTime lastFeedingTime, int rnd)
        {
            return rnd <= FeedingEvent_Probability && FeedingTimeCheck_List(lastFeedingTime);
        }

        /// <summary>
        /// True when now is in a meal time and lastFeedingTime is not in that same meal time today.
        /// DateTime.MinValue asks only whether it is meal time.
        /// </summary>
        public static bool FeedingTimeCheck_List(DateTime lastFeedingTime)
        {
            DateTime now = DateTime.Now;
            return FeedingTime_List.Any(meal => InMeal(now, meal) && !(lastFeedingTime.Date == now.Date && InMeal(lastFeedingTime, meal)));
        }

        public static bool isTriggerFindFood()
        {
            return MathExtension.GetRandomValue(1, 100) <= FindFood_Probability;
        }

        private static bool InMeal(DateTime time, Tuple<TimeSpan, TimeSpan> meal)
        {
            return time.TimeOfDay >= meal.Item1 && time.TimeOfDay <= meal.Item2;
        }
    }
}
