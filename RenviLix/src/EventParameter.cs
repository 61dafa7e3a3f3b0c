/*
 * Holds the settings of one event: repeat count, level, timeout, expiry, string parameter and
 * animation group. It can be built from a dialog content item, which fills the animation group and
 * derives the expiry time and repeat count from the item's values. Clone copies an instance
 * through an AutoMapper self-mapping.
 */
using AutoMapper;
using System;

namespace RenviLix
{
    /// <summary>
    /// イベントパラメータークラス
    /// </summary>
    public class EventParameter
    {
        #region メンバー
        /// <summary>
        /// リピート回数
        /// </summary>
        public int Repeat_Count;
        /// <summary>
        /// レベル
        /// </summary>
        public int Level;
        /// <summary>
        /// タイムアウト (ミリ秒)
        /// </summary>
        public int TimeOut = -1;
        /// <summary>
        /// 有効期限
        /// </summary>
        public DateTime ExpireTime;
        /// <summary>
        /// 文字列パラメーター
        /// </summary>
        public string Parameter = "";
        /// <summary>
        /// イベントID
        /// </summary>
        public int EventID;
        /// <summary>
        /// AnimationGroup パラメーター
        /// </summary>
        public AnimationGroup AnimationGroupParameter;
        /// <summary>
        /// フレームごとのディレイ
        /// </summary>
        public int FrameDelay;
        /// <summary>
        /// デリゲート選択時のインデックス
        /// </summary>
        public int DelegatedSelectedIndex;
        #endregion
        #region コンストラクタ
        /// <summary>
        /// デフォルトのコンストラクタ
        /// </summary>
        public EventParameter()
        {
            AnimationGroupParameter = new AnimationGroup();
        }

        /// <summary>
        /// パラメータを指定するコンストラクタ
        /// </summary>
        /// <param name="dialogContentItem"></param>
        public EventParameter(DialogContentItem dialogContentItem)
        {
            // The item is read here, outside the try block, so a null item throws from the
            // constructor instead of being logged.
            AnimationGroupParameter = new AnimationGroup
            {
                Character_Action = dialogContentItem.Action,
                Time = dialogContentItem.Time,
                Layer = dialogContentItem.Layer
            };

            Parameter = dialogContentItem.ActionPar;
            Level = dialogContentItem.Level;

            TimeOut = dialogContentItem.TimeOut;

            // Only a positive timeout sets an expiry; with zero or a negative value ExpireTime
            // stays at default(DateTime). For example, a TimeOut of 5000 gives an ExpireTime five
            // seconds after construction.
            if (TimeOut > 0)
            {
                ExpireTime = DateTime.Now.AddMilliseconds(dialogContentItem.TimeOut);
            }

            try
            {
                // A positive maximum picks the repeat count through GetRandomValue with the
                // minimum and maximum; otherwise the minimum is used as is.
                if (dialogContentItem.Repeat_Count_Max > 0)
                {
                    //リピート回数をランダムで定義
                    Repeat_Count = dialogContentItem.Repeat_Count_min.GetRandomValue(dialogContentItem.Repeat_Count_Max);
                }
                else
                {
                    Repeat_Count = dialogContentItem.Repeat_Count_min;
                }
            }

            catch (Exception error)
            {
                // An exception from the repeat-count step is logged and swallowed, which leaves
                // Repeat_Count at 0 while the fields already set keep their values.
                Logger.WriteLog(LogType.ERROR_LOG, @"Error : {0}", error.ToString());
            }
        }
        #endregion
        #region メソッド
        /// <summary>
        /// クローン
        /// </summary>
        public EventParameter Clone()
        {
            // Builds a new self-mapping on each call and copies the public members onto a fresh
            // instance, whose constructor has already created an AnimationGroup before mapping
            // runs.
            var config = new MapperConfiguration(cfg => cfg.CreateMap<EventParameter, EventParameter>());
            var mapper = config.CreateMapper();
            var ret = new EventParameter();
            mapper.Map(this, ret);
            return ret;
        }
        #endregion

    }
}
