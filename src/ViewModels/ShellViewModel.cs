/*
 * Acts as the main window's conductor for a one-shot device setup flow: once the view loads it
 * reads command-line arguments, separates the dialog overlay screen from the other screens,
 * activates those, and then calls Start. Start looks up the device named by the
 * PrinterFriendlyName argument and exits if direct print is already on. Otherwise it builds a
 * shadow device and publishes it through the event aggregator. Incoming ViewStateMessage and
 * DeviceSettingsMessage drive the rest: a forward transition copies the chosen passphrase and
 * direct-print state onto the shadow device, and ApplySettings pushes it to the real device and
 * shuts the application down. HTTP 401 responses drive a password dialog limited to five attempts,
 * and other failures show a communication error in the same overlay.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Caliburn.Micro;
using Caliburn.Micro.Recipes.Filters.Framework;
using Com.HP.App.Device;
using Com.HP.App.Device.Communication;
using Com.HP.App.Device.DeviceSearch;
using Com.HP.App.Device.DeviceSettings;
using Com.HP.HPXML.DD.LEDMObjects;
using Contracts;
using Contracts.Messages;
using HP.UIShell.Contracts;
using HP.UIShell.Localization;
using HP.UIShell.Resources.Languages;
using HP.UIShell.Utility;

namespace HP.UIShell.ViewModels
{
    // NOTES: [ImportingConstructor] uses constructor injection (i.e. importing UtilityTools and Logger modules)

    [Export(typeof(IShell))]
    public sealed class ShellViewModel : Conductor<IScreen>.Collection.OneActive, IShell, ICanBeBusy, IHandle<ViewStateMessage>, IHandle<ActivityMessage>, IHandle<DeviceSettingsMessage>
    {
        /// <summary>
        /// Key looked up in App.m_commandLineArgs to find which device to configure; when it is
        /// absent PrinterFriendlyName returns an empty string.
        /// </summary>
        private const string m_printerFriendlyName = "PrinterFriendlyName";

        /// <summary>
        /// Every IScreen export; OnViewLoaded splits these into the DialogViewModel overlay and the
        /// remaining Items.
        /// </summary>
        private readonly IEnumerable<IScreen> m_views;
        private readonly IEventAggregator m_eventAggregator;
        private readonly LocaleMapping m_localeMapping;

        /// <summary>
        /// Current locale item, set in OnInitialize from the current culture; it stays null when no
        /// mapping item's Ietf matches.
        /// </summary>
        private LocaleMapping.MappingItem m_selectedLocale;

        /// <summary>
        /// One shared message instance is reused for every publish, so its CurrentState and
        /// IsDisabled are overwritten each time before publishing.
        /// </summary>
        private readonly ShellStateMessage m_shellStateMessage;
        private readonly IWebLauncher m_webLauncher;
        private IWindowManager m_windowManager;
        private readonly IUtility m_utility;

        private bool m_isBusy;
        private bool m_showDialogView;
        private string m_productTitle;

        /// <summary>
        /// Real device returned by m_utility.GetDevice; SendPassword sets its DevicePassword
        /// directly, while user choices go to m_shadowDevice and are copied over in ApplySettings.
        /// </summary>
        private IHPDevice m_device;
        private ShadowDevice m_shadowDevice;
        private ILocalDevices m_localDevices;

        private bool m_showApplySettings;
        private bool m_showDeviceCommunicationError;
        private bool m_isDirty;
        private bool m_isNextEnabled;
        private bool m_showPasswordRequired;
        private bool m_showMaxPasswordAttemptsReached;

        private string m_passwordValue;
        /// <summary>
        /// Counts 401 responses handled in HandleErrors; nothing in this class resets it, so the
        /// five-attempt limit applies for the life of the application.
        /// </summary>
        private int m_passwordAttempts;
        private string m_passphraseValue;

        [ImportingConstructor]
        // Use constructor injection to import all views
        public ShellViewModel([ImportMany] IEnumerable<IScreen> views,
                              IEventAggregator eventAggregator,
                              LocaleMapping localeMapping,
                              IWebLauncher webLauncher,
                              ShellStateMessage shellStateMessage,
                              IWindowManager windowManager,
                              IUtility utility,
                              ILocalDevices localDevices)
        {
            m_views = views;
            m_shellStateMessage = shellStateMessage;
            m_eventAggregator = eventAggregator;
            m_localeMapping = localeMapping;
            m_webLauncher = webLauncher;
            m_windowManager = windowManager;
            m_utility = utility;
            m_localDevices = localDevices;

            DisplayName = "HP Product Configuration";
        }

        protected override void OnInitialize()
        {
            // Subscribing before anything publishes lets the three Handle methods receive
            // messages, including the DeviceSettingsMessage this class publishes itself in Start.
            m_eventAggregator.Subscribe(this);

            ResourceManagerService.RegisterManager("UIStrings", UIStrings.ResourceManager, true);

            // Keeps TextFlowDirection in step with the locale, so right-to-left locales flip
            // layout; the explicit notification is needed because the auto-property raises none.
            ResourceManagerService.LocaleChanged += (s, e) => {
                TextFlowDirection = e.NewLocale.RTL ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
                NotifyOfPropertyChange("TextFlowDirection");
            };
            ResourceManagerService.Refresh();
            // Matches on IETF name, e.g. a current locale named "fr-FR" selects the item whose
            // Ietf is "fr-FR"; FirstOrDefault yields null when none matches.
            m_selectedLocale = m_localeMapping.Items.FirstOrDefault(i => i.Ietf == ResourceManagerService.CurrentLocale.Name);
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            m_utility.GetCommandLineArgs();
            ProductTitle = m_utility.GetInstallConfigInfo();
            // Re-announced only after GetCommandLineArgs runs, because its getter reads
            // App.m_commandLineArgs; Start later uses the same value to pick the device.
            NotifyOfPropertyChange(() => PrinterFriendlyName);

            if (m_views == null) return;

            // Select the view for overlay
            var overlayViews = m_views.Where(a => a.GetType().Equals(typeof(DialogViewModel)));
            // Only the first DialogViewModel export becomes the overlay, and it is kept out of
            // Items so it is not activated with the page screens.
            OverlayView = overlayViews.FirstOrDefault();
            NotifyOfPropertyChange<IScreen>(() => OverlayView);

            // Add the rest of the views
            Items.AddRange(m_views.Where(a => !a.GetType().Equals(typeof(DialogViewModel))));
            if (Items == null) return;

            if (Items.Count() > 0)
            {
                ActivateViews();
            }

            // Start runs last, after the screens have been activated, so the device lookup and its
            // published DeviceSettingsMessage follow view setup.
            Start();
        }

        /// <summary>
        /// Activates every item directly rather than through the conductor's ActivateItem, so all
        /// screens are active together, then exposes the first as FirstView.
        /// </summary>
        private void ActivateViews()
        {
            foreach (IScreen item in Items)
            {
                Screen.Log.Info("{0} ---> Views: {1}", DisplayName, item);
                item.Activate();
            }

            FirstView = Items.FirstOrDefault();
            NotifyOfPropertyChange<IScreen>(() => FirstView);
        }

        /// <summary>
        /// Returns the dialog and password state to initial values: overlay hidden, no error,
        /// password treated as valid, IsUserExiting off, inputs and the shadow passphrase cleared.
        /// It does not touch m_passwordAttempts or ShowMaxPasswordAttemptsReached, and it blocks
        /// the calling thread for two seconds.
        /// </summary>
        private void Reset()
        {
            ShowDeviceCommunicationError = false;
            ShowDialogView = false;
            ShowPasswordRequired = false;
            IsUserExiting = false;
            IsPasswordValid = true;

            NotifyOfPropertyChange<bool>(() => IsPasswordValid);

            UserPassword = string.Empty;
            UserPassphrase = string.Empty;
            if (m_shadowDevice != null) m_shadowDevice.UserPassphrase = string.Empty;
            System.Threading.Thread.Sleep(2000);
        }

        /// <summary>
        /// Maps an error code to overlay flags and always ends by showing the overlay; "401" drives
        /// the password flow, while any other string such as "Unknown", "DiscoveryTree", "Error" or
        /// an exception message shows the communication error.
        /// </summary>
        private void HandleErrors(string errorCode)
        {
            switch (errorCode)
            {
                case "401":
                    // Trace: the first 401 (attempts 0) prompts without an error, attempts 1 to 4
                    // mark the password invalid, and the sixth 401 finds attempts at 5 and ends
                    // the session.
                    if (m_passwordAttempts < 5)
                    {
                        //first run on password input
                        if (m_passwordAttempts == 0)
                        {
                            IsPasswordValid = true;
                            NotifyOfPropertyChange<bool>(() => IsPasswordValid);
                            Screen.Log.Info("Password required");
                        }
                        else //invalid password handling
                        {
                            IsPasswordValid = false;
                            NotifyOfPropertyChange<bool>(() => IsPasswordValid);
                            Screen.Log.Info("Password entered was invalid.");
                        }

                        m_passwordAttempts++;
                    }
                    else
                    {
                        //too many invalid passwords, display message and exit.
                        Reset();
                        // Reset has just cleared the prompt flags, but ShowPasswordRequired is set
                        // true again below, so the limit message stays in the password dialog and
                        // IsUserExiting makes dismissing it close the app.
                        ShowMaxPasswordAttemptsReached = true;
                        IsUserExiting = true;
                        Screen.Log.Info("Password attempts limit exceeded. Application must be restarted.");
                    }
                    ShowPasswordRequired = true;
                    break;

                default:
                    ShowDeviceCommunicationError = true;
                    break;
            }

            ShowDialogView = true;
        }

        public FlowDirection TextFlowDirection { get; set; }
        public IScreen FirstView { get; set; }
        public IScreen OverlayView { get; set; }
        public bool IsUserExiting { get; set; } // used to re-purpose 'X' button as Exit button and to notify ViewModel when Next clicked

        public bool ShowDialogView
        {
            get { return m_showDialogView; }
            set
            {
                m_showDialogView = value;
                NotifyOfPropertyChange(() => ShowDialogView);
            }
        }

        public bool ShowDeviceCommunicationError
        {
            get { return m_showDeviceCommunicationError; }
            set
            {
                m_showDeviceCommunicationError = value;
                NotifyOfPropertyChange(() => ShowDeviceCommunicationError);
            }
        }

        public bool IsBusy
        {
            get { return m_isBusy; }
            set
            {
                m_isBusy = value;
                NotifyOfPropertyChange(() => IsBusy);
            }
        }

        public bool IsNextEnabled
        {
            get { return m_isNextEnabled; }
            set 
            { 
                m_isNextEnabled = value;
                NotifyOfPropertyChange(() => IsNextEnabled);
            }
        }

        public string ProductTitle
        {
            get { return m_productTitle; }
            set 
            { 
                m_productTitle = value;
                NotifyOfPropertyChange(() => ProductTitle);
            }
        }

        public string PrinterFriendlyName
        {
            get
            {
                // Returns empty rather than throwing when the argument was not supplied, and that
                // empty name is what Start then passes to GetDevice.
                if (!App.m_commandLineArgs.ContainsKey(m_printerFriendlyName)) return string.Empty;

                return App.m_commandLineArgs[m_printerFriendlyName];
            }
        }

        public bool ShowPasswordRequired
        {
            get { return m_showPasswordRequired; }
            set
            {
                m_showPasswordRequired = value;
                NotifyOfPropertyChange(() => ShowPasswordRequired);
            }
        }

        public bool ShowMaxPasswordAttemptsReached
        {
            get { return m_showMaxPasswordAttemptsReached; }
            set
            {
                m_showMaxPasswordAttemptsReached = value;
                NotifyOfPropertyChange(() => ShowMaxPasswordAttemptsReached);
            }
        }

        /// <summary>
        /// Plain auto-property, so each assignment in this class is followed by an explicit
        /// NotifyOfPropertyChange for bindings to update.
        /// </summary>
        public bool IsPasswordValid { get; set; }

        public bool IsDisplayCharactersChecked { get; set; }

        public string UserPassword
        {
            get { return m_passwordValue; }
            set
            {
                m_passwordValue = value;
                NotifyOfPropertyChange(() => UserPassword);
            }
        }

        public string UserPassphrase
        {
            get { return m_passphraseValue; }
            set
            {
                m_passphraseValue = value;
                NotifyOfPropertyChange(() => UserPassphrase);
            }
        }

        [SetBusy, Async]
        public void SendPassword()
        {
            try
            {
                // The dialog text box swaps spaces for U+00A0 no-break spaces, so they are turned
                // back into ordinary spaces before the password reaches the device; null stays
                // null.
                string textValue = UserPassword != null ? UserPassword.Replace('\u00A0', ' ') : null;
                m_device.DevicePassword = textValue;
                // ApplySettings catches its own exceptions and reports them through HandleErrors,
                // so the two lines after it still run when applying fails.
                ApplySettings();
                UserPassword = string.Empty;
                IsUserExiting = true;
            }          
            catch (Exception e)
            {
                // Failures from setting DevicePassword land here; the password is then marked
                // invalid on top of the communication error HandleErrors shows.
                UserPassword = string.Empty;
                Screen.Log.Info("Unable to determine if password is set.");
                Screen.Log.Error(e);

                HandleErrors("Unknown");
                IsPasswordValid = false;
                NotifyOfPropertyChange<bool>(() => IsPasswordValid);
            }
        }

        [SetBusy, Async]
        public void SendPassphrase()
        {
            try
            {
                // Same no-break-space conversion as SendPassword, applied to the passphrase before
                // it goes to the shadow device.
                string textValue = UserPassphrase != null ? UserPassphrase.Replace('\u00A0', ' ') : null;
                m_shadowDevice.UserPassphrase = textValue;
                // Invokes ApplySettings by name through FilterManager rather than calling it
                // directly, so the call passes through the action filters declared by its SetBusy
                // and Async attributes.
                FilterManager.ExecuteAction(this, "ApplySettings");
                UserPassphrase = string.Empty;
                IsUserExiting = true;
            }
            catch (Exception e)
            {
                UserPassphrase = string.Empty;
                Screen.Log.Info("Unable to determine if passphrase is set.");
                Screen.Log.Error(e);

                HandleErrors("Unknown");
            }
        }		

        [SetBusy, Async]
        public void DisplayPasswordCharacters(bool isShowTextChecked)
        {
            if (isShowTextChecked)
            {
                IsDisplayCharactersChecked = true;
                NotifyOfPropertyChange<bool>(() => IsDisplayCharactersChecked);

            }
            else
            {
                IsDisplayCharactersChecked = false;
                NotifyOfPropertyChange<bool>(() => IsDisplayCharactersChecked);
            }
            // Only the flag changes, so UserPassword is re-announced to make bindings re-read the
            // current text.
            NotifyOfPropertyChange<string>(() => UserPassword);
        }

        [SetBusy, Async]
        public void Start()
        {
            // Defaults to plain direct print and is upgraded to the passphrase variant only when
            // the device reports WPA passphrase support.
            DirectPrintSetting directPrintSetting = DirectPrintSetting.DirectPrint;
            // Clears any earlier dialog state before the lookup, which also holds this call for
            // two seconds.
            Reset();

            try
            {
                m_device = m_utility.GetDevice(PrinterFriendlyName);

                if (m_device != null)
                {
                    m_shadowDevice = m_utility.CreateShadowDevice(m_device);

                    // When the real device already has direct print on there is nothing to
                    // configure, so the app closes without publishing settings.
                    if (m_device.IsDirectPrintEnabled)
                    {
                        Screen.Log.Info("####### - Direct Print is already enabled so exiting.");
                        Execute.OnUIThread(() => ExitApplication());
                        return;
                    }

                    if (CheckForSecuritySupport())
                    {
                        Screen.Log.Info("WpaPassPhrase is supported on this device so enable passphrase security option.");
                        directPrintSetting = DirectPrintSetting.DirectPrintWithPassphrase;
                        m_shadowDevice.SupportsSecurity = true;
                    }

                    // Publish data to UserSettingsView
                    DeviceSettingsMessage deviceSettingsMessage = new DeviceSettingsMessage()
                    {
                        m_dsmHpDevice = m_shadowDevice,
                        m_dsmIsDirty = false,
                        m_dsmIsMessageForClient = true,
                        m_settingType = directPrintSetting,
                    };
                    // The m_dsmIsMessageForClient flag marks this as outbound; this class also
                    // receives it through its own subscription, and its Handle overload skips it
                    // by that flag.
                    m_eventAggregator.Publish(deviceSettingsMessage);
                }
                else
                {
                    // A missing device reaches the general catch below, whose message "Null
                    // device" falls to the default case of HandleErrors and shows the
                    // communication error.
                    throw new Exception("Null device");
                }
            }
            #region Exceptions

            catch (HttpCommunicationException ex)
            {
                Screen.Log.Error(ex);
                Screen.Log.Info("HTTP Response code: {0} - {1}", ex.Response.ResponseCode, ex.Response.ResponseCodeMessage);
                // A "401" response code here starts the password prompt; any other code shows the
                // communication error.
                HandleErrors(ex.Response.ResponseCode);
            }

            catch (Exception exception)
            {
                Screen.Log.Info("Unknown Exception");
                Screen.Log.Error(exception);
                HandleErrors(exception.Message);
            }

            #endregion
        }

        [Async, SetBusy]
        public void ExitOrApplySettings(string action)
        {
            // "Exit" closes at once and "Next" publishes TransitionForward on the shared state
            // message; any other action string does nothing.
            if (action.Equals("Exit"))
            {
                IsUserExiting = true;
                Execute.OnUIThread(() => ExitApplication());
            }

            if (action.Equals("Next"))
            {
                m_shellStateMessage.CurrentState = State.TransitionForward;
                m_eventAggregator.Publish(m_shellStateMessage);
            }
        }

        public void MinimizeButton()
        {
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
        }

        [SetBusy, Async]
        public void ApplySettings()
        {
            // The overlay and busy flag are raised before applying, so the dialog is up while the
            // settings are copied.
            ShowDialogView = true;
            IsBusy = true;

            try
            {
                // Copies the user's choices from the shadow device to the real device; only when
                // that returns without throwing does the app shut down, dispatched to the UI
                // thread where Application.Shutdown must run.
                m_utility.ApplySettingsFromShadowDeviceToRealDevice(m_shadowDevice);
                Execute.OnUIThread(() => ExitApplication());
            }

            #region Exceptions

            catch (DiscoveryTreeException exception)
            {
                Screen.Log.Error(exception);
                HandleErrors("DiscoveryTree");
            }

            catch (HttpCommunicationException exception)
            {
                Screen.Log.Error(exception);
                Screen.Log.Info("HTTP Response code: {0} - {1}", exception.Response.ResponseCode, exception.Response.ResponseCodeMessage);
                HandleErrors(exception.Response.ResponseCode);
            }

            catch (Exception exception)
            {
                Screen.Log.Info("Unknown Exception");
                Screen.Log.Error(exception);
                HandleErrors("Unknown");
            }

            #endregion
        }

        public void ExitWithoutChanges()
        {
            // Closes the overlay first; the app quits only when the session is finished
            // (IsUserExiting) or the device could not be reached, otherwise Reset returns the
            // shell to its initial dialog state.
            OverlayView.Deactivate(true);

            if (IsUserExiting || ShowDeviceCommunicationError)
            {
                ExitApplication();
            }

            Reset();
        }

        public void ExitApplication()
        {
            Application.Current.Shutdown();
        }

        public void GoToWebSite(string uri)
        {
            Screen.Log.Info(string.Format("{0} ---> GoToWebSite", DisplayName));

            // Reachability is checked before launching; each failure is only logged and nothing is
            // shown to the user.
            if (!m_webLauncher.CanConnectToSite(uri))
            {
                Screen.Log.Info(string.Format("{0} ---> ConnectToWebSite failed.", DisplayName));
                return;
            }

            if (!m_webLauncher.LaunchSite(uri))
            {
                Screen.Log.Info(string.Format("{0} ---> GoToWebSite failed.", DisplayName));
            }
        }

        public void Handle(ViewStateMessage message)
        {
            // Information about current state of views gets logged here.
            Screen.Log.Info("{0} ---> View CurrentState: {1}", DisplayName, message.CurrentState);
            // Any view state first clears the busy flag, and only State.Busy sets it again.
            IsBusy = false;

            switch (message.CurrentState)
            {
                case State.TransitionForward:
                    {
                        // Copies the screen's passphrase and direct-print choice onto the shadow
                        // device; enabling sends the passphrase and applies the settings, while
                        // declining exits with the real device unchanged.
                        UserPassphrase = message.Passphrase;
                        m_shadowDevice.IsDirectPrintEnabled = message.IsDirectPrintEnabled;
                        if(m_shadowDevice.IsDirectPrintEnabled)
                        {
                            SendPassphrase();                           
                        }
                        else
                        {
                            Screen.Log.Info("##### - Direct Print should stay disabled, so we're just exiting.");
                            ExitApplication();
                        }
                        break;
                    }

                case State.Busy:
                    IsBusy = true;
                    break;

                case State.Error:
                    HandleErrors("Error");
                    break;

                case State.TransitionBack:
                    break;

                case State.Setup:
                    break;

                case State.Resume:
                    break;
            }

            // Whatever state arrived, the shell answers with Resume and IsDisabled false on the
            // shared message, so listeners see it as resumed and not disabled.
            m_shellStateMessage.CurrentState = State.Resume;
            m_shellStateMessage.IsDisabled = false;
            m_eventAggregator.Publish(m_shellStateMessage);
        }

        public void Handle(ActivityMessage message)
        {
            // Busy only while the activity runs; ConnectToWebsite is the only activity acted on,
            // and any other activity just toggles the flag.
            IsBusy = true;

            switch (message.CurrentActivity)
            {
                case Activity.ConnectToWebsite:
                    GoToWebSite(message.ActivityData);
                    break;
            }

            IsBusy = false;
        }

        public void Handle(DeviceSettingsMessage message)
        {
            // Messages flagged for the client are the ones Start publishes, echoed back through
            // this class's own subscription; only unflagged messages update IsNextEnabled.
            if (message.m_dsmIsMessageForClient) 
                return; // This messages went to client so we ignore it

            IsNextEnabled = message.m_dsmIsNextEnabled;
        }
     
        #region Localization

        public bool LocalizationTestMode { get; set; }
                
        public void TestLocMode()
        {
            // Flips the flag on each call and notifies explicitly, since the auto-property raises
            // no change event.
            LocalizationTestMode = !LocalizationTestMode;
            NotifyOfPropertyChange(() => LocalizationTestMode);
        }

        public string[] AvailableLocaleNames
        {
            get { return m_localeMapping.Items.Select(m => m.Name).ToArray(); }
        }

        public LocaleMapping.MappingItem[] AvailableLocales
        {
            get 
            {
                // Keeps the first mapping item on top and sorts the rest by Name, e.g. [System,
                // German, Arabic] becomes [System, Arabic, German]; Union also drops any duplicate
                // items.
                IEnumerable<LocaleMapping.MappingItem> first = m_localeMapping.Items.Take(1); // System item
                IEnumerable<LocaleMapping.MappingItem> last = m_localeMapping.Items.Skip(1); // The rest
                last = last.OrderBy(m => m.Name);
                
                return first.Union(last).ToArray(); 
            }
        }

        public LocaleMapping.MappingItem SelectedLocale
        {
            get { return m_selectedLocale; }

            set
            {
                m_selectedLocale = value;
                // The locale switches as soon as a value is assigned, while SwitchToSelectedLocale
                // repeats the change for the stored item without raising a property change.
                ResourceManagerService.ChangeLocale(m_selectedLocale.Ietf);
                Screen.Log.Info("{0} ---> Changed locale to = " + m_selectedLocale.Ietf, DisplayName);
                NotifyOfPropertyChange(() => SelectedLocale);
            }
        }

        public void SwitchToSelectedLocale()
        {
            ResourceManagerService.ChangeLocale(m_selectedLocale.Ietf);
            Screen.Log.Info("{0} ---> Changed locale to = " + m_selectedLocale.Ietf, DisplayName);
        }

        private bool CheckForSecuritySupport()
        {
            // Support is decided by the device's network configuration reporting WPA passphrase
            // support, which Start uses to offer the passphrase setting.
            NetworkConfiguration networkConfiguration = m_device.GetDeviceData<NetworkConfiguration>();
            return networkConfiguration.IsWpaPassPhraseSupported();
        }

        #endregion
    }
}
