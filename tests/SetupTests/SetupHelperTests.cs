/*
 * Runs the built SetupHelper under Mono in a Sandbox for each job and checks its effects on files,
 * the Mono file registry and its log. Jobs find the program through the InstalledDir value under
 * AppKey, which the tests write before running. Manual update takes its package list as a base64
 * BinaryFormatter payload. The tests build a zip with an ini naming the executable, then check
 * that the chosen executable stays inside the extracted folder, that only a List<string> is
 * accepted and that an unsigned executable fails the update. Folders under the real common
 * application data path lie outside the Sandbox, so tests that use them remove them themselves.
 * The last test calls Arguments.Parse in-process.
 */
extern alias helper;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;
using Arguments = helper::SetupLibrary.Arguments;

namespace SetupTests
{
    public class SetupHelperTests
    {
        const string AppKey = @"SOFTWARE\BRIVERIA\Virtual Pet";

        [Fact]
        public void Install_CreatesDesktopShortcutToApp()
        {
            using (var box = new Sandbox())
            {
                // The trailing slash matters because the expected shortcut target is this folder
                // plus the executable name.
                box.Reg("LocalMachine", AppKey, "InstalledDir", box.P("app/"));
                box.Run(Sandbox.SetupHelper, "job=install", "shortcut=Pet");
                // Mono's common desktop folder is empty, so the shortcut lands in the working folder.
                Assert.Contains("TargetPath=" + box.P("app/Virtual Pet.exe"), File.ReadAllText(box.P("Pet.lnk")));
            }
        }

        [Fact]
        public void MsiUpdate_StopsRunningApp()
        {
            using (var box = new Sandbox())
            {
                Directory.CreateDirectory(box.P("app"));
                // A copy of /bin/sleep gives a real process with the app's name and path, and "60"
                // keeps it alive well past the job.
                File.Copy("/bin/sleep", box.P("app/Virtual Pet.exe"));
                box.Reg("LocalMachine", AppKey, "InstalledDir", box.P("app/"));
                using (var app = Process.Start(box.P("app/Virtual Pet.exe"), "60"))
                {
                    var log = box.Run(Sandbox.SetupHelper, "job=msiupdate").Log;
                    // This fails if the job has not ended the process within 5 seconds.
                    Assert.True(app.WaitForExit(5000));
                    // Found by name and path and killed; Mono cannot wait for a process it did not start, so the count stays 0.
                    Assert.Contains("Running Processes Number: 1", log);
                }
            }
        }

        [Fact]
        public void Uninstall_RemovesShortcutsKeysAndProgramFiles()
        {
            using (var box = new Sandbox())
            {
                // The registry gets the backslash form, while the test's own file calls use
                // slashes that resolve to the same folder.
                string appDir = box.P(@"BRIVERIA\Virtual Pet\");
                Directory.CreateDirectory(box.P("BRIVERIA/Virtual Pet/sub"));
                File.WriteAllText(box.P("BRIVERIA/Virtual Pet/sub/a.txt"), "");
                Directory.CreateDirectory(box.P("home/Desktop"));
                File.WriteAllText(box.P("home/Desktop/Pet.lnk"), "");
                File.WriteAllText(box.P("Pet.lnk"), "");
                box.Reg("LocalMachine", AppKey, "InstalledDir", appDir);
                // This per-user key lives under the Users hive and must be removed together with
                // the machine keys.
                box.Reg("Users", @"S-1-5-21-1\" + AppKey, "Scale", "2");
                box.Reg("LocalMachine", @"SOFTWARE\BRIVERIA\RLSinfo\Clients\Virtual Pet", "Id", "1");
                box.Reg("LocalMachine", @"SOFTWARE\BRIVERIA\RLSinfo\Clients\Virtual Pet Debug", "Id", "1");

                var log = box.Run(Sandbox.SetupHelper, "job=uninstall", "shortcut=Pet").Log;

                // Both copies must go: the one in the working folder and the one on the home
                // Desktop.
                Assert.False(File.Exists(box.P("Pet.lnk")) || File.Exists(box.P("home/Desktop/Pet.lnk")));
                Assert.False(box.RegExists("Users", @"S-1-5-21-1\" + AppKey));
                Assert.False(box.RegExists("LocalMachine", @"SOFTWARE\BRIVERIA\RLSinfo\Clients\Virtual Pet"));
                Assert.False(box.RegExists("LocalMachine", @"SOFTWARE\BRIVERIA\RLSinfo\Clients\Virtual Pet Debug"));
                // The program folder's contents are removed, including the subfolder, while the
                // folder itself is left in place.
                Assert.Empty(Directory.GetFileSystemEntries(box.P("BRIVERIA/Virtual Pet")));
                // Uninstall also sends the matrix control request with type Release.
                Assert.Contains("Control Matrix, Type: Release", log);
            }
        }

        [Fact]
        public void Cleanup_DeletesAppDataAndUnusedIntegrateDll()
        {
            using (var box = new Sandbox())
            {
                // These paths are outside the Sandbox, so the test creates them itself and removes
                // the leftover library folder at the end.
                string programData = Path.Combine(Sandbox.ProgramData, "BRIVERIA", "Virtual Pet");
                string dll = Path.Combine(Sandbox.ProgramData, "BRIVERIA", "GamingCenterLib", "TXControl.dll");
                Directory.CreateDirectory(programData);
                Directory.CreateDirectory(Path.GetDirectoryName(dll));
                File.WriteAllText(dll, "");
                Directory.CreateDirectory(box.P("local/BRIVERIA/Virtual Pet"));

                box.Run(Sandbox.SetupHelper, "job=cleanup");

                Assert.False(Directory.Exists(programData));
                Assert.False(Directory.Exists(box.P("local/BRIVERIA/Virtual Pet")));
                Assert.False(File.Exists(dll));
                Directory.Delete(Path.GetDirectoryName(dll));
            }
        }

        /// <summary>
        /// Serialises with BinaryFormatter and base64-encodes the result, the form the packages=
        /// argument is read in.
        /// </summary>
        static string Packages(object list)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, list);
                return System.Convert.ToBase64String(stream.ToArray());
            }
        }

        /// <summary>
        /// Builds pkg.zip with an ini whose [FileName] value names the executable, plus an empty
        /// app.exe entry. It also places outside.exe beside the zip, outside the pkg folder that
        /// extraction uses.
        /// </summary>
        static string ManualUpdate(Sandbox box, string iniValue)
        {
            using (var zip = ZipFile.Open(box.P("pkg.zip"), ZipArchiveMode.Create))
            {
                using (var ini = new StreamWriter(zip.CreateEntry("RLSSetting.ini").Open()))
                {
                    ini.Write("[FileName]\r\nvalue=" + iniValue + "\r\n");
                }
                zip.CreateEntry("app.exe");
            }
            File.WriteAllText(box.P("outside.exe"), "");
            return box.Run(Sandbox.SetupHelper, "job=manualupdate", "packages=" + Packages(new List<string> { box.P("pkg.zip") })).Log;
        }

        [Fact]
        public void ManualUpdate_FindsExecutableThroughIniAndRefusesUnsigned()
        {
            using (var box = new Sandbox())
            {
                var log = ManualUpdate(box, "app.exe");
                // Traced: the ini names app.exe, which is found in pkg/. Being empty, it has no
                // valid signature, so the update reports False.
                Assert.Contains("Get Specified Executable Success: " + box.P("pkg/app.exe"), log);
                Assert.Contains("Invalid Signature, File: " + box.P("pkg/app.exe"), log);
                Assert.Contains("Manual Update Result: False", log);
            }
        }

        [Fact]
        public void ManualUpdate_KeepsIniExecutableInsidePackage()
        {
            using (var box = new Sandbox())
            {
                // "../outside.exe" would resolve to the Sandbox root, outside pkg, so it is
                // refused and the first executable in the package is used.
                var log = ManualUpdate(box, "../outside.exe");
                Assert.Contains("Get Specified Executable Fail", log);
                Assert.Contains("Get First Executable Success: " + box.P("pkg/app.exe"), log);
            }
        }

        [Fact]
        public void ManualUpdate_ExtractsAgainOverEarlierRunAndFailsForMissingPackage()
        {
            using (var box = new Sandbox())
            {
                ManualUpdate(box, "app.exe");
                // A second run over the already extracted pkg folder still finds the executable.
                var log = box.Run(Sandbox.SetupHelper, "job=manualupdate", "packages=" + Packages(new List<string> { box.P("pkg.zip") })).Log;
                Assert.Contains("Get Specified Executable Success: " + box.P("pkg/app.exe"), log);
                // A package path that does not exist ends with a False result.
                log = box.Run(Sandbox.SetupHelper, "job=manualupdate", "packages=" + Packages(new List<string> { box.P("missing.zip") })).Log;
                Assert.Contains("Manual Update Result: False", log);
            }
        }

        [Fact]
        public void ManualUpdate_BinderRefusesOtherTypes()
        {
            using (var box = new Sandbox())
            {
                // An ArrayList is refused by type, leaving the package list empty.
                var log = box.Run(Sandbox.SetupHelper, "job=manualupdate", "packages=" + Packages(new ArrayList { box.P("pkg.zip") })).Log;
                Assert.Contains("Unexpected Type In Package List: System.Collections.ArrayList", log);
                Assert.Contains("All Manual Update Packages: []", log);
            }
        }

        [Theory]
        [InlineData(new string[0], "Not Enough Arguments")]
        [InlineData(new[] { "job" }, "Parse Arguments Fail")]
        [InlineData(new[] { "job=fly" }, "Not Support Job: fly")]
        [InlineData(new[] { "job=matrixcontrol", "type=on" }, "Not Support Matrix Control Type: on")]
        public void BadArguments_AreLoggedAndNothingDone(string[] args, string expected)
        {
            using (var box = new Sandbox())
            {
                // Each bad argument set is logged with its own message, and the run still reaches
                // "Setup End".
                var log = box.Run(Sandbox.SetupHelper, args).Log;
                Assert.Contains(expected, log);
                Assert.Contains("Setup End", log);
            }
        }

        [Fact]
        public void Arguments_SplitAtFirstEqualsAndRefuseMissingOrRepeatedKeys()
        {
            // A repeated key makes Parse fail.
            Assert.False(Arguments.Parse(new[] { "job=a", "job=b" }));
            // "packages=YQ==" splits only at the first '=', so the value keeps its own "==".
            Assert.True(Arguments.Parse(new[] { "packages=YQ==" }));
            Assert.Equal("YQ==", Arguments.Get("packages"));
        }
    }
}
