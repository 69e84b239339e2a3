/*
 * Lets the user edit the sync server URL and the SOAP URL and save them as the sync account. The
 * constructor preloads both text boxes from DebugSettingsManager. A buildtype query value,
 * defaulting to manual, decides whether saving also writes the edited URLs back there. On save the
 * page creates the contact store, passes the URL to setSyncAccount, and goes to DebugPage when
 * that call returns 0.
 */
namespace TALLERIA.Sources.Pages
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using Microsoft.Phone.Controls;
    using com.quavizo;
    using MelvoBex = com.quavizo.MelvoBex;
    using com.tortatra.basis;
    using com.tortatra.service.phonebackupClient;

    public partial class Account : PhoneApplicationPage
    {
        /** The Constant TAG. */
        private const string TAG = "AccountPage - ";
        private IPhonebackupClient mClient;
        private Context mContext;
        /** The contact store utils. */
        private Phonebackup.ContactStoreUtils contactStoreUtils;

        /** The build type. */
        private String buildType = "manual";

        public Account()
        {
            InitializeComponent();
            App currentApp = (App)Application.Current;
            mContext = currentApp.context;
            mClient = currentApp.Client;
            contactStoreUtils = new Phonebackup.ContactStoreUtils();
            Sync3gUrl.Text = MelvoBex.DebugSettingsManager.getTempUrl();
            SoapUrl.Text = MelvoBex.DebugSettingsManager.getManualSoapUrl();
        }

        #region OVERRIDE METHODS

        /// <summary>
        /// On navigated to.
        /// </summary>
        /// <param name="e">The e.</param>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            string action;
            if (NavigationContext.QueryString.TryGetValue("buildtype", out action))
            {
                // Any supplied value is stored, but only manual reloads the sync URL field.
                buildType = action;
                switch (action)
                {
                    case "manual":
                        Sync3gUrl.Text = MelvoBex.DebugSettingsManager.getTempUrl();
                        break;
                    default:
                        break;
                }
            }
        }


        #endregion

        #region INTERNAL METHODS

        /// <summary>
        /// Save button_ clicked.
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="e"> The e. </param>
        private void SaveButton_Clicked(object sender, RoutedEventArgs e)
        {

            // A failed store creation only shows a message box, and the account setup below still
            // runs. On success the page's query string values are cleared.
            if (contactStoreUtils.CreateStore())
            {
                NavigationContext.QueryString.Clear();
            }
            else
            {
                MessageBox.Show("NOT ABLE TO CREATE YOUR ACCOUNT !!!!");
            }


            Intent syncIntent = new Intent(com.tortatra.service.sync.SyncCoreServices.ACTION_SET_SYNC_ACCOUNT);
            // The same Sync3gUrl text is sent for both the 3G and the Wi-Fi URL.
            syncIntent.putExtra("SyncAccountUrl3g", Sync3gUrl.Text);
            syncIntent.putExtra("SyncAccountUrlWifi", Sync3gUrl.Text);

            int result = PhonebackupSyncCoreServices.setSyncAccount(mClient, syncIntent);

            switch (buildType)
            {
                case "manual":
                    // The URLs are persisted before result is checked, so they are saved even when
                    // setSyncAccount returns nonzero.
                    MelvoBex.DebugSettingsManager.updateTempUrl(Sync3gUrl.Text);
                    MelvoBex.DebugSettingsManager.updateManualSoapUrl(SoapUrl.Text);
                    break;
                default:
                    break;
            }
            // Any nonzero result leaves the user on this page with no further message.
            if (result == 0)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    NavigationService.Navigate(new Uri("/Sources/Pages/DebugPage.xaml", UriKind.Relative));
                    NavigationService.RemoveBackEntry();
                });
            }
        }
        #endregion
    }
}
