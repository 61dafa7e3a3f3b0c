/*
 * Checks how UserRecordDictionary stores usage records (adding, keeping a maximum or minimum, and
 * a fixed-length score board), and how AchievementHelper turns record changes into accomplished
 * achievements, clears them on refresh and maps unlocked awards to animations. NewRecord gives a
 * test a record with every usage counter at zero and a two-score board. Reset also installs fresh
 * achievement and badge lists in AchievementHelper and hooks its UserRecordValueChange to that
 * record's ValueChanged, so each later update on the record drives evaluation. The first three
 * tests use only NewRecord and never touch AchievementHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenviLix;
using RenviLix.UserControl_Mascot.Achievement;
using Xunit;

// AchievementHelper holds static state: every test that touches it lives in this one class (run serially).
// The badge score (CalBadgePoint) writes to a WPF control in its body, so it cannot run here; it is checked by reading.
public class AchievementTests
{
    private static UserRecordDictionary NewRecord()
    {
        var rec = new UserRecordDictionary();
        // Each counter is written straight into Items rather than through UpdateItem, so later
        // updates start from a known 0.
        foreach (UserUsageRecord_Tag t in Enum.GetValues(typeof(UserUsageRecord_Tag))) rec.Items[t] = 0;
        rec.AddItem(UserScoreRecord_Tag.SM_ScoreBoard, new List<int> { 90, 70 });
        return rec;
    }

    // Fresh records and achievement progress, joined as MainWindowViewModel joins them.
    private static UserRecordDictionary Reset(params (Achievement_Tag, AchievementConditionClass)[] conditions)
    {
        // An override replaces a definition's whole condition dictionary with one entry, keyed by
        // the definition's first usage tag, so the overridden achievement keeps watching the same
        // record with a new target type and value.
        var items = AchievementDataList.AchievementItemList.Select(d => new AchievementItem(d.AchievementName, d.AchievementClassifies,
            conditions.Any(c => c.Item1 == d.AchievementName) ? new Dictionary<UserUsageRecord_Tag, AchievementConditionClass> { { d.AchievementCondition.Keys.First(), conditions.First(c => c.Item1 == d.AchievementName).Item2 } } : d.AchievementCondition,
            d.AchievementAward)).ToList();
        // New badge objects are built from the definitions' fields, so flags set on them in one
        // test do not touch the shared definition objects.
        var badges = AchievementDataList.AchievementBadgeItemList.Select(b => new AchievementBadgeItem(b.BadgeLevel, b.Opendays_Target, b.UnlockCount_Target, b.Point_Target, b.AchievementAward)).ToList();
        AchievementHelper.UserAchievementData = new AchievementData(items, badges);
        AchievementHelper.isSQTest = false;
        var rec = NewRecord();
        AchievementHelper.UserRecord = rec;
        // Without this subscription UpdateItem would not re-evaluate any achievement, and the
        // Accomplished checks in the tests below would stay false.
        rec.ValueChanged += AchievementHelper.UserRecordValueChange;
        return rec;
    }

    /// <summary>
    /// First throws if the tag is missing from the installed list, so a test fails loudly rather
    /// than reading a null.
    /// </summary>
    private static AchievementItem Item(Achievement_Tag tag) => AchievementHelper.UserAchievementData.UserAchievementItemList.First(x => x.AchievementName == tag);

    [Fact]
    public void UpdateItemAddsAndRaisesValueChanged()
    {
        var rec = NewRecord();
        var seen = new List<UserUsageRecord_Tag>();
        rec.ValueChanged += (s, e) => seen.Add(((UserRecordDictionary.UserRecordEventArgs)e).Usage_Dictionary_Key);
        // Traced: 0 + 3 = 3, then the call with no amount adds 1, giving 4, and each of the two
        // calls raises ValueChanged once with this key.
        rec.UpdateItem(UserUsageRecord_Tag.PI_FeedTimes, 3);
        rec.UpdateItem(UserUsageRecord_Tag.PI_FeedTimes);
        Assert.Equal(4, rec.Items[UserUsageRecord_Tag.PI_FeedTimes]);
        Assert.Equal(2, seen.Count(x => x == UserUsageRecord_Tag.PI_FeedTimes));
    }

    [Fact]
    public void UpdateItemKeepsMaxAndMin()
    {
        var rec = NewRecord();
        // With keep-max set, 40 replaces 0 and the later 30 is ignored; with keep-min below, the
        // steps go 0 to 40, 40 to 30, and 50 leaves 30.
        rec.UpdateItem(UserUsageRecord_Tag.SM_MaxScore, 40, true);
        rec.UpdateItem(UserUsageRecord_Tag.SM_MaxScore, 30, true);
        Assert.Equal(40, rec.Items[UserUsageRecord_Tag.SM_MaxScore]);
        rec.UpdateItem(UserUsageRecord_Tag.SM_MinScore, 40, false); // a stored 0 is "no record"
        rec.UpdateItem(UserUsageRecord_Tag.SM_MinScore, 30, false);
        rec.UpdateItem(UserUsageRecord_Tag.SM_MinScore, 50, false);
        Assert.Equal(30, rec.Items[UserUsageRecord_Tag.SM_MinScore]);
    }

    [Fact]
    public void ScoreBoardKeepsTopFiveDescending()
    {
        var rec = NewRecord();
        // The board starts as 90, 70 and is padded with zeros up to the given length 5 once a
        // score goes in.
        rec.UpdateScoreBoard(UserScoreRecord_Tag.SM_ScoreBoard, 80, 5);
        Assert.Equal(new[] { 90, 80, 70, 0, 0 }, rec.ScoreBoard[UserScoreRecord_Tag.SM_ScoreBoard]);
        // Traced: 10 fills a zero slot, 20 and 30 each push the lowest entry out, and 5 is below
        // the fifth entry (20), so it is dropped.
        foreach (int v in new[] { 10, 20, 30, 5 }) rec.UpdateScoreBoard(UserScoreRecord_Tag.SM_ScoreBoard, v, 5);
        Assert.Equal(new[] { 90, 80, 70, 30, 20 }, rec.ScoreBoard[UserScoreRecord_Tag.SM_ScoreBoard]);
    }

    [Fact]
    public void AchievementsAccomplishedAtTargetForEachConditionType()
    {
        // Ace_Pilot is overridden to a minValue target of 60 so that this condition type gets a
        // case.
        var rec = Reset((Achievement_Tag.Ace_Pilot, new AchievementConditionClass(AchievementCondition_TargetType.minValue, targetValue: 60)));
        // Completedtimes: Play_Within_My_Limit at 88 spins
        rec.UpdateItem(UserUsageRecord_Tag.SM_AccPlayTimes, 87);
        Assert.False(Item(Achievement_Tag.Play_Within_My_Limit).Accomplished);
        rec.UpdateItem(UserUsageRecord_Tag.SM_AccPlayTimes);
        Assert.True(Item(Achievement_Tag.Play_Within_My_Limit).Accomplished);
        // MaxValue: Filthy_Rich at a best score of 6666
        rec.UpdateItem(UserUsageRecord_Tag.SM_MaxScore, 6665, true);
        Assert.False(Item(Achievement_Tag.Filthy_Rich).Accomplished);
        rec.UpdateItem(UserUsageRecord_Tag.SM_MaxScore, 6666, true);
        Assert.True(Item(Achievement_Tag.Filthy_Rich).Accomplished);
        // MaxValue_Times: I_Got_The_Power at 5; minValue_Times: Power_Down at 1
        rec.UpdateItem(UserUsageRecord_Tag.SysInfo_SyncHighBattery, 4);
        Assert.False(Item(Achievement_Tag.I_Got_The_Power).Accomplished);
        // No SysInfo_SyncLowBattery update has happened yet, so Power_Down is still false at a
        // count of 0.
        Assert.False(Item(Achievement_Tag.Power_Down).Accomplished);
        rec.UpdateItem(UserUsageRecord_Tag.SysInfo_SyncHighBattery);
        rec.UpdateItem(UserUsageRecord_Tag.SysInfo_SyncLowBattery);
        Assert.True(Item(Achievement_Tag.I_Got_The_Power).Accomplished);
        Assert.True(Item(Achievement_Tag.Power_Down).Accomplished);
        // minValue (no shipped achievement uses it): at or below the target
        rec.UpdateItem(UserUsageRecord_Tag.SP_PlayingMaxTime, 61, true);
        Assert.False(Item(Achievement_Tag.Ace_Pilot).Accomplished);
        // SaveItem writes 60 outright; a keep-max UpdateItem with 60 would have left 61 in place.
        rec.SaveItem(UserUsageRecord_Tag.SP_PlayingMaxTime, 60);
        Assert.True(Item(Achievement_Tag.Ace_Pilot).Accomplished);
        // accomplishing never claims; claiming is the window's
        Assert.DoesNotContain(AchievementHelper.UserAchievementData.UserAchievementItemList, x => x.IsUnlocked);
    }

    [Fact]
    public void RefreshResetsAchievementsBelowTarget()
    {
        var rec = Reset();
        // Ten feeds accomplish Pet_bot_101, and IsUnlocked is then set by hand to stand for a
        // claim made in the window.
        rec.UpdateItem(UserUsageRecord_Tag.PI_FeedTimes, 10);
        Item(Achievement_Tag.Pet_bot_101).IsUnlocked = true;
        // The drop to 9 is written straight into Items, so the check after it tests
        // RefreshAchievement itself, which clears both Accomplished and the claim.
        rec.Items[UserUsageRecord_Tag.PI_FeedTimes] = 9;
        AchievementHelper.RefreshAchievement();
        Assert.False(Item(Achievement_Tag.Pet_bot_101).Accomplished);
        Assert.False(Item(Achievement_Tag.Pet_bot_101).IsUnlocked);
    }

    [Fact]
    public void UnlockedAwardsGoToOtherAreas()
    {
        Reset();
        Item(Achievement_Tag.Filthy_Rich).IsUnlocked = true;
        Item(Achievement_Tag.Blast_Off).IsUnlocked = true; // a Function award is no animation
        var all = Enum.GetValues(typeof(Achievement_Tag)).Cast<Achievement_Tag>().ToList();
        // Every tag is passed in, but only the two unlocked items can yield anything, and an empty
        // badge list adds no badge animations.
        var list = AchievementHelper.GetUnlockedAnimation(all, new List<AchievementBadgeLevel>());
        // Exactly one entry is expected: Filthy_Rich's award gives MakeItRain and Blast_Off's
        // Function award gives nothing.
        Assert.Equal(new[] { AnimationTag_Action.MakeItRain }, list.Select(x => x.Action));
    }
}
