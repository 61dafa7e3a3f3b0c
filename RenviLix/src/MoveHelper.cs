/*
 * Moves the avatar window across the current screen in steps driven by a dispatcher timer,
 * choosing walking directions and random targets. UpdateDirection and GenNewDirection pick a
 * direction from the walk tags that have room, build MoveParameters through GetTarget,
 * GenRandomTarget and CalRandomTarget, set the timer interval to the step delay and start matching
 * animations on the character and matrix layers. On each tick, UpdateWindowPosition scales the
 * per-step offset and asks WindowHelper for the next position. When an edge or the target is
 * reached, it picks a new direction, switches to standing, or stops. currentMoveParameters and
 * currentMoveType are shared between the methods that choose a move and the tick, so a direction
 * must be set before StartMove lets ticks act.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace RenviLix
{
    public class MoveHelper
    {
        /// <summary>
        /// Runs UpdateWindowPosition on the UI dispatcher; its interval is replaced by MoveDelay
        /// whenever new move parameters are adopted.
        /// </summary>
        private DispatcherTimer MoveWindowTimer;
        /// <summary>
        /// Holds the step offset, direction, delays and target of the move in progress; it is read
        /// on every tick and replaced by both UpdateDirection overloads and GenNewDirection.
        /// </summary>
        private MoveParameters currentMoveParameters;
        private MainWindowViewModel _mainWindowViewModel;
        /// <summary>
        /// Holds the last event sent to the character layer by UpdateDirection(WindowPosition,
        /// bool); the next field holds its matrix-layer counterpart.
        /// </summary>
        public EventParameter currentMoveAnimation;
        public EventParameter currentMoveAnimation_Matrix;
        /// <summary>
        /// While this is None, ticks do nothing even though the timer runs; StopMove sets it and
        /// both StartMove overloads overwrite it.
        /// </summary>
        public MoveType currentMoveType;
        /// <summary>
        /// Lists all ten walking tags, including Up, Down and the two run variants. A tick moves
        /// the window only while the character plays one of them, and GetFiltered_WalkAroundList
        /// falls back to this list when no direction has room.
        /// </summary>
        public List<AnimationTag_Action> WalkAroundList = new List<AnimationTag_Action> { AnimationTag_Action.WalkAround_Up , AnimationTag_Action.WalkAround_RU , AnimationTag_Action.WalkAround_Right, AnimationTag_Action.WalkAround_Right_Run , AnimationTag_Action.WalkAround_RD
            , AnimationTag_Action.WalkAround_Down , AnimationTag_Action.WalkAround_LD , AnimationTag_Action.WalkAround_Left , AnimationTag_Action.WalkAround_Left_Run , AnimationTag_Action.WalkAround_LU               
            };
        public MoveHelper(MainWindowViewModel mainWindowViewModel)
        {
            try
            {
                _mainWindowViewModel = mainWindowViewModel;
                // Send is the highest dispatcher priority, so a tick is not queued behind ordinary
                // UI work; 41 ms is only the starting interval until move parameters set
                // MoveDelay.
                MoveWindowTimer = new DispatcherTimer(DispatcherPriority.Send);
                MoveWindowTimer.Interval = TimeSpan.FromMilliseconds(41);
                MoveWindowTimer.Tick += new EventHandler(UpdateWindowPosition); 
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void UpdateWindowPosition(object sender, EventArgs e)
        {
            try 
            {
                // Reads the tag the character layer is playing right now, which can differ from
                // the stored direction if another animation has taken over.
                AnimationTag_Action currentAnimation = MainWindowViewModel.MainWindowViewModelHelper.AnimationHandler_Character.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action;

                // Steps only while a walk animation plays, the window is not held and a move type
                // is active; otherwise the tick does nothing, but the timer keeps running.
                if ( WalkAroundList.Contains(currentAnimation) && !MainWindow.isHold  && currentMoveType!=MoveType.None ) 
                {

                    // A mismatch between the playing tag and the stored direction is only logged;
                    // the step still uses the stored offset.
                    if( !MoveParameterCheck(currentAnimation , currentMoveParameters) ) 
                    {
                        Logger.WriteLog(LogType.ERROR_LOG, "Error : Wrong move direction. Current animation {0}, move direction : {1}, X : {2}, Y : {3}", currentAnimation , currentMoveParameters.MoveDirection ,currentMoveParameters.Left , currentMoveParameters.Top );
                    }

                    // Left and Top are the per-tick offset in unscaled units; for example, Left 4
                    // at Scale 1.5 moves the window 6 units this tick.
                    double moveLeftPoint = ( currentMoveParameters.Left ) * MainWindowViewModel.MainWindowViewModelHelper.Scale;
                    double moveTopPoint = ( currentMoveParameters.Top ) * MainWindowViewModel.MainWindowViewModelHelper.Scale;

                    Size allowableError = new Size(0 , 0);

                    // Run directions get a horizontal tolerance equal to the scaled hit-the-wall
                    // width, which is passed to CalculateNewPosition; walking uses zero tolerance.
                    if( currentMoveParameters.MoveDirection == AnimationTag_Action.WalkAround_Right_Run || currentMoveParameters.MoveDirection == AnimationTag_Action.WalkAround_Left_Run ) 
                    {
                        allowableError = new Size( Parameter.CollisionValue_HitTheWall_Width * MainWindowViewModel.MainWindowViewModelHelper.Scale, 0);
                    }
                    
                    WindowHelper.NewWindowPostion newPosition = new WindowHelper.NewWindowPostion();
                    // None was excluded above, so exactly one of these branches runs. Key-driven
                    // moves pass no parameters and so have no target. WalkAround and Test pass the
                    // current parameters, which lets CalculateNewPosition report isReachTarget.
                    if (currentMoveType == MoveType.PressDirectionKey)
                    {
                       newPosition = WindowHelper.CalculateNewPosition(moveLeftPoint, moveTopPoint , allowableError, MainWindow.tempWindow,  MainWindowViewModel.currentScreen , null);
                    }
                    else if (currentMoveType == MoveType.WalkAround || currentMoveType == MoveType.Test)
                    {
                       newPosition = WindowHelper.CalculateNewPosition(moveLeftPoint, moveTopPoint , allowableError, MainWindow.tempWindow ,  MainWindowViewModel.currentScreen , currentMoveParameters);
                    }

                    // The new position is committed before edges are handled, so any stop or
                    // correction below acts on the window that has already moved.
                    MainWindowViewModel.MainWindowViewModelHelper.Windows_Left = newPosition.X;
                    MainWindowViewModel.MainWindowViewModelHelper.Windows_Top = newPosition.Y;

                    // Horizontal edges are checked before vertical ones, and the target only when
                    // no edge was reported, so reaching an edge at the target picks a fresh
                    // direction instead of rolling the stand chance.
                    if ( newPosition.WindowSide_X == WindowHelper.WindowPosition.Left ) 
                    {
                        // In WalkAround posture any edge picks a new direction with Inside, which
                        // keeps GenNewDirection's filtered random choice.
                        if (MainWindowViewModel.MainWindowViewModelHelper.AnimationLibraryHandler.CurrentAnimationType == AnimationTag_CurrentPosture.WalkAround) 
                        {
                            UpdateDirection(WindowHelper.WindowPosition.Inside , false);
                        }
                        else
                        {
                            // Emergency avoidance!
                            // HitTheWall
                            if ( currentMoveParameters.MoveDirection == AnimationTag_Action.WalkAround_Left_Run || currentMoveParameters.MoveDirection == AnimationTag_Action.WalkAround_Right_Run  ) 
                            {
                                // In other postures only a run into a side wall ends the move,
                                // after which WindowHelper corrects the position on that side;
                                // walking tags are left untouched.
                                StopMove();
                                WindowHelper.WindowPosition_Correction(newPosition.WindowSide_X);
                            }
                        }

                    }
                    else if ( newPosition.WindowSide_X == WindowHelper.WindowPosition.Right ) 
                    {
                        if (MainWindowViewModel.MainWindowViewModelHelper.AnimationLibraryHandler.CurrentAnimationType == AnimationTag_CurrentPosture.WalkAround) 
                        {
                            UpdateDirection(WindowHelper.WindowPosition.Inside , false);
                        }
                        else
                        {
                            // Emergency avoidance!
                            // HitTheWall
                            if ( currentMoveParameters.MoveDirection == AnimationTag_Action.WalkAround_Left_Run || currentMoveParameters.MoveDirection == AnimationTag_Action.WalkAround_Right_Run ) 
                            {
                                // Applies the same stop and correction as for the left side, here
                                // at the right wall.
                                StopMove();
                                WindowHelper.WindowPosition_Correction(newPosition.WindowSide_X);
                            }

                        }

                    }
                    else if ( newPosition.WindowSide_Y == WindowHelper.WindowPosition.Top ) 
                    {
                        // Top and bottom edges matter only in WalkAround posture; they have no run
                        // case.
                        if (MainWindowViewModel.MainWindowViewModelHelper.AnimationLibraryHandler.CurrentAnimationType == AnimationTag_CurrentPosture.WalkAround) 
                        {
                            UpdateDirection(WindowHelper.WindowPosition.Inside , false);
                        }
                    }
                    else if ( newPosition.WindowSide_Y == WindowHelper.WindowPosition.Buttom ) 
                    {
                        if (MainWindowViewModel.MainWindowViewModelHelper.AnimationLibraryHandler.CurrentAnimationType == AnimationTag_CurrentPosture.WalkAround) 
                        {
                            UpdateDirection(WindowHelper.WindowPosition.Inside , false);
                        }
                    }
                    else if( newPosition.isReachTarget )
                    {
                        // Passing true gives UpdateDirection a chance to switch to standing
                        // instead of walking on.
                        UpdateDirection(WindowHelper.WindowPosition.Inside , true);
                    }
                    
                }
                
            } catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            
        }

        /// <summary>
        /// Sets the move type before UpdateDirection so the first ticks already see it; an edge
        /// value forces a direction away from it, while Inside picks one at random.
        /// </summary>
        public void StartMove(WindowHelper.WindowPosition windowPosition, MoveType moveType )
        {
            try
            {
                currentMoveType = moveType;
                UpdateDirection(windowPosition , false);
                MoveWindowTimer.Start();                
            }
            catch(Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Resumes ticking with whatever parameters are already stored; it chooses no direction
        /// itself.
        /// </summary>
        public void StartMove(MoveType moveType )
        {
            try
            {
                currentMoveType = moveType;
                MoveWindowTimer.Start();                
            }
            catch(Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Stops the timer and clears the move type; currentMoveParameters are kept, so
        /// StartMove(MoveType) later resumes with them.
        /// </summary>
        public void StopMove()
        {
            try
            {
                MoveWindowTimer.Stop();
                currentMoveType = MoveType.None;

            } catch (Exception ex) 
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Reports whether the timer runs, not whether a tick would actually move the window.
        /// </summary>
        public bool isEnable ()
        {
            return MoveWindowTimer.IsEnabled;
        }

        /// <summary>
        /// With isReachTarget, a roll against the stand probability may switch the posture to Stand
        /// and return without a new direction. Otherwise GenNewDirection builds two events: item 0
        /// goes to the character layer and item 1 to the matrix layer, and both restart
        /// immediately. If the list comes back short after a failure, the indexing throws and is
        /// only logged.
        /// </summary>
        public void UpdateDirection(WindowHelper.WindowPosition windowPosition , bool isReachTarget)
        {   
            try
            {
                if ( isReachTarget && MathExtension.GetRandomValue(1 , 100) <= Parameter.WalkAround_ChangeToStand_ReachTarget_Probability ) 
                {
                    _mainWindowViewModel.ChangeCurrentAnimationType( AnimationTag_CurrentPosture.Stand);
                    return;
                }

                List<EventParameter> NewMoveAnimation_List = GenNewDirection(windowPosition);                                             
                currentMoveAnimation = NewMoveAnimation_List[0];
                currentMoveAnimation_Matrix = NewMoveAnimation_List[1];
                MainWindowViewModel.MainWindowViewModelHelper.AnimationHandler_Character.UpdateAnimationImmediately(NewMoveAnimation_List[0] , false);
                MainWindowViewModel.MainWindowViewModelHelper.AnimationHandler_Character_Matrix.UpdateAnimationImmediately(NewMoveAnimation_List[1] , false);

            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Adopts parameters built elsewhere and sets the tick interval from their MoveDelay. With
        /// isUpdateAnimation, the character layer restarts with a new event at the given level.
        /// Without it, only the frame delay changes and the current animation keeps playing. The
        /// matrix layer is not touched in either case.
        /// </summary>
        public void UpdateDirection(MoveParameters moveParameters , int level , bool isUpdateAnimation)
        {
            try
            {
                currentMoveParameters = moveParameters;
                MoveWindowTimer.Interval = TimeSpan.FromMilliseconds( currentMoveParameters.MoveDelay );
                if( isUpdateAnimation ) 
                {
                    EventParameter eventParameter = new EventParameter
                    {                        
                        Level = level,
                        FrameDelay = currentMoveParameters.FrameDelay,
                        Repeat_Count = currentMoveParameters.RepeatTimes,
                        AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, currentMoveParameters.MoveDirection, 0),
                    };

                    MainWindowViewModel.MainWindowViewModelHelper.AnimationHandler_Character.UpdateAnimationImmediately(eventParameter , false);
                }
                else
                {
                    MainWindowViewModel.MainWindowViewModelHelper.AnimationHandler_Character.frameDelay = currentMoveParameters.FrameDelay;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Picks a random direction with room, then overrides it when windowPosition names an edge:
        /// Left gives WalkAround_Left, Right gives WalkAround_Right, Top gives Up and Buttom gives
        /// Down, while any other value keeps the random pick. It stores the new parameters, resets
        /// the timer interval and returns the main event followed by the matrix event.
        /// </summary>
        public List<EventParameter> GenNewDirection(WindowHelper.WindowPosition windowPosition) 
        {
            List<EventParameter> NewMoveAnimation_List = new List<EventParameter>();
            try
            {
                AnimationTag_Action currrntMoveDirection = GenDirectionAnimation();

                if (windowPosition == WindowHelper.WindowPosition.Left)
                {
                    currrntMoveDirection = AnimationTag_Action.WalkAround_Left;
                }
                else if (windowPosition == WindowHelper.WindowPosition.Right)
                {
                    currrntMoveDirection = AnimationTag_Action.WalkAround_Right;
                }
                else if (windowPosition == WindowHelper.WindowPosition.Top)
                {
                    currrntMoveDirection = AnimationTag_Action.WalkAround_Up;
                }
                else if (windowPosition == WindowHelper.WindowPosition.Buttom)
                {
                    currrntMoveDirection = AnimationTag_Action.WalkAround_Down;
                }

                currentMoveParameters = GenMoveParameters(currrntMoveDirection);

                // The interval changes here, before the caller pushes the new animations.
                MoveWindowTimer.Interval = TimeSpan.FromMilliseconds(currentMoveParameters.MoveDelay);
                
                //main avatar
                EventParameter eventParameter_Main = new EventParameter
                {
                    FrameDelay = currentMoveParameters.FrameDelay, 
                    Repeat_Count = currentMoveParameters.RepeatTimes,
                    AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, currentMoveParameters.MoveDirection, 0),
                };

                NewMoveAnimation_List.Add(eventParameter_Main);
                
                // The matrix layer plays the same direction at double frame delay and five times
                // the repeat count; for example, FrameDelay 80 and RepeatTimes 3 become 160 and
                // 15.
                EventParameter eventParameter_Matrix = new EventParameter
                {                    
                    FrameDelay = currentMoveParameters.FrameDelay * 2, 
                    Repeat_Count = currentMoveParameters.RepeatTimes * 5,
                    AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character_Matrix, currentMoveParameters.MoveDirection , 0),
                };

                NewMoveAnimation_List.Add(eventParameter_Matrix);

            } catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return NewMoveAnimation_List;
        }

        

        /// <summary>
        /// Returns WalkAround_Right if filtering or the random pick throws.
        /// </summary>
        public AnimationTag_Action GenDirectionAnimation() 
        {
            AnimationTag_Action animation = AnimationTag_Action.WalkAround_Right;
            try 
            {
                List<AnimationTag_Action> filterWalkAroundList = GetFiltered_WalkAroundList();
                // The random index is bounded by zero and the last index of the filtered list.
                int randomIndex = MathExtension.GetRandomValue(0, filterWalkAroundList.Count - 1);
                animation = filterWalkAroundList[ randomIndex ];
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return animation;
        }

        /// <summary>
        /// Keeps only directions with more than the minimum distance of room on each axis they move
        /// along. Up, Down and the run tags are never added here, so they can only come back
        /// through the unfiltered fallback, which is returned when no direction qualifies or on
        /// failure.
        /// </summary>
        public List<AnimationTag_Action> GetFiltered_WalkAroundList()
        {
            List<AnimationTag_Action> filterWalkAroundList = WalkAroundList;

            try 
            {
                List<AnimationTag_Action> canMoveToDirectionList = new List<AnimationTag_Action>();

                Rect workingArea = DpiHelper.GetScreenRectFromScreenInfo( MainWindowViewModel.currentScreen);

                double distanceMin = CalDistance_min( Parameter.WalkAround_minDistance_Ratio );

                // Builds the window's current rectangle, in the same units as the working area.
                Rect avatarRect = new Rect(MainWindowViewModel.MainWindowViewModelHelper.Windows_Left, MainWindowViewModel.MainWindowViewModelHelper.Windows_Top,
                    MainWindowViewModel.MainWindowViewModelHelper.Windows_Width, MainWindowViewModel.MainWindowViewModelHelper.Windows_Height);   

                // Distances from the window to each working-area edge. RU needs room above and to
                // the right.
                double top = Math.Abs( avatarRect.Top - workingArea.Top );
                double right = Math.Abs(workingArea.Right - avatarRect.Right);
                double bottom = Math.Abs(workingArea.Bottom - avatarRect.Bottom);
                // Math.Abs makes a window that overshoots an edge count the overshoot as room in
                // that direction.
                double left = Math.Abs(avatarRect.Left - workingArea.Left);

                // Each diagonal needs room on both of its axes; for example, with distanceMin 108,
                // top 50 and right 400 allow Right, and RD if bottom also exceeds 108, but not RU.
                if( top > distanceMin && right > distanceMin ) 
                {
                    canMoveToDirectionList.Add( AnimationTag_Action.WalkAround_RU);
                }

                if( right > distanceMin ) 
                {
                    canMoveToDirectionList.Add( AnimationTag_Action.WalkAround_Right);
                }

                if( right > distanceMin  && bottom > distanceMin ) 
                {
                    canMoveToDirectionList.Add( AnimationTag_Action.WalkAround_RD);
                }

                if( left > distanceMin  && bottom > distanceMin ) 
                {
                   canMoveToDirectionList.Add( AnimationTag_Action.WalkAround_LD);
                }

                if( left > distanceMin  ) 
                {
                    canMoveToDirectionList.Add( AnimationTag_Action.WalkAround_Left);
                }

                if( left > distanceMin  && top > distanceMin ) 
                {
                     canMoveToDirectionList.Add( AnimationTag_Action.WalkAround_LU);
                }

                // An empty list would leave no valid random index, so the full list is kept
                // instead.
                if( canMoveToDirectionList.Count != 0  ) 
                {
                    filterWalkAroundList = canMoveToDirectionList;
                }
            } 
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return filterWalkAroundList;
        }


        /// <summary>
        /// Creates parameters for the direction through the MoveParameters constructor, which
        /// supplies the per-step values, then fills in source, target and distances; on failure it
        /// returns what was built so far.
        /// </summary>
        public MoveParameters GenMoveParameters(AnimationTag_Action animation) 
        {
            MoveParameters moveParameters = new MoveParameters();

            try 
            {
                moveParameters = new MoveParameters(animation);
                moveParameters = GetTarget(moveParameters);    

                // In debug mode, each chosen route is logged.
                if( RegistryHelper.isDebugMode) 
                {
                    Logger.WriteLog(LogType.DEBUG_LOG, "Direction:{0}, Distance_X:{1}, Distance_Y:{2}, TargetPoint X:{3}, TargetPoint Y:{4}",
                        moveParameters.MoveDirection.ToString(), moveParameters.Distance_X, moveParameters.Distance_Y , moveParameters.TargetPoint.X , moveParameters.TargetPoint.Y );

                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return moveParameters;
        }

        /// <summary>
        /// Uses the window's current top-left as the source and a random point along the step
        /// direction, bounded by the activity space, as the target. The distances are absolute
        /// values, so they carry no sign.
        /// </summary>
        private MoveParameters GetTarget(MoveParameters moveParameters) 
        {
            MoveParameters newMoveParameters = moveParameters;
            try
            {
                double current_X = MainWindowViewModel.MainWindowViewModelHelper.Windows_Left;
                double current_Y = MainWindowViewModel.MainWindowViewModelHelper.Windows_Top;

                Rect workingArea = DpiHelper.GetScreenRectFromScreenInfo(MainWindowViewModel.currentScreen);
                // Copies the working area; a zero adjustSpace adds or removes no margin.
                Rect limtSpace = new Rect(workingArea.Left, workingArea.Top, workingArea.Width, workingArea.Height);
                Rect item = new Rect(current_X, current_Y , MainWindowViewModel.MainWindowViewModelHelper.Windows_Width , MainWindowViewModel.MainWindowViewModelHelper.Windows_Height );
                Thickness adjustSpace = new Thickness(0);

                // The activity space holds the positions the window's top-left may take while the
                // whole window stays inside the working area.
                Rect activitySpace = GetBound(limtSpace, item, adjustSpace);

                Point sourcePoint = new Point(current_X, current_Y);
                Point targetPoint = new Point(current_X, current_Y);

                // Gen Random
                targetPoint = GenRandomTarget(moveParameters, sourcePoint, activitySpace);             

                newMoveParameters.SourcePoint = sourcePoint;
                newMoveParameters.TargetPoint = targetPoint;

                newMoveParameters.Distance_X = Math.Abs(targetPoint.X - sourcePoint.X);
                newMoveParameters.Distance_Y = Math.Abs(targetPoint.Y - sourcePoint.Y);                
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return newMoveParameters;
        }


        /// <summary>
        /// Shrinks the limit by the item's size and grows it by the margins; for example, a
        /// 1920x1040 area at 0,0 with a 200x200 window and zero margins gives 0,0,1720,840. If the
        /// window is larger than the area, the width or height goes negative, the Rect constructor
        /// throws, and a zero-size Rect at the origin is returned.
        /// </summary>
        private Rect GetBound ( Rect limtSpace, Rect item , Thickness adjustSpace) 
        {
            Rect activitySpace = new Rect();
            try
            {
                activitySpace = new Rect(limtSpace.Left - adjustSpace.Left,
                limtSpace.Top - adjustSpace.Top,
                limtSpace.Width - item.Width + adjustSpace.Left + adjustSpace.Right,
                limtSpace.Height - item.Height + adjustSpace.Top + adjustSpace.Bottom
                );
            } catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return activitySpace;
        }


        /// <summary>
        /// Computes maxRatio, the number of per-step offsets that fit between the source and the
        /// activity-space edge the direction heads for, then lets CalRandomTarget pick a multiple.
        /// For example, X 500, a right edge at 1720 and Left 10 give 122. Diagonals use the smaller
        /// count of their two axes, and unknown tags keep 10 and are logged.
        /// </summary>
        private Point GenRandomTarget( MoveParameters moveParameters, Point sourcePoint, Rect activitySpace )
        {
            Point targetPoint = new Point(sourcePoint.X, sourcePoint.Y);
            try
            {

                double maxRatio = 10.0;

                // This is the per-tick offset; its signs give the direction, while the edge
                // distances below are unsigned lengths.
                Vector baseDirectionVector = new Vector(moveParameters.Left, moveParameters.Top);

                switch (moveParameters.MoveDirection)
                {
                    case AnimationTag_Action.WalkAround_Up:
                        maxRatio = Math.Abs((sourcePoint -new Point(sourcePoint.X , activitySpace.Top) ).Length / baseDirectionVector.Y);
                        break;
                    case AnimationTag_Action.WalkAround_RU:
                        maxRatio = GetVectorMaxRatio(baseDirectionVector, (sourcePoint - new Point(activitySpace.Right, sourcePoint.Y)).Length , (sourcePoint - new Point(sourcePoint.X , activitySpace.Top) ).Length);
                        break;
                    case AnimationTag_Action.WalkAround_Right:
                    case AnimationTag_Action.WalkAround_Right_Run:
                        maxRatio = Math.Abs( (sourcePoint - new Point(activitySpace.Right, sourcePoint.Y)).Length / baseDirectionVector.X);
                        break;
                    case AnimationTag_Action.WalkAround_RD:
                        maxRatio = GetVectorMaxRatio(baseDirectionVector, (sourcePoint - new Point(activitySpace.Right, sourcePoint.Y)).Length , (sourcePoint - new Point(sourcePoint.X , activitySpace.Bottom) ).Length);
                        break;
                    case AnimationTag_Action.WalkAround_Down:
                        maxRatio = Math.Abs( (sourcePoint - new Point(sourcePoint.X, activitySpace.Bottom) ).Length / baseDirectionVector.Y);
                        break;
                    case AnimationTag_Action.WalkAround_LD:
                        maxRatio = GetVectorMaxRatio(baseDirectionVector, (sourcePoint - new Point(activitySpace.Left, sourcePoint.Y)).Length , (sourcePoint - new Point(sourcePoint.X , activitySpace.Bottom) ).Length );
                        break;
                    case AnimationTag_Action.WalkAround_Left:
                    case AnimationTag_Action.WalkAround_Left_Run:
                        maxRatio = Math.Abs( (sourcePoint - new Point(activitySpace.Left, sourcePoint.Y)).Length / baseDirectionVector.X );
                        break;
                    case AnimationTag_Action.WalkAround_LU:
                        maxRatio = GetVectorMaxRatio(baseDirectionVector, (sourcePoint - new Point(activitySpace.Left, sourcePoint.Y)).Length  , (sourcePoint - new Point(sourcePoint.X , activitySpace.Top) ).Length );
                        break;
                    default:
                        Logger.WriteLog(LogType.ERROR_LOG, "Invalid AnimationTag_Action : {0}, use the default maxRatio :{1}" , moveParameters.MoveDirection.ToString() , maxRatio);
                        break;
                }

                targetPoint = CalRandomTarget( baseDirectionVector, sourcePoint , maxRatio);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return targetPoint;
        }

        /// <summary>
        /// The tighter axis wins, so a diagonal ends when either edge would be reached; for
        /// example, room of 300 by 120 with a step of 10 by 6 gives min(30, 20) = 20.
        /// </summary>
        private double GetVectorMaxRatio ( Vector basedirection , double distanceMax_X , double distanceMax_Y ) 
        {
            double result = 0;

            try 
            {
                double ratio_X = Math.Abs( distanceMax_X / basedirection.X );
                double ratio_Y = Math.Abs( distanceMax_Y / basedirection.Y );

                result = Math.Min( ratio_X , ratio_Y );
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return result;
        }

        /// <summary>
        /// Decides how many step offsets to travel. When a step is shorter than distanceMin,
        /// minRatio is the whole number of steps needed to cover it, otherwise floor(step length /
        /// distanceMin); for example, distanceMin 108 and step length 10 give 10. If the roll
        /// reaches the max-distance probability, a random multiple between min and max is used,
        /// otherwise the maximum; the target is the source plus that multiple of the step.
        /// </summary>
        private Point CalRandomTarget(Vector baseDirectionVector, Point sourcePoint, double maxRatio)
        {            
            Point targetPoint = new Point();

            try
            {
                 
                int minRatio = 0;
                double distanceMin = CalDistance_min( Parameter.WalkAround_minDistance_Ratio );

                if( baseDirectionVector.Length < distanceMin ) 
                {
                    minRatio = (int)Math.Floor( distanceMin / baseDirectionVector.Length );
                }
                else 
                {
                    minRatio = (int)Math.Floor( baseDirectionVector.Length / distanceMin );
                }

                
                int maxMultiNum = (int)Math.Floor(maxRatio);

                // Keeps the random range valid when the edge is closer than the minimum distance.
                if( minRatio > maxMultiNum ) 
                {
                    minRatio = maxMultiNum;
                }                

                int randomMulti = maxMultiNum;

                if( MathExtension.GetRandomValue(1 , 100) >= Parameter.WalkAround_MaxDistance_Probability ) 
                {
                    randomMulti = MathExtension.GetRandomValue(minRatio , maxMultiNum);
                }

                targetPoint.X = sourcePoint.X + (randomMulti * baseDirectionVector).X;
                targetPoint.Y = sourcePoint.Y + (randomMulti * baseDirectionVector).Y;

            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return targetPoint;
        }

        /// <summary>
        /// Returns the smaller side of the working area times ratio; for example, 1920x1080 with
        /// ratio 0.1 gives 108. The fixed WalkAround_minDistance times Scale, which ignores ratio,
        /// is returned only if reading the screen throws.
        /// </summary>
        private double CalDistance_min ( double ratio ) 
        {
            double result = Parameter.WalkAround_minDistance * MainWindowViewModel.MainWindowViewModelHelper.Scale;

            try 
            {
                Rect workingArea = DpiHelper.GetScreenRectFromScreenInfo( MainWindowViewModel.currentScreen);
                result = Math.Min(workingArea.Width , workingArea.Height) * ratio;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return result;
        }


        /// <summary>
        /// Returns the stored parameters of the current move.
        /// </summary>
        public MoveParameters Get_currentMoveParameters() 
        {
            return currentMoveParameters;
        }


        /// <summary>
        /// Returns true only when the playing tag equals the stored direction; the caller uses
        /// false only for logging.
        /// </summary>
        private bool MoveParameterCheck ( AnimationTag_Action currentAnimation ,  MoveParameters currentMoveParameters ) 
        {
            bool result = false;

            try 
            {
                if( currentMoveParameters.MoveDirection == currentAnimation ) 
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return result;
        }

        

        /// <summary>
        /// None disables stepping, PressDirectionKey steps without a target, and Test and
        /// WalkAround step toward the target in currentMoveParameters.
        /// </summary>
        public enum MoveType
        {
            None,
            Test,
            WalkAround,
            PressDirectionKey

        }

    }


}
