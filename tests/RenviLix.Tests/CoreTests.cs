/*
 * Covers two helpers. Data collection must write one record per configured period even when
 * Startup runs twice. SystemInfoHelper.Format must render CPU as a rounded percentage and network
 * rates in bytes or megabytes per second.
 */
using System;
using System.IO;
using DataCollectionService;
using RenviLix;
using RenviLix.Helper;
using Xunit;

public class CoreTests
{
    [Fact]
    public void DataCollectionSendsOncePerPeriod()
    {
        // The shipped Data\DCConfig.json has a one-day Period.
        CollectionService.Store = Path.Combine(Path.GetTempPath(), "renvilix_dc_" + Guid.NewGuid().ToString("N"));
        DataCollectionHelper helper = new DataCollectionHelper();
        helper.Startup();
        helper.Startup();
        string[] lines = File.ReadAllLines(Path.Combine(CollectionService.Store, "Virtual Pet.jsonl"));
        Assert.Single(lines);
        Assert.Contains("\"App\":\"Virtual Pet\"", lines[0]);
        Directory.Delete(CollectionService.Store, true);
    }

    [Fact]
    public void StatusValuesAreFormattedPerType()
    {
        // 37.6 rounds to "38%". 1.5 * 1024 * 1024 bytes comes out as "1.5 MB/s", so one MB here is
        // 1024 * 1024 bytes.
        Assert.Equal("38%", SystemInfoHelper.Format(SystemInfoHelper.SystemInfoType.CPU, 37.6));
        Assert.Equal("512 B/s", SystemInfoHelper.Format(SystemInfoHelper.SystemInfoType.NET, 512));
        Assert.Equal("1.5 MB/s", SystemInfoHelper.Format(SystemInfoHelper.SystemInfoType.NET, 1.5 * 1024 * 1024));
    }
}
