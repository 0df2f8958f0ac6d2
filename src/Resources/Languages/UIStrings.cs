namespace HP.UIShell.Resources.Languages
{
    using System.Resources;

    /// <summary>
    /// The shell's strings in UIStrings.resx, read in the current UI culture.
    /// </summary>
    public static class UIStrings
    {
        private static readonly ResourceManager s_resourceManager = new ResourceManager(typeof(UIStrings));

        public static ResourceManager ResourceManager
        {
            get { return s_resourceManager; }
        }
    }
}
