/*
 * Keeps the user's usage counters and achievement progress in two lazily loaded static stores, and
 * turns counter changes into accomplished achievements and milestone badges. UserRecordValueChange
 * receives a counter change. CompareAchievement then saves the counters and checks each
 * achievement whose condition names that counter, and UpdateAndSaveAchievement marks a met one
 * accomplished, shows a toast and persists the achievement data. When the changed counter is a
 * milestone tag, CompareMilstone scores each badge through CalBadgePoint and unlocks those that
 * reach 100. Both stores are built once by the Init methods, which merge saved JSON with the
 * predefined lists, and are reached through the UserRecord and UserAchievementData getters.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using RenviLix.UserControl_Mascot.Achievement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace RenviLix
{
	internal class AchievementHelper
	{
		private static UserRecordDictionary _UserRecord;

		private static AchievementData _UserAchievementData;

		public static AchievementWindow achievementWindow;

		public static UserRecordDictionary UserRecord
		{
			get
			{
				// A missing or empty store calls Init_UserRecord, at most six times through the
				// retry counter. Init_UserRecord loads only on its first call because it sets
				// isUserRecord_Inited, so later retries return the same store.
				if (AchievementHelper._UserRecord == null || AchievementHelper._UserRecord.Items.Count == 0)
				{
					if (AchievementHelper.retryCount_UserRecord <= 5)
					{
						AchievementHelper.retryCount_UserRecord++;
						AchievementHelper.Init_UserRecord();
					}
				}
				return AchievementHelper._UserRecord;
			}
			set
			{
				AchievementHelper._UserRecord = value;
			}
		}

		public static AchievementData UserAchievementData
		{
			get
			{
				// Same lazy-load rule as UserRecord. Init_UserAchievementData only does work on
				// its first call, guarded by isUserAchievementData_Inited.
				if (AchievementHelper._UserAchievementData == null || AchievementHelper._UserAchievementData.UserAchievementItemList.Count == 0)
				{
					if (AchievementHelper.retryCount_UserAchievementData <= 5)
					{
						AchievementHelper.retryCount_UserAchievementData++;
						AchievementHelper.Init_UserAchievementData();
					}
				}
				return AchievementHelper._UserAchievementData;
			}
			set
			{
				AchievementHelper._UserAchievementData = value;
			}
		}

		/// <summary>
		/// Only UserRecordEventArgs are evaluated. Any other args type becomes null here, and the
		/// resulting exception is logged inside CompareAchievement.
		/// </summary>
		public static void UserRecordValueChange(object sender, EventArgs e)
		{
			try
			{
				UserRecordDictionary.UserRecordEventArgs convertEvent = e as UserRecordDictionary.UserRecordEventArgs;
				AchievementHelper.CompareAchievement(convertEvent, false);
			}
			catch (Exception ex)
			{
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", new object[]
				{
					ex.ToString()
				});
			}
		}

		/// <summary>
		/// Checks every achievement whose condition names the changed counter against that
		/// counter's current value. The count-type targets and MaxValue pass at or above the
		/// target, while minValue passes at or below it; for example, a MaxValue target of 100
		/// passes at 120 and fails at 99. With isResetStatus, a failed condition clears
		/// Accomplished and IsUnlocked, which is how RefreshAchievement brings progress back in
		/// line with the counters.
		/// </summary>
		public static void CompareAchievement(UserRecordDictionary.UserRecordEventArgs convertEvent, bool isResetStatus)
		{
			try
			{
				// The counters are saved on every call before the event type is checked, so even a
				// non-update event persists the current record.
				JsonHelper.SaveUserUsageData(AchievementHelper.UserRecord);
				if (convertEvent.Event == UserRecordDictionary.UserRecordEventArgs.EventType.UpdateItem)
				{
					long recordValue;
					// TryGetValue leaves recordValue at 0 for a missing key, which satisfies any
					// minValue target of 0 or more.
					AchievementHelper.UserRecord.Items.TryGetValue(convertEvent.Usage_Dictionary_Key, out recordValue);
					foreach (AchievementItem item in AchievementHelper.UserAchievementData.UserAchievementItemList)
					{
						AchievementConditionClass achievementConditionClass = null;
						if (item.AchievementCondition.ContainsKey(convertEvent.Usage_Dictionary_Key) && item.AchievementCondition.TryGetValue(convertEvent.Usage_Dictionary_Key, out achievementConditionClass))
						{
							// TriggerUICounter counts every evaluation of this item, whether or
							// not the condition passes.
							item.TriggerUICounter += 1;
							if (achievementConditionClass.TargetType == AchievementCondition_TargetType.Completedtimes || achievementConditionClass.TargetType == AchievementCondition_TargetType.MaxValue_Times || achievementConditionClass.TargetType == AchievementCondition_TargetType.minValue_Times)
							{
								// All three count-type targets compare against
								// TargetCompletedtimes with the same at-or-above rule.
								if (recordValue >= achievementConditionClass.TargetCompletedtimes)
								{
									AchievementHelper.UpdateAndSaveAchievement(item);
								}
								else
								{
									if (isResetStatus)
									{
										item.Accomplished = false;
										item.IsUnlocked = false;
									}
								}
							}
							else
							{
								if (achievementConditionClass.TargetType == AchievementCondition_TargetType.MaxValue)
								{
									if (recordValue >= achievementConditionClass.TargetValue)
									{
										AchievementHelper.UpdateAndSaveAchievement(item);
									}
									else
									{
										if (isResetStatus)
										{
											item.Accomplished = false;
											item.IsUnlocked = false;
										}
									}
								}
								else
								{
									if (achievementConditionClass.TargetType == AchievementCondition_TargetType.minValue)
									{
										if (recordValue <= achievementConditionClass.TargetValue)
										{
											AchievementHelper.UpdateAndSaveAchievement(item);
										}
										else
										{
											if (isResetStatus)
											{
												item.Accomplished = false;
												item.IsUnlocked = false;
											}
										}
									}
									else
									{
										// Any other target type leaves the item unchanged and is
										// only logged.
										Logger.WriteLog(LogType.ERROR_LOG, "Error : Unhandled AchievementCondition_TargetType : {0}", new object[]
										{
											achievementConditionClass.TargetType.ToString()
										});
									}
								}
							}
						}
					}
					// Milestone badges are re-scored only when the changed counter is one of the
					// milestone tags.
					if (AchievementDataList.MilestoneCondition_TagList.Contains(convertEvent.Usage_Dictionary_Key))
					{
						AchievementHelper.CompareMilstone();
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", new object[]
				{
					ex.ToString()
				});
			}
		}

		/// <summary>
		/// Walks badges in stored order and stops at the first whose score is below 100, so a later
		/// badge is not checked even if its own targets are met. A reached badge is toasted,
		/// flagged and saved once; already-unlocked badges are passed over silently.
		/// </summary>
		public static void CompareMilstone()
		{
			try
			{
				foreach (AchievementBadgeItem achievementBadgeItem in AchievementHelper.UserAchievementData.AchievementBadgeItemList)
				{
					if (AchievementHelper.CalBadgePoint(null, achievementBadgeItem.Opendays_Target, achievementBadgeItem.UnlockCount_Target, achievementBadgeItem.Point_Target) != 100)
					{
						break;
					}
					if (!achievementBadgeItem.isUnlocked)
					{
						AchievementHelper.ShowToast(achievementBadgeItem);
						achievementBadgeItem.isUnlocked = true;
						JsonHelper.SaveUserAchievementData(AchievementHelper.UserAchievementData);
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", new object[]
				{
					ex.ToString()
				});
			}
		}

		/// <summary>
		/// Re-runs CompareAchievement with isResetStatus for every usage tag that some
		/// achievement's condition names. Achievements met for that tag are accomplished, and those
		/// no longer met have Accomplished and IsUnlocked cleared. Each pass also saves the usage
		/// record.
		/// </summary>
		public static void RefreshAchievement()
		{
			try
			{
				foreach (UserUsageRecord_Tag user_Tag in Enum.GetValues(typeof(UserUsageRecord_Tag)))
				{
					if (AchievementHelper.UserAchievementData.UserAchievementItemList.Any((AchievementItem x) => x.AchievementCondition.ContainsKey(user_Tag)))
					{
						AchievementHelper.CompareAchievement(new UserRecordDictionary.UserRecordEventArgs(UserRecordDictionary.UserRecordEventArgs.EventType.UpdateItem, user_Tag), true);
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", new object[]
				{
					ex.ToString()
				});
			}
		}

		/// <summary>
		/// Looks the item up by name in the current list and acts only on its first change from not
		/// accomplished. Repeat passes of a met condition therefore show no further toast and write
		/// nothing. IsUnlocked is left as it is.
		/// </summary>
		private static void UpdateAndSaveAchievement(AchievementItem achievement)
		{
			try
			{
				AchievementItem achievementItem = AchievementHelper.UserAchievementData.UserAchievementItemList.FirstOrDefault((AchievementItem x) => x.AchievementName == achievement.AchievementName);
				if (achievementItem != null && !achievementItem.Accomplished)
				{
					achievementItem.Accomplished = true;
					AchievementHelper.ShowToast(achievement);
					Logger.WriteLog(LogType.INFO_LOG, "成就達成 : {0}", new object[]
					{
						achievement.AchievementName.ToString()
					});
					JsonHelper.SaveUserAchievementData(AchievementHelper.UserAchievementData);
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", new object[]
				{
					ex.ToString()
				});
			}
		}

		/// <summary>
		/// Builds and shows the toast on a thread-pool task, so the caller returns before it
		/// appears and toast errors are logged there rather than reaching the caller. The localized
		/// message's "[task name]" placeholder is replaced by the achievement's localized title,
		/// and the achievement name becomes the toast's activation argument.
		/// </summary>
		private static void ShowToast(AchievementItem achievement)
		{
			Task.Run(delegate()
			{
				string content = string.Empty;
				try
				{
					string title = MultiLanguageHelper.GetString(string.Format("String_Achievement_Title_{0}", achievement.AchievementName));
					string header = MultiLanguageHelper.GetString("String_Achievement_Header_Achievements");
					string message = MultiLanguageHelper.GetString("String_Achievement_Toast_Content");
					message = message.Replace("[task name]", title);
					ToastContentBuilder toastContentBuilder = new ToastContentBuilder().AddText(header).AddText(message).AddAppLogoOverride(new Uri(AppInfo.Path_RootIcon)).AddArgument(achievement.AchievementName.ToString());
					// The toast XML is captured before Show so that the error log can include it
					// if showing fails.
					content = toastContentBuilder.Content.GetContent();
					toastContentBuilder.Show();
				}
				catch (Exception ex)
				{
					Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}\n Xml data : {1}", new object[]
					{
						ex.ToString(),
						content
					});
				}
			});
		}

		/// <summary>
		/// Uses the same toast layout for a badge, titled by its level and carrying the fixed
		/// argument "Milestone" instead of an achievement name.
		/// </summary>
		private static void ShowToast(AchievementBadgeItem achievementBadgeItem)
		{
			Task.Run(delegate()
			{
				try
				{
					string title = MultiLanguageHelper.GetString(string.Format("String_Achievement_Badge_{0}", achievementBadgeItem.BadgeLevel));
					string header = MultiLanguageHelper.GetString("String_Achievement_Header_Milestones");
					string message = MultiLanguageHelper.GetString("String_Achievement_Toast_Content");
					message = message.Replace("[task name]", title);
					new ToastContentBuilder().AddText(header).AddText(message).AddAppLogoOverride(new Uri(AppInfo.Path_RootIcon)).AddArgument("Milestone").Show();
				}
				catch (Exception ex)
				{
					Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", new object[]
					{
						ex.ToString()
					});
				}
			});
		}

		/// <summary>
		/// Maps a usage tag to its category by the part of its name before the first underscore;
		/// for example, PI_FeedTimes gives "PI" and so PetInteractive. A name with no underscore is
		/// compared whole, and an unlisted prefix returns none.
		/// </summary>
		public static Achievement_Classification GetAchievementClassifiaction(UserUsageRecord_Tag userUsageRecord_Tag)
		{
			try
			{
				string tagPrefix = userUsageRecord_Tag.ToString().Split(new char[]
				{
					'_'
				})[0];
				switch (tagPrefix)
				{
				case "CM":
					return Achievement_Classification.ContextMenu;
				case "OMNI":
					return Achievement_Classification.OMNI;
				case "SysInfo":
					return Achievement_Classification.SystemStatus;
				case "SC":
					return Achievement_Classification.StyleChange;
				case "PI":
					return Achievement_Classification.PetInteractive;
				case "SM":
					return Achievement_Classification.SlotMachine;
				case "SP":
					return Achievement_Classification.ShootingPlane;
				case "WAM":
					return Achievement_Classification.WhackAMole;
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", new object[]
				{
					ex.ToString()
				});
			}
			return Achievement_Classification.none;
		}

		/// <summary>
		/// Scores progress toward one badge out of 100: 30 for open days, 30 for unlocked
		/// achievements and 40 for weighted usage points. A total of 100 therefore means every
		/// target was met or waived by isSQTest, which CompareMilstone and GetUnlockedAnimation
		/// test for. For example, days met (30), 5 of 10 unlocked (15) and 120 of 300 points (16)
		/// give 61. When a control is passed, the score also becomes its progress-bar value.
		/// </summary>
		public static int CalBadgePoint(AchievementBadgeUserControl achievementBadgeUserControl, int openDays_Target, int unlockCount_Target, int point_Target)
		{
			int result = 0;
			try
			{
				long openDays = 0L;
				AchievementHelper.UserRecord.Items.TryGetValue(UserUsageRecord_Tag.OMNI_OpenDays, out openDays);
				// Unlocks are counted by IsUnlocked, not by Accomplished.
				int unlockedCount = (from x in AchievementHelper.UserAchievementData.UserAchievementItemList
				where x.IsUnlocked
				select x).Count<AchievementItem>();
				long totalUseTimeSeconds = 0L;
				AchievementHelper.UserRecord.Items.TryGetValue(UserUsageRecord_Tag.OMNI_TotalUseTime, out totalUseTimeSeconds);
				double totalUseTimeHours = totalUseTimeSeconds / 3600.0;
				long feedTimes = 0L;
				AchievementHelper.UserRecord.Items.TryGetValue(UserUsageRecord_Tag.PI_FeedTimes, out feedTimes);
				long wamHitTimes = 0L;
				AchievementHelper.UserRecord.Items.TryGetValue(UserUsageRecord_Tag.PI_WalkAround_WAM_HitTimes, out wamHitTimes);
				long destroyInteractiveTimes = 0L;
				AchievementHelper.UserRecord.Items.TryGetValue(UserUsageRecord_Tag.PI_DestroyMode_DestroyInteractive, out destroyInteractiveTimes);
				// Points are hours ×20, feeds ×80, whack-a-mole hits ×3 and destroy interactions
				// ×3. For example, 2 hours and 1 feed give 40 + 80 = 120; against a target of 300
				// that share is floor(120 / 300 × 40) = 16. A partial share is rounded down, so
				// the full share comes only with the target.
				double weightedPoint = totalUseTimeHours * AchievementHelper.Weight_OMNI_TotalUseTime_Hour + feedTimes * AchievementHelper.Weight_PI_FeedMode_FeedTimes + wamHitTimes * AchievementHelper.Weight_WAM_WalkAround_HitTimes + destroyInteractiveTimes * AchievementHelper.Weight_PI_DestroyMode_DestroyInteractive;
				// isSQTest waives the open-days and point targets but not the unlock-count target.
				if (openDays >= openDays_Target || AchievementHelper.isSQTest)
				{
					result += 30;
				}
				else
				{
					// For example, 3 of 10 open days gives floor(9.0) = 9.
					result += (int)Math.Floor((double)openDays / openDays_Target * 30.0);
				}
				if (unlockedCount >= unlockCount_Target)
				{
					result += 30;
				}
				else
				{
					result += (int)Math.Floor((double)unlockedCount / unlockCount_Target * 30.0);
				}
				if (weightedPoint >= point_Target || AchievementHelper.isSQTest)
				{
					result += 40;
				}
				else
				{
					result += (int)Math.Floor(weightedPoint / point_Target * 40.0);
				}
				if (achievementBadgeUserControl != null)
				{
					achievementBadgeUserControl.ProcessBarValue = result;
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", new object[]
				{
					ex.ToString()
				});
			}
			return result;
		}

		/// <summary>
		/// Builds the achievement store by merging saved JSON with the predefined lists. A
		/// predefined achievement found by name in the saved data is rebuilt from its predefined
		/// definition with the saved IsUnlocked and Accomplished; one not found is added as the
		/// predefined instance itself, and saved entries with no predefined match are dropped.
		/// Badges merge the same way by BadgeLevel, keeping only isUnlocked. The merged result is
		/// saved straight back.
		/// </summary>
		public static void Init_UserAchievementData()
		{
			try
			{
				if (!AchievementHelper.isUserAchievementData_Inited)
				{
					// The flag is set before loading, so this body runs at most once per process
					// even if it throws partway.
					AchievementHelper.isUserAchievementData_Inited = true;
					AchievementData achievementData = JsonHelper.LoadUserAchievementData("", true);
					if (achievementData == null)
					{
						achievementData = new AchievementData();
					}
					List<AchievementItem> userAchievementList = achievementData.UserAchievementItemList;
					if (userAchievementList == null)
					{
						userAchievementList = new List<AchievementItem>();
					}
					List<AchievementItem> mergedAchievementList = new List<AchievementItem>();
					foreach (AchievementItem predefineAchievement in AchievementDataList.AchievementItemList)
					{
						if (userAchievementList.Any((AchievementItem x) => x.AchievementName == predefineAchievement.AchievementName))
						{
							AchievementItem userAchievementItem = userAchievementList.FirstOrDefault((AchievementItem x) => x.AchievementName == predefineAchievement.AchievementName);
							AchievementItem item = new AchievementItem(predefineAchievement.AchievementName, predefineAchievement.AchievementClassifies, predefineAchievement.AchievementCondition, predefineAchievement.AchievementAward)
							{
								IsUnlocked = userAchievementItem.IsUnlocked,
								Accomplished = userAchievementItem.Accomplished
							};
							mergedAchievementList.Add(item);
						}
						else
						{
							mergedAchievementList.Add(predefineAchievement);
						}
					}
					List<AchievementBadgeItem> userBadgeList = achievementData.AchievementBadgeItemList;
					if (userBadgeList == null)
					{
						userBadgeList = new List<AchievementBadgeItem>();
					}
					List<AchievementBadgeItem> mergedBadgeList = new List<AchievementBadgeItem>();
					foreach (AchievementBadgeItem predefineBadgeItem in AchievementDataList.AchievementBadgeItemList)
					{
						if (userBadgeList.Any((AchievementBadgeItem x) => x.BadgeLevel == predefineBadgeItem.BadgeLevel))
						{
							AchievementBadgeItem userBadgeItem = userBadgeList.FirstOrDefault((AchievementBadgeItem x) => x.BadgeLevel == predefineBadgeItem.BadgeLevel);
							AchievementBadgeItem badgeItem = new AchievementBadgeItem(predefineBadgeItem.BadgeLevel, predefineBadgeItem.Opendays_Target, predefineBadgeItem.UnlockCount_Target, predefineBadgeItem.Point_Target, predefineBadgeItem.AchievementAward)
							{
								isUnlocked = userBadgeItem.isUnlocked
							};
							mergedBadgeList.Add(badgeItem);
						}
						else
						{
							mergedBadgeList.Add(predefineBadgeItem);
						}
					}
					AchievementHelper._UserAchievementData = new AchievementData(mergedAchievementList, mergedBadgeList);
					JsonHelper.SaveUserAchievementData(AchievementHelper._UserAchievementData);
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", new object[]
				{
					ex.ToString()
				});
			}
		}

		/// <summary>
		/// Loads the usage record once and makes sure every UserUsageRecord_Tag has a counter,
		/// starting at 0, and every UserScoreRecord_Tag has a score list of five zeros. It writes
		/// the file only when something was added.
		/// </summary>
		public static void Init_UserRecord()
		{
			try
			{
				if (!AchievementHelper.isUserRecord_Inited)
				{
					AchievementHelper.isUserRecord_Inited = true;
					UserRecordDictionary userRecordDictionary = JsonHelper.LoadUserUsageData();
					if (userRecordDictionary != null)
					{
						AchievementHelper._UserRecord = userRecordDictionary;
					}
					else
					{
						AchievementHelper._UserRecord = new UserRecordDictionary();
					}
					bool needSaveUserRecord = false;
					foreach (UserUsageRecord_Tag tag in Enum.GetValues(typeof(UserUsageRecord_Tag)))
					{
						if (!AchievementHelper._UserRecord.Items.Any((KeyValuePair<UserUsageRecord_Tag, long> x) => x.Key == tag))
						{
							AchievementHelper._UserRecord.AddItem(tag, 0L);
							needSaveUserRecord = true;
						}
					}
					foreach (UserScoreRecord_Tag user_Tag in Enum.GetValues(typeof(UserScoreRecord_Tag)))
					{
						if (!AchievementHelper._UserRecord.ScoreBoard.Any((KeyValuePair<UserScoreRecord_Tag, List<int>> x) => x.Key == user_Tag))
						{
							List<int> value = new List<int>
							{
								0,
								0,
								0,
								0,
								0
							};
							AchievementHelper._UserRecord.AddItem(user_Tag, value);
							needSaveUserRecord = true;
						}
					}
					if (needSaveUserRecord)
					{
						JsonHelper.SaveUserUsageData(AchievementHelper._UserRecord);
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", new object[]
				{
					ex.ToString()
				});
			}
		}

		/// <summary>
		/// Returns award animations for unlocked achievements in the filter whose award is an
		/// Animation other than none, followed by awards of badges in the filter. Badges
		/// are judged by current score in predefined order, stopping at the first below 100, not by
		/// their stored isUnlocked flag.
		/// </summary>
		public static List<DialogContentItem> GetUnlockedAnimation(List<Achievement_Tag> filterList_Achievement, List<AchievementBadgeLevel> filterList_Badge)
		{
			List<DialogContentItem> list = new List<DialogContentItem>();
			try
			{
				foreach (AchievementItem achievementItem in AchievementHelper.UserAchievementData.UserAchievementItemList)
				{
					// Award is cast to AnimationTag_Action only after AwardType has been checked
					// to be Animation.
					if (achievementItem.IsUnlocked && filterList_Achievement.Any((Achievement_Tag x) => x == achievementItem.AchievementName) && achievementItem.AchievementAward.AwardType == AchievementAwardType.Animation && (AnimationTag_Action)achievementItem.AchievementAward.Award != AnimationTag_Action.none)
					{
						list.Add(new DialogContentItem((AnimationTag_Action)achievementItem.AchievementAward.Award));
					}
				}
				foreach (AchievementBadgeItem achievementBadgeItem in AchievementDataList.AchievementBadgeItemList)
				{
					if (AchievementHelper.CalBadgePoint(null, achievementBadgeItem.Opendays_Target, achievementBadgeItem.UnlockCount_Target, achievementBadgeItem.Point_Target) != 100)
					{
						break;
					}
					if (filterList_Badge.Any((AchievementBadgeLevel x) => x == achievementBadgeItem.BadgeLevel))
					{
						list.Add(new DialogContentItem(achievementBadgeItem.AchievementAward));
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", new object[]
				{
					ex.ToString()
				});
			}
			return list;
		}

		/// <summary>
		/// Counts the UserRecord getter's load attempts; it stops calling Init_UserRecord after
		/// six.
		/// </summary>
		private static int retryCount_UserRecord = 0;

		private static int retryCount_UserAchievementData = 0;

		/// <summary>
		/// When true, CalBadgePoint grants the open-days and point shares in full.
		/// </summary>
		public static bool isSQTest = false;

		internal static readonly double Weight_OMNI_TotalUseTime_Hour = 20.0;

		internal static readonly double Weight_PI_FeedMode_FeedTimes = 80.0;

		internal static readonly double Weight_WAM_WalkAround_HitTimes = 3.0;

		internal static readonly double Weight_PI_DestroyMode_DestroyInteractive = 3.0;

		/// <summary>
		/// Set by the first Init_UserAchievementData call; later calls return at once.
		/// </summary>
		private static bool isUserAchievementData_Inited = false;

		/// <summary>
		/// Set by the first Init_UserRecord call; later calls return at once.
		/// </summary>
		private static bool isUserRecord_Inited = false;
	}
}
