namespace HP.UIShell
{
    using System.Collections.Generic;
    using System.Windows;

    public partial class App : Application
    {
        /// <summary>
        /// The Key=Value pairs of the command line, read by IUtility.GetCommandLineArgs.
        /// </summary>
        public static Dictionary<string, string> m_commandLineArgs = new Dictionary<string, string>();
    }
}
