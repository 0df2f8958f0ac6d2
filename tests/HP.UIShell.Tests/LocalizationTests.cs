/*
 * Switches the static locale to ar-SA and then to en-US, expecting LocaleChanged to report a
 * right-to-left locale first and a left-to-right one second.
 */
using HP.UIShell.Localization;
using Xunit;

namespace HP.UIShell.Tests
{
    public class LocalizationTests
    {
        [Fact]
        public void ChangingLocaleReportsWhetherItIsRightToLeft()
        {
            Locale reported = null;
            ResourceManagerService.LocaleChanged += (sender, e) => reported = e.NewLocale;

            ResourceManagerService.ChangeLocale("ar-SA");
            Assert.True(reported.RTL);
            Assert.Equal("ar-SA", ResourceManagerService.CurrentLocale.Name);

            ResourceManagerService.ChangeLocale("en-US");
            Assert.False(reported.RTL);
        }
    }
}
