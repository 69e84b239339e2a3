/*
 * Lets a user pick which sync server configuration the app uses, and applies it. The constructor
 * reads the stored configuration through DebugSettingsManager and checks the matching radio
 * button. Each button's Checked handler records its key in buildType, the one piece of state the
 * methods share. On submit the key is saved first. The key "manual" then opens the Account page
 * with the key in its query string, while any other key has its 3G and Wi-Fi account URLs sent to
 * the sync service before the page returns to DebugPage.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using com.quavizo.MelvoBex;
using com.tortatra.basis;
using com.tortatra.service.phonebackupClient;
using com.tortatra.service.sync;
using System.Windows.Threading;

namespace TALLERIA.Sources.Pages
{
    public partial class DebugUrls : PhoneApplicationPage
    {
        private const string TAG = "DebugUrls - ";
        /// <summary>
        /// Client taken from App at construction; SetSyncUrls hands it to setSyncAccount.
        /// </summary>
        private IPhonebackupClient mClient;
 
        public DebugUrls()
        {
            InitializeComponent();
            // The as cast yields null when Application.Current is not an App, and reading
            // app.Client on the next line would then throw.
            App app = (Application.Current as App);
            mClient = app.Client;
            SetBuildType();
        }

        /// <summary>
        /// The back key always leads to DebugPage; the press is cancelled, so the normal back
        /// navigation does not run.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            e.Cancel = true;
            // BeginInvoke queues the navigation on the UI thread, so it runs after this handler
            // has returned.
            Dispatcher.BeginInvoke(() =>
            {
                NavigationService.Navigate(new Uri("/Sources/Pages/DebugPage.xaml", UriKind.Relative));
            }
            );
        }

        /// <summary>
        /// Current selection key. It stays "qa" when the stored value matches no case in
        /// SetBuildType and no button is checked afterwards.
        /// </summary>
        private string buildType = "qa";
        private void SetBuildType()
        {
            string _bt = DebugSettingsManager.getCurrSyncConfig();
            // Maps the stored key to its button: "preprod" checks RbPreProd, and an unrecognised
            // key checks none.
            switch (_bt)
            {
                case "qa":
                    RbQa.IsChecked = true;
                    break;
                case "prod":
                    RbProd.IsChecked = true;
                    break;
                case "preprod":
                    RbPreProd.IsChecked = true;
                    break;
                case "manual":
                    RbManual.IsChecked = true;
                    break;
                case "iot":
                    RbIot.IsChecked = true;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Each handler writes the same key that SetBuildType and SetSyncUrls switch on, so a saved
        /// choice selects the same button next time.
        /// </summary>
        private void RbIot_Checked(object sender, RoutedEventArgs e)
        {
            buildType = "iot";
        }

        private void RbQa_Checked(object sender, RoutedEventArgs e)
        {
            buildType = "qa";
        }

        private void RbPreProd_Checked(object sender, RoutedEventArgs e)
        {
            buildType = "preprod";
        }

        private void RbProd_Checked(object sender, RoutedEventArgs e)
        {
            buildType = "prod";
        }

        private void RbManual_Checked(object sender, RoutedEventArgs e)
        {
            buildType = "manual";
        }

        private void BtnSubmit_Click(object sender, RoutedEventArgs e)
        {
            // The choice is saved before branching, so the manual choice is stored too.
            SaveBuildType();
            // Manual skips SetSyncUrls and passes buildtype=manual to the Account page.
            if (buildType.CompareTo("manual") == 0)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    NavigationService.Navigate(new Uri("/Sources/Pages/Account.xaml?buildtype=" + buildType, UriKind.Relative));
                }
                );
            }
            else
            {
                SetSyncUrls();
                Dispatcher.BeginInvoke(() =>
                {
                    NavigationService.Navigate(new Uri("/Sources/Pages/DebugPage.xaml", UriKind.Relative));
                }
                );
            }
        }

        /// <summary>
        /// A save failure is only logged, and BtnSubmit still goes on to navigate.
        /// </summary>
        private void SaveBuildType()
        {
            try
            {
                DebugSettingsManager.updateCurrSyncConfig(buildType);
            }
            catch (Exception e)
            {
                Log.e(TAG + "SaveBuildType " + "Failed to save : " + e.Message);
            }
        }

        protected void SetSyncUrls()
        {
            // Both URLs keep these initial values when buildType matches no case, as with
            // "manual".
            string syncAccountUrl3g = "";
            string syncAccountUrlWifi = "";
            switch (buildType)
            {
                case "iot":
                    syncAccountUrl3g = DebugSettingsManager.getIotUrl();
                    syncAccountUrlWifi = DebugSettingsManager.getIotUrlWifi();
                    string _stg_url = DebugSettingsManager.getIOTSoapUrl();
                    break;
                case "preprod":
                    syncAccountUrl3g = DebugSettingsManager.getPreProdUrl();
                    syncAccountUrlWifi = DebugSettingsManager.getPreProdUrlWifi();
                    string _ppd_url = DebugSettingsManager.getPreProdSoapUrl();
                    break;
                case "prod":
                    syncAccountUrl3g = DebugSettingsManager.getProdUrl();
                    syncAccountUrlWifi = DebugSettingsManager.getProdUrlWifi();
                    string _asc_url = DebugSettingsManager.getProdSoapUrl();
                    break;
                case "qa":
                    syncAccountUrl3g = DebugSettingsManager.getQaUrl();
                    syncAccountUrlWifi = DebugSettingsManager.getQaUrlWifi();
                    string _edp_url = DebugSettingsManager.getQASoapUrl();
                    break;
                default:
                    break;
            }
            // Both URLs travel in one intent, which setSyncAccount receives together with the
            // client.
            Intent activateIntent = new Intent(SyncCoreServices.ACTION_SET_SYNC_ACCOUNT);
            activateIntent.putExtra("SyncAccountUrl3g", syncAccountUrl3g);
            activateIntent.putExtra("SyncAccountUrlWifi", syncAccountUrlWifi);
            PhonebackupSyncCoreServices.setSyncAccount(mClient, activateIntent);
        }

    }
}
