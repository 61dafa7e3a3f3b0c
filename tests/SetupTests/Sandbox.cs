/*
 * Gives each test its own temp folder and runs built executables under Mono, with the registry,
 * program files, home, local data and temp all pointed into that folder. The executable paths are
 * derived from the test binary folder: the repository root lies five levels up, and the same
 * configuration folder name plus net48 is reused. Run returns the exit code and only the log text
 * written during that run, found by recording the log length before starting. Test parallelism is
 * turned off because every run appends to the same log under the shared common application data
 * folder, and the tests rely on those offsets.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SetupTests
{
    /// <summary>
    /// A temporary folder holding the Mono registry, ProgramW6432, HOME, LocalAppData and temp of the programs it runs.
    /// </summary>
    public sealed class Sandbox : IDisposable
    {
        public static readonly string ProgramData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        /// <summary>
        /// Trimming the trailing slash makes GetDirectoryName return the parent folder instead of
        /// the same folder.
        /// </summary>
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
        /// <summary>
        /// For example, if Bin is &lt;root&gt;/tests/SetupTests/bin/Debug/net48, then Root is
        /// &lt;root&gt; and OutDir is bin/Debug/net48.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(Bin, "../../../../.."));
        static readonly string OutDir = Path.Combine("bin", Path.GetFileName(Path.GetDirectoryName(Bin)), "net48");
        public static readonly string SetupHelper = Path.Combine(Root, "SetupHelper", OutDir, "SetupHelper.exe");
        public static readonly string Installer = Path.Combine(Root, "SetupLibrary", OutDir, "Installer.exe");

        public readonly string Dir = Path.Combine(Path.GetTempPath(), "SetupTests_" + Guid.NewGuid().ToString("N"));

        public Sandbox()
        {
            foreach (var sub in new[] { "reg", "pf", "home", "local", "tmp" })
            {
                Directory.CreateDirectory(P(sub));
            }
        }

        public string P(string relative) => Path.Combine(Dir, relative);

        /// <summary>Writes a key of the Mono file registry; values are name/value pairs (string or int).</summary>
        public void Reg(string hive, string key, params object[] values)
        {
            string dir = RegDir(hive, key);
            Directory.CreateDirectory(dir);
            var xml = new StringBuilder("<values>\n");
            // Values must come in name/value pairs. No values gives an empty <values> element,
            // which still creates the key. Ints are typed "int", everything else "string", and
            // values are XML-escaped.
            for (int i = 0; i < values.Length; i += 2)
            {
                xml.AppendFormat("<value name=\"{0}\" type=\"{1}\">{2}</value>\n", values[i], values[i + 1] is int ? "int" : "string", SecurityElement.Escape(values[i + 1].ToString()));
            }
            File.WriteAllText(Path.Combine(dir, "values.xml"), xml.Append("</values>").ToString());
        }

        public bool RegExists(string hive, string key) => Directory.Exists(RegDir(hive, key));

        /// <summary>
        /// Keys are lowercased and backslashes become slashes, so @"SOFTWARE\X" maps to
        /// reg/&lt;hive&gt;/software/x.
        /// </summary>
        string RegDir(string hive, string key) => Path.Combine(P("reg"), hive, key.ToLowerInvariant().Replace('\\', '/'));

        /// <summary>Runs the program under Mono; returns its exit code and the lines it added to its log.</summary>
        public (int Code, string Log) Run(string exe, params string[] args)
        {
            // The installer and SetupHelper each write to their own log file.
            string log = Path.Combine(ProgramData, "BRIVERIA", "Virtual Pet", "Log", "Installer", (exe == Installer ? "Installer" : "Setup") + "_1.0.0.0.log");
            long start = File.Exists(log) ? new FileInfo(log).Length : 0;
            // Each argument is wrapped in double quotes so that values containing spaces stay
            // whole.
            var info = new ProcessStartInfo("mono", string.Join(" ", new[] { exe }.Concat(args).Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                WorkingDirectory = Dir,
            };
            // MONO_IOMAP=all lets the programs' Windows-style paths, with backslashes and mixed
            // case, resolve on this file system.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = P("reg");
            info.EnvironmentVariables["ProgramW6432"] = P("pf");
            info.EnvironmentVariables["HOME"] = P("home");
            info.EnvironmentVariables["XDG_DATA_HOME"] = P("local");
            info.EnvironmentVariables["TMPDIR"] = P("tmp");
            int code;
            using (var process = Process.Start(info))
            {
                process.WaitForExit();
                code = process.ExitCode;
            }
            byte[] bytes = File.Exists(log) ? File.ReadAllBytes(log) : new byte[0];
            // If the log is now shorter than the recorded start, the whole file is returned
            // instead.
            return (code, Encoding.UTF8.GetString(bytes, bytes.Length >= start ? (int)start : 0, bytes.Length >= start ? bytes.Length - (int)start : bytes.Length));
        }

        public void Dispose()
        {
            // Errors during deletion are ignored so that cleanup never fails a test.
            try { Directory.Delete(Dir, true); } catch { }
        }
    }
}
