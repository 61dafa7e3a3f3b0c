/*
 * Checks AnimationHelper's per-layer request queue without loading WPF. A helper is built with
 * cached frame data, requests are added with AddAnimationToQueue, and they are drained with
 * GetNextAnimationFromQueue. The tests pin three rules: a higher Level plays first and equal
 * levels keep arrival order, a TimeOut of -1 ignores ExpireTime, and an expired request is dropped
 * together with the entries ahead of it. Each test sets ExpireTime only after queuing, so the
 * expected results depend on expiry being checked when a request is taken rather than when it is
 * added.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using RenviLix;
using Xunit;

namespace RenviLix.Tests
{
    // Only the request queue runs without WPF: RandomAnimationHelper is a DependencyObject and
    // MoveHelper/MoveParameters are built on System.Windows types, so they are checked by reading.
    public class AnimationTests
    {
        private static AnimationHelper NewHelper()
        {
            // The constructors store a MainWindowViewModel field, a type that needs WPF to load, so the
            // helper is made without them and given the two dictionaries they would create.
            AnimationHelper helper = (AnimationHelper)RuntimeHelpers.GetUninitializedObject(typeof(AnimationHelper));
            // Both dictionaries start empty, apart from the single "Character" queue. Tests read
            // that queue directly by the same key, for example at the Assert.Single and
            // Assert.Empty checks.
            helper.AnimationLibrary = new Dictionary<string, Animation_Data>();
            helper.AnimationQueue = new Dictionary<string, List<Animation_CombinedData>>() { { "Character", new List<Animation_CombinedData>() } };
            // Cached frames, so taking a request from the queue loads no file.
            foreach (AnimationTag_Action action in new[] { AnimationTag_Action.Sit, AnimationTag_Action.Stand, AnimationTag_Action.Jump })
            {
                // Each action gets one 300x300 entry with a single 100 ms frame, stored under keys
                // such as "Character_Sit".
                Animation_Data data = new Animation_Data();
                data.Animation_Parameter.MaxSize_H = data.Animation_Parameter.MaxSize_W = 300;
                data.Frames.Add(new AnimationFrame() { Delay = 100 });
                helper.AnimationLibrary.Add("Character_" + action, data);
            }
            return helper;
        }

        /// <summary>
        /// TimeOut defaults to -1, which Queue_DefaultTimeOutNeverExpires shows is treated as never
        /// expiring.
        /// </summary>
        private static EventParameter Request(AnimationTag_Action action, int level, int timeOut = -1)
        {
            return new EventParameter() { AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, action), Level = level, TimeOut = timeOut };
        }

        /// <summary>
        /// This dereferences the result, so it throws on an empty queue; use
        /// GetNextAnimationFromQueue directly when expecting null.
        /// </summary>
        private static AnimationTag_Action Next(AnimationHelper helper)
        {
            return helper.GetNextAnimationFromQueue(AnimationLayer.Character).Event_Parameter.AnimationGroupParameter.Character_Action;
        }

        [Fact]
        public void Queue_PlaysHigherLevelFirst_EqualLevelsInArrivalOrder()
        {
            AnimationHelper helper = NewHelper();
            // Traced: the order in is Sit(100), Jump(300), Stand(100). Jump comes out first by
            // level. Sit then beats Stand because both are 100 and Sit arrived first.
            helper.AddAnimationToQueue(AnimationLayer.Character, Request(AnimationTag_Action.Sit, 100));
            helper.AddAnimationToQueue(AnimationLayer.Character, Request(AnimationTag_Action.Jump, 300));
            helper.AddAnimationToQueue(AnimationLayer.Character, Request(AnimationTag_Action.Stand, 100));

            Assert.Equal(AnimationTag_Action.Jump, Next(helper));
            Assert.Equal(AnimationTag_Action.Sit, Next(helper));
            Assert.Equal(AnimationTag_Action.Stand, Next(helper));
            Assert.Null(helper.GetNextAnimationFromQueue(AnimationLayer.Character));
        }

        [Fact]
        public void Queue_DefaultTimeOutNeverExpires()
        {
            AnimationHelper helper = NewHelper();
            EventParameter request = Request(AnimationTag_Action.Sit, 100);
            helper.AddAnimationToQueue(AnimationLayer.Character, request);
            // The past ExpireTime is ignored because TimeOut is -1.
            request.ExpireTime = DateTime.Now.AddSeconds(-1);

            Assert.Equal(AnimationTag_Action.Sit, Next(helper));
        }

        [Fact]
        public void Queue_ExpiredRequestIsDroppedWithThoseAheadOfIt()
        {
            AnimationHelper helper = NewHelper();
            EventParameter expired = Request(AnimationTag_Action.Jump, 300, 5000);
            helper.AddAnimationToQueue(AnimationLayer.Character, expired);
            helper.AddAnimationToQueue(AnimationLayer.Character, Request(AnimationTag_Action.Sit, 200, 5000));
            helper.AddAnimationToQueue(AnimationLayer.Character, Request(AnimationTag_Action.Stand, 100));
            // After sorting, the queue is Jump(300, expired), Sit(200), Stand(100, never expires).
            expired.ExpireTime = DateTime.Now.AddSeconds(-1);

            // Jump is dropped, Sit is returned, and only Stand is left in the list.
            Assert.Equal(AnimationTag_Action.Sit, Next(helper));
            Assert.Single(helper.AnimationQueue["Character"]);
        }

        [Fact]
        public void Queue_AllExpired_ClearsAndGivesNothing()
        {
            AnimationHelper helper = NewHelper();
            EventParameter expired = Request(AnimationTag_Action.Jump, 300, 5000);
            helper.AddAnimationToQueue(AnimationLayer.Character, expired);
            expired.ExpireTime = DateTime.Now.AddSeconds(-1);

            // With its only entry expired, the queue yields null and the list ends up empty rather
            // than keeping the stale request.
            Assert.Null(helper.GetNextAnimationFromQueue(AnimationLayer.Character));
            Assert.Empty(helper.AnimationQueue["Character"]);
        }
    }
}
