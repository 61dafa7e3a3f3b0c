/*
 * Extracts manifest resources of the executing assembly into a folder on disk, one file per
 * InvokeObject, and reports whether all of them succeeded.
 */
using SetupLibrary;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Installer
{
    class Resources
    {
        internal static bool CopyAll(string targetFolder, string embeddedFolder, List<InvokeObject> embeddedFiles)
        {
            bool result = true;

            foreach(var file in embeddedFiles)
            {
                // The non-short-circuit &= still attempts every file after a failure; the result
                // is true only if all copies succeed, and true for an empty list.
                result &= CopyFile(targetFolder, $"{embeddedFolder}.{file.ObjectName}", file.ObjectName);
            }

            return result;
        }

        /// <summary>
        /// embeddedPath is the full manifest resource name. A missing resource gives a null stream,
        /// which throws on Length and is caught, returning false. An existing target file is
        /// overwritten.
        /// </summary>
        internal static bool CopyFile(string targetFolder, string embeddedPath, string embeddedName)
        {
            bool result = false;
            try
            {
                Logger.WriteLine(Logger.Loglevel.DEBUG, "Copy Embedded File, Source: {0}, Target: {1}", embeddedPath, targetFolder);

                using (var input = Assembly.GetExecutingAssembly().GetManifestResourceStream(embeddedPath))
                {
                    // The buffer is one byte longer than the stream, and the write below uses
                    // Length-1 so only the resource's bytes reach the file.
                    var data = new byte[input.Length + 1];
                    input.Read(data, 0, Converter.ToInt32(input.Length, 0));
                    using (var output = new FileStream(Path.Combine(targetFolder, embeddedName), FileMode.Create))
                    {
                        output.Write(data, 0, Converter.ToInt32(data.Length-1, 0));
                        output.Flush();
                    }
                }

                result = true;
            }
            catch (Exception exc)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Copy Embedded File Exception, Source: {0}, Reason:\n{1}", embeddedPath, exc.ToString());
            }

            return result;
        }
    }
}
