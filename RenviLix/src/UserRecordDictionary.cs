/*
 * Keeps a user's usage counters by tag and a top-scores list per score tag. Every change to Items
 * goes through OnValueChanged, which logs and then raises ValueChanged with the kind of change and
 * the key. Score-board changes raise no event; instead, UpdateScoreBoard saves the whole object
 * through JsonHelper.SaveUserUsageData after each call. Score lists are kept as fixed-length lists
 * sorted from highest to lowest.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenviLix
{
    public class UserRecordDictionary
    {

        public UserRecordDictionary()
        {
            // Both dictionaries start empty, so the Add and Update methods can be used right after
            // construction.
            Items = new Dictionary<UserUsageRecord_Tag, long>();
            ScoreBoard = new Dictionary<UserScoreRecord_Tag, List<int>>();
        }

        public Dictionary<UserUsageRecord_Tag, long> Items { get; set; }

        public Dictionary<UserScoreRecord_Tag, List<int>> ScoreBoard { get; set; }

        /// <summary>
        /// Carries only the kind of change and the key; subscribers must read the new value from
        /// Items themselves.
        /// </summary>
        public class UserRecordEventArgs : EventArgs
        {
            public enum EventType
            {
                AddItem = 0,
                UpdateItem = 1
            }
            public EventType Event;
            public UserUsageRecord_Tag Usage_Dictionary_Key;
            
            public UserRecordEventArgs(EventType eventType, UserUsageRecord_Tag userUsageRecord_Tag)
            {
                Event = eventType;
                Usage_Dictionary_Key = userUsageRecord_Tag;
            }
        }
        // The ValueChanged event.
        public event EventHandler ValueChanged;

        // The event handler OnValueChanged.
        public void OnValueChanged(object sender, UserRecordEventArgs e)
        {
            // ValueChanged is raised in finally, so subscribers are notified even if logging
            // throws, before the exception is rethrown.
            try
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Event : {0}, UserUsageRecord_Tag : {1}", e.Event, e.Usage_Dictionary_Key);
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                // To notify the host that the value changed.
                ValueChanged?.Invoke(this, e);
            }
        }


        public void AddItem(UserUsageRecord_Tag key, long value)
        {
            try
            {
                // Dictionary.Add throws on a duplicate key, and in that case no event is raised.
                Items.Add(key, value);
                OnValueChanged(this, new UserRecordEventArgs(UserRecordEventArgs.EventType.AddItem, key));
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        public void AddItem(UserScoreRecord_Tag key, List<int> value)
        {
            try
            {
                // Unlike the Items overload, this raises no ValueChanged.
                ScoreBoard.Add(key, value);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        public void UpdateItem(UserUsageRecord_Tag key, int accumulation = 1)
        {
            try
            {
                // The key must already exist, or the indexer throws KeyNotFoundException before
                // any event.
                Items[key] += accumulation;
                OnValueChanged(this, new UserRecordEventArgs(UserRecordEventArgs.EventType.UpdateItem, key));
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        /// <summary>
        /// A call with only a key and an int resolves to the accumulating overload above, because
        /// that overload needs no default argument; pass the bool to reach this one.
        /// </summary>
        public void UpdateItem(UserUsageRecord_Tag key, int value, bool saveMaxValue = true)
        {
            try
            {
                long orgValue = 0;
                // A missing key leaves orgValue at 0. In max mode, value -3 then stores 0.
                Items.TryGetValue(key, out orgValue);
                if (saveMaxValue)
                {
                    Items[key] = Math.Max(value, orgValue);
                }
                else
                {
                    // In min mode, 0 means no record: with orgValue 0 and value 12 it stores 12,
                    // and with orgValue 9 it keeps 9.
                    if(orgValue == 0)
                    {
                        Items[key] = value;
                    }
                    else
                    {
                        Items[key] = Math.Min(value, orgValue);
                    }
                }
                OnValueChanged(this, new UserRecordEventArgs(UserRecordEventArgs.EventType.UpdateItem, key));
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        public void SaveItem(UserUsageRecord_Tag key, long value)
        {
            try
            {
                // The indexer inserts or overwrites, so unlike AddItem this never throws on an
                // existing key.
                Items[key] = value;
                OnValueChanged(this, new UserRecordEventArgs(UserRecordEventArgs.EventType.UpdateItem, key));
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        public void UpdateScoreBoard(UserScoreRecord_Tag key, int value, int arrayCount)
        {
            try
            {
                
                ScoreBoard.TryGetValue(key, out List<int> orgValue);

                // The key must have been added through the list overload of AddItem, or this
                // indexer throws. A shorter list is padded with zeros up to arrayCount.
                if(ScoreBoard[key].Count() < arrayCount)
                {
                    long lstOrgSize = arrayCount - ScoreBoard[key].Count();
                    for (int i = 0; i < lstOrgSize; i++)
                    {
                        ScoreBoard[key].Add(0);
                    }
                }

                // A value enters only if it beats the last slot. For example, [50,30,0] with
                // arrayCount 3 and value 40 becomes [50,30,40], and after sorting [50,40,30].
                if(value > ScoreBoard[key][arrayCount-1])
                {
                    ScoreBoard[key][arrayCount - 1] = value;
                    ScoreBoard[key].Sort(delegate (int a, int b)
                    {
                        return b - a;
                    });
                }

                // Persisted on every call, even when the value did not enter the board.
                JsonHelper.SaveUserUsageData(this);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }
    }
}
