/*
 * Checks whether the process has administrator rights and, when it does not, starts an executable
 * through the shell's runas verb and waits for its exit code.
 */
using System;
using System.Security.Principal;
using System.Diagnostics;

namespace SetupLibrary
{
    class Admin
    {
        /// <summary>
        /// Under UAC a non-elevated process of an administrator account reports false here, since
        /// its filtered token lacks the Administrators role.
        /// </summary>
        internal static bool IsAdmin()
        {
            //Check for admin privileges
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                WindowsPrincipal principal = new WindowsPrincipal(identity);
                var ret = principal.IsInRole(WindowsBuiltInRole.Administrator);
                Logger.WriteLine(Logger.Loglevel.INFO, "Admin Permission: {0}", ret);
                return ret;
            }
        }

        internal static bool ExecuteAs(string fileName)
        {
            bool result = false;
            try
            {
                Logger.WriteLine(Logger.Loglevel.INFO, "Execute As Admin: {0}", fileName);

                using (Process exeProcess = new Process())
                {
                    // UseShellExecute must be true for the runas verb to request elevation; if the
                    // user declines, Start throws and the catch returns false.
                    ProcessStartInfo startInfo = new ProcessStartInfo(fileName)
                    {
                        UseShellExecute = true,
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        Verb = "runas"
                    };
                    exeProcess.StartInfo = startInfo;
                    exeProcess.Start();
                    exeProcess.WaitForExit();

                    // Only exit code 0 counts as success; any other value from the elevated
                    // process gives false.
                    result = exeProcess.ExitCode == 0;
                }
            }
            catch (Exception exc)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Execute As Admin Fail, Reason:\n{0}", exc.ToString());
            }

            return result;
        }
    }
}
