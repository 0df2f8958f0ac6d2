/*
 * A settings screen that talks to the shell only through the shared event aggregator, to which it
 * subscribes on first activation. A DeviceSettingsMessage marked for the client sets the checkbox
 * from the device and shows the passphrase box only for the passphrase setting; the screen then
 * answers with Next enabled. A TransitionForward shell state is answered with a ViewStateMessage
 * carrying the choice and passphrase.
 */
using System.ComponentModel.Composition;
using Caliburn.Micro;
using Com.HP.App.Device.DeviceSettings;
using Contracts.Messages;

namespace HP.UIShell.ViewModels
{
    /// <summary>
    /// The settings view: takes the shell's device and setting, lets the user turn direct print on
    /// with a passphrase where the device supports one, and hands the choice back on Next.
    /// </summary>
    [Export(typeof(IScreen))]
    public class UserSettingsViewModel : Screen, IHandle<DeviceSettingsMessage>, IHandle<ShellStateMessage>
    {
        private const string m_directPrintHelpUrl = "https://support.hp.com/";

        private readonly IEventAggregator m_eventAggregator;

        private bool m_isDirectPrintEnabled;
        private bool m_showPassphrase;
        private string m_passphrase;

        [ImportingConstructor]
        public UserSettingsViewModel(IEventAggregator eventAggregator)
        {
            m_eventAggregator = eventAggregator;
            DisplayName = "Direct Print";
        }

        public bool IsDirectPrintEnabled
        {
            get { return m_isDirectPrintEnabled; }
            set
            {
                m_isDirectPrintEnabled = value;
                NotifyOfPropertyChange(() => IsDirectPrintEnabled);
            }
        }

        public bool ShowPassphrase
        {
            get { return m_showPassphrase; }
            set
            {
                m_showPassphrase = value;
                NotifyOfPropertyChange(() => ShowPassphrase);
            }
        }

        public string Passphrase
        {
            get { return m_passphrase; }
            set
            {
                m_passphrase = value;
                NotifyOfPropertyChange(() => Passphrase);
            }
        }

        protected override void OnInitialize()
        {
            // Subscribing here, not in the constructor, means messages published before the first
            // Activate never reach this screen.
            m_eventAggregator.Subscribe(this);
        }

        public void ShowDirectPrintHelp()
        {
            // Publishes a request rather than opening the page, leaving that to whoever handles
            // ActivityMessage.
            m_eventAggregator.Publish(new ActivityMessage(Activity.ConnectToWebsite, m_directPrintHelpUrl));
        }

        public void Handle(DeviceSettingsMessage message)
        {
            // Answers only what the shell sent; its own answers come back here too.
            if (!message.m_dsmIsMessageForClient) return;

            IsDirectPrintEnabled = message.m_dsmHpDevice.IsDirectPrintEnabled;
            // True only for DirectPrintWithPassphrase; any other setting hides the box.
            ShowPassphrase = message.m_settingType == DirectPrintSetting.DirectPrintWithPassphrase;
            // The answer carries the same device and setting but is marked not for the client, so
            // its return trip stops at the check above.
            m_eventAggregator.Publish(new DeviceSettingsMessage()
            {
                m_dsmHpDevice = message.m_dsmHpDevice,
                m_dsmIsMessageForClient = false,
                m_settingType = message.m_settingType,
                m_dsmIsNextEnabled = true,
            });
        }

        public void Handle(ShellStateMessage message)
        {
            if (message.CurrentState != State.TransitionForward) return;

            // Passphrase is null if nothing was typed, and holds no-break spaces where the user
            // typed spaces, since UserSettingsView replaces them.
            m_eventAggregator.Publish(new ViewStateMessage()
            {
                CurrentState = State.TransitionForward,
                IsDirectPrintEnabled = IsDirectPrintEnabled,
                Passphrase = Passphrase,
            });
        }
    }
}
