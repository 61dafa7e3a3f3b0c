using Newtonsoft.Json;
using RenviLix;
using Xunit;

public class GamesTests
{
    [Fact]
    public void FastSwapSlotsReadBackAsSaved()
    {
        var data = new FastSwapHelper.FastSwapInfowindowData();
        data.DisplayPetActionList[0] = new DisplayPetAction(AnimationTag_Action.Charging, 3);
        var read = JsonConvert.DeserializeObject<FastSwapHelper.FastSwapInfowindowData>(JsonConvert.SerializeObject(data));
        Assert.Equal(4, read.DisplayPetActionList.Count);
        Assert.Equal(AnimationTag_Action.Charging, read.DisplayPetActionList[0].action);
        Assert.Equal(3, read.DisplayPetActionList[0].animation_represent);
    }
}
