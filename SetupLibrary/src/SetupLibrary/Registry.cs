/*
 * Wraps registry access for setup. It reads and checks keys under HKEY_LOCAL_MACHINE, decides
 * whether a product is installed from its Uninstall key, and deletes keys there or in every
 * HKEY_USERS hive. Every public path catches exceptions and returns null or false, and all except
 * DebugEnable log them, so callers never see a registry exception. ProgramRegSubKey is assigned
 * from outside and has to be set before DebugEnable is read.
 */
using Microsoft.Win32;
using System;

namespace SetupLibrary
{
    /// <summary>
    /// Reads and deletes keys under HKEY_LOCAL_MACHINE (64-bit view) and HKEY_USERS.
    /// </summary>
    class Registry
    {
        /// <summary>
        /// A value name paired with the subkey that holds it.
        /// </summary>
        internal class Version
        {
            public Version(string name, string subKey)
            {
                Name = name;
                SubKey = subKey;
            }

            public string Name { get; }
            public string SubKey { get; }
        }

        internal static string ProgramRegSubKey;
        private static readonly string UninstallSubKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";

        /// <summary>
        /// The DebugEnable value under ProgramRegSubKey; missing or unreadable is false. Read without
        /// logging, since Logger reads it for every line.
        /// </summary>
        internal static bool DebugEnable
        {
            get
            {
                try
                {
                    using (var key = LocalMachine.OpenSubKey(ProgramRegSubKey))
                    {
                        return key != null && Converter.ToBoolean(key.GetValue("DebugEnable"), false);
                    }
                }
                catch
                {
                }
                return false;
            }
        }

        private static RegistryKey LocalMachine
        {
            // The 64-bit view shows the real keys even to a 32-bit process instead of the
            // WOW6432Node copies. A new base key is opened on each access.
            get { return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64); }
        }

        internal static object Get(string subKey, string valueName)
        {
            try
            {
                using (var key = LocalMachine.OpenSubKey(subKey))
                {
                    // Null comes back for a missing key, a missing value or an exception, and
                    // callers cannot tell these apart.
                    return key == null ? null : key.GetValue(valueName);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Get Registry Exception, Key: {0}, Reason:\n{1}", subKey, e.ToString());
            }
            return null;
        }

        internal static bool Exist(string subKey)
        {
            try
            {
                using (var key = LocalMachine.OpenSubKey(subKey))
                {
                    return key != null;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Check Registry Exception, Key: {0}, Reason:\n{1}", subKey, e.ToString());
            }
            return false;
        }

        /// <summary>
        /// True when the product's Uninstall key exists.
        /// </summary>
        internal static bool IsInstalled(Guid productCode)
        {
            // The key looks like
            // SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{XXXXXXXX-XXXX-…} in upper case
            // with braces.
            return Exist(string.Format("{0}\\{1}", UninstallSubKey, productCode.ToString("B").ToUpper()));
        }

        internal static bool Delete(string subKey, bool throwOnMissingSubKey, bool tree)
        {
            return Delete(LocalMachine, subKey, throwOnMissingSubKey, tree);
        }

        /// <summary>
        /// Deletes subKey in every user hive under HKEY_USERS; true when all deletes succeed.
        /// </summary>
        internal static bool DeleteAllUserRegistry(string subKey, bool throwOnMissingSubKey, bool tree)
        {
            bool result = true;
            // The full name is needed because this class is also called Registry.
            foreach (var user in Microsoft.Win32.Registry.Users.GetSubKeyNames())
            {
                // The hive is opened writable because deleting needs write access.
                using (var key = Microsoft.Win32.Registry.Users.OpenSubKey(user, true))
                {
                    // &= keeps going after a failure, so every hive is still tried and one failure
                    // makes the result false.
                    result &= Delete(key, subKey, throwOnMissingSubKey, tree);
                }
            }
            return result;
        }

        private static bool Delete(RegistryKey baseKey, string subKey, bool throwOnMissingSubKey, bool tree)
        {
            try
            {
                if (tree)
                {
                    baseKey.DeleteSubKeyTree(subKey, throwOnMissingSubKey);
                }
                else
                {
                    // Without tree, a key that still has subkeys throws, and that gives false.
                    baseKey.DeleteSubKey(subKey, throwOnMissingSubKey);
                }
                // With throwOnMissingSubKey false, a missing key also reaches here, so it is
                // logged as deleted and returns true.
                Logger.WriteLine(Logger.Loglevel.INFO, "Delete Registry: {0}\\{1}", baseKey.Name, subKey);
                return true;
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Delete Registry Exception, Key: {0}\\{1}, Reason:\n{2}", baseKey.Name, subKey, e.ToString());
            }
            return false;
        }
    }
}
