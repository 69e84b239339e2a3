/*
 * Runs a voice activation settings page. It works out one MainPageState from the engine, Cortana,
 * training, language and audio-endpoint status, then redraws the page from that state. Navigation
 * and engine readiness come in through CheckServiceUpdate, which may poll the engine with a timer
 * or show a restart prompt, and then through CheckAppState, which picks the state. Each PageState
 * assignment calls PageStateUpdated, which resets the elements through ResetUIElements and then
 * shows the ones that state needs. Toggle, button, dialog and system events switch states
 * directly, and _showingDialog lets a dialog uncheck the toggle without running the turn-off work.
 */
namespace VoiceActivationUI
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;

    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Shell;

    using VoiceActivationRuntime;
    using VoiceActivationUI.Resources;
    using VoiceActivationUI.Utils;

    using Windows.Phone.Media.Devices;
    using Windows.Phone.System.Power;

    public partial class MainPage : PhoneApplicationPage
    {
        private bool _voiceActivationSetByUser;
        /// <summary>
        /// Set from ProcessServiceUpdates and cleared only once the engine is active and the prompt
        /// decision has been made. While it stays true, OnNavigatedTo skips CheckAppState and the
        /// progress timer calls CheckServiceUpdate again instead.
        /// </summary>
        private bool _rebootNeeded;
        /// <summary>
        /// True while one of this page's confirmation dialogs is open. LaunchToggleOff checks it so
        /// that unchecking the toggle from inside a dialog flow does not also log a turn-off or
        /// change the state.
        /// </summary>
        private bool _showingDialog;

        /// <summary>
        /// Backing field for PageState; write through the property so the page gets redrawn.
        /// </summary>
        private MainPageState _pageState;
        private ClearTrainingBtnState _btnState;

        /// <summary>
        /// Applies the display zoom, hooks up page, audio, power and toggle events, and loads
        /// settings before the first navigation arrives.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();
            var scale = ScreenSizeSupport.DisplayInformationEx.Default.AbsoluteScaleFactorBeforeNormalizing;
            // The zoom is changed only when the raw scale factor is above 1, so a scale of 1 or
            // below leaves the XAML zoom untouched.
            if (scale > 1D)
            {
                if (ZoomFactor != null)
                {
                    ZoomFactor.ZoomFactor = scale;
                }
            }
            Loaded += MainPageLoaded;
            // Endpoint and power-saving events are handled off the page's own events; their
            // handlers dispatch back to the UI thread before touching PageState.
            AudioRoutingManager.GetDefault().AudioEndpointChanged += AudioEndpointChanged_Handler;
            PowerManager.PowerSavingModeChanged += PowerSavingModeChanged_Handler;
            // Checked and Unchecked also fire when code sets IsChecked, such as in ResetUIElements
            // and the dialogs, so both handlers have early-return guards.
            LaunchToggle.Checked += LaunchToggleOn;
            LaunchToggle.Unchecked += LaunchToggleOff;

            _voiceActivationSetByUser = false;
            Settings.LoadSettings();
        }

        /// <summary>
        /// Setting this re-renders the whole page through PageStateUpdated, even when the value has
        /// not changed.
        /// </summary>
        public MainPageState PageState
        {
            get
            {
                return _pageState;
            }

            set
            {
                _pageState = value;
                PageStateUpdated();
            }
        }

        /// <summary>
        /// The setter only picks the button caption; ClearTrainingClicked reads the stored value to
        /// decide whether the button clears training or opens the training page.
        /// </summary>
        public ClearTrainingBtnState BtnState
        {
            get
            {
                return _btnState;
            }

            set
            {
                _btnState = value;
                if (_btnState == ClearTrainingBtnState.ClearTraining)
                {
                    ClearTrainingBtn.Content = AppResources.NLCortanaVoiceActivationClearTrainingButtonText;
                }
                else
                {
                    ClearTrainingBtn.Content = AppResources.NLCortanaVoiceActivationStartTrainingButtonText;
                }
            }
        }

        /// <summary>
        /// Registers the background tasks on each Loaded event of the page.
        /// </summary>
        private void MainPageLoaded(object sender, RoutedEventArgs e)
        {
            Utilities.RegisterOEMBackgroundTasks();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // The service check runs first, because it can set _rebootNeeded and start the
            // engine-wait timer that decides whether the state check runs now or later.
            CheckServiceUpdate();

            // When the service check left a restart pending while it waits for the engine, the
            // state check is left to the timer tick.
            if (!_rebootNeeded)
            {
                CheckAppState();
            }

            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// Shows the busy bar and polls the engine every 500 ms until it reports active. Then it
        /// hides the bar and resumes whichever check was deferred.
        /// </summary>
        private void ShowProgressBar()
        {
            // A visible bar means a poll is already running, so a second call starts no second
            // timer.
            if (EngineBusyBar.Visibility == Visibility.Visible)
            {
                return;
            }

            EngineBusyBar.Visibility = Visibility.Visible;
            var dt = new System.Windows.Threading.DispatcherTimer();
            dt.Interval = TimeSpan.FromMilliseconds(500);
            // The timer has no limit on retries and stops only on the first tick that sees
            // IsEngineActive true.
            dt.Tick += (s, e) =>
                {
                    if (ModelController.Instance.IsEngineActive == true)
                    {
                        dt.Stop();
                        EngineBusyBar.Visibility = Visibility.Collapsed;
                        // A pending restart sends control back into CheckServiceUpdate, which now
                        // gets past the engine check and can show the restart prompt.
                        if (_rebootNeeded)
                        {
                            CheckServiceUpdate();
                        }
                        else
                        {
                            CheckAppState();
                        }
                    }
                };
            dt.Start();
        }

        /// <summary>
        /// Starts from the reset layout and then shows only the elements for the current state.
        /// States without a case keep the reset layout.
        /// </summary>
        private void PageStateUpdated()
        {
            ResetUIElements();

            switch (PageState)
            {
                case MainPageState.VANotSupportedLangAvailable:
                case MainPageState.VANotSupportedLangNotAvailable:
                case MainPageState.VANotSupported:
                    ShowVANotSupportedScreen();
                    break;

                case MainPageState.VoiceModelNotExistedCortanaOff:
                    this.SetCortanaStackPanelVisible();
                    break;

                case MainPageState.VoiceModelExistedCortanaOffHeyCortanaOff:
                    LearnMore.Visibility = Visibility.Visible;
                    this.SetLaunchToggleVisible();
                    this.SetCortanaStackPanelVisible();
                    break;

                case MainPageState.VoiceModelNotExistedCortanaOnHeyCortanaOff:
                case MainPageState.VoiceModelExistedCortanaOnHeyCortanaOff:
                    LearnMore.Visibility = Visibility.Visible;
                    this.SetLaunchToggleVisible();
                    break;

                // Only this state offers clearing existing training, so it is the one case that
                // puts the button into ClearTraining mode.
                case MainPageState.VoiceModelExistedCortanaOnHeyCortanaOn:
                    LearnMore.Visibility = Visibility.Visible;
                    this.SetLaunchToggleVisible();
                    CortanaOnlyYou.Visibility = Visibility.Visible;
                    ClearTrainingBtn.Visibility = Visibility.Visible;
                    this.BtnState = ClearTrainingBtnState.ClearTraining;
                    break;

                // With no model and the default endpoint, the button is shown as Start Training
                // and enabled.
                case MainPageState.VoiceModelNotExistedCortanaOnAudioAccesoriesNotConnected:
                    LearnMore.Visibility = Visibility.Visible;
                    this.SetLaunchToggleVisible();
                    this.BtnState = ClearTrainingBtnState.StartTraining;
                    CortanaAnyoneToTrain.Visibility = Visibility.Visible;
                    ClearTrainingBtn.Visibility = Visibility.Visible;
                    ClearTrainingBtn.IsEnabled = true;
                    break;

                // The connected variant shows the same content but disables the button and shows
                // DisconnectAudio. ResetUIElements moves DisconnectAudio back to row 0 with a zero
                // margin.
                case MainPageState.VoiceModelNotExistedCortanaOnAudioAccesoriesConnected:
                    LearnMore.Visibility = Visibility.Visible;
                    this.SetLaunchToggleVisible();
                    this.BtnState = ClearTrainingBtnState.StartTraining;
                    CortanaAnyoneToTrain.Visibility = Visibility.Visible;
                    DisconnectAudio.Visibility = Visibility.Visible;
                    DisconnectAudio.SetValue(Grid.RowProperty, 1);
                    DisconnectAudio.Margin = new Thickness(0, 30, 0, 0); 
                    ClearTrainingBtn.Visibility = Visibility.Visible;
                    ClearTrainingBtn.IsEnabled = false;
                    break;

                // All four first-use states share ShowFtuScreen, which shows the button panel and
                // then splits on language and accessory status.
                case MainPageState.FTUAccesoriesNotConnected:
                case MainPageState.FTUAccesoriesConnected:
                case MainPageState.FTULangAccesoriesNotConnected:
                case MainPageState.FTULangAccesoriesConnected:
                    ShowFtuScreen();
                    break;
            }
        }

        /// <summary>
        /// Replaces the header and description text for the three unsupported states. Other
        /// elements stay as ResetUIElements left them.
        /// </summary>
        private void ShowVANotSupportedScreen()
        {
            this.AppHeader.Text = AppResources.NLCortanaVoiceActivationHeaderVAText;
            switch (this.PageState)
            {
                case MainPageState.VANotSupportedLangAvailable:
                    this.PageDescrp.Text = string.Format(AppResources.NLCortanaVoiceActivationNoSupportText, string.Empty, string.Empty, AppResources.NLCortanaVoiceActivationVar2Text);
                    break;

                case MainPageState.VANotSupportedLangNotAvailable:
                    this.PageDescrp.Text = AppResources.NLCortanaVoiceActivationNoSupportVAText;
                    break;

                case MainPageState.VANotSupported:
                    this.PageDescrp.Text = AppResources.NLCortanaVoiceActivationNoSupportDeviceText;
                    break;
            }
        }

        /// <summary>
        /// In each connected variant TrainingBtn is disabled and DisconnectAudio is shown. In each
        /// not-connected variant the button is enabled. The Lang variants put the speech language's
        /// localized name into the description.
        /// </summary>
        private void ShowFtuScreen()
        {
            SetFTUGeneralElements();
            switch (PageState)
            {
                // Example: first use with the default endpoint not active gives this case, so
                // training stays disabled until CheckAudioEndPoint moves the state to
                // FTUAccesoriesNotConnected.
                case MainPageState.FTUAccesoriesConnected:
                    DisconnectAudio.Visibility = Visibility.Visible;
                    LPTDescrp.Text = string.Format(AppResources.NLCortanaVoiceActivationLPTDescrText, string.Empty, AppResources.NLCortanaVoiceActivationVar1Text);
                    LPTDescrp.Visibility = Visibility.Visible;
                    TrainingBtn.IsEnabled = false;
                    break;

                case MainPageState.FTUAccesoriesNotConnected:
                    LPTDescrp.Text = string.Format(AppResources.NLCortanaVoiceActivationLPTDescrText, string.Empty, AppResources.NLCortanaVoiceActivationVar1Text);
                    LPTDescrp.Visibility = Visibility.Visible;
                    LPTDescrp.Visibility = Visibility.Visible;
                    TrainingBtn.IsEnabled = true;
                    break;

                case MainPageState.FTULangAccesoriesConnected:
                    PageDescrp.Text = string.Format(AppResources.NLCortanaVoiceActivationLangChangeText, string.Empty, AppResources.NLCortanaVoiceActivationVar1Text, string.Empty, ModelController.GetLocalizedLocaleName(ModelController.Instance.SpeechLanguage));
                    DisconnectAudio.Visibility = Visibility.Visible;
                    TrainingBtn.IsEnabled = false;
                    break;

                case MainPageState.FTULangAccesoriesNotConnected:
                    PageDescrp.Text = string.Format(AppResources.NLCortanaVoiceActivationLangChangeText, string.Empty, AppResources.NLCortanaVoiceActivationVar1Text, string.Empty, ModelController.GetLocalizedLocaleName(ModelController.Instance.SpeechLanguage));
                    TrainingBtn.IsEnabled = true;
                    break;
            }
        }

        /// <summary>
        /// Shows the toggle and pulls SecondGrid up, using a top margin of -6 instead of the 6 set
        /// by ResetUIElements.
        /// </summary>
        private void SetLaunchToggleVisible()
        {
            LaunchToggle.Visibility = Visibility.Visible;
            SecondGrid.Margin = new Thickness(12, -6, 12, 0);
        }

        private void SetFTUGeneralElements()
        {
            BtnPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Puts every element that any state changes back to its default text, visibility, row and
        /// margin, so states never carry over layout from the previous one.
        /// </summary>
        private void ResetUIElements()
        {
            this.AppHeader.Text = AppResources.NLCortanaVoiceActivationHeaderText;

            this.PageDescrp.Text = string.Format(AppResources.NLCortanaVoiceActivationIntrotext, AppResources.NLCortanaVoiceActivationVar0Text, AppResources.NLCortanaVoiceActivationVar1Text);
            this.LPTDescrp.Visibility = Visibility.Collapsed;
            this.LearnMore.Visibility = Visibility.Collapsed;

            this.CortanaStackPanel.Visibility = Visibility.Collapsed;

            this.LaunchToggle.Visibility = Visibility.Collapsed;
            this.LaunchToggle.Header = string.Format(AppResources.NLCortanaVoiceActivationToggleLabelText, string.Empty, string.Empty, AppResources.NLCortanaVoiceActivationVar2Text);
            // Setting IsChecked here can raise LaunchToggleOn or LaunchToggleOff. LaunchToggleOn
            // returns at once when the model already reports active, so syncing the toggle to an
            // active model does not restart the turn-on flow.
            this.LaunchToggle.IsChecked = ModelController.Instance.IsActive;

            // Undoes the row 1, 30-margin placement used by the connected no-model state.
            this.DisconnectAudio.Visibility = Visibility.Collapsed;
            this.DisconnectAudio.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            this.DisconnectAudio.SetValue(Grid.RowProperty, 0);
            this.DisconnectAudio.Margin = new Thickness(0);

            this.CortanaOnlyYou.Visibility = Visibility.Collapsed;
            this.CortanaOnlyYou.Text = string.Format(AppResources.NLCortanaVoiceActivationStateDescText, AppResources.NLCortanaVoiceActivationVar0Text, AppResources.NLCortanaVoiceActivationVar1Text);

            this.CortanaAnyoneToTrain.Visibility = Visibility.Collapsed;
            this.CortanaAnyoneToTrain.Text = string.Format(AppResources.NLCortanaVoiceActivationStateNoneDescText, AppResources.NLCortanaVoiceActivationVar0Text, AppResources.NLCortanaVoiceActivationVar1Text);
            this.BtnPanel.Visibility = Visibility.Collapsed;
            
            this.ClearTrainingBtn.Visibility = Visibility.Collapsed;
            this.ClearTrainingBtn.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            this.SecondGrid.Margin = new Thickness(12, 6, 12, 0);
        }

        /// <summary>
        /// Shows the panel that points the user to Cortana settings, with its texts filled from the
        /// resources.
        /// </summary>
        private void SetCortanaStackPanelVisible()
        {
            CortanaStackPanel.Visibility = Visibility.Visible;
            TurnOnCortana.Text = string.Format(AppResources.NLCortanaVoiceActivationCortanaOFFText, string.Empty, AppResources.NLCortanaVoiceActivationVar1Text);
            CortanaSettings.Text = string.Format(AppResources.NLCortanaVoiceActivationCortanaSettingsLinkText, string.Empty, AppResources.NLCortanaVoiceActivationVar1Text);
        }

        /// <summary>
        /// Handles pending service updates and engine readiness before the state check. It may
        /// defer everything to the progress timer, and it may show the restart prompt.
        /// </summary>
        private void CheckServiceUpdate()
        {
            bool voiceActivationSupported = VoiceActivationUI.Utils.Utilities.IsVoiceActivationSupported();

            // Only the header is changed here; CheckAppState sets the full unsupported screen.
            if (!voiceActivationSupported)
            {
                AppHeader.Text = AppResources.NLCortanaVoiceActivationHeaderVAText;
            }

            try
            {
                // The updater runs only while no restart is already pending, so repeated calls
                // from the timer do not process updates twice.
                if (!_rebootNeeded)
                {
                    _rebootNeeded = MarketplaceUpdate.ServiceUpdater.ProcessServiceUpdates(null);
                }
            }
            catch (Exception e)
            {
                // A failure in the updater is only reported to analytics and leaves _rebootNeeded
                // unchanged.
                AppAnalytics.Instance.ReportEvent("Service update ex " + e.Message);
            }

            // When the engine is not active and voice activation is supported, this waits for the
            // engine and returns with _rebootNeeded still set, so the prompt comes later from the
            // timer. Unsupported devices skip the wait.
            if (!ModelController.Instance.IsEngineActive)
            {
                if (voiceActivationSupported)
                {
                    this.ShowProgressBar();
                    return;
                }
            }

            if (_rebootNeeded)
            {
                // The flag is cleared before the prompt so a later navigation does not re-enter
                // the wait path. On unsupported devices it is cleared with no prompt.
                _rebootNeeded = false;
                if (voiceActivationSupported)
                {
                    this.ShowRebootPrompt();
                }
            }
        }

        /// <summary>
        /// Maps the current support, model, Cortana, first-use, language and endpoint status to
        /// exactly one PageState. Assigning it redraws the page.
        /// </summary>
        private void CheckAppState()
        {
            bool voiceActivationSupported = VoiceActivationUI.Utils.Utilities.IsVoiceActivationSupported();

            // Unsupported devices choose between three states. An empty ModelLanguage gives
            // VANotSupported. Otherwise the UI culture name decides, and only en-US, zh-CN and
            // en-GB map to VANotSupportedLangAvailable.
            if (!voiceActivationSupported)
            {
                AppAnalytics.Instance.ReportEvent("Application started " + ModelController.Instance.SpeechLanguage + " not supported");
                var currentCulture = CultureInfo.CurrentUICulture.Name;
                if (ModelController.Instance.ModelLanguage == string.Empty)
                {
                    this.PageState = MainPageState.VANotSupported;
                }
                else
                {
                    if (currentCulture == "en-US" || currentCulture == "zh-CN" || currentCulture == "en-GB")
                    {
                        this.PageState = MainPageState.VANotSupportedLangAvailable;
                    }
                    else
                    {
                        this.PageState = MainPageState.VANotSupportedLangNotAvailable;
                    }
                }

                return;
            }

            AppAnalytics.Instance.ReportEvent("Application started " + ModelController.Instance.SpeechLanguage + " supported");
            // Without a user model, the order of checks is: Cortana off, then first use never done
            // in any language, then not done for the current language, and only then the enabled
            // flag and the endpoint.
            if (!ModelController.Instance.UserModelExists(0, 0))
            {
                if (!ModelController.Instance.IsCortanaActive)
                {
                    this.PageState = MainPageState.VoiceModelNotExistedCortanaOff;
                }
                else
                {
                    // Example: Cortana active, first use finished in some other language but not
                    // this one, and a non-default endpoint gives FTULangAccesoriesConnected.
                    if (!Settings.HasFtuBeenCompletedInSomeLanguage())
                    {
                        if (Utilities.IsDefaultAudioEndPoint())
                        {
                            this.PageState = MainPageState.FTUAccesoriesNotConnected;
                        }
                        else
                        {
                            this.PageState = MainPageState.FTUAccesoriesConnected;
                        }
                    }
                    else
                    {
                        if (!Settings.IsFtuCompleted())
                        {
                            if (Utilities.IsDefaultAudioEndPoint())
                            {
                                this.PageState = MainPageState.FTULangAccesoriesNotConnected;
                            }
                            else
                            {
                                this.PageState = MainPageState.FTULangAccesoriesConnected;
                            }
                        }
                        else
                        {
                            // After first use is complete, the model's active flag and then the
                            // endpoint pick among the three no-model states that have the toggle.
                            if (!ModelController.Instance.IsActive)
                            {
                                this.PageState = MainPageState.VoiceModelNotExistedCortanaOnHeyCortanaOff;
                            }
                            else
                            {
                                if (Utilities.IsDefaultAudioEndPoint())
                                {
                                    this.PageState = MainPageState.VoiceModelNotExistedCortanaOnAudioAccesoriesNotConnected;
                                }
                                else
                                {
                                    this.PageState = MainPageState.VoiceModelNotExistedCortanaOnAudioAccesoriesConnected;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // With a user model, the Cortana and model active flags choose the state. Of the
                // four combinations, only Cortana inactive with the model active reaches the
                // throw.
                if (!ModelController.Instance.IsCortanaActive && !ModelController.Instance.IsActive)
                {
                    this.PageState = MainPageState.VoiceModelExistedCortanaOffHeyCortanaOff;
                }
                else
                {
                    if (ModelController.Instance.IsCortanaActive && !ModelController.Instance.IsActive)
                    {
                        this.PageState = MainPageState.VoiceModelExistedCortanaOnHeyCortanaOff;
                    }
                    else
                    {
                        if (ModelController.Instance.IsCortanaActive && ModelController.Instance.IsActive)
                        {
                            this.PageState = MainPageState.VoiceModelExistedCortanaOnHeyCortanaOn;
                        }
                        else
                        {
                            throw new Exception();
                        }
                    }
                }
            }
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
        }

        /// <summary>
        /// Opens the listening page from the first-use training button.
        /// </summary>
        private void StartTrainingClicked(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Pages/ListeningPage.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Skipping first use shows the no-model toggle state and records first use as done, so the
        /// next CheckAppState gets past the first-use checks.
        /// </summary>
        private void SkipBtnClicked(object sender, RoutedEventArgs e)
        {
            PageState = MainPageState.VoiceModelNotExistedCortanaOnHeyCortanaOff;
            Settings.SetFtuModel(true);
        }

        /// <summary>
        /// Endpoint changes are applied only while Cortana is active; in other states the page
        /// ignores them.
        /// </summary>
        private void AudioEndpointChanged_Handler(AudioRoutingManager sender, object args)
        {
            if (ModelController.Instance.IsCortanaActive)
            {
                CheckAudioEndPoint();
            }
        }

        /// <summary>
        /// The event may come from outside the UI thread, so the state is rebuilt on the
        /// dispatcher, and only while the model reports enabled.
        /// </summary>
        private void PowerSavingModeChanged_Handler(object sender, object args)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() => { if (ModelController.Instance.IsEnabled) { CheckAppState(); } });
        }
        
        /// <summary>
        /// Swaps between the Connected and NotConnected variant of the three endpoint-dependent
        /// states. The endpoint is read before dispatching, and the switch runs on the UI thread
        /// against the state current at that moment.
        /// </summary>
        private void CheckAudioEndPoint()
        {
            if (Utilities.IsDefaultAudioEndPoint())
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        switch (PageState)
                        {
                            case MainPageState.FTUAccesoriesConnected:
                                PageState = MainPageState.FTUAccesoriesNotConnected;
                                break;
                            case MainPageState.FTULangAccesoriesConnected:
                                PageState = MainPageState.FTULangAccesoriesNotConnected;
                                break;
                            case MainPageState.VoiceModelNotExistedCortanaOnAudioAccesoriesConnected:
                                PageState = MainPageState.VoiceModelNotExistedCortanaOnAudioAccesoriesNotConnected;
                                break;
                            // Any other state does not depend on the endpoint and is left as is.
                            default:
                                break;
                        }
                    });
            }
            else
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    switch (PageState)
                    {
                        case MainPageState.FTUAccesoriesNotConnected:
                            PageState = MainPageState.FTUAccesoriesConnected;
                            break;
                        case MainPageState.FTULangAccesoriesNotConnected:
                            PageState = MainPageState.FTULangAccesoriesConnected;
                            break;
                        case MainPageState.VoiceModelNotExistedCortanaOnAudioAccesoriesNotConnected:
                            PageState = MainPageState.VoiceModelNotExistedCortanaOnAudioAccesoriesConnected;
                            break;
                        default:
                            break;
                    }
                });
            }
        }

        /// <summary>
        /// Shown when the toggle is turned on while Cortana is off. It unchecks the toggle and
        /// offers to open Cortana settings.
        /// </summary>
        private void ShowCortanaOffDialog()
        {
            _showingDialog = true;
            // _showingDialog is set before unchecking, so the Unchecked event reaches
            // LaunchToggleOff and it returns without logging or disabling anything.
            this.LaunchToggle.IsChecked = false;          
            var dialog = new CustomMessageBox();
            dialog.Caption = string.Format(AppResources.NLCortanaVoiceActivationCortanaOffDialogTitleText, string.Empty, AppResources.NLCortanaVoiceActivationVar1Text);
            dialog.Message = string.Format(AppResources.NLCortanaVoiceActivationCortanaOffDialogText, string.Empty, AppResources.NLCortanaVoiceActivationVar1Text, AppResources.NLCortanaVoiceActivationVar2Text);
            dialog.LeftButtonContent = AppResources.NLCortanaVoiceActivationSettingsButtonText;
            dialog.RightButtonContent = AppResources.NLCortanaVoiceActivationCancelButtonText;
            dialog.Dismissed += (s1, e1) =>
                {
                    switch (e1.Result)
                    {                        
                        case CustomMessageBoxResult.LeftButton:
                            ModelController.Instance.LaunchCortanaSetting();
                            break;
                        case CustomMessageBoxResult.RightButton:
                            break;
                    }

                    // Cleared for every outcome, including a dismissal with neither button, so
                    // later toggle changes are handled again.
                    _showingDialog = false;
                };
            dialog.Show();
        }

        /// <summary>
        /// Asks for confirmation when turning on while power saving is on. Yes enables the model
        /// and moves to the active state; any other result reverts the toggle and the state.
        /// </summary>
        private void ShowBatterySaverOnDialog()
        {
            _showingDialog = true;           
            var dialog = new CustomMessageBox();
            dialog.Caption = string.Format(AppResources.NLCortanaVoiceActivationTurnOnDialogTitleText, string.Empty, string.Empty, AppResources.NLCortanaVoiceActivationVar2Text);
            dialog.Message = string.Format(AppResources.NLCortanaVoiceActivationTurnOnDialogText, string.Empty, string.Empty, AppResources.NLCortanaVoiceActivationVar2Text);
            dialog.LeftButtonContent = AppResources.NLCortanaVoiceActivationYesButtonText;
            dialog.RightButtonContent = AppResources.NLCortanaVoiceActivationNoButtonText;
            dialog.Dismissed += (s1, e1) =>
                {
                    switch (e1.Result)
                    {
                        // Example: in VoiceModelNotExistedCortanaOnHeyCortanaOff with a
                        // non-default endpoint, Yes gives
                        // VoiceModelNotExistedCortanaOnAudioAccesoriesConnected; with the default
                        // endpoint it gives the NotConnected variant.
                        case CustomMessageBoxResult.LeftButton:
                            ModelController.Instance.IsEnabled = true;
                            switch (PageState)
                            {
                                case MainPageState.VoiceModelNotExistedCortanaOnHeyCortanaOff:
                                    if (!VoiceActivationUI.Utils.Utilities.IsDefaultAudioEndPoint())
                                    {
                                        PageState = MainPageState.VoiceModelNotExistedCortanaOnAudioAccesoriesConnected;
                                        break;
                                    }

                                    PageState = MainPageState.VoiceModelNotExistedCortanaOnAudioAccesoriesNotConnected;
                                    break;
                                case MainPageState.VoiceModelExistedCortanaOnHeyCortanaOff:
                                    PageState = MainPageState.VoiceModelExistedCortanaOnHeyCortanaOn;
                                    break;
                            }

                            break;
                        case CustomMessageBoxResult.RightButton:
                        // Dismissals without a button are treated like No. Unchecking while
                        // _showingDialog is still true keeps LaunchToggleOff from running its
                        // work, and the state falls back to the off state that matches whether a
                        // user model exists.
                        default:
                            this.LaunchToggle.IsChecked = false;
                            ModelController.Instance.IsEnabled = false;
                            PageState = ModelController.Instance.UserModelExists(0, 0) ? MainPageState.VoiceModelExistedCortanaOnHeyCortanaOff : MainPageState.VoiceModelNotExistedCortanaOnHeyCortanaOff;
                            break;
                    }

                    _showingDialog = false;
                };
            dialog.Show();
        }

        /// <summary>
        /// Turning the toggle on enables the model directly only when Cortana is active and power
        /// saving is off. Power saving routes through the confirmation dialog, and Cortana being
        /// off routes through the Cortana dialog.
        /// </summary>
        private void LaunchToggleOn(object sender, RoutedEventArgs e)
        {
            // Returns at once when the model is already active, which covers code setting
            // IsChecked to match the model in ResetUIElements.
            if (ModelController.Instance.IsActive)
            {
                return;
            }

            AppAnalytics.Instance.ReportEvent("Voice activation turned on " + ModelController.Instance.SpeechLanguage);

            if (ModelController.Instance.IsCortanaActive)
            {
                if (Utilities.IsPowerSavingOn())
                {
                    this.ShowBatterySaverOnDialog();
                }
                else
                {
                    ModelController.Instance.IsEnabled = true;
                    // Only the two toggle-off states move forward; in any other state the model is
                    // enabled but the page is not redrawn.
                    switch (PageState)
                    {
                        case MainPageState.VoiceModelExistedCortanaOnHeyCortanaOff:
                            PageState = MainPageState.VoiceModelExistedCortanaOnHeyCortanaOn; 
                            break;
                        case MainPageState.VoiceModelNotExistedCortanaOnHeyCortanaOff:
                            if (!VoiceActivationUI.Utils.Utilities.IsDefaultAudioEndPoint())
                            {
                                PageState = MainPageState.VoiceModelNotExistedCortanaOnAudioAccesoriesConnected;
                                break;
                            }

                            PageState = MainPageState.VoiceModelNotExistedCortanaOnAudioAccesoriesNotConnected;
                            break;
                    }
                }
            }
            else
            {
                this.ShowCortanaOffDialog();
            }
        }

        /// <summary>
        /// Disables the model and moves the two on-states back to their off counterparts. It
        /// returns without doing anything while a dialog is unchecking the toggle.
        /// </summary>
        private void LaunchToggleOff(object sender, RoutedEventArgs e)
        {
            if (_showingDialog)
            {
                return;
            }

            AppAnalytics.Instance.ReportEvent("Voice activation turned off " + ModelController.Instance.SpeechLanguage);
            ModelController.Instance.IsEnabled = false;
            // Both endpoint variants of the no-model on-state fall back to the same off state,
            // since the endpoint is checked again when the toggle is turned on.
            switch (PageState)
            {
                case MainPageState.VoiceModelExistedCortanaOnHeyCortanaOn:
                    PageState = MainPageState.VoiceModelExistedCortanaOnHeyCortanaOff;
                    break;
                case MainPageState.VoiceModelNotExistedCortanaOnAudioAccesoriesConnected:
                case MainPageState.VoiceModelNotExistedCortanaOnAudioAccesoriesNotConnected:
                    PageState = MainPageState.VoiceModelNotExistedCortanaOnHeyCortanaOff;
                    break;
            }
        }

        /// <summary>
        /// Opens Cortana settings from the link in the Cortana-off panel.
        /// </summary>
        private void CortanaSettingsClicked(object sender, EventArgs e)
        {
            ModelController.Instance.LaunchCortanaSetting();
        }

        /// <summary>
        /// Asks whether to restart after a service update. Restart calls BootDevice and opens the
        /// reboot page; any other result terminates the app. Exceptions while building or showing
        /// the dialog are caught and dropped.
        /// </summary>
        private void ShowRebootPrompt()
        {
            try
            {
                var dialog = new CustomMessageBox();
                dialog.Caption = AppResources.NLCortanaVoiceActivationRestartTitleText;
                dialog.Message = string.Format(AppResources.NLCortanaVoiceActivationRestartInfoText, string.Empty, string.Empty, AppResources.NLCortanaVoiceActivationVar2Text);
                dialog.LeftButtonContent = AppResources.NLCortanaVoiceActivationRestartButtonText;
                dialog.RightButtonContent = AppResources.NLCortanaVoiceActivationLaterButtonText;
                dialog.Dismissed += (s1, e1) =>
                    {
                        switch (e1.Result)
                        {                           
                            case CustomMessageBoxResult.LeftButton:
                                VoiceActivationRuntime.PRTUtilities.BootDevice();
                                NavigationService.Navigate(new Uri("/Pages/RebootPage.xaml", UriKind.Relative));
                                break;
                            case CustomMessageBoxResult.RightButton:
                            default:
                                Application.Current.Terminate();
                                break;
                        }
                    };
                dialog.Show();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens the learn-more page from the tap on the LearnMore element.
        /// </summary>
        private void LearnMoreClicked(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Pages/LearnMorePage.xaml", UriKind.Relative));
        }

        /// <summary>
        /// In ClearTraining mode this asks for confirmation before wiping training. In
        /// StartTraining mode it opens the listening page straight away.
        /// </summary>
        private void ClearTrainingClicked(object sender, RoutedEventArgs e)
        {
            if (BtnState == ClearTrainingBtnState.ClearTraining)
            {
                _showingDialog = true;              
                var dialog = new CustomMessageBox();
                dialog.Caption = AppResources.NLCortanaVoiceActivationClearDialogTitleText;
                dialog.Message = AppResources.NLCortanaVoiceActivationClearDialogText;
                dialog.LeftButtonContent = AppResources.NLCortanaVoiceActivationYesButtonText;
                dialog.RightButtonContent = AppResources.NLCortanaVoiceActivationNoButtonText;
                dialog.Dismissed += (s1, e1) =>
                {
                    switch (e1.Result)
                    {
                        case CustomMessageBoxResult.LeftButton:
                            // Removing the training deletes the user model, resets the session
                            // number to 1, deletes each stored recording, marks first use as not
                            // done and disables the model. The null check skips the deletion loop
                            // when no recordings list comes back.
                            VoiceActivationRuntime.ModelController.Instance.DeleteUserModel(0, 0);
                            Settings.SetSessionNumber(1);
                            var recordings = VoiceActivationRuntime.AudioController.Instance.GetRecordings();
                            if (recordings != null)
                            {
                                foreach (int r in recordings)
                                {
                                    VoiceActivationRuntime.AudioController.Instance.DeleteRecording(r);
                                }
                            }

                            Settings.SetFtuModel(false);
                            VoiceActivationRuntime.ModelController.Instance.IsEnabled = false;

                            // Re-evaluating after the wipe finds no user model and an incomplete
                            // first use, so with Cortana active the page lands in one of the
                            // first-use states.
                            CheckAppState();
                            break;
                        case CustomMessageBoxResult.RightButton:
                            break;
                    }

                    _showingDialog = false;
                };
                dialog.Show();
            }
            else
            {
                NavigationService.Navigate(new Uri("/Pages/ListeningPage.xaml", UriKind.Relative));
            }
        }
    }
}
