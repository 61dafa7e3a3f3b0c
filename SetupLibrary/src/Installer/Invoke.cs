/*
 * Maps an InvokeType to one of the extracted scripts and runs it with arguments built from
 * Parameters through Processes.RunAndWaitExit; InvokeObject pairs a resource file name with the
 * type it serves.
 */
using SetupLibrary;
using System;
using System.Collections.Generic;
using System.IO;

namespace Installer
{
    public class InvokeObject
    {
        public InvokeObject(string objectName, InvokeType objectType)
        {
            ObjectName = objectName;
            ObjectType = objectType;
        }

        public string ObjectName { get; }
        public InvokeType ObjectType { get; }
    }

    internal class Invoke
    {
        /// <summary>
        /// Uses the first entry of embeddedFiles with the requested type. If none matches,
        /// invokeObj is null and reading its name throws, so the list must hold every type passed
        /// in. Types without a case, such as MainMsi, return false.
        /// </summary>
        public static bool Object(string targetFolder, InvokeType invokeType, List<InvokeObject> embeddedFiles,bool launch = false)
        {
            var invokeObj = embeddedFiles.Find(o => o.ObjectType == invokeType);
            var invokePath = Path.Combine(targetFolder, invokeObj.ObjectName);

            Logger.WriteLine(Logger.Loglevel.INFO, "Invoke Object: {0}", invokePath);

            switch (invokeType)
            {
                case InvokeType.InteractiveInstall:
                    // Interactive install reuses the silent-install argument format without
                    // launch, but still runs the interactive script path found above; the second
                    // argument is then an empty quoted string.
                    launch = false;
                    goto case InvokeType.SilentInstall;
                case InvokeType.InteractiveUpdate:
                    return Processes.RunAndWaitExit(invokePath, false, String.Format("\"{0}\"", Parameters.AppName), true);
                case InvokeType.SilentInstall:
                    return Processes.RunAndWaitExit(invokePath, false, String.Format("\"{0}\" \"{1}\"", Parameters.AppName, launch == true ? "/launch" : ""), true);
                case InvokeType.SilentReinstall:
                case InvokeType.SilentUninstall:
                    // Reinstall and uninstall both pass the app name and PackageId.
                    return Processes.RunAndWaitExit(invokePath, false, String.Format("\"{0}\" \"{1}\"", Parameters.AppName, Parameters.PackageId), true);
                default:
                    break;
            }

            return false;
        }
    }
}
