namespace HP.UIShell.Utility
{
    using Com.HP.App.Device;
    using Contracts;

    /// <summary>
    /// Finds devices and moves settings between a real device and its shadow copy.
    /// </summary>
    public interface IUtility
    {
        /// <summary>
        /// This method is used to read the command line arguments that were passed to the BPC application.
        /// </summary>
        void GetCommandLineArgs();

        /// <summary>
        /// Returns the install configuration as a string for the shell.
        /// </summary>
        string GetInstallConfigInfo();

        /// <summary>
        /// Returns the device in the list of discovered devices that matches the friendly name provided.
        /// </summary>
        /// <param name="printerFriendlyName">The friendly name of the printer to find in the backend.</param>
        /// <returns>The matching device.</returns>
        IHPDevice GetDevice(string printerFriendlyName);

        /// <summary>
        /// Creates a shadow copy of the device, allowing access to it when the device's settings are being modified.
        /// </summary>
        /// <param name="device">The device to create a copy of.</param>
        /// <returns>The shadow device.</returns>
        ShadowDevice CreateShadowDevice(IHPDevice device);

        /// <summary>
        /// Sets all the properties on a device that were modified on a shadow device. Allows the shadow device to be used to update a 
        /// real device.
        /// </summary>
        /// <param name="shadowDevice"></param>
        void ApplySettingsFromShadowDeviceToRealDevice(ShadowDevice shadowDevice);
    }
}
