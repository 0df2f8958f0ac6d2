/*
 * Serves IUtility with a reader and a device list supplied by MEF. It parses Key=Value arguments
 * into App.m_commandLineArgs and reads the product name from the install configuration. It also
 * finds a local device by friendly name and moves direct-print settings between a device and its
 * ShadowDevice.
 */
namespace HP.UIShell.Utility
{
    using System;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Xml.Linq;
    using Com.HP.App.Device;
    using Com.HP.App.Device.DeviceSearch;
    using Contracts;

    [Export(typeof(IUtility))]
    public class UtilityTools : IUtility
    {
        private readonly IInstallConfigReader m_installConfigReader;
        private readonly ILocalDevices m_localDevices;

        [ImportingConstructor]
        public UtilityTools(IInstallConfigReader installConfigReader, ILocalDevices localDevices)
        {
            m_installConfigReader = installConfigReader;
            m_localDevices = localDevices;
        }

        public void GetCommandLineArgs()
        {
            // Arguments are Key=Value pairs, e.g. PrinterFriendlyName=Office Printer.
            foreach (string argument in Environment.GetCommandLineArgs().Skip(1))
            {
                // Splitting into at most two parts keeps any later '=' in the value: A=b=c gives
                // key A and value b=c. An argument without '=' is skipped, and a repeated key
                // keeps its last value.
                string[] pair = argument.Split(new[] { '=' }, 2);
                if (pair.Length == 2) App.m_commandLineArgs[pair[0]] = pair[1];
            }
        }

        public string GetInstallConfigInfo()
        {
            m_installConfigReader.SetInstallConfigFilename();
            // The file must have a ProductName element under its root; without it, Element gives
            // null and reading Value throws.
            return XDocument.Parse(m_installConfigReader.GetConfigFile()).Root.Element("ProductName").Value;
        }

        public IHPDevice GetDevice(string printerFriendlyName)
        {
            return m_localDevices.FirstOrDefault(d => d.FriendlyName == printerFriendlyName);
        }

        public ShadowDevice CreateShadowDevice(IHPDevice device)
        {
            // Only the direct-print state is copied. SupportsSecurity stays false until a caller
            // sets it, and while it is false the passphrase is never written.
            return new ShadowDevice(device) { IsDirectPrintEnabled = device.IsDirectPrintEnabled };
        }

        public void ApplySettingsFromShadowDeviceToRealDevice(ShadowDevice shadowDevice)
        {
            IHPDevice device = shadowDevice.Device;
            // The passphrase goes first, so direct print is never on without it.
            if (shadowDevice.SupportsSecurity && !string.IsNullOrEmpty(shadowDevice.UserPassphrase))
            {
                device.DirectPrintPassphrase = shadowDevice.UserPassphrase;
            }
            if (device.IsDirectPrintEnabled != shadowDevice.IsDirectPrintEnabled)
            {
                device.IsDirectPrintEnabled = shadowDevice.IsDirectPrintEnabled;
            }
        }
    }
}
