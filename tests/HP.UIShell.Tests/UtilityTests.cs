/*
 * Tests UtilityTools against the printers listed in devices.xml, and WebLauncher against a local
 * TCP listener. The device tests expect that file to list an Office Printer and a Secured Printer
 * that has an admin password and direct print turned off.
 */
using System.Net;
using System.Net.Sockets;
using Com.HP.App.Device;
using Com.HP.App.Device.Communication;
using Com.HP.App.Device.DeviceSearch;
using HP.UIShell.Contracts;
using HP.UIShell.Utility;
using Xunit;

namespace HP.UIShell.Tests
{
    public class UtilityTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test reloads devices.xml, and a
        /// setting written in one test does not carry into the next.
        /// </summary>
        private readonly IUtility m_utility = new UtilityTools(new InstallConfigReader(), new LocalDevices());

        [Fact]
        public void GetDeviceFindsThePrinterByFriendlyNameOnly()
        {
            Assert.Equal("Office Printer", m_utility.GetDevice("Office Printer").FriendlyName);
            Assert.Null(m_utility.GetDevice("No Such Printer"));
        }

        [Fact]
        public void ShadowSettingsReachAPasswordProtectedPrinterOnlyWithItsPassword()
        {
            IHPDevice device = m_utility.GetDevice("Secured Printer");
            ShadowDevice shadow = m_utility.CreateShadowDevice(device);
            shadow.IsDirectPrintEnabled = true;
            shadow.SupportsSecurity = true;
            shadow.UserPassphrase = "pass phrase";

            // With no DevicePassword set, the printer refuses the write with 401 before changing
            // anything, so direct print stays off.
            var exception = Assert.Throws<HttpCommunicationException>(() => m_utility.ApplySettingsFromShadowDeviceToRealDevice(shadow));
            Assert.Equal("401", exception.Response.ResponseCode);
            Assert.False(device.IsDirectPrintEnabled);

            // The password goes on the real device, where each write compares it with the
            // printer's AdminPassword.
            device.DevicePassword = "admin word";
            m_utility.ApplySettingsFromShadowDeviceToRealDevice(shadow);
            Assert.True(device.IsDirectPrintEnabled);
            Assert.Equal("pass phrase", device.DirectPrintPassphrase);
        }

        [Fact]
        public void TheTitleIsTheProductNameOfTheShippedInstallConfiguration()
        {
            Assert.Equal("Direct Print Setup", m_utility.GetInstallConfigInfo());
        }

        [Fact]
        public void CanConnectToSiteOnlyWhereSomethingListens()
        {
            IWebLauncher webLauncher = new WebLauncher();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Port 0 lets the system pick a free port, which LocalEndpoint reports once Start has
            // run.
            string url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";

            Assert.True(webLauncher.CanConnectToSite(url));
            listener.Stop();
            // Once the listener is stopped, nothing accepts connections on that port, so the check
            // must fail.
            Assert.False(webLauncher.CanConnectToSite(url));
        }
    }
}
