/*
 * Configures a first-use setup screen from two registry checks, HasTiles and HasApps, on a new
 * CWinPRTRegistry each time, then acts on the user's choice. When the page loads, SetupContent
 * sets the reset link, the button caption and the title and body text, and sends an install
 * request over RPC when apps are present. Next opens a two-step restart confirmation when tiles
 * exist, and otherwise applies the multivariant and terminates the app; Skip always takes the
 * multivariant path. Each action is passed as the callback of HideAppBar. The shared completed
 * field collects the callbacks given to the message boxes' hide animations, and each callback
 * removes itself when it runs.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Info;

using Nokia.FUELib.L10n.Resx;
using Nokia.FUE.Controls;

using Nokia.SilentInstaller.RPCRuntime;
using Nokia.FUE.WinPRTRegistry;


namespace Nokia.FUE.Pages
{
    /// -------------------------------------------------------------------------
    ///
    /// SetupPage
    ///
    /// Representation of the setup page of Welcome-application which is 
    /// used to perform initial first use experience (FUE) actions.
    /// -------------------------------------------------------------------------
    public partial class SetupPage : BasePage
    {
        /// <summary>
        /// Combined delegate handed to HideMessageBox on either restart box; handlers are added
        /// just before a hide and each removes itself in its own body, so it is not passed along
        /// again with a later hide.
        /// </summary>
        private EventHandler completed;

        /// ---------------------------------------------------------------------
        /// Function:    SetupPage
        /// 
        /// Description: Constructor for SetupPage
        /// ---------------------------------------------------------------------
        public SetupPage()
        {
            // Must run first: it loads the XAML and assigns PageTitle, ContentTextOne and the
            // other control fields that the font scaling below uses.
            InitializeComponent();
            object value;
            // TryGetValue returns false when the device does not report the property, and then the
            // default font sizes are kept; when it is true, value is boxed and is cast to Size
            // below.
            bool valueExists = Microsoft.Phone.Info.DeviceExtendedProperties.TryGetValue("PhysicalScreenResolution", out value);
            if (valueExists == true)
            {
                // Only an exact 1080x1920 match shrinks the text; every other resolution keeps the
                // XAML sizes, and an 18 pt title, for example, becomes 14.4 pt here.
                if (((Size)value) == new Size(1080, 1920))
                {
                    PageTitle.FontSize *= 0.8;
                    ContentTextOne.FontSize *= 0.8;
                    ContentTextTwo.FontSize *= 0.8;
                    ResetLink.FontSize *= 0.8;
                }
            }
            // Setup is deferred to Loaded so the registry checks and text changes happen on a
            // fully built page.
            this.Loaded += new RoutedEventHandler(SetupPage_Loaded);
        }

        /// ---------------------------------------------------------------------
        /// Function:    SetupPage_Loaded
        /// 
        /// Description: Eventhandler for OnLoaded-event of a Page
        /// ---------------------------------------------------------------------
        private void SetupPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Execute first FUE Mode checks only after first page is fully loaded
            LayoutRoot.Visibility = Visibility.Visible;
            // No callback is passed, so the app bar is shown with nothing to run afterwards; the
            // content is then filled from the registry state.
            ShowAppBar(null);
            SetupContent();
        }

        /// ---------------------------------------------------------------------
        /// Function:    OnBackKeyPress
        /// 
        /// Description: Eventhandler for the press of physical back key
        ///
        /// Notes      : Don't remove this even when empty since it is needed 
        ///              to prevent app from Closing when Back is pressed
        /// ---------------------------------------------------------------------
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // The base handler runs first; cancelling afterwards means the back key never leaves
            // this page, whatever the base did.
            base.OnBackKeyPress(e);
            // Without this the back key would close the app during setup.
            e.Cancel = true;
        }

        /// ---------------------------------------------------------------------
        /// Function:    SetupPageNext_Click
        /// 
        /// Description: Eventhandler for AppBar's next button
        /// ---------------------------------------------------------------------
        private void SetupPageNext_Click(object sender, RoutedEventArgs e)
        {
            // The logger instance can be null, so every log call on this page is guarded in the
            // same way.
            if (CFueEtwLogging.Instance() != null)
                CFueEtwLogging.Instance().FueInfo("SetupPage.SetupPageNext_Click()");

            // The registry object is created fresh, so the branch follows the tile state at the
            // moment of the tap, not at load time.
            CWinPRTRegistry winPRTRegistry = new CWinPRTRegistry();
            // Tiles present means the restart path with its two confirmations; otherwise the
            // multivariant is applied directly.
            if (winPRTRegistry.HasTiles())
            {
                EventHandler handler = (s, a) =>
                {
                    // Any exception from InitiateReset is caught and only logged, so the page
                    // stays open with the app bar hidden.
                    try
                    {
                        if (CFueEtwLogging.Instance() != null)
                        {
                            CFueEtwLogging.Instance().FueInfo("SetupPage.SetupPageNext_Click(): InitiateReset()");
                        }
                        this.InitiateReset();
                        if (CFueEtwLogging.Instance() != null)
                        {
                            CFueEtwLogging.Instance().FueInfo("SetupPage.SetupPageNext_Click(): InitiateReset() done!");
                        }
                    }
                    catch
                    {
                        if (CFueEtwLogging.Instance() != null)
                        {
                            CFueEtwLogging.Instance().FueInfo("SetupPage.SetupPageNext_Click(): failed to InitiateReset()");
                        }
                    }
                };
                // The reset work runs as the HideAppBar callback rather than inline.
                HideAppBar(handler);
            }
            else
            {
                // Path taken when there are no tiles, whether or not apps are present.
                EventHandler handler = (s, a) =>
                {
                    // A failure in SetupMultivariant is only logged; the app then stays open
                    // instead of terminating.
                    try
                    {
                        if (CFueEtwLogging.Instance() != null)
                        {
                            CFueEtwLogging.Instance().FueInfo("SetupPage.SetupPageNext_Click(): SetupMultivariant()");
                        }
                        this.SetupMultivariant();
                    }
                    catch
                    {
                        if (CFueEtwLogging.Instance() != null)
                        {
                            CFueEtwLogging.Instance().FueInfo("SetupPage.SetupPageNext_Click(): failed to SetupMultivariant()");
                        }
                    }
                };
                HideAppBar(handler);
            }
        }

        /// ---------------------------------------------------------------------
        /// Function:    SetupPageSkip_Tap
        /// 
        /// Description: Eventhandler for SkipUpdate
        /// ---------------------------------------------------------------------
        private void SetupPageSkip_Tap(object sender, RoutedEventArgs e)
        {
            if (CFueEtwLogging.Instance() != null)
                CFueEtwLogging.Instance().FueInfo("SetupPage.SetupPageSkip_Click()");

            // Skip ignores the registry state and always goes to the multivariant path, so it
            // never offers the reset.
            HideAppBar((s, a) =>
            {
                try
                {
                    if (CFueEtwLogging.Instance() != null)
                    {
                        CFueEtwLogging.Instance().FueInfo("SetupPage.SetupPageSkip_Click(): SetupMultivariant()");
                    }
                    this.SetupMultivariant();
                }
                catch
                {
                    if (CFueEtwLogging.Instance() != null)
                    {
                        CFueEtwLogging.Instance().FueInfo("SetupPage.SetupPageSkip_Click(): failed to SetupMultivariant()");
                    }
                }
            });
        }

        /// ---------------------------------------------------------------------
        /// Function:    SetupContent
        /// 
        /// Description: Setup SetupPage content
        /// ---------------------------------------------------------------------
        private void SetupContent()
        {
            if (CFueEtwLogging.Instance() != null)
                CFueEtwLogging.Instance().FueInfo("SetupPage.SetupContent()");

            // All three steps query the registry on their own; none depends on another's result.
            SetupSkipResetLink();
            SetupButtons();
            SetupApps();
        }

        /// ---------------------------------------------------------------------
        /// Function:    SetupSkipResetLink
        /// 
        /// Description: Setup SetupPage skip and reset link
        /// ---------------------------------------------------------------------
        private void SetupSkipResetLink()
        {
            if (CFueEtwLogging.Instance() != null)
                CFueEtwLogging.Instance().FueInfo("SetupPage.SetupSkipResetLink()");

            CWinPRTRegistry winPRTRegistry = new CWinPRTRegistry();

            // The reset link appears only in the tiles case, the same condition under which Next
            // opens the restart confirmation.
            if (winPRTRegistry.HasTiles())
            {
                ResetLink.Visibility = Visibility.Visible;
            }
            else
            {
                ResetLink.Visibility = Visibility.Collapsed;
            }
        }

        /// ---------------------------------------------------------------------
        /// Function:    SetupButtons
        /// 
        /// Description: Setup SetupPage buttons
        /// ---------------------------------------------------------------------
        private void SetupButtons()
        {
            if (CFueEtwLogging.Instance() != null)
                CFueEtwLogging.Instance().FueInfo("SetupPage.SetupButtons()");

            CWinPRTRegistry winPRTRegistry = new CWinPRTRegistry();

            // With tiles present, neither branch matches and NextButton keeps the caption from the
            // XAML; only its caption changes here, not its visibility.
            if (!winPRTRegistry.HasTiles()
                && winPRTRegistry.HasApps())
            {
                if (CFueEtwLogging.Instance() != null)
                {
                    CFueEtwLogging.Instance().FueInfo("SetupPage.SetupButtons(): Hide Next button!");
                }

                // Apps are waiting but there are no tiles: the caption becomes the continue text.
                NextButton.Content = AppResources.NwwpFUEContinueButtonText;
            }
            else if (!winPRTRegistry.HasTiles()
                && !winPRTRegistry.HasApps())
            {
                if (CFueEtwLogging.Instance() != null)
                {
                    CFueEtwLogging.Instance().FueInfo("SetupPage.SetupButtons(): Hide Next button!");
                }

                // Nothing is left to install: the caption becomes the OK text.
                NextButton.Content = AppResources.NwwpFUEOkButtonText;
            }
            
        }

        /// ---------------------------------------------------------------------
        /// Function:    SetupApps
        /// 
        /// Description: Setup apps and display titles correctly.
        /// ---------------------------------------------------------------------
        private void SetupApps()
        {
            if (CFueEtwLogging.Instance() != null)
                CFueEtwLogging.Instance().FueInfo("SetupPage.SetupApps()");

            // Code indicating the failed upgrade/failed download scenario or factory rest if apps and tiles are there to be deployed to the device.
            CWinPRTRegistry winPRTRegistry = new CWinPRTRegistry();
            // The three branches cover all four tile and app combinations, so exactly one title
            // and body pair is always set; with tiles present the apps flag is not consulted.
            if (winPRTRegistry.HasTiles())
            {
                PageTitle.Text = AppResources.NwwpFUEAppsToInstallDialogTitleText;
                ContentTextOne.Text = AppResources.NwwpFUEAppsToInstallDialogText;
            }
            // Code indicating no failure in previous attempt of Nokia Software Update client if only Apps are to be deployed.
            else if (!winPRTRegistry.HasTiles()
                && winPRTRegistry.HasApps())
            {
                PageTitle.Text = AppResources.NwwpFUEAppsToInstallDialogTitleText;
                ContentTextOne.Text = AppResources.NwwpFUEOperatorWantsToInstallDialogText;
            }
            // Code indicating the scenario if only multivariant is to be done.
            else if (!winPRTRegistry.HasTiles()
                && !winPRTRegistry.HasApps())
            {
                PageTitle.Text = AppResources.NwwpFUEUpdateSettingsDialogTitleText;
                ContentTextOne.Text = AppResources.NwwpFUEUpdateSettingsDialogText;
            }

            // Read and send app migration info over named pipe RPC
            if (winPRTRegistry.HasApps())
            {
                if (CFueEtwLogging.Instance() != null)
                {
                    CFueEtwLogging.Instance().FueInfo("SetupPage.SetupApps(): SilentInstallerRPCClientRuntimeComponent case");
                }
                // Here RPC call is initiated
                SilentInstallerRPCClientRuntimeComponent silentInstallerRPCClient = new SilentInstallerRPCClientRuntimeComponent();
                // The request is made on every page load while apps are present, independent of
                // which button the user later taps.
                var result = silentInstallerRPCClient.RequestBeginInstall();
            }
        }

        /// ---------------------------------------------------------------------
        /// Function:    InitiateReset
        /// 
        /// Description: First resets tiles if any available
        /// ---------------------------------------------------------------------
        private void InitiateReset()
        {
            if (CFueEtwLogging.Instance() != null)
                CFueEtwLogging.Instance().FueInfo("SetupPage: InitiateReset()");

            // The title and content are dimmed to 0.6 while the dialog is up; both cancel paths
            // restore them to 1.0.
            TitlePanel.Opacity = 0.6;
            ContentPanel.Opacity = 0.6;
            RestartMessageBox.Visibility = Visibility.Visible;
            // Opens the first of the two confirmations; its buttons lead to
            // RestartMessageBox_Button1Clicked and Button2Clicked.
            RestartMessageBox.ShowMessageBox(null);

        }


        /// ---------------------------------------------------------------------
        /// Function:    SetupMultivariant
        /// 
        /// Description: Initiates the required variants
        /// ---------------------------------------------------------------------
        private void SetupMultivariant()
        {
            if (CFueEtwLogging.Instance() != null)
                CFueEtwLogging.Instance().FueInfo("SetupPage: SetupMultivariant()");

            // The variant is applied before Terminate; if InitiateVariant throws, the caller's
            // catch logs it and the app does not terminate.
            Multivariant.InitiateVariant();

            // Ends the app once the variant is started, so nothing on the page runs after this.
            Application.Current.Terminate();
        }

        /// ---------------------------------------------------------------------
        /// Function:    RestartMessageBox_Button1Clicked
        /// 
        /// Description: RestartMessageBox_Button1Clicked event handler.
        /// ---------------------------------------------------------------------
        private void RestartMessageBox_Button1Clicked(object sender, EventArgs e)
        {
            if (CFueEtwLogging.Instance() != null)
                CFueEtwLogging.Instance().FueInfo("SetupPage.RestartMessageBox_Button1Clicked(): Reset messagebox OK, Initiate messagebox2");

            // ok-button pressed in 1'st messagebox, display the 2'nd messagebox
            RestartMessageBox.Visibility = Visibility.Collapsed;
            // The second confirmation is required before any reset happens; its buttons lead to
            // the RestartMessageBox2 handlers.
            RestartMessageBox2.Visibility = Visibility.Visible;
            RestartMessageBox2.ShowMessageBox(null);
        }

        /// ---------------------------------------------------------------------
        /// Function:    RestartMessageBox_Button2Clicked
        /// 
        /// Description: RestartMessageBox_Button2Clicked event handler.
        /// ---------------------------------------------------------------------
        private void RestartMessageBox_Button2Clicked(object sender, EventArgs e)
        {
            if (CFueEtwLogging.Instance() != null)
                CFueEtwLogging.Instance().FueInfo("SetupPage.RestartMessageBox_Button2Clicked(): Reset messagebox NOT OK, go back");

            // Cancel on the first box: the page is restored only after the hide animation
            // completes, in MessageBoxHideAnimationCompletedButton2.
            completed += new EventHandler(MessageBoxHideAnimationCompletedButton2);
            RestartMessageBox.HideMessageBox(completed);
        }

        /// ---------------------------------------------------------------------
        /// Function:    RestartMessageBox2_Button1Click
        /// 
        /// Description: RestartMessageBox2_Button1Click event handler.
        /// ---------------------------------------------------------------------
        private void RestartMessageBox2_Button1Click(object sender, EventArgs e)
        {
            if (CFueEtwLogging.Instance() != null)
                CFueEtwLogging.Instance().FueInfo("SetupPage.RestartMessageBox2_Button1Click(): Reset messagebox2 OK, Initiate reset");

            // The hide animation is started but not awaited: the box is collapsed and the reset
            // called immediately after.
            completed += new EventHandler(MessageBox2HideAnimationCompletedButton1);
            RestartMessageBox2.HideMessageBox(completed);
            RestartMessageBox2.Visibility = Visibility.Collapsed;

            // A return of 0 counts as success and leaves the app running with the panels hidden by
            // the completion callback; any other value is logged and the app terminates.
            int returnValue = Multivariant.InitiateReset();
            if (returnValue != 0)
            {
                if (CFueEtwLogging.Instance() != null)
                    CFueEtwLogging.Instance().FueInfo("SetupPage.RestartMessageBox2_Button1Click(): Initiate reset failed");

                Application.Current.Terminate();
            }
        }

        /// ---------------------------------------------------------------------
        /// Function:    RestartMessageBox2_Button2Click
        /// 
        /// Description: RestartMessageBox2_Button2Click event handler.
        /// ---------------------------------------------------------------------
        private void RestartMessageBox2_Button2Click(object sender, EventArgs e)
        {
            if (CFueEtwLogging.Instance() != null)
                CFueEtwLogging.Instance().FueInfo("SetupPage.RestartMessageBox2_Button2Click(): Reset messagebox2 NOT OK, go back");

            // Cancel on the second box: this also returns to the page, and the restore is done in
            // MessageBox2HideAnimationCompletedButton2.
            completed += new EventHandler(MessageBox2HideAnimationCompletedButton2);
            RestartMessageBox2.HideMessageBox(completed);
        }

        /// ---------------------------------------------------------------------
        /// Function:    MessageBoxHideAnimationCompletedButton2
        /// 
        /// Description: Since 1'st messagebox's hide animation runs
        ///                asynchronously we need to handle the event here in order
        ///                to make sure the animation has completed
        /// ---------------------------------------------------------------------
        void MessageBoxHideAnimationCompletedButton2(object sender, EventArgs e)
        {
            // Runs when the first box's hide animation ends; the collapse is done here because
            // hiding is asynchronous.
            RestartMessageBox.Visibility = Visibility.Collapsed;
            // Removal matches on target and method, so a newly created delegate for the same
            // method takes out the one added earlier.
            completed -= new EventHandler(MessageBoxHideAnimationCompletedButton2);

            // Restores the full opacity dimmed in InitiateReset and brings the app bar back, so
            // Next and Skip can be used again.
            TitlePanel.Opacity = 1.0;
            ContentPanel.Opacity = 1.0;
            ShowAppBar(null);
        }

        /// ---------------------------------------------------------------------
        /// Function:    MessageBox2HideAnimationCompletedButton1
        /// 
        /// Description: Since 2'nd messagebox's HideMessageBox's 
        /// hide animation runs asynchronously we need to handle the 
        /// event here in order to make sure the animation has completed
        /// ---------------------------------------------------------------------
        void MessageBox2HideAnimationCompletedButton1(object sender, EventArgs e)
        {
            // Runs after the second box's hide once the reset was confirmed.
            RestartMessageBox.Visibility = Visibility.Collapsed;
            completed -= new EventHandler(MessageBox2HideAnimationCompletedButton1);

            // The title and content panels are collapsed, not just brought back to full opacity,
            // so the page stays blank after the reset has been started.
            TitlePanel.Visibility = Visibility.Collapsed;
            ContentPanel.Visibility = Visibility.Collapsed;
        }

        /// ---------------------------------------------------------------------
        /// Function:    MessageBox2HideAnimationCompletedButton2
        /// 
        /// Description: Since 2'nd messagebox's HideMessageBox's 
        /// hide animation runs asynchronously we need to handle the 
        /// event here in order to make sure the animation has completed
        /// ---------------------------------------------------------------------
        void MessageBox2HideAnimationCompletedButton2(object sender, EventArgs e)
        {
            // Cancel path of the second box: it mirrors the first box's cancel, returning the page
            // to its starting state.
            RestartMessageBox2.Visibility = Visibility.Collapsed;
            completed -= new EventHandler(MessageBox2HideAnimationCompletedButton2);

            // Full opacity and the app bar are back, so the user can try Next again, which asks
            // for both confirmations once more.
            TitlePanel.Opacity = 1.0;
            ContentPanel.Opacity = 1.0;
            ShowAppBar(null);
        }
    }
}
