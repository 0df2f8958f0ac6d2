/*
 * Plays the shell's part against UserSettingsViewModel over one EventAggregator. It sends a
 * settings request marked for the client and records the view model's answer. It then sets the
 * user's choice and publishes TransitionForward, expecting that choice back in a ViewStateMessage.
 * The test is itself subscribed, so it also receives the messages it publishes, which shapes the
 * counts it asserts.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using Com.HP.App.Device.DeviceSearch;
using Com.HP.App.Device.DeviceSettings;
using Contracts.Messages;
using HP.UIShell.Contracts;
using HP.UIShell.ViewModels;
using Xunit;

namespace HP.UIShell.Tests
{
    public class UserSettingsViewModelTests : IHandle<DeviceSettingsMessage>, IHandle<ViewStateMessage>
    {
        private readonly List<DeviceSettingsMessage> m_answers = new List<DeviceSettingsMessage>();
        /// <summary>
        /// Holds only the latest ViewStateMessage; each one received replaces the one before.
        /// </summary>
        private ViewStateMessage m_choice;

        void IHandle<DeviceSettingsMessage>.Handle(DeviceSettingsMessage message)
        {
            // Like the shell, keeps only the messages that are not for the client.
            if (!message.m_dsmIsMessageForClient) m_answers.Add(message);
        }

        void IHandle<ViewStateMessage>.Handle(ViewStateMessage message)
        {
            m_choice = message;
        }

        [Fact]
        public void AnswersTheShellAndHandsOnTheChoiceOnTransitionForward()
        {
            var eventAggregator = new EventAggregator();
            var viewModel = new UserSettingsViewModel(eventAggregator);
            viewModel.Activate();
            eventAggregator.Subscribe(this);
            // Wraps the first printer in devices.xml, so this test needs that file to list at
            // least one device.
            var shadow = new ShadowDevice(new LocalDevices()[0]);

            // An answer is not for the view model, so it does not answer it.
            eventAggregator.Publish(new DeviceSettingsMessage { m_dsmHpDevice = shadow, m_dsmIsMessageForClient = false });
            // The single entry is the test's own message delivered back to it; the view model
            // added nothing.
            Assert.Single(m_answers);

            eventAggregator.Publish(new DeviceSettingsMessage
            {
                m_dsmHpDevice = shadow,
                m_dsmIsMessageForClient = true,
                m_settingType = DirectPrintSetting.DirectPrintWithPassphrase,
            });
            // The handler drops the request itself as meant for the client, so the second entry is
            // the view model's reply.
            Assert.Equal(2, m_answers.Count);
            Assert.True(m_answers[1].m_dsmIsNextEnabled);
            Assert.True(viewModel.ShowPassphrase);

            viewModel.IsDirectPrintEnabled = true;
            // The non-breaking space checks that the passphrase is handed on exactly as typed.
            viewModel.Passphrase = "pass\u00A0phrase";
            eventAggregator.Publish(new ShellStateMessage { CurrentState = State.TransitionForward });
            Assert.Equal(State.TransitionForward, m_choice.CurrentState);
            Assert.True(m_choice.IsDirectPrintEnabled);
            Assert.Equal("pass\u00A0phrase", m_choice.Passphrase);
        }
    }
}
