/*
 * Runs the built installer under Mono in a Sandbox and judges each run by its exit code and the
 * log lines it added. Each job argument must extract its own batch file into the temp folder, log
 * the launch and remove the folder afterwards. With no job, registry values decide the batch: an
 * older DisplayVersion leads to the update batch, and anything else leads to the install batch
 * plus a copy of the cached package. An argument without '=' ends the run with code -2.
 */
extern alias installer;
using System.IO;
using Xunit;
using Parameters = installer::Installer.Parameters;

namespace SetupTests
{
    public class InstallerTests
    {
        // On Linux the batch cannot start, so every job ends with exit code 0 after logging which batch it ran.
        static void AssertBatch(Sandbox box, (int Code, string Log) run, string batch)
        {
            Assert.Equal(0, run.Code);
            Assert.Contains("Invoke Object: " + box.P(@"tmp/Virtual Pet Installer\" + batch), run.Log);
            Assert.False(Directory.Exists(box.P("tmp/Virtual Pet Installer")));
        }

        [Theory]
        [InlineData("job=install launch=true", "silentinstall.bat", "/launch")]
        [InlineData("job=uninstall", "silentuninstall.bat", "{B9B6590E-885B-4856-B123-A6CB814ADB1B}")]
        [InlineData("job=update", "silentreinstall.bat", "{B9B6590E-885B-4856-B123-A6CB814ADB1B}")]
        [InlineData("", "interactiveinstall.bat", "")]
        public void Job_ExtractsAndRunsItsBatch(string args, string batch, string secondArgument)
        {
            using (var box = new Sandbox())
            {
                // The empty InlineData splits to no arguments at all, which selects the
                // interactive install.
                var run = box.Run(Sandbox.Installer, args.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries));
                AssertBatch(box, run, batch);
                // "Access denied": the extracted batch is there but not executable here.
                Assert.Contains("CommandLine='\"Virtual Pet\" \"" + secondArgument + "\"', CurrentDirectory='', Native error= Access denied", run.Log);
            }
        }

        [Theory]
        [InlineData("0.9.0", "interactiveupdate.bat")]
        [InlineData("1.0.0", "interactiveinstall.bat")]
        [InlineData(null, "interactiveinstall.bat")]
        [InlineData("one", "interactiveinstall.bat")]
        public void NoJob_Registered_UpdatesOnlyOlderVersion(string displayVersion, string batch)
        {
            using (var box = new Sandbox())
            {
                // These give the installed folder, an optional DisplayVersion and the path of the
                // cached package. The empty file exists so that the copy can succeed.
                box.Reg("LocalMachine", Parameters.ProgramRegSubKey, "InstalledDir", box.P("app/"));
                // A null version writes the uninstall key with no values.
                box.Reg("LocalMachine", Parameters.ProgramUninstallSubKey, displayVersion == null ? new object[0] : new object[] { "DisplayVersion", displayVersion });
                box.Reg("LocalMachine", Parameters.ProgramInstallerSubKey, "LocalPackage", box.P("cached.msi"));
                File.WriteAllText(box.P("cached.msi"), "");
                var run = box.Run(Sandbox.Installer);
                AssertBatch(box, run, batch);
                // Only the install path copies the package. "0.9.0" takes the update batch with no
                // copy, while "1.0.0", a missing version and "one" all take the install batch and
                // copy.
                Assert.Equal(batch == "interactiveinstall.bat", run.Log.Contains("Copy Local Package, Path, " + box.P("cached.msi") + ", Result: True"));
            }
        }

        [Fact]
        public void ArgumentWithoutEquals_ReturnsMinus2()
        {
            using (var box = new Sandbox())
            {
                // The -2 exit code is seen as 254 because -2 & 0xFF = 254.
                Assert.Equal(-2 & 0xFF, box.Run(Sandbox.Installer, "job").Code); // exit codes are 0-255 on Linux
            }
        }
    }
}
