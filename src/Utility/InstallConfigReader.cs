/*
 * Reads the text of InstallConfig.xml from the program's base directory.
 */
namespace HP.UIShell.Utility
{
    using System;
    using System.ComponentModel.Composition;
    using System.IO;

    /// <summary>
    /// Reads the install configuration file that ships beside the program.
    /// </summary>
    [Export(typeof(IInstallConfigReader))]
    public class InstallConfigReader : IInstallConfigReader
    {
        private const string m_installConfigFile = "InstallConfig.xml";

        public string InstallConfigFileName { get; private set; }

        public string GetConfigFile()
        {
            // Call SetInstallConfigFilename first; until then the name is null and ReadAllText
            // throws.
            return File.ReadAllText(InstallConfigFileName);
        }

        public void SetInstallConfigFilename()
        {
            // BaseDirectory is the program's own folder, so the file is found whatever the working
            // directory is.
            InstallConfigFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, m_installConfigFile);
        }
    }
}
