/*
 * Keeps the UI's resource managers by name together with the current locale. It raises
 * LocaleChanged whenever the locale changes or a refresh is asked for. ChangeLocale sets the UI
 * culture of the calling thread and the default for new threads, rebuilds the Locale snapshot,
 * then raises the event.
 */
namespace HP.UIShell.Localization
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Resources;
    using System.Threading;

    /// <summary>
    /// Holds the resource managers of the UI and the locale they read, and tells when it changes.
    /// </summary>
    public static class ResourceManagerService
    {
        private static readonly Dictionary<string, ResourceManager> s_managers = new Dictionary<string, ResourceManager>();

        static ResourceManagerService()
        {
            CurrentLocale = new Locale(CultureInfo.CurrentUICulture);
        }

        public static event EventHandler<LocaleChangedEventArgs> LocaleChanged;

        public static Locale CurrentLocale { get; private set; }

        public static void RegisterManager(string name, ResourceManager manager, bool refresh)
        {
            // Registering under an existing name replaces the earlier manager instead of throwing.
            s_managers[name] = manager;
            if (refresh) Refresh();
        }

        /// <summary>
        /// Tells the listeners the current locale again, so they read their strings anew.
        /// </summary>
        public static void Refresh()
        {
            // Copying the delegate first means a listener removed between the check and the call
            // cannot leave a null to invoke.
            EventHandler<LocaleChangedEventArgs> handler = LocaleChanged;
            if (handler != null) handler(null, new LocaleChangedEventArgs(CurrentLocale));
        }

        public static void ChangeLocale(string ietf)
        {
            // GetCultureInfo throws for an unknown tag before anything is changed, so the old
            // locale stays in force.
            CultureInfo culture = CultureInfo.GetCultureInfo(ietf);
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            CurrentLocale = new Locale(culture);
            Refresh();
        }
    }

    public class Locale
    {
        public Locale(CultureInfo culture)
        {
            Name = culture.Name;
            // For example, ar-SA gives true and en-US gives false.
            RTL = culture.TextInfo.IsRightToLeft;
        }

        public string Name { get; private set; }
        public bool RTL { get; private set; }
    }

    public class LocaleChangedEventArgs : EventArgs
    {
        public LocaleChangedEventArgs(Locale newLocale)
        {
            NewLocale = newLocale;
        }

        public Locale NewLocale { get; private set; }
    }
}
