/*
 * Defines an animation entry that also carries ContentItem sentences, adding ContentList and a
 * Time value that Json.NET skips to CustomizeAnimationItem. Instances come from Json.NET, from an
 * EventParameter, by copying another CustomizeAnimationItem, or from the base constructors. Clone
 * returns a separate DialogContentItem filled through an AutoMapper self-map.
 */
using AutoMapper;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RenviLix
{
    /// <summary>
    /// QA組合類別
    /// </summary>
    public class DialogContentItem : CustomizeAnimationItem
    {
        /// <summary>
        /// 時間
        /// </summary>
        [JsonIgnore]
        public int Time = 0;

        /// <summary>
        /// 短句陣列
        /// </summary>
        [JsonProperty(Order = 9)]
        public List<ContentItem> ContentList = new();

        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="tag_Action"></param>
        /// <param name="contentList"></param>
        /// <param name="repeat_Count_Max"></param>
        /// <param name="repeat_Count_min"></param>
        [JsonConstructor]
        public DialogContentItem(AnimationTag_Action tag_Action, List<ContentItem> contentList, int repeat_Count_Max = 0, int repeat_Count_min = 0)
        {
            // ContentList keeps the very list passed in, not a copy, so later changes to that list
            // show up in this item.
            Action = tag_Action;
            ContentList = contentList;
            Repeat_Count_Max = repeat_Count_Max;
            Repeat_Count_min = repeat_Count_min;
        }

        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="tag_Action"></param>
        /// <param name="layer"></param>
        /// <param name="repeat_Count_min"></param>
        /// <param name="repeat_Count_Max"></param>
        public DialogContentItem(AnimationTag_Action tag_Action, AnimationLayer layer, int repeat_Count_min, int repeat_Count_Max)
        {
            // This overload takes repeat_Count_min before repeat_Count_Max, the reverse of the
            // JSON constructor, so positional calls must follow each signature's own order;
            // ContentList stays an empty list.
            Action = tag_Action;
            Layer = layer;
            Repeat_Count_Max = repeat_Count_Max;
            Repeat_Count_min = repeat_Count_min;
        }

        /// <summary>
        /// 建構子
        /// </summary>
        public DialogContentItem()
        {

        }

        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="tag_Action"></param>
        public DialogContentItem(AnimationTag_Action tag_Action) : base(tag_Action)
        {

        }

        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="tag_Action"></param>
        /// <param name="weights"></param>
        public DialogContentItem(AnimationTag_Action tag_Action, int weights) : base(tag_Action,weights)
        {

        }

        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="item"></param>
        public DialogContentItem(CustomizeAnimationItem item)
        {
            // ClassDeepCopy is called twice, for properties and then for fields, each time with
            // the source item first and this instance as the target.
            ClassDeepCopy.SynchronizationProperties(item, this);
            ClassDeepCopy.SynchronizationFields(item, this);
        }

        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="eventParameter"></param>
        public DialogContentItem(EventParameter eventParameter)
        {
            // Both repeat bounds take the single Repeat_Count, so min and max are equal and leave
            // no range.
            this.Repeat_Count_Max = eventParameter.Repeat_Count;
            this.Repeat_Count_min = eventParameter.Repeat_Count;
            this.Level = eventParameter.Level;
            this.TimeOut = eventParameter.TimeOut;
            this.Action = eventParameter.AnimationGroupParameter.Character_Action;
            ActionPar = eventParameter.Parameter;
            // Time comes from the animation group parameter but is marked JsonIgnore, so it is
            // lost when the item is serialized and read back.
            this.Time = eventParameter.AnimationGroupParameter.Time;
        }

        /// <summary>
        /// 深拷貝
        /// </summary>
        /// <returns></returns>
        public DialogContentItem Clone()
        {
            // A new MapperConfiguration and mapper are built on every call, holding one map from
            // DialogContentItem to itself; mapping into a freshly constructed instance gives the
            // caller an object separate from this one.
            var config = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<DialogContentItem, DialogContentItem>();
            });
            IMapper mapper = config.CreateMapper();
            var dest = new DialogContentItem();
            mapper.Map(this, dest);
            return dest;
        }
    }
}
