// Stands in for IWshRuntimeLibrary, the Windows Script Host object model (WshShell, IWshShortcut). Save writes a plain text shortcut file.
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string WorkingDirectory { get; set; }
        void Save();
    }

    public class WshShell
    {
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(pathLink);
        }
    }

    class WshShortcut : IWshShortcut
    {
        private readonly string fullName;

        public WshShortcut(string pathLink)
        {
            fullName = pathLink;
        }

        public string TargetPath { get; set; }
        public string WorkingDirectory { get; set; }

        public void Save()
        {
            File.WriteAllText(fullName, string.Format("[Shortcut]\r\nTargetPath={0}\r\nWorkingDirectory={1}\r\n", TargetPath, WorkingDirectory));
        }
    }
}
