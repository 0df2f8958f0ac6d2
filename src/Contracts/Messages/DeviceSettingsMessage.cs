namespace Contracts.Messages
{
    using Com.HP.App.Device.DeviceSettings;
    using HP.UIShell.Contracts;

    /// <summary>
    /// The device and its setting, sent by the shell to the settings view (for the client) and
    /// answered by the view.
    /// </summary>
    public class DeviceSettingsMessage
    {
        public ShadowDevice m_dsmHpDevice;
        public bool m_dsmIsDirty;
        public bool m_dsmIsMessageForClient;
        public DirectPrintSetting m_settingType;
        public bool m_dsmIsNextEnabled;
    }
}
