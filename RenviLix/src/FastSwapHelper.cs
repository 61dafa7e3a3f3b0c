using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;

namespace RenviLix
{
    /// <summary>
    /// The fast-swap menu (the tray menu's actions; unlocked animations are added at the top) and
    /// the four slots saved in AppConfig.
    /// </summary>
    public class FastSwapHelper
    {
        public static ObservableCollection<DisplayPetAction> displayPetActionList_Menu = new ObservableCollection<DisplayPetAction>()
        {
            new DisplayPetAction(AnimationTag_Action.Brick, 0),
            new DisplayPetAction(AnimationTag_Action.Sit, 0),
            new DisplayPetAction(AnimationTag_Action.Stand_2, 0),
            new DisplayPetAction(AnimationTag_Action.Dance, 0),
            new DisplayPetAction(AnimationTag_Action.SprayPaint, 0),
            new DisplayPetAction(AnimationTag_Action.FullPower, 0),
            new DisplayPetAction(AnimationTag_Action.LowPower, 0),
            new DisplayPetAction(AnimationTag_Action.Charging, 0),
        };

        public class FastSwapInfowindowData
        {
            /// <summary>
            /// Replaced, not appended to, when read back, so the saved slots stay at 0 to 3.
            /// </summary>
            [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
            public List<DisplayPetAction> DisplayPetActionList { get; set; } = displayPetActionList_Menu.Take(4).Select(x => new DisplayPetAction(x.action, x.animation_represent)).ToList();
        }
    }
}
