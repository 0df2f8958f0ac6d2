namespace HP.UIShell.Contracts
{
    using Com.HP.App.Device;

    /// <summary>
    /// A copy of a device's settings that the views change; IUtility writes them to the real device.
    /// </summary>
    public class ShadowDevice
    {
        public ShadowDevice(IHPDevice device)
        {
            Device = device;
        }

        public IHPDevice Device { get; private set; }
        public bool IsDirectPrintEnabled { get; set; }
        public string UserPassphrase { get; set; }
        public bool SupportsSecurity { get; set; }
    }
}
