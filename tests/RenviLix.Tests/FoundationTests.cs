/*
 * Exercises the static Logger in a fresh temp folder per test: level filtering through enable and
 * disable, and moving a full log file aside. Because Logger is static, each test calls init with
 * its own name and folder and calls close before reading the file.
 */
using System;
using System.IO;
using RenviLix;
using Xunit;

public class FoundationTests
{
    private static string NewDir() => Path.Combine(Path.GetTempPath(), "renvilix_log_" + Guid.NewGuid().ToString("N"));

    [Fact]
    public void LogFileHoldsOnlyEnabledLevels()
    {
        string dir = NewDir();
        Assert.Equal(0, Logger.init("Mascot_test", dir));
        // Traced: only ERROR is on, so "first 1" is written and the debug line is not. ERROR is
        // then turned off, so the log_error call is hidden. ALL is then turned back on, so the
        // info line appears.
        Logger.disable(LogType.ALL_LOG);
        Logger.enable(LogType.ERROR_LOG);
        Logger.WriteLog(LogType.ERROR_LOG, "first {0}", 1);
        Logger.WriteLog(LogType.DEBUG_LOG, "hidden debug");
        Logger.disable(LogType.ERROR_LOG);
        Logger.log_error("hidden error", 5, "C", "F");
        Logger.enable(LogType.ALL_LOG);
        Logger.log_info("shown info", "C", "F");
        Logger.close();
        string text = File.ReadAllText(Path.Combine(dir, "Mascot_test.log"));
        // WriteLog records the calling class and method itself, while log_info and log_error take
        // them as the last two arguments ("C", "F").
        Assert.Contains("[ERROR] FoundationTests.LogFileHoldsOnlyEnabledLevels : first 1", text);
        Assert.Contains("[INFO] C.F : shown info", text);
        Assert.DoesNotContain("hidden", text);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void FullLogFileIsMovedAside()
    {
        string dir = NewDir();
        // After a line over 1 MB, the full file is found as Mascot_big_1.log and the next line
        // starts a new Mascot_big.log.
        Logger.init("Mascot_big", dir, 1, 3);
        Logger.enable(LogType.ALL_LOG);
        Logger.WriteLog(LogType.INFO_LOG, new string('x', 1024 * 1024));
        Logger.WriteLog(LogType.INFO_LOG, "after");
        Logger.close();
        Assert.True(new FileInfo(Path.Combine(dir, "Mascot_big_1.log")).Length > 1024 * 1024);
        Assert.EndsWith("after" + Environment.NewLine, File.ReadAllText(Path.Combine(dir, "Mascot_big.log")));
        Directory.Delete(dir, true);
    }
}
