/*
 * Shows a one-button note page whose text and behavior depend on the navigation query string. A
 * "NoSim" key records in the registry that the SIM note was shown and displays the no-SIM text,
 * while a "Reboot" key displays restart text. The chosen mode is stored in _pageFunction and read
 * by the OK handler, which requests a reboot in Reboot mode and then closes the app after hiding
 * the app bar.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Windows.Controls;

namespace Nokia.FUE.Pages
{
    public partial class NotePage : BasePage
    {
        /// <summary>
        /// Stays Invalid unless OnNavigatedTo finds a known key, and in that state OK only closes
        /// the app.
        /// </summary>
        private PageFunction _pageFunction = PageFunction.Invalid;

        public NotePage()
        {
            InitializeComponent();

            object val;
            // If the property cannot be read, the default font sizes from the layout are kept.
            var readValue = Microsoft.Phone.Info.DeviceExtendedProperties.TryGetValue("PhysicalScreenResolution", out val);

            if (readValue)
            {
                // Only an exact 1080x1920 physical resolution scales the title and body text to 80
                // percent, so a size of 30 becomes 24.
                if ((Size)val == new Size(1080, 1920))  //#552 Fix : sizes are different for xaml and c# 
                {
                    PageTitle.FontSize *= 0.8;
                    ContentTextOne.FontSize *= 0.8;
                }
            }
            
            Loaded += NotePage_Loaded;
        }

        private void NotePage_Loaded(object sender, RoutedEventArgs e)
        {
            LayoutRoot.Visibility = Visibility.Visible;
            ShowAppBar(null);
        }
        
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // NoSim is checked first, so a query string that carries both keys gets the NoSim
            // mode; with neither key the layout's text is kept.
            if (NavigationContext.QueryString.ContainsKey("NoSim"))
            {
                // Registry errors are ignored so the note is still shown.
                try
                {
                    Nokia.FUE.WinPRTRegistry.CWinPRTRegistry objReg = new Nokia.FUE.WinPRTRegistry.CWinPRTRegistry();
                    objReg.SetSimNoteShown();
                }
                catch
                {
                }
                this._pageFunction = PageFunction.NoSim;
                PageTitle.Text = Nokia.FUELib.L10n.Resx.AppResources.NwwpFUENoSimCardDialogTitleText;
                ContentTextOne.Text = Nokia.FUELib.L10n.Resx.AppResources.NwwpFUEConfigurationNotPossibleText;
                OkButton.Content = Nokia.FUELib.L10n.Resx.AppResources.NwwpFUEOkButtonText;
            }
            else if (NavigationContext.QueryString.ContainsKey("Reboot"))
            {
                this._pageFunction = PageFunction.Reboot;
                PageTitle.Text = Nokia.FUELib.L10n.Resx.AppResources.NwwpFUEPhoneRebootRequiredDialogTitleText;
                ContentTextOne.Text = Nokia.FUELib.L10n.Resx.AppResources.NwwpFUERebootRequiredDialogText;

                OkButton.Content = Nokia.FUELib.L10n.Resx.AppResources.NwwpFUERestartNowButtonText;
            }
        }

        /// <summary>
        /// Handles Ok Click Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NotePageOk_Click(object sender, RoutedEventArgs e)
        {
            if (PageFunction.Reboot == this._pageFunction)
            {
                // Trigger Reboot
                try
                {
                    // A failed reboot request is swallowed and the app is still terminated below.
                    Nokia.FUE.WinPRTRegistry.Multivariant.InitiateReboot();
                }
                catch
                {
                }
            }
            // Termination is passed as the callback to HideAppBar rather than run directly.
            HideAppBar(new EventHandler((s, a) => Application.Current.Terminate()));
        }

        private enum PageFunction
        {
            Invalid = -1,
            NoSim = 0,
            Reboot = 1
        }
    }
}
