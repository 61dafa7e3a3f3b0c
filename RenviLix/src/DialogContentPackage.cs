using Newtonsoft.Json;
using System.Collections.Generic;

namespace RenviLix
{
    /// <summary>
    /// 動畫封包類別
    /// </summary>
    public class DialogContentPackage
    {
        /// <summary>
        /// 成員
        /// </summary>
        public Dictionary<EventType, List<DialogContentItem>> DialogContent_Dictionary = new();

        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="eventType"></param>
        /// <param name="dialogContentItem"></param>
        [JsonConstructor]
        public DialogContentPackage(EventType eventType, List<DialogContentItem> dialogContentItem)
        {
            // Json.NET builds a package holding exactly one event; the list is stored as given,
            // not copied.
            DialogContent_Dictionary.Add(eventType, dialogContentItem);
        }

        /// <summary>
        /// 建構子
        /// </summary>
        public DialogContentPackage()
        {

        }

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="eventType"></param>
        /// <param name="dialogContentItem"></param>
        public void Add(EventType eventType, List<DialogContentItem> dialogContentItem)
        {
            // Dictionary.Add throws ArgumentException when the event already has a list, so each
            // event can be added only once.
            this.DialogContent_Dictionary.Add(eventType, dialogContentItem);
        }
    }
}
