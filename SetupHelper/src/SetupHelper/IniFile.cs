/*
 * Thin wrappers over the Win32 private-profile functions that read or write one key of an INI
 * file; Update uses Read to find a package's executable name.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SetupHelper
{
    public class IniFile
    {
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string value, string filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder returnValue, int size, string filePath);

        public static void Write(string filePath, string section, string key, string value)
        {
            WritePrivateProfileString(section, key, value, filePath);
        }

        public static string Read(string filePath, string section, string key)
        {
            // The buffer holds 255 chars including the terminator, so longer values come back
            // truncated; a missing file, section or key yields the empty default.
            int length = 255;
            StringBuilder stringBuilder = new StringBuilder(length);
            GetPrivateProfileString(section, key, String.Empty, stringBuilder, length, filePath);
            return stringBuilder.ToString();
        }
    }
}
