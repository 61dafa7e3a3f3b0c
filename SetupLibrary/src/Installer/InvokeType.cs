/*
 * Names the modes an installer run can be started in.
 */
namespace Installer
{
    public enum InvokeType
    {
        MainMsi,
        InteractiveInstall,
        InteractiveUpdate,
        SilentInstall,
        SilentReinstall,
        SilentUninstall
    }
}
