/*
 * Bundles one event's parameters, a collection of animation frame lists, the animation parameters
 * and the dialog content into one object. Both constructors leave every member non-null. Dispose
 * tears down the frames, and Clone copies the bundle through an AutoMapper self-mapping. Each
 * entry of Frames is itself a list of frames, so teardown walks two levels.
 */
using AutoMapper;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace RenviLix
{
    /// <summary>
    /// アニメーションフレーム、アニメーションパラメーター、ダイアログの内容などを格納したコレクション
    /// </summary>
    public class Animation_CombinedData
    {
        #region プロパティ
        /// <summary>
        /// イベントパラメーター
        /// </summary>
        public EventParameter Event_Parameter;
        /// <summary>
        /// アニメーションフレームコレクション
        /// </summary>
        public ObservableCollection<List<AnimationFrame>> Frames { get; set; }
        /// <summary>
        /// アニメーションパラメーター
        /// </summary>
        public AnimationParameter Animation_Parameter;
        /// <summary>
        /// ダイアログの内容
        /// </summary>
        public DialogContentItem DialogContent;
        #endregion
        #region コンストラクタ
        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public Animation_CombinedData()
        {
            Event_Parameter = new EventParameter();
            Frames = new ObservableCollection<List<AnimationFrame>>();
            Animation_Parameter = new AnimationParameter();
            DialogContent = new DialogContentItem();
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="eventParameter"></param>
        public Animation_CombinedData(EventParameter eventParameter)
        {
            // The given event parameter is kept by reference, not copied, so changes made through
            // this object are seen by the caller. A null argument leaves Event_Parameter null.
            Event_Parameter = eventParameter;
            Frames = new ObservableCollection<List<AnimationFrame>>();
            Animation_Parameter = new AnimationParameter();
            DialogContent = new DialogContentItem();
        }
        #endregion

        #region メソッド
        /// <summary>
        /// 内部に格納しているアニメーションフレームを破棄します
        /// </summary>
        public void Dispose()
        {
            // Disposes every frame in every inner list, then empties and drops Frames. Afterwards
            // Frames is null, so a second call does nothing and any later reader of Frames must
            // allow for null.
            if (Frames != null)
            {
                foreach (var frameList in Frames)
                {
                    foreach (var frame in frameList)
                    {
                        frame.Dispose();
                    }
                    frameList.Clear();
                }
                Frames.Clear();
                Frames = null;
            }
        }

        /// <summary>
        /// クローンを作成します
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Each call builds a new self-to-self mapping and copies this instance's public fields
            // and properties onto a fresh default instance, which is returned typed as object.
            var config = new MapperConfiguration(cfg => cfg.CreateMap<Animation_CombinedData, Animation_CombinedData>());
            var mapper = config.CreateMapper();
            var ret = new Animation_CombinedData();
            mapper.Map(this, ret);
            return ret;
        }
        #endregion

    }
}
