/*
 * Declares a contract for setting and locating the install configuration file.
 */
namespace HP.UIShell.Utility
{
    public interface IInstallConfigReader
    {
        string InstallConfigFileName { get; }
        string GetConfigFile();
        void SetInstallConfigFilename();
    }
}
