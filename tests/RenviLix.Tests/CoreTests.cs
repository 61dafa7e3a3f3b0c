using RenviLix;
using Xunit;

public class CoreTests
{
    [Fact]
    public void StatusValuesAreFormattedPerType()
    {
        Assert.Equal("38%", SystemInfoHelper.Format(SystemInfoHelper.SystemInfoType.CPU, 37.6));
        Assert.Equal("512 B/s", SystemInfoHelper.Format(SystemInfoHelper.SystemInfoType.NET, 512));
        Assert.Equal("1.5 MB/s", SystemInfoHelper.Format(SystemInfoHelper.SystemInfoType.NET, 1.5 * 1024 * 1024));
        Assert.InRange(new SystemInfoHelper().GetValue(SystemInfoHelper.SystemInfoType.DISK), 0.01, 100);
    }
}
