/*
 * Entry point of the setup helper, run with arguments that name one job. Main points the library's
 * registry helper at the app's key, opens the log and parses the arguments. It then dispatches on
 * job to a small method that chains calls into Clean, Shortcut, Processes, Registry, Update and
 * Matrix. A missing argument, a failed parse or an unknown job is only logged, and the end banner
 * and Logger.Close follow every branch.
 */
using SetupLibrary;
using System;

namespace SetupHelper
{
    class SetupHelper
    {
        static void Main(string[] args)
        {
            // Assigned before the first Registry read in Main, the DebugEnable lookup a few lines
            // down.
            Registry.ProgramRegSubKey = Parameters.ProgramRegSubKey;
            Logger.Open(true, Parameters.AppName, "Setup");

            Logger.WriteLine(Logger.Loglevel.INFO, "----------------------------Setup Start: {0}----------------------------", new object[] { Parameters.AppName });
            Logger.WriteLine(Logger.Loglevel.INFO, "Enable Debug Mode: {0}", new object[] { Registry.DebugEnable });

            // With no arguments Main only writes the banners; one or more go to Arguments.Parse.
            if (args.Length < 1)
            {
                Logger.WriteLine(Logger.Loglevel.INFO, "Not Enough Arguments");
            }
            else if (!Arguments.Parse(args))
            {
                Logger.WriteLine(Logger.Loglevel.INFO, "Parse Arguments Fail");
            }
            else
            {
                Logger.WriteLine(Logger.Loglevel.INFO, "Parsed Arguments: {0}", new object[] { Arguments.Print() });

                try
                {
                    // If Arguments.Get yields null for shortcut, Shortcut.Create and Remove throw
                    // and log it inside their own catch.
                    string major_job = Arguments.Get("job");
                    switch (major_job)
                    {
                        case "install":
                            Install(Arguments.Get("shortcut"));
                            break;
                        case "msiupdate":
                            MsiUpdate();
                            break;
                        case "uninstall":
                            Uninstall(Arguments.Get("shortcut"));
                            break;
                        case "cleanup":
                            Cleanup();
                            break;
                        case "manualupdate":
                            ManualUpdate(Arguments.Get("packages"));
                            break;
                        case "matrixcontrol":
                            MatrixControl(Arguments.Get("type"));
                            break;                        
                        default:
                            Logger.WriteLine(Logger.Loglevel.ERROR, "Not Support Job: {0}", new object[] { major_job });
                            break;
                    }
                }
                catch (Exception e)
                {
                    // Catches only what escapes the jobs; most callees already log and swallow
                    // their own errors.
                    Logger.WriteLine(Logger.Loglevel.ERROR, "Invoke Job Exception, Reason:\n{0}", new object[] { e.ToString() });
                }
            }

            Logger.WriteLine(Logger.Loglevel.INFO, "----------------------------Setup End: {0}----------------------------", new object[] { Parameters.AppName });
            Logger.Close();
        }

        private static void Install(string scFileName)
        {
            Shortcut.Create(scFileName);
        }

        private static void MsiUpdate()
        {
            // With debug mode on, null is passed in place of the installed executable path.
            Processes.Kill(Parameters.AppName, Registry.DebugEnable ? null : Parameters.ProcessPath, Parameters.timeOutExitProcess);
        }

        private static void Uninstall(string scFileName)
        {
            // The app is stopped first, then shortcuts, registry keys and program files are
            // removed, and the matrix release comes last.
            Processes.Kill(Parameters.AppName, Registry.DebugEnable ? null : Parameters.ProcessPath, Parameters.timeOutExitProcess);
            Shortcut.Remove(scFileName);
            Registry.DeleteAllUserRegistry(Parameters.ProgramRegSubKey, false, true);
            Registry.Delete(Parameters.RlsRegistrys, false, true);
            Registry.Delete(Parameters.RlsDbgRegistrys, false, true);
            Clean.ProgramFile();
            Matrix.Control(Matrix.ControlType.Release);
        }

        private static void Cleanup()
        {
            // Cleanup touches only data folders and the shared library; it neither stops the app
            // nor removes program files.
            Clean.ProgramData();
            Clean.LocalAppData();
            Clean.IntegrateDll();
        }

        private static void ManualUpdate(string sPackageList)
        {
            // The bool result of Update.ManualUpdate is dropped, so the outcome is only in the
            // log.
            Update.ManualUpdate(sPackageList);
        }

        private static void MatrixControl(string controlType)
        {
            // Type values are matched case-sensitively, so "Request" falls to the default branch
            // and is logged.
            switch (controlType)
            {
                case "request":
                    Matrix.Control(Matrix.ControlType.Request);
                    break;
                case "release":
                    Matrix.Control(Matrix.ControlType.Release);
                    break;
                default:
                    Logger.WriteLine(Logger.Loglevel.ERROR, "Not Support Matrix Control Type: {0}", new object[] { controlType });
                    break;
            }
        }
    }
}
