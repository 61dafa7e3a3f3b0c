/*
 * Loads animation frame data from JSON under a base path and caches the plain posture animations.
 * It also keeps per-layer queues of requested animations, sorted by priority, and turns them into
 * frame sets on demand. Init_Animation must run first so that Base_path is set before
 * LoadCacheAnimation preloads the cache. Requests enter through AddAnimationToQueue, are taken by
 * GetNextAnimationFromQueue, and pass through GetAnimation_Combined, which merges the main
 * animation with any effect or icon parts frame by frame. GetNormalAnimation builds a standing or
 * walking animation from the current posture. ChangeCurrentAnimationType switches that posture and
 * starts or stops the view model's random-animation timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.VisualBasic;
using Newtonsoft.Json;

/*
 * this helper aggregates the animation data and organizes it for use in any animated component
 * 
 * */

namespace RenviLix
{
    /// <summary>
    /// Each instance has its own cache and queues, but the queue lock is static and shared by all
    /// instances.
    /// </summary>
    public class AnimationHelper
    {
        /// <summary>
        /// Static, so one lock serializes queue access across every AnimationHelper instance; the
        /// add, take, lookup and removal methods all hold it.
        /// </summary>
        private static object AnimationQueue_mutex = new object();
        /// <summary>
        /// Cache of loaded animations keyed as "Layer_Action", for example "Character_Walk_Left";
        /// LoadCacheAnimation fills it and GetAnimation_Combined reads it through GetCacheKey.
        /// </summary>
        public Dictionary<string, Animation_Data> AnimationLibrary;
        /// <summary>
        /// Pending requests per layer, keyed by the layer's name, each list sorted by
        /// Event_Parameter.Level from highest to lowest. Add and take index the layer's list
        /// directly, so it must already be present; only isAnimationInQueue and
        /// RemoveAnimationFromQueue check for it.
        /// </summary>
        public Dictionary<string, List<Animation_CombinedData>> AnimationQueue;
        private string Base_path;
        private DateTime RandomAnimationTime;
        private MainWindowViewModel _mainWindowViewModel = null;
        private AnimationTag_CurrentPosture _CurrentAnimationType = AnimationTag_CurrentPosture.Stand;
        public Dictionary<AnimationGroup, Animation_CombinedData> AnimationLibrary_Combined { get; set; }
        public AnimationTag_CurrentPosture CurrentAnimationType { get { return _CurrentAnimationType; } private set { } }
        /// <summary>
        /// Actions whose data GetAnimation_Combined loads, if at all, part by part in its switch,
        /// so the generic single load is skipped for them.
        /// </summary>
        public static readonly List<AnimationTag_Action> ExceptionList_Animation = new List<AnimationTag_Action>()
          {
               AnimationTag_Action.Minimized,
               AnimationTag_Action.Minimized_2,
               AnimationTag_Action.Minimized_Revert,
               AnimationTag_Action.Minimized_Revert_2,
               AnimationTag_Action.Feed_Feeding,
               AnimationTag_Action.Feed_Foraging,
          };

        /// <summary>
        /// Actions preloaded for both the Character and Character_Matrix layers, giving eight cache
        /// entries when no key repeats.
        /// </summary>
        private readonly List<AnimationTag_Action> CachedAnimation_List = new List<AnimationTag_Action>()
        {
          AnimationTag_Action.Sit,
          AnimationTag_Action.Stand,
          AnimationTag_Action.Walk_Left,
          AnimationTag_Action.Walk_Right,
        };


        /// <summary>
        /// Without a view model the posture starts as Stand, and the random-animation timer is
        /// never reached.
        /// </summary>
        public AnimationHelper()
        {
            try
            {
                AnimationLibrary = new Dictionary<string, Animation_Data>();
                AnimationLibrary_Combined = new Dictionary<AnimationGroup, Animation_CombinedData>();
                AnimationQueue = new Dictionary<string, List<Animation_CombinedData>>();
                ChangeCurrentAnimationType(AnimationTag_CurrentPosture.Stand); //change to Stand, start the timer

            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        public AnimationHelper(MainWindowViewModel mainWindowViewModel)
        {
            try
            {
                // Assigned before ChangeCurrentAnimationType runs so that call can reach the
                // timer; the posture is already Stand, so the call only logs the same type and
                // starts the timer if it is stopped.
                _mainWindowViewModel = mainWindowViewModel;
                AnimationLibrary = new Dictionary<string, Animation_Data>();
                AnimationLibrary_Combined = new Dictionary<AnimationGroup, Animation_CombinedData>();
                AnimationQueue = new Dictionary<string, List<Animation_CombinedData>>();
                ChangeCurrentAnimationType(AnimationTag_CurrentPosture.Stand); //change to Stand, start the timer

            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        /// <summary>
        /// Must run before any load, since every JSON read in this class passes Base_path to
        /// JsonHelper; it also fills the posture cache.
        /// </summary>
        public void Init_Animation(string base_path)
        {
            try
            {
                Base_path = base_path;
                LoadCacheAnimation();
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }
        /// <summary>
        /// One AnimationGroup per layer is reused with its action changed on each pass, while each
        /// action gets a fresh Animation_Data so cache entries don't share an object. A key already
        /// present is logged and the first entry is kept, so calling this again without clearing
        /// the library leaves the old data in place.
        /// </summary>
        public void LoadCacheAnimation()
        {
            try
            {
                AnimationGroup tempAnimationGroup = new AnimationGroup(AnimationLayer.Character);
                foreach (AnimationTag_Action action in CachedAnimation_List)
                {
                    Animation_Data tempAnimation_Data = new Animation_Data();
                    tempAnimationGroup.Character_Action = action;
                    JsonHelper.JsonToAnimationFrame(Base_path, tempAnimationGroup, tempAnimation_Data, "");
                    // Built in the same Layer_Action format as GetCacheKey, so
                    // GetAnimation_Combined's lookups hit these entries.
                    string animationKey = tempAnimationGroup.Layer.ToString() + "_" + action.ToString();
                    if (AnimationLibrary.ContainsKey(animationKey))
                    {
                        Logger.log_error("Error : The Key " + action.ToString() + ", is exist in the AnimationLibrary", 0, MethodBase.GetCurrentMethod());
                    }
                    else
                    {
                        AnimationLibrary.Add(animationKey, tempAnimation_Data);
                    }
                }

                // Same pass for the matrix layer, yielding keys such as "Character_Matrix_Sit".
                AnimationGroup myMascotAnimationGroup_character_matrix = new AnimationGroup(AnimationLayer.Character_Matrix);
                foreach (AnimationTag_Action action in CachedAnimation_List)
                {
                    Animation_Data tempAnimation_Data = new Animation_Data();
                    myMascotAnimationGroup_character_matrix.Character_Action = action;
                    JsonHelper.JsonToAnimationFrame(Base_path, myMascotAnimationGroup_character_matrix, tempAnimation_Data, "");
                    string animationKey = myMascotAnimationGroup_character_matrix.Layer.ToString() + "_" + action.ToString();
                    if (AnimationLibrary.ContainsKey(animationKey))
                    {
                        Logger.log_error("Error : The Key " + action.ToString() + ", is exist in the AnimationLibrary", 0, MethodBase.GetCurrentMethod());
                    }
                    else
                    {
                        AnimationLibrary.Add(animationKey, tempAnimation_Data);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        /// <summary>
        /// Only the two character layers produce frames; any other layer gets an empty
        /// Animation_CombinedData, and an exception gives null.
        /// </summary>
        public Animation_CombinedData GetNormalAnimation(AnimationLayer LayerKey)
        {
            try
            {
                if (LayerKey == AnimationLayer.Character || LayerKey == AnimationLayer.Character_Matrix)
                {
                    return NormalAnimation_Character(LayerKey);
                }
                return new Animation_CombinedData();
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
                return null;
            }
        }
        /// <summary>
        /// Fills the given request's Animation_Parameter and Frames and returns the same object, or
        /// null if any step throws. The first part is the main animation. It comes from the cache
        /// when its key is there; otherwise it is read from JSON with the request's Parameter,
        /// unless the action is in ExceptionList_Animation. The switch may then replace or extend
        /// the part list.
        /// </summary>
        public Animation_CombinedData GetAnimation_Combined(Animation_CombinedData tempAnimation_Combined)
        {
            try
            {
                List<Animation_Data> myMascotCombinedAnimationGroup = new List<Animation_Data>();
                AnimationGroup myMascotAnimationGroup = tempAnimation_Combined.Event_Parameter.AnimationGroupParameter;
                Animation_Data tempAnimation_Data;


                tempAnimation_Data = new Animation_Data();
                string animation_CacheKey = GetCacheKey(tempAnimation_Combined);
                if (AnimationLibrary.ContainsKey(animation_CacheKey))
                {
                    tempAnimation_Data = AnimationLibrary[animation_CacheKey];

                    //Clear the cache when error(size = 0) is detected.
                    if (tempAnimation_Data.Animation_Parameter.MaxSize_H == 0 || tempAnimation_Data.Animation_Parameter.MaxSize_W == 0)
                    {
                        // A zero height or width in a cached entry triggers a reload of every
                        // preloaded entry, after which the key is read again from the fresh cache.
                        AnimationLibrary.Clear();
                        LoadCacheAnimation();
                        tempAnimation_Data = AnimationLibrary[animation_CacheKey];
                    }

                }
                else if (ExceptionList_Animation.Contains(myMascotAnimationGroup.Character_Action) == false)
                {
                    JsonHelper.JsonToAnimationFrame(Base_path, myMascotAnimationGroup, tempAnimation_Data, tempAnimation_Combined.Event_Parameter.Parameter);
                }

                // Cases that need more parts clear the list and add the main part again first, so
                // the main part stays at index 0 in every case.
                myMascotCombinedAnimationGroup.Add(tempAnimation_Data);
                Animation_Data tempAnimation_Data_Effect = new Animation_Data();
                Animation_Data tempAnimation_Data_Icon = new Animation_Data();
                // Each case loads named parts with the same group. The minimize cases do so only
                // when SupportedModeHelper.isSupport_SimpleMode holds, loading Role and Effect,
                // plus Icon for Minimized_2 and Minimized_Revert. The feed cases add lightning and
                // ball effects except on Character_Matrix.
                switch (myMascotAnimationGroup.Character_Action)
                {
                    case AnimationTag_Action.Minimized:
                        if (SupportedModeHelper.isSupport_SimpleMode)
                        {
                            myMascotCombinedAnimationGroup.Clear();
                            JsonHelper.JsonToAnimationFrame(Base_path, myMascotAnimationGroup, tempAnimation_Data, "Role");
                            myMascotCombinedAnimationGroup.Add(tempAnimation_Data);

                            JsonHelper.JsonToAnimationFrame(Base_path, myMascotAnimationGroup, tempAnimation_Data_Effect, "Effect");
                            myMascotCombinedAnimationGroup.Add(tempAnimation_Data_Effect);
                        }
                        break;
                    case AnimationTag_Action.Minimized_2:
                        if (SupportedModeHelper.isSupport_SimpleMode)
                        {
                            myMascotCombinedAnimationGroup.Clear();
                            JsonHelper.JsonToAnimationFrame(Base_path, myMascotAnimationGroup, tempAnimation_Data, "Role");
                            myMascotCombinedAnimationGroup.Add(tempAnimation_Data);

                            JsonHelper.JsonToAnimationFrame(Base_path, myMascotAnimationGroup, tempAnimation_Data_Effect, "Effect");
                            myMascotCombinedAnimationGroup.Add(tempAnimation_Data_Effect);

                            JsonHelper.JsonToAnimationFrame(Base_path, myMascotAnimationGroup, tempAnimation_Data_Icon, "Icon");
                            myMascotCombinedAnimationGroup.Add(tempAnimation_Data_Icon);
                        }
                        break;
                    case AnimationTag_Action.Minimized_Revert:
                        if (SupportedModeHelper.isSupport_SimpleMode)
                        {
                            myMascotCombinedAnimationGroup.Clear();
                            JsonHelper.JsonToAnimationFrame(Base_path, myMascotAnimationGroup, tempAnimation_Data, "Role");
                            myMascotCombinedAnimationGroup.Add(tempAnimation_Data);

                            JsonHelper.JsonToAnimationFrame(Base_path, myMascotAnimationGroup, tempAnimation_Data_Effect, "Effect");
                            myMascotCombinedAnimationGroup.Add(tempAnimation_Data_Effect);
                            JsonHelper.JsonToAnimationFrame(Base_path, myMascotAnimationGroup, tempAnimation_Data_Icon, "Icon");
                            myMascotCombinedAnimationGroup.Add(tempAnimation_Data_Icon);
                        }
                        break;
                    case AnimationTag_Action.Minimized_Revert_2:
                        if (SupportedModeHelper.isSupport_SimpleMode)
                        {
                            myMascotCombinedAnimationGroup.Clear();
                            JsonHelper.JsonToAnimationFrame(Base_path, myMascotAnimationGroup, tempAnimation_Data, "Role");
                            myMascotCombinedAnimationGroup.Add(tempAnimation_Data);

                            JsonHelper.JsonToAnimationFrame(Base_path, myMascotAnimationGroup, tempAnimation_Data_Effect, "Effect");
                            myMascotCombinedAnimationGroup.Add(tempAnimation_Data_Effect);
                        }
                        break;
                    case AnimationTag_Action.Feed_Feeding:
                        myMascotCombinedAnimationGroup.Clear();
                        JsonHelper.JsonToAnimationFrame(Base_path, myMascotAnimationGroup, tempAnimation_Data, "Role");
                        myMascotCombinedAnimationGroup.Add(tempAnimation_Data);

                        if (myMascotAnimationGroup.Layer != AnimationLayer.Character_Matrix)
                        {
                            JsonHelper.JsonToAnimationFrame(Base_path, myMascotAnimationGroup, tempAnimation_Data_Effect, "Effect_Lightning");
                            myMascotCombinedAnimationGroup.Add(tempAnimation_Data_Effect);
                            JsonHelper.JsonToAnimationFrame(Base_path, myMascotAnimationGroup, tempAnimation_Data_Icon, "Effect_Ball");
                            myMascotCombinedAnimationGroup.Add(tempAnimation_Data_Icon);
                        }
                        break;
                    case AnimationTag_Action.Feed_Foraging:
                        myMascotCombinedAnimationGroup.Clear();
                        JsonHelper.JsonToAnimationFrame(Base_path, myMascotAnimationGroup, tempAnimation_Data, "Role");
                        myMascotCombinedAnimationGroup.Add(tempAnimation_Data);

                        if (myMascotAnimationGroup.Layer != AnimationLayer.Character_Matrix)
                        {
                            JsonHelper.JsonToAnimationFrame(Base_path, myMascotAnimationGroup, tempAnimation_Data_Effect, "Effect_Lightning");
                            myMascotCombinedAnimationGroup.Add(tempAnimation_Data_Effect);
                            JsonHelper.JsonToAnimationFrame(Base_path, myMascotAnimationGroup, tempAnimation_Data_Icon, "Effect_Ball");
                            myMascotCombinedAnimationGroup.Add(tempAnimation_Data_Icon);
                        }
                        break;
                    case AnimationTag_Action.SlotPullDown_OMNI:
                        myMascotCombinedAnimationGroup.Clear();
                        JsonHelper.JsonToAnimationFrame(Base_path, myMascotAnimationGroup, tempAnimation_Data, "");
                        myMascotCombinedAnimationGroup.Add(tempAnimation_Data);
                        // Switching the action lets the second read use the same group for the
                        // effect animation; both reads pass an empty part name.
                        myMascotAnimationGroup.Character_Action = AnimationTag_Action.SlotPullDown_OMNI_Effect;
                        JsonHelper.JsonToAnimationFrame(Base_path, myMascotAnimationGroup, tempAnimation_Data_Effect, "");
                        myMascotCombinedAnimationGroup.Add(tempAnimation_Data_Effect);
                        break;
                    default:
                        break;
                }
                // Timing and size come from the main part only.
                tempAnimation_Combined.Animation_Parameter = tempAnimation_Data.Animation_Parameter;
                // Frame i of the result holds frame i of every part in list order, so the main
                // part's frame count sets the length and each other part needs at least that many
                // frames; a shorter part throws and the method returns null. For example, a
                // 12-frame Role with a 12-frame Effect gives 12 entries of two frames each.
                for (int i = 0; i < tempAnimation_Data.Frames.Count(); i++)
                {
                    List<AnimationFrame> TempFrame_List = new List<AnimationFrame>();
                    foreach (Animation_Data myMascotAnimation_Data in myMascotCombinedAnimationGroup)
                    {
                        TempFrame_List.Add(myMascotAnimation_Data.Frames[i]);
                    }
                    tempAnimation_Combined.Frames.Add(TempFrame_List);
                }
                return tempAnimation_Combined;
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
                return null;
            }
        }
        /// <summary>
        /// Returns true once the request is queued, and false when anything throws, including a
        /// layer with no list in AnimationQueue.
        /// </summary>
        public bool AddAnimationToQueue(AnimationLayer LayerKey, EventParameter eventParameter)
        {
            try
            {
                var LayerKey_temp = LayerKey.ToString();
                Animation_CombinedData tempAnimation_Combined = new Animation_CombinedData();
                tempAnimation_Combined.Event_Parameter = eventParameter;
                // A positive TimeOut with an ExpireTime already past restarts the window from now:
                // TimeOut 3000 gives an ExpireTime three seconds ahead. A future ExpireTime is
                // left as given, and a TimeOut of 0 or less leaves it untouched.
                if (tempAnimation_Combined.Event_Parameter.TimeOut > 0 && tempAnimation_Combined.Event_Parameter.ExpireTime < DateTime.Now)
                {
                    tempAnimation_Combined.Event_Parameter.ExpireTime = DateTime.Now.AddMilliseconds(tempAnimation_Combined.Event_Parameter.TimeOut);
                }
                if (tempAnimation_Combined != null)
                {
                    tempAnimation_Combined.Event_Parameter = eventParameter;
                    lock (AnimationQueue_mutex)
                    {
                        AnimationQueue[LayerKey_temp].Add(tempAnimation_Combined);
                        // OrderByDescending is a stable sort, so equal levels keep their arrival
                        // order: [3, 1] plus a new 3 becomes [3, 3 (new), 1]. ToList puts a new
                        // list object in place for the layer.
                        AnimationQueue[LayerKey_temp] = this.AnimationQueue[LayerKey_temp].OrderByDescending(s => s.Event_Parameter.Level).ToList();
                    }
                }
                else
                {
                    Logger.log_error("Error : Can not get the animation : Charging", 0, MethodBase.GetCurrentMethod());
                }

                return true;
            }
            catch (Exception exception)
            {
                Logger.log_error("Error : " + exception.ToString(), 0, MethodBase.GetCurrentMethod());
                return false;
            }
        }
        /// <summary>
        /// Returns the highest-level request that has not expired, built into frames, or null when
        /// the layer's queue is empty, holds only expired requests, or the layer has no list.
        /// </summary>
        public Animation_CombinedData GetNextAnimationFromQueue(AnimationLayer LayerKey)
        {
            try
            {
                var LayerKey_temp = LayerKey.ToString();

                Animation_CombinedData tempAnimation_Combined = new Animation_CombinedData();
                int liveIndex = -1;

                lock (AnimationQueue_mutex)
                {
                    if (AnimationQueue[LayerKey_temp].Count() != 0)
                    {
                        foreach (Animation_CombinedData animationQueue_Animation in AnimationQueue[LayerKey_temp])
                        {
                            // TimeOut 0 or less (the default is -1) means the request never expires.
                            if (animationQueue_Animation.Event_Parameter.TimeOut <= 0 || animationQueue_Animation.Event_Parameter.ExpireTime > DateTime.Now)
                            {
                                // GetAnimation_Combined works on this clone rather than on the
                                // queued entry.
                                tempAnimation_Combined = (Animation_CombinedData)animationQueue_Animation.Clone();
                                liveIndex = AnimationQueue[LayerKey_temp].IndexOf(animationQueue_Animation);
                                break;
                            }
                        }
                        // liveIndex stays -1 only when every queued request has expired.
                        if (liveIndex == -1)
                        {
                            //current event have expired, clear the list directly.
                            AnimationQueue[LayerKey_temp].Clear();
                        }
                        else
                        {
                            //found the animation and not expired, remove the animation and all previous from the Queue .
                            AnimationQueue[LayerKey_temp].RemoveRange(0, liveIndex + 1);
                            // After the removal, [A expired, B live, C] has become [C]. The frames
                            // are built while the lock is still held, so queue calls on any helper
                            // wait for these JSON reads.
                            return GetAnimation_Combined(tempAnimation_Combined);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
            return null;
        }
        /// <summary>
        /// In Stand posture it requests the Stand action on the given layer. Otherwise it takes the
        /// move helper's current movement request for that layer, which replaces the whole
        /// Event_Parameter, including the layer set below. If GetAnimation_Combined fails, the
        /// assignment leaves null as the result.
        /// </summary>
        public Animation_CombinedData NormalAnimation_Character(AnimationLayer LayerKey)
        {
            Animation_CombinedData tempAnimation_Combined = new Animation_CombinedData();
            try
            {
                AnimationGroup myMascotAnimationGroup = tempAnimation_Combined.Event_Parameter.AnimationGroupParameter;
                myMascotAnimationGroup.Layer = LayerKey;
                if (CurrentAnimationType == AnimationTag_CurrentPosture.Stand)
                {
                    myMascotAnimationGroup.Character_Action = AnimationTag_Action.Stand;
                }
                else if (LayerKey == AnimationLayer.Character)
                {
                    tempAnimation_Combined.Event_Parameter = MainWindowViewModel.MainWindowViewModelHelper.moveHelper.currentMoveAnimation;
                }
                else if (LayerKey == AnimationLayer.Character_Matrix)
                {
                    tempAnimation_Combined.Event_Parameter = MainWindowViewModel.MainWindowViewModelHelper.moveHelper.currentMoveAnimation_Matrix;
                }
                tempAnimation_Combined = GetAnimation_Combined(tempAnimation_Combined);
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
            return tempAnimation_Combined;
        }
        /// <summary>
        /// Only Stand and WalkAround are accepted; anything else is logged and ignored. The timer
        /// is adjusted even when the posture doesn't change: WalkAround stops
        /// ChangeAnimationTypeTimer if it is running, and Stand starts it if it is stopped. Without
        /// a view model or random-animation helper, the timer step is skipped.
        /// </summary>
        public void ChangeCurrentAnimationType(AnimationTag_CurrentPosture newAnimationType)
        {
            try
            {
                if (newAnimationType == AnimationTag_CurrentPosture.Stand || newAnimationType == AnimationTag_CurrentPosture.WalkAround)
                {
                    // The caller's method name, used only in the log lines below.
                    string Method_Name = Logger.GetPreviousLevelName("Method");
                    if (newAnimationType == _CurrentAnimationType)
                    {
                        Logger.WriteLog(LogType.TRACE_LOG, "({0}) The same animation type : {1}", Method_Name, _CurrentAnimationType);
                    }
                    else
                    {
                        Logger.WriteLog(LogType.INFO_LOG, "({0}) Change the animation type : {1} => {2}", Method_Name, _CurrentAnimationType, newAnimationType);
                        _CurrentAnimationType = newAnimationType;
                    }
                    if (newAnimationType == AnimationTag_CurrentPosture.WalkAround)
                    {
                        if (_mainWindowViewModel?.randomAnimationHelper != null && _mainWindowViewModel.randomAnimationHelper.ChangeAnimationTypeTimer.IsEnabled)
                        {
                            _mainWindowViewModel.randomAnimationHelper.ChangeAnimationTypeTimer.Stop();
                        }
                    }
                    else if (_mainWindowViewModel?.randomAnimationHelper != null && !_mainWindowViewModel.randomAnimationHelper.ChangeAnimationTypeTimer.IsEnabled)
                    {
                        _mainWindowViewModel.randomAnimationHelper.ChangeAnimationTypeTimer.Start();
                    }

                }
                else
                {
                    Logger.log_error("Error : Illegal action type : " + newAnimationType.ToString(), 0, MethodBase.GetCurrentMethod());
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }
        /// <summary>
        /// Gives "Layer_Action", for example "Character_Stand", except that a Character-layer
        /// CustomizedPath request uses its Parameter string as the key, so each custom path gets
        /// its own entry. Returns an empty string if reading the request throws.
        /// </summary>
        public static string GetCacheKey(Animation_CombinedData animation_CombinedData)
        {
            string key = string.Empty;
            try
            {
                AnimationGroup tempAnimationGroup = animation_CombinedData.Event_Parameter.AnimationGroupParameter;


                key = string.Format("{0}_{1}", tempAnimationGroup.Layer.ToString(), tempAnimationGroup.Character_Action.ToString());
                if (tempAnimationGroup.Layer == AnimationLayer.Character && tempAnimationGroup.Character_Action == AnimationTag_Action.CustomizedPath)
                {
                    key = animation_CombinedData.Event_Parameter.Parameter;
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
            return key;
        }
        /// <summary>
        /// Matches on action only, ignoring level and expiry, so an expired request still counts;
        /// the result is false when the layer has no list or an error occurs.
        /// </summary>
        public bool isAnimationInQueue(AnimationLayer LayerKey, AnimationTag_Action animationTag_Action)
        {
            bool isInQueue = false;
            try
            {
                lock (AnimationQueue_mutex)
                {
                    string LayerKey_temp = LayerKey.ToString();
                    if (AnimationQueue.ContainsKey(LayerKey_temp))
                    {
                        foreach (Animation_CombinedData queuedAnimation in AnimationQueue[LayerKey_temp])
                        {
                            if (queuedAnimation.Event_Parameter.AnimationGroupParameter.Character_Action == animationTag_Action)
                            {
                                isInQueue = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return isInQueue;
        }
        public void RemoveAnimationFromQueue(AnimationLayer LayerKey, AnimationTag_Action animationTag_Action)
        {
            try
            {
                string LayerKey_temp = LayerKey.ToString();
                // Held like the add and take, which replace or change the layer's list.
                lock (AnimationQueue_mutex)
                {
                    if (AnimationQueue.ContainsKey(LayerKey_temp))
                    {
                        List<Animation_CombinedData> layerQueue = AnimationQueue[LayerKey_temp];
                        // Matches are collected first because removing from the list while
                        // enumerating it would throw; every queued request with that action is
                        // removed, expired or not.
                        List<Animation_CombinedData> removeList = layerQueue.Where(s => s.Event_Parameter.AnimationGroupParameter.Character_Action == animationTag_Action).ToList();
                        foreach (Animation_CombinedData removeAnimation in removeList)
                        {
                            layerQueue.Remove(removeAnimation);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
    }
}
