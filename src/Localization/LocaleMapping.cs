/*
 * Lists the locales offered for the UI as display-name and IETF-tag pairs, exported through MEF.
 */
namespace HP.UIShell.Localization
{
    using System.ComponentModel.Composition;
    using System.Globalization;

    /// <summary>
    /// The locales that the user can pick; the first item is the system's locale.
    /// </summary>
    [Export]
    public class LocaleMapping
    {
        public LocaleMapping()
        {
            // The System entry reads the UI culture once, when the object is built, so it keeps
            // that value even after ResourceManagerService.ChangeLocale changes the culture.
            Items = new[]
            {
                new MappingItem { Name = "System", Ietf = CultureInfo.CurrentUICulture.Name },
                new MappingItem { Name = "English", Ietf = "en-US" },
                new MappingItem { Name = "Deutsch", Ietf = "de-DE" },
                new MappingItem { Name = "Français", Ietf = "fr-FR" },
                new MappingItem { Name = "العربية", Ietf = "ar-SA" }
            };
        }

        public MappingItem[] Items { get; private set; }

        public class MappingItem
        {
            public string Name { get; set; }
            public string Ietf { get; set; }
        }
    }
}
