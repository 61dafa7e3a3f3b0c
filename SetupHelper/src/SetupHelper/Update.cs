/*
 * Runs a manual update from a list of zip packages passed as one argument. ManualUpdate decodes
 * the Base64 argument into a list of paths with BinaryFormatter, restricted to string types. For
 * each package it extracts the zip next to it, picks an executable through the package's INI file
 * or the first .exe, and runs it with a countdown argument. Packages run in list order, one
 * failure does not stop the rest, and the combined result is logged and returned.
 */
using SetupLibrary;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace SetupHelper
{
    class Update
    {
        internal static bool ManualUpdate(string sPackageList)
        {
            bool manualUpdateSuccess = true;
            // A list that fails to decode comes back empty, so the loop is skipped and the result
            // stays true.
            string[] packages = DeserializePackageList(sPackageList).ToArray();
            Logger.WriteLine(Logger.Loglevel.INFO, "All Manual Update Packages: [{0}]", new object[] { string.Join(", ", packages) });
            for (int index = 0; index < packages.Length; index++)
            {
                string extractedPackage = ExtractPackage(packages[index]);
                if (extractedPackage != null)
                {
                    // The argument counts the packages still to run after this one: with three
                    // packages they get -m -2, -m -1 and -m -0. The &= keeps one failure in the
                    // result while later packages still run.
                    manualUpdateSuccess &= Processes.RunAndWaitExit(extractedPackage, true, string.Format("{0} -{1}", Parameters.ManualUpdateArg, packages.Length - index - 1), false);
                }
                else
                {
                    // A null from ExtractPackage counts as a failure, whatever the reason it
                    // returned null.
                    manualUpdateSuccess = false;
                    Logger.WriteLine(Logger.Loglevel.ERROR, "Invalid Signature of Package: {0}", new object[] { packages[index] });
                }
            }
            Logger.WriteLine(Logger.Loglevel.INFO, "Manual Update Result: {0}", new object[] { manualUpdateSuccess });
            return manualUpdateSuccess;
        }

        private static List<string> DeserializePackageList(string packageList)
        {
            try
            {
                // Null or malformed Base64 throws here and lands in the catch, as does a type the
                // binder rejects.
                byte[] bytes = Convert.FromBase64String(packageList);
                MemoryStream memoryStream = new MemoryStream(bytes);
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                // The binder limits which types the formatter may create; any other type aborts
                // with SerializationException.
                binaryFormatter.Binder = new PackageListBinder();
                return (List<string>)binaryFormatter.Deserialize(memoryStream);
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Deserialize Package List Exception, Reason:\n{0}", new object[] { e.ToString() });
            }
            return new List<string>();
        }

        private sealed class PackageListBinder : SerializationBinder
        {
            /// <summary>
            /// Only the type's full name is compared and assemblyName is ignored; string[] is
            /// allowed because List&lt;string&gt; is serialized with its internal item array.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(List<string>).FullName)
                {
                    return typeof(List<string>);
                }
                if (typeName == typeof(string).FullName)
                {
                    return typeof(string);
                }
                if (typeName == typeof(string[]).FullName)
                {
                    return typeof(string[]);
                }
                throw new SerializationException(string.Format("Unexpected Type In Package List: {0}", typeName));
            }
        }

        private static bool IsInsideDirectory(string path, string baseDir)
        {
            // One trailing separator is forced onto the base so a sibling sharing the prefix
            // fails, e.g. C:\pkg\ does not prefix C:\pkg2\a.exe; GetFullPath also resolves ..
            // segments, so a path that climbs out is rejected.
            string fullBase = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        private static string ExtractPackage(string compressPackage)
        {
            try
            {
                if (Path.GetExtension(compressPackage).Equals(".zip", StringComparison.OrdinalIgnoreCase))
                {
                    // The target folder is the zip path without its extension, e.g. C:\dl\pack.zip
                    // extracts to C:\dl\pack.
                    string directory = Path.Combine(Path.GetDirectoryName(compressPackage), Path.GetFileNameWithoutExtension(compressPackage));
                    string extractDir = directory;
                    // A folder left by an earlier run of the same package is replaced, since
                    // extracting over existing files throws.
                    if (Directory.Exists(directory))
                    {
                        Directory.Delete(directory, true);
                    }
                    ZipFile.ExtractToDirectory(compressPackage, extractDir);

                    string iniPath = Path.Combine(extractDir, Parameters.RlsIniFile);
                    if (File.Exists(iniPath))
                    {
                        Logger.WriteLine(Logger.Loglevel.DEBUG, "Find INI File In First Level Folder");
                    }
                    else
                    {
                        // Only immediate subfolders are searched, in the order GetDirectories
                        // returns them, stopping at the first that holds the INI; if none does,
                        // extractDir is left at the last one tried.
                        foreach (string subDir in Directory.GetDirectories(extractDir))
                        {
                            extractDir = Path.Combine(directory, new DirectoryInfo(subDir).Name);
                            iniPath = Path.Combine(extractDir, Parameters.RlsIniFile);
                            if (File.Exists(iniPath))
                            {
                                Logger.WriteLine(Logger.Loglevel.DEBUG, "Find INI File In Second Level Folder");
                                break;
                            }
                        }
                    }

                    if (File.Exists(iniPath))
                    {
                        // The value read here is combined with the folder where the INI was found.
                        string exePath = IniFile.Read(iniPath, Parameters.RlsIniFileSec, Parameters.RlsIniFileVal);
                        if (string.IsNullOrEmpty(exePath))
                        {
                            Logger.WriteLine(Logger.Loglevel.INFO, "Invalid INI File Format");
                        }
                        else
                        {
                            // An absolute value makes Path.Combine return it unchanged, so it
                            // passes the next check only if it still lies inside extractDir.
                            exePath = Path.Combine(extractDir, exePath);
                            if (IsInsideDirectory(exePath, extractDir) && File.Exists(exePath))
                            {
                                Logger.WriteLine(Logger.Loglevel.INFO, "Get Specified Executable Success: {0}", new object[] { exePath });
                                return exePath;
                            }
                            else
                            {
                                Logger.WriteLine(Logger.Loglevel.INFO, "Get Specified Executable Fail: {0}", new object[] { exePath });
                            }
                        }
                    }
                    else
                    {
                        Logger.WriteLine(Logger.Loglevel.INFO, "Find INI File Fail");
                    }

                    // Fallback after a missing INI, an empty value or a rejected path: the first
                    // .exe in the top extraction folder only, without searching subfolders.
                    foreach (string file in Directory.GetFiles(directory))
                    {
                        if (Path.GetExtension(file).Equals(".exe", StringComparison.OrdinalIgnoreCase))
                        {
                            Logger.WriteLine(Logger.Loglevel.INFO, "Get First Executable Success: {0}", new object[] { file });
                            return file;
                        }
                    }

                    Logger.WriteLine(Logger.Loglevel.ERROR, "Extract Package Fail, File: {0}", new object[] { compressPackage });
                }
                else
                {
                    Logger.WriteLine(Logger.Loglevel.ERROR, "Unsupported Package Type, File: {0}", new object[] { compressPackage });
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Extract Package Exception, Reason:\n{0}", new object[] { e.ToString() });
            }
            // Reached for a non-zip file, for any exception, or when no executable was found.
            return null;
        }
    }
}
