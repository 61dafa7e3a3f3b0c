/*
 * Produces the settings for one walking movement: signed Left and Top values, a frame delay, a
 * move delay, a repeat count and the matching AnimationTag_Action direction. The values come from
 * constructor arguments, from a random draw bounded by the private constants, or from a randomly
 * picked entry of Parameter.WalkAround_MoveParametersList for a direction. Most constructors
 * assign the numbers first and then call GetAnimation, which maps the signs of Left and Top to one
 * of eight walk directions, so that order has to stay. Errors inside the two generators are logged
 * through Logger instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using static RenviLix.Parameter;

namespace RenviLix
{
    /// <summary>
    /// The sign of Left picks left or right and the sign of Top picks down or up, as GetAnimation
    /// reads them.
    /// </summary>
    public class MoveParameters
    {
        /// <summary>
        /// 屏幕座標點X
        /// <para>
        /// Left&lt;0 : 向左走
        /// </para>
        /// <para>
        /// Left>0 : 向右走
        /// </para>
        /// </summary>
        public int Left;

        /// <summary>
        /// 屏幕座標點Y
        /// <para>
        /// Top>0 : 向下走
        /// </para>
        /// <para>
        /// Top&lt;0 : 向上走
        /// </para>
        /// </summary>
        public int Top;

        /// <summary>
        /// Frame間隔
        /// </summary>
        public int FrameDelay;

        /// <summary>
        /// Frame移動之間隔
        /// </summary>
        public int MoveDelay;

        /// <summary>
        /// 暫停前重複次數
        /// </summary>
        public int RepeatTimes;

        /// <summary>
        /// 移動方向
        /// </summary>
        public AnimationTag_Action MoveDirection;

        /// <summary>
        /// 目標座標
        /// </summary>
        public Point TargetPoint;

        /// <summary>
        /// 來源座標
        /// </summary>
        public Point SourcePoint;

        /// <summary>
        /// 距離_X
        /// </summary>
        public double Distance_X;

        /// <summary>
        /// 距離_Y
        /// </summary>
        public double Distance_Y;

        //--------------------------------------Random Limit--------------------------------------
        private const int Left_Upper = -2;

        /// <summary>
        /// GenParameters() bounds Left by Left_Lower and Right_Upper, and Top by Up_Lower and
        /// Down_Upper; Random.Next excludes its upper bound, so each draw is -2, -1, 0 or 1.
        /// </summary>
        private const int Left_Lower = -2;

        private const int Right_Upper = 2;

        private const int Right_Lower = 2;

        private const int UP_Upper = -2;

        private const int Up_Lower = -2;

        private const int Down_Upper = 2;

        private const int Down_Lower = 2;

        /// <summary>
        /// With equal lower and upper bounds Random.Next returns that bound, so a random draw gives
        /// FrameDelay 82 and MoveDelay 18 every time.
        /// </summary>
        private const int FrameDelayUpper = 82;

        private const int FrameDelayLower = 82;

        private const int MoveDelayUpper = 18;

        private const int MoveDelayLower = 18;

        private const int RepeatTimesUpper = 7;

        private const int RepeatTimesLower = 3;

        //----------------------------------------------------------------------------------------

        /// <summary>
        /// 建構子
        /// </summary>
        public MoveParameters()
        {
            // Random values come first because GetAnimation reads Left and Top, and it may change
            // Left when both are 0.
            GenParameters();
            MoveDirection = GetAnimation();
        }

        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="left">左邊距</param>
        /// <param name="top">上邊距</param>
        /// <param name="frameDelay">幀更新延遲</param>
        /// <param name="moveDelay">移動延遲</param>
        /// <param name="repeatTimes">暫停前重複次數</param>
        public MoveParameters(int left,int top,int frameDelay,int moveDelay,int repeatTimes)
        {
            Left = left;
            Top = top;
            FrameDelay = frameDelay;
            MoveDelay = moveDelay;
            RepeatTimes = repeatTimes;
            MoveDirection = GetAnimation();
        }

        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="left">左邊距</param>
        /// <param name="top">上邊距</param>
        /// <param name="frameDelay">幀更新延遲</param>
        /// <param name="moveDelay">移動延遲</param>
        public MoveParameters(int left,int top,int frameDelay,int moveDelay)
        {
            // The caller's offsets and delays are kept; only the repeat count is random.
            Random _rnd = new();
            Left = left;
            Top = top;
            FrameDelay = frameDelay;
            MoveDelay = moveDelay;
            // Drawn from 3..6 within the RepeatTimes limits.
            RepeatTimes = _rnd.Next(RepeatTimesLower, RepeatTimesUpper);
            MoveDirection = GetAnimation();
        }

        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="windowPosition">主視窗之資訊</param>
        public MoveParameters(WindowHelper.WindowPosition windowPosition)
        {
            // A Right window position selects WalkAround_Right templates and a Left position
            // selects WalkAround_Left; any other position falls back to a fully random draw.
            if (windowPosition == WindowHelper.WindowPosition.Right)
            {
                GenParameters(AnimationTag_Action.WalkAround_Right);
            }
            else if (windowPosition == WindowHelper.WindowPosition.Left)
            {
                GenParameters(AnimationTag_Action.WalkAround_Left);
            }
            else
            {
                GenParameters();
            }

            // The direction is derived after the template values are in place; if the template
            // lookup failed, Left and Top are 0 and GetAnimation turns that into Left 2, walking
            // right.
            MoveDirection = GetAnimation();
        }

        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="directionAnimtion"></param>
        public MoveParameters(AnimationTag_Action directionAnimtion)
        {
            // The given direction is stored as is and GetAnimation is not called, so MoveDirection
            // is not recomputed from Left and Top, and a 0/0 pair is kept.
            this.MoveDirection = directionAnimtion;
            GenParameters(directionAnimtion);
        }

        /// <summary>
        /// 隨機化Left&amp;Top/FrameDelay/MoveDelay
        /// </summary>
        private void GenParameters()
        {
            try
            {
                Random _rnd = new();
                Left = _rnd.Next(Left_Lower, Right_Upper);
                Top = _rnd.Next(Up_Lower, Down_Upper);
                FrameDelay = _rnd.Next(FrameDelayLower, FrameDelayUpper);
                MoveDelay = _rnd.Next(MoveDelayLower, MoveDelayUpper);
                RepeatTimes = _rnd.Next(RepeatTimesLower, RepeatTimesUpper);
            }
            catch (Exception e)
            {
                // A failure is only logged; fields already assigned keep their values and the rest
                // stay at their defaults.
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
        }

        /// <summary>
        /// 隨機Left&amp;Top/FrameDelay/MoveDelay 
        /// </summary>
        /// <param name="directionAnimtion"></param>
        private void GenParameters(AnimationTag_Action directionAnimtion)
        {
            try
            {
                Random _rnd = new();
                // Templates are looked up per direction; a direction with no entry is logged and
                // leaves every numeric field at its default of 0.
                if (Parameter.WalkAround_MoveParametersList.ContainsKey(directionAnimtion))
                {
                    List<MoveParameters> _list = Parameter.WalkAround_MoveParametersList[directionAnimtion];
                    // An empty template list makes Next(0, 0) return 0 and the indexer throw,
                    // which the catch below logs.
                    int _randIndex = _rnd.Next(0, _list.Count);
                    MoveParameters _randMoveParameters = _list[_randIndex];

                    Left = _randMoveParameters.Left;
                    Top = _randMoveParameters.Top;
                    FrameDelay = _randMoveParameters.FrameDelay;
                    MoveDelay = _randMoveParameters.MoveDelay;
                    // Only the four movement values come from the template; the repeat count is
                    // drawn fresh, 3 to 6, on each construction.
                    RepeatTimes = _rnd.Next(RepeatTimesLower, RepeatTimesUpper);
                }
                else
                {
                    Logger.WriteLog(LogType.ERROR_LOG, "Wrong AnimationTag_Action : {0}",
                                            directionAnimtion.ToString());
                }
            }
            catch (Exception e)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }                     
        }

        /// <summary>
        /// 從Left &amp; Top 取得動畫
        /// </summary>
        /// <returns>動畫</returns>
        private AnimationTag_Action GetAnimation()
        {
            // Zero on both axes has no direction, so Left is forced to 2 and the walk goes right;
            // this is the only branch that changes a field.
            if (Left == 0 && Top == 0)
            {
                Left = 2;
                return AnimationTag_Action.WalkAround_Right;
            }
            else if(this.Left == 0)
            {
                // One zero axis gives a straight walk: Left 0 with Top 1 yields WalkAround_Down,
                // while Top -2 yields WalkAround_Up.
                return (this.Top>0)? (AnimationTag_Action.WalkAround_Down) : (AnimationTag_Action.WalkAround_Up);
            }
            else if(this.Top == 0)
            {
                return (this.Left>0)? (AnimationTag_Action.WalkAround_Right) : (AnimationTag_Action.WalkAround_Left);
            }
            else if(this.Left>0)
            {
                // Both axes nonzero give a diagonal; for example, Left 1 with Top -2 yields
                // WalkAround_RU.
                return (this.Top>0)? (AnimationTag_Action.WalkAround_RD) : (AnimationTag_Action.WalkAround_RU);
            }
            else
            {
                // Negative Left picks a left diagonal; for example, Left -1 with Top 1 yields
                // WalkAround_LD.
                return (this.Top>0)? (AnimationTag_Action.WalkAround_LD) : (AnimationTag_Action.WalkAround_LU);
            }
        }
    }
}
