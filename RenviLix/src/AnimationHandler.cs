/*
 * Plays one layer's frame animation by stepping an index through Animation_CombinedData.Frames on
 * a dispatcher timer. Each tick of PlayAnimationFrameTimer runs UpdateAnimationFrame, which raises
 * SelectedIndex. The SelectedIndex setter then reports the frame through FrameChangedEventHandler
 * and calls ChangeFrame, which moves the main window by the frame's offset, publishes
 * SelectedAnimationFrame and sets the next tick's interval. When the last frame is reached,
 * repeatCounter is spent first; after that the end event fires and TryGetNextAnimation pulls a
 * queued or normal animation from AnimationHelper. UpdateAnimationImmediately swaps or queues
 * animations by Level, PlayOnce plays a clip with Task.Delay instead of the timer, and
 * Handle_PlayAnimationFrameTimer restarts the timer after errors.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Xml.Serialization;
using static RenviLix.MainWindowViewModel;

namespace RenviLix
{
    /// <summary>
    /// Implements INotifyPropertyChanged so views can bind to AnimationFrameList,
    /// SelectedAnimationFrame and SelectedIndex; Dispose detaches the timer and the frame and end
    /// handlers.
    /// </summary>
    public class AnimationHandler : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Created in the constructor but not started there. It is started by
        /// UpdateAnimationImmediately, by PlayAnimation_Async with isRestart, or by
        /// Handle_PlayAnimationFrameTimer, and ChangeFrame rewrites its Interval for every frame.
        /// </summary>
        public System.Windows.Threading.DispatcherTimer PlayAnimationFrameTimer;
        public AnimationHelper AnimationLibraryHandler;
        /// <summary>
        /// Raised with LayerKey as sender. Every call passes the same frameData instance, which is
        /// changed again afterwards, so a subscriber that keeps values has to copy them.
        /// </summary>
        public EventHandler<AnimationFrameChangedEventArgs> FrameChangedEventHandler;
        public EventHandler<AnimationEndEventArgs> AnimationEndEventHandler;
        public EventHandler<AnimationEndEventArgs> AnimationChangedEventHandler;
        /// <summary>
        /// Repeats still to play for the current animation. It is loaded from
        /// Event_Parameter.Repeat_Count and counted down once per pass in UpdateAnimationFrame; 0
        /// means the current pass is the last.
        /// </summary>
        public int repeatCounter = 0;
        /// <summary>
        /// Single shared event-args object: FrameCounter counts frames shown since the current
        /// animation was assigned, FrameIndex is the latest index and TotalFrameCount is the
        /// expected total.
        /// </summary>
        AnimationFrameChangedEventArgs frameData;

        Animation_CombinedData _AnimationFrameList = new Animation_CombinedData();

        public AnimationLayer LayerKey;
        /// <summary>
        /// True while a PlayOnce call runs; it is reset when the call ends, including after a
        /// caught exception.
        /// </summary>
        public bool isPlayingOnce = false;
        /// <summary>
        /// When set, the next tick stops the timer and UpdateAnimationImmediately ignores requests;
        /// clearing it does not restart the timer by itself.
        /// </summary>
        public bool isFrozen = false;
        /// <summary>
        /// 0 means each frame uses its own Delay and window offsets are applied. Any other value is
        /// a fixed tick interval in milliseconds for every frame and suppresses window movement in
        /// ChangeFrame.
        /// </summary>
        public int frameDelay = 0;


        public AnimationHandler(AnimationLayer layerKey, AnimationHelper animationLibraryHandler)
        {
            this.AnimationLibraryHandler = animationLibraryHandler;
            LayerKey = layerKey;
            frameData = new AnimationFrameChangedEventArgs();
            // Send is the highest dispatcher priority, so ticks run ahead of queued rendering and
            // input work.
            this.PlayAnimationFrameTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Send);
            // Starting interval of 41 ms (about 24 ticks per second), used until ChangeFrame sets
            // a per-frame value.
            this.PlayAnimationFrameTimer.Interval = TimeSpan.FromMilliseconds(41);
            this.PlayAnimationFrameTimer.Tick += UpdateAnimationFrame;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The property name defaults to the calling member's name through CallerMemberName.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #region Select Frame from combine

        /// <summary>
        /// Assigning the same reference does nothing. A new non-null animation resets
        /// repeatCounter, frameDelay and frameData, raises FrameChangedEventHandler and
        /// AnimationChangedEventHandler, then calls the AnimationFrameList_Changed hook.
        /// SelectedIndex is not reset here, so callers set it to 0 themselves.
        /// </summary>
        public Animation_CombinedData AnimationFrameList
        {
            get { return _AnimationFrameList; }
            set
            {
                if (this._AnimationFrameList != value)
                {
                    this._AnimationFrameList = value;

                    if (this._AnimationFrameList == null)
                        Logger.WriteLog(LogType.INFO_LOG, "Layer : {0}, Set the AnimationFrameList to null", LayerKey.ToString());
                    else
                    {

                        try
                        {
                            repeatCounter = this._AnimationFrameList.Event_Parameter.Repeat_Count;
                            frameDelay = this._AnimationFrameList.Event_Parameter.FrameDelay;

                            frameData.FrameCounter = 0;
                            // Total frames over every pass: 8 frames with Repeat_Count 2 give 8 *
                            // (2 + 1) = 24.
                            frameData.TotalFrameCount = this._AnimationFrameList.Frames.Count() * (repeatCounter + 1);
                            frameData.AnimationTag_Action = this._AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action;
                            frameData.DialogContentItem = this._AnimationFrameList.DialogContent;
                            // FrameIndex is not updated here, so this event carries the index last
                            // set by the SelectedIndex setter.
                            FrameChangedEventHandler?.Invoke(LayerKey, frameData);

                            AnimationChangedEventHandler?.Invoke(LayerKey, new AnimationEndEventArgs(frameData.AnimationTag_Action));

                            AnimationFrameList_Changed(this._AnimationFrameList);
                        }
                        catch (Exception e)
                        {
                            // Errors such as a missing Event_Parameter are only logged; the new
                            // list stays assigned and PropertyChanged below is still raised.
                            Logger.WriteLog(LogType.ERROR_LOG, "Layer : {0}, Error : {1}", LayerKey.ToString(), e.ToString());
                        }
                    }

                    this.NotifyPropertyChanged("AnimationFrameList");
                }
            }
        }

        ObservableCollection<AnimationFrame> _SelectedAnimationFrame;
        public ObservableCollection<AnimationFrame> SelectedAnimationFrame
        {
            get
            {
                // Built lazily from the frame group at SelectedIndex when nothing is cached and
                // frames exist. Otherwise it returns the cached collection, which ChangeFrame
                // replaces on each frame, or null.
                if (_SelectedAnimationFrame == null && AnimationFrameList != null && AnimationFrameList.Frames.Count() != 0)
                {
                    _SelectedAnimationFrame = new ObservableCollection<AnimationFrame>(this.AnimationFrameList.Frames[this.SelectedIndex]);
                }

                return _SelectedAnimationFrame;
            }
            set
            {
                if (this._SelectedAnimationFrame != value)
                {
                    this._SelectedAnimationFrame = value;
                    this.NotifyPropertyChanged("SelectedAnimationFrame");
                }
            }
        }

        private int _SelectedIndex = 0;
        /// <summary>
        /// PropertyChanged fires only on a real change, but the frame event and ChangeFrame run on
        /// every assignment. Setting 0 when already at 0 therefore still redraws the first frame
        /// and resets the timer interval.
        /// </summary>
        public int SelectedIndex
        {
            get { return _SelectedIndex; }
            set
            {
                if (_SelectedIndex != value)
                {
                    _SelectedIndex = value;
                    NotifyPropertyChanged("SelectedIndex");
                }

                try
                {
                    if (FrameChangedEventHandler != null)
                    {
                        frameData.FrameIndex = value;
                        FrameChangedEventHandler.Invoke(LayerKey, frameData);
                        // FrameCounter is incremented after the event, so the first frame of an
                        // animation is reported with FrameCounter 0.
                        frameData.FrameCounter++;
                    }

                    // ChangeFrame works from the field _SelectedIndex, which already holds the new
                    // value.
                    ChangeFrame(_SelectedIndex);
                }
                catch (Exception e)
                {
                    Logger.WriteLog(LogType.ERROR_LOG, "Layer : {0}, Error : {1}", LayerKey.ToString(), e.ToString());
                }
            }
        }

        /// <summary>
        /// Timer tick handler. Example with 3 frames and Repeat_Count 1: ticks show indices 1 and
        /// 2, then repeatCounter drops to 0 and the index wraps to 0. After 1 and 2 again, the end
        /// event fires, the next animation is loaded and index 0 shows its first frame.
        /// </summary>
        public virtual void UpdateAnimationFrame(object sender, EventArgs e)
        {
            try
            {
                if (isFrozen)
                {
                    PlayAnimationFrameTimer.Stop();
                    Logger.WriteLog(LogType.DEBUG_LOG, "isFrozen : {0}, Stop the timer.", LayerKey.ToString());
                    return;
                }
                else if (AnimationFrameList == null || AnimationFrameList.Frames.Count() == 0)
                {
                    // This tick only loads a list and does not advance; SelectedIndex is left as
                    // it was, and the next tick continues from it.
                    Logger.WriteLog(LogType.INFO_LOG, "Layer : {0}, AnimationFrameList is null : {1}, or Frame count is 0. Try to get next animation", LayerKey.ToString(), AnimationFrameList == null ? "True" : "False");
                    if (!TryGetNextAnimation())
                    {
                        // The timer stays stopped until another method starts it again.
                        PlayAnimationFrameTimer.Stop();
                        Logger.WriteLog(LogType.ERROR_LOG, "Layer : {0}, AnimationFrameList is null : {1}, Fail to get the next animation. Stop the timer.", LayerKey.ToString(), AnimationFrameList == null ? "True" : "False");
                        return;
                    }
                    else
                    {
                        Logger.WriteLog(LogType.INFO_LOG, "Layer : {0}, Get next animation sucess", LayerKey.ToString());
                        return;
                    }
                }

                if ((SelectedIndex + 1) < AnimationFrameList.Frames.Count())
                {
                    SelectedIndex += 1;
                }
                else
                {
                    // repeatCounter 0 means the last pass has just finished.
                    if (repeatCounter == 0)
                    {
                        AnimationEndEventHandler?.Invoke(LayerKey, new AnimationEndEventArgs(frameData.AnimationTag_Action));
                        // If the queue is empty and the normal animation has no frames, the
                        // current list stays; with repeatCounter still 0 it replays from frame 0.
                        this.TryGetNextAnimation();

                    }
                    else
                    {
                        repeatCounter -= 1;
                    }
                    // Runs on both branches. After a repeat it restarts the same list, and after a
                    // load it shows the new list's first frame, because the setter renders even
                    // when the index was already 0.
                    SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                Logger.log_error(("Layer : " + this.LayerKey.ToString() + ", Error : " + ex.ToString()), 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Prefers the layer's queued animation, then the layer's normal animation if that has
        /// frames. Returns true whenever AnimationFrameList is non-null afterwards, even if nothing
        /// new was loaded or the list is empty.
        /// </summary>
        internal bool TryGetNextAnimation()
        {
            bool result = false;
            try
            {
                Animation_CombinedData nextAnimation = AnimationLibraryHandler.GetNextAnimationFromQueue(LayerKey);

                if (nextAnimation == null)
                {//get normal animation
                    Animation_CombinedData normalAnimation = AnimationLibraryHandler.GetNormalAnimation(LayerKey);
                    if (normalAnimation.Frames.Count != 0)
                    {
                        AnimationFrameList = normalAnimation;
                    }
                }
                else
                {
                    AnimationFrameList = nextAnimation;
                }
            }
            catch (Exception ex)
            {
                Logger.log_error(("Layer : " + this.LayerKey.ToString() + ", Error : " + ex.ToString()), 0, MethodBase.GetCurrentMethod());
            }

            if (AnimationFrameList != null)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Accepts an EventParameter, a DialogContentItem or a CustomizeAnimationItem_TabItem. A
        /// request whose Level is at least the current animation's Level, or any forced request,
        /// replaces the current animation at once; a lower one is handed to AddAnimationToQueue for
        /// this layer.
        /// </summary>
        public virtual void UpdateAnimationImmediately(object parameter, bool isForceUpdate = false)
        {
            try
            {
                if (isFrozen)
                {
                    Logger.WriteLog(LogType.DEBUG_LOG, "isFrozen : {0}", LayerKey.ToString());
                    return;
                }

                // Simple mode ignores every request, forced ones included.
                if (MainWindowViewModel.MainWindowViewModelHelper.isSimpleMode == true)
                {
                    return;
                }

                DialogContentItem dialogContentItem = null;
                EventParameter emotion_Parameter = new EventParameter();
                // Exact type comparison: a subclass of EventParameter falls through to the error
                // branch.
                if (parameter.GetType() == typeof(EventParameter))
                {
                    emotion_Parameter = (EventParameter)parameter;
                }
                else if (parameter.GetType() == typeof(DialogContentItem) || parameter.GetType() == typeof(CustomizeAnimationItem_TabItem))
                {
                    // The tab item is cast to DialogContentItem; a failing cast ends in the catch
                    // below.
                    emotion_Parameter = new EventParameter((DialogContentItem)parameter);
                    dialogContentItem = (DialogContentItem)parameter;
                }
                else
                {
                    Logger.WriteLog(LogType.ERROR_LOG, "Invalid type : {0}", parameter.GetType().ToString());
                    return;
                }


                Animation_CombinedData newEmotion_Combined = new Animation_CombinedData();
                newEmotion_Combined.Event_Parameter = emotion_Parameter;



                // Dialog content is attached only when it has entries.
                if (dialogContentItem != null && dialogContentItem.ContentList.Count > 0)
                {
                    newEmotion_Combined.DialogContent = dialogContentItem;
                }


                // Equal levels also replace, so a new request of the same Level interrupts the
                // running one. Both operands of | are evaluated, so the current Level is read even
                // when isForceUpdate is true.
                if ((newEmotion_Combined.Event_Parameter.Level >= this.AnimationFrameList.Event_Parameter.Level) | isForceUpdate == true)
                {
                    if (isForceUpdate == true)
                    {
                        Logger.WriteLog(LogType.INFO_LOG, "Layer : {0}, Force update Animation : {1} ({2}).(Old Animation : {3} ({4}))", LayerKey.ToString(), newEmotion_Combined.Event_Parameter.AnimationGroupParameter.Character_Action, newEmotion_Combined.Event_Parameter.Level.ToString(), this.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action, this.AnimationFrameList.Event_Parameter.Level);
                    }
                    // The library fills in the frames. Event_Parameter is then set back to the
                    // request's own parameter, so later Level comparisons use it.
                    newEmotion_Combined = this.AnimationLibraryHandler.GetAnimation_Combined(newEmotion_Combined);

                    // Stopping here and starting below resets the timer, so the next tick comes
                    // one full first-frame Delay after the switch.
                    this.PlayAnimationFrameTimer.Stop();

                    if (newEmotion_Combined != null)
                    {
                        newEmotion_Combined.Event_Parameter = emotion_Parameter;
                        this.AnimationFrameList = newEmotion_Combined;

                        // Setting 0 renders the first frame through the SelectedIndex setter.
                        this.SelectedIndex = 0;

                    }
                    else
                    {
                        Logger.log_error(("Layer : " + this.LayerKey.ToString() + ", Error : Can not get the animation"), 0, MethodBase.GetCurrentMethod());
                    }


                    // Overrides the interval ChangeFrame just set and uses the frame's Delay even
                    // when frameDelay is non-zero. If the library returned null, this reads the
                    // old animation at its current index.
                    this.PlayAnimationFrameTimer.Interval = TimeSpan.FromMilliseconds(this.AnimationFrameList.Frames[_SelectedIndex][0].Delay);

                    this.PlayAnimationFrameTimer.Start();

                }
                else
                {
                    Logger.WriteLog(LogType.INFO_LOG, "Layer : {0}, Animation : {1} ({2}), level is lower. Add to queue. (Current Animation : {3} ({4}))", LayerKey.ToString(), newEmotion_Combined.Event_Parameter.AnimationGroupParameter.Character_Action, newEmotion_Combined.Event_Parameter.Level.ToString(), this.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action, this.AnimationFrameList.Event_Parameter.Level);
                    // Only the EventParameter is queued.
                    AnimationLibraryHandler.AddAnimationToQueue(LayerKey, emotion_Parameter);
                }
            }
            catch (Exception ex)
            {
                Logger.log_error(("Layer : " + this.LayerKey.ToString() + ", Error : " + ex.ToString()), 0, MethodBase.GetCurrentMethod());

                // Restarts the timer so playback resumes after any failure above.
                Handle_PlayAnimationFrameTimer();
            }
        }

        /// <summary>
        /// Resolves the parameter to an animation through the library, then plays it once without
        /// the timer.
        /// </summary>
        public virtual async Task PlayOnce(EventParameter eventParameter, System.Drawing.Size animationSize = default, bool isRestart = false)
        {
            this.isPlayingOnce = true;

            try
            {
                Animation_CombinedData newEmotion_Combined = new Animation_CombinedData();
                newEmotion_Combined.Event_Parameter = eventParameter;
                newEmotion_Combined = this.AnimationLibraryHandler.GetAnimation_Combined(newEmotion_Combined);

                await this.PlayAnimation_Async(newEmotion_Combined, animationSize, isRestart);
            }
            catch (Exception ex)
            {
                Logger.log_error(("Layer : " + this.LayerKey.ToString() + ", Error : " + ex.ToString()), 0, MethodBase.GetCurrentMethod());

                Handle_PlayAnimationFrameTimer();
            }

            this.isPlayingOnce = false;
        }

        /// <summary>
        /// Same as above, for an animation that is already built.
        /// </summary>
        public virtual async Task PlayOnce(Animation_CombinedData Animation, System.Drawing.Size animationSize = default, bool isRestart = false)
        {
            this.isPlayingOnce = true;

            try
            {
                await this.PlayAnimation_Async(Animation, animationSize, isRestart);
            }
            catch (Exception ex)
            {
                Logger.log_error(("Layer : " + this.LayerKey.ToString() + ", Error : " + ex.ToString()), 0, MethodBase.GetCurrentMethod());

                Handle_PlayAnimationFrameTimer();
            }

            this.isPlayingOnce = false;
        }

        /// <summary>
        /// Plays the frames once with awaited delays instead of the timer; Repeat_Count is not used
        /// here. A non-empty animationSize overrides the animation's maximum height and width.
        /// </summary>
        private async Task PlayAnimation_Async(Animation_CombinedData Animation, System.Drawing.Size animationSize, bool isRestart)
        {
            try
            {
                if (animationSize != System.Drawing.Size.Empty)
                {
                    Animation.Animation_Parameter.MaxSize_H = animationSize.Height;
                    Animation.Animation_Parameter.MaxSize_W = animationSize.Width;
                }

                // Stopped so timer ticks do not advance the index while this loop does.
                this.PlayAnimationFrameTimer.Stop();

                this.AnimationFrameList = Animation;
                this.SelectedIndex = 0;

                while (true)
                {
                    // Each frame is held for its own Delay minus the time spent switching to it:
                    // Delay 100 ms with a 15 ms switch waits 85 ms, and a switch of 100 ms or more
                    // skips the wait.
                    System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
                    sw.Start();

                    // Breaks once the last frame has been shown and held.
                    if ((this.SelectedIndex + 1) >= AnimationFrameList.Frames.Count())
                        break;

                    this.SelectedIndex++;

                    sw.Stop();

                    if (this.SelectedAnimationFrame[0].Delay > sw.ElapsedMilliseconds)
                        await Task.Delay(this.SelectedAnimationFrame[0].Delay - (int)sw.ElapsedMilliseconds);
                }

                if (isRestart == true)
                {
                    // The first tick after this restart finds the index on the last frame, so it
                    // goes straight to repeat or next-animation handling.
                    this.PlayAnimationFrameTimer.Interval = TimeSpan.FromMilliseconds(10);
                    this.PlayAnimationFrameTimer.Start();
                }
            }
            catch (Exception e)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Layer : {0}, Error : {1}", LayerKey.ToString(), e.ToString());
                Handle_PlayAnimationFrameTimer();
            }
        }
        #endregion

        /// <summary>
        /// Applies the frame at the field _SelectedIndex: moves the main window, publishes the
        /// frame group, then sets the timer interval for the next tick. Only the first
        /// AnimationFrame of each group supplies Delay and window offsets.
        /// </summary>
        public virtual void ChangeFrame(int SelectedIndex)
        {
            try
            {
                // An index past the end skips the move and the publish, but the interval is still
                // taken from the frame published earlier.
                if (this.AnimationFrameList.Frames.Count > this._SelectedIndex)
                {

                    WindowHelper.NewWindowPostion newWindowPostion = new WindowHelper.NewWindowPostion();
                    ObservableCollection<AnimationFrame> selectedCombined = new ObservableCollection<AnimationFrame>(this.AnimationFrameList.Frames[this._SelectedIndex]);

                    // Always passed to CalculateNewPosition as a zero size.
                    System.Windows.Size windows_lastSize = new System.Windows.Size(0, 0);

                    // At frame 0 a non-zero Repeat_Offset moves the window by that offset times
                    // Scale once per pass. If the offset is zero, frameDelay is set or the window
                    // is held, only the window's maximum size is updated.
                    if (this._SelectedIndex == 0)
                    {
                        if ((this.AnimationFrameList.Animation_Parameter.Repeat_Offset_X != 0 | this.AnimationFrameList.Animation_Parameter.Repeat_Offset_Y != 0) && frameDelay == 0 && MainWindow.isHold == false)
                        {
                            double Repeat_Pos_X = this.AnimationFrameList.Animation_Parameter.Repeat_Offset_X * MainWindowViewModel.MainWindowViewModelHelper.Scale;
                            double Repeat_Pos_Y = this.AnimationFrameList.Animation_Parameter.Repeat_Offset_Y * MainWindowViewModel.MainWindowViewModelHelper.Scale;

                            newWindowPostion = WindowHelper.CalculateNewPosition(Repeat_Pos_X, Repeat_Pos_Y, windows_lastSize, MainWindow.tempWindow, MainWindowViewModel.currentScreen);

                            // Each coordinate is written only when it differs from the current
                            // one.
                            if (MainWindowViewModel.MainWindowViewModelHelper.Windows_Left != newWindowPostion.X)
                                MainWindowViewModel.MainWindowViewModelHelper.Windows_Left = newWindowPostion.X;
                            if (MainWindowViewModel.MainWindowViewModelHelper.Windows_Top != newWindowPostion.Y)
                                MainWindowViewModel.MainWindowViewModelHelper.Windows_Top = newWindowPostion.Y;
                        }
                        else
                        {
                            //Update Size
                            MainWindowViewModel.MainWindowViewModelHelper.UpdateWindowMaxSize(0, false, false);
                        }
                    }
                    else
                    {
                        // SelectedAnimationFrame still holds the previous frame here, so this is
                        // the step between frames: previous Window_X 10, new 14 and Scale 1.5 give
                        // a left offset of 6. If nothing was published yet, the getter builds it
                        // from the current index and the offset is 0.
                        double windows_left_Offset = MainWindowViewModel.MainWindowViewModelHelper.Scale * (this.AnimationFrameList.Frames[this._SelectedIndex][0].Window_X - this.SelectedAnimationFrame[0].Window_X);
                        double windows_top_Offset = MainWindowViewModel.MainWindowViewModelHelper.Scale * (this.AnimationFrameList.Frames[this._SelectedIndex][0].Window_Y - this.SelectedAnimationFrame[0].Window_Y);
                        if (windows_left_Offset != 0 || windows_top_Offset != 0)
                        {
                            if (frameDelay == 0 && MainWindow.isHold == false)
                            {
                                newWindowPostion = WindowHelper.CalculateNewPosition(windows_left_Offset, windows_top_Offset, windows_lastSize, MainWindow.tempWindow, MainWindowViewModel.currentScreen);
                                if (MainWindowViewModel.MainWindowViewModelHelper.Windows_Left != newWindowPostion.X)
                                    MainWindowViewModel.MainWindowViewModelHelper.Windows_Left = newWindowPostion.X;
                                if (MainWindowViewModel.MainWindowViewModelHelper.Windows_Top != newWindowPostion.Y)
                                    MainWindowViewModel.MainWindowViewModelHelper.Windows_Top = newWindowPostion.Y;
                            }
                        }
                    }

                    // Published only after the offsets are computed, because they read the
                    // previous frame from this property.
                    this.SelectedAnimationFrame = selectedCombined;

                }

                if (this.SelectedAnimationFrame != null)
                {
                    // With frameDelay 0 the next tick waits this frame's Delay; otherwise every
                    // frame waits frameDelay.
                    if (frameDelay == 0)
                        this.PlayAnimationFrameTimer.Interval = TimeSpan.FromMilliseconds(this.SelectedAnimationFrame[0].Delay);
                    else
                        this.PlayAnimationFrameTimer.Interval = TimeSpan.FromMilliseconds(frameDelay);
                }
            }
            catch (Exception e)
            {
                Logger.log_error(("Layer : " + this.LayerKey.ToString() + ", Error : " + e.ToString()), 0, MethodBase.GetCurrentMethod());

                Handle_PlayAnimationFrameTimer();
            }
        }

        /// <summary>
        /// Resets to an empty animation and index 0, then stops the timer. Stopping last undoes any
        /// timer start made by ChangeFrame's recovery path while the index is reset.
        /// </summary>
        public void ClearAnimation()
        {
            try
            {
                this.AnimationFrameList = new Animation_CombinedData();
                this.SelectedAnimationFrame = new ObservableCollection<AnimationFrame>();
                this.SelectedIndex = 0;
                this.PlayAnimationFrameTimer.Stop();
            }
            catch (Exception ex)
            {
                Logger.log_error(("Layer : " + this.LayerKey.ToString() + ", Error : " + ex.ToString()), 0, MethodBase.GetCurrentMethod());

            }

        }

        /// <summary>
        /// Hook called by the AnimationFrameList setter after a new non-null list is applied; empty
        /// here, for subclasses to override.
        /// </summary>
        public virtual void AnimationFrameList_Changed(Animation_CombinedData newAnimationFrameList)
        {

        }

        /// <summary>
        /// Recovery used by catch blocks. On the Character layer an empty list is replaced by the
        /// normal animation, then the timer restarts at 10 ms so UpdateAnimationFrame runs almost
        /// at once. If AnimationFrameList is null, the check throws and the timer is not restarted.
        /// </summary>
        public void Handle_PlayAnimationFrameTimer()
        {
            try
            {
                if (this.AnimationFrameList.Frames.Count == 0 && this.LayerKey == AnimationLayer.Character)//For character only
                {
                    Logger.log_error(("Layer : " + this.LayerKey.ToString() + ", Get default animattion."), 0, MethodBase.GetCurrentMethod());
                    this.AnimationFrameList = this.AnimationLibraryHandler.GetNormalAnimation(LayerKey);
                }
                this.PlayAnimationFrameTimer.Interval = TimeSpan.FromMilliseconds(10);
                this.PlayAnimationFrameTimer.Start();
            }
            catch (Exception ex)
            {
                Logger.log_error(("Layer : " + this.LayerKey.ToString() + ", Error : " + ex.ToString()), 0, MethodBase.GetCurrentMethod());

            }
        }

        #region Dispose

        private bool disposedValue;
        /// <summary>
        /// With disposing true it stops and detaches the timer, clears the frame and end handlers
        /// and drops references; the finalizer path only marks the object disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    PlayAnimationFrameTimer.Stop();
                    PlayAnimationFrameTimer.Tick -= UpdateAnimationFrame;

                    DisposeHelper.UnregisterEventHandler(ref FrameChangedEventHandler);
                    DisposeHelper.UnregisterEventHandler(ref AnimationEndEventHandler);

                    PlayAnimationFrameTimer = null;
                    _AnimationFrameList = null;
                    _SelectedAnimationFrame = null;
                    frameData = null;
                }

                disposedValue = true;
            }
        }

        ~AnimationHandler()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose the finalizer has nothing left to do.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
