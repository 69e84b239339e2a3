/*
 * Defers activation. The OK button marks the next start as a first launch, sets the
 * TermsAndConditions preference to 0 and then terminates the app.
 */
namespace TALLERIA.Sources.Pages
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using Microsoft.Phone.Controls;
    using com.tortatra.basis;
    using com.tortatra.service.phonebackupClient;

    public partial class ActivateLater : PhoneApplicationPage
    {
        private IPhonebackupClient mClient;

        public ActivateLater()
        {
            InitializeComponent();            
            App CurrentApp = (App)Application.Current;
            mClient = CurrentApp.Client;
        }


        private void ActivateLaterButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // Both preferences must be written before Terminate, since nothing on this page runs
            // after it.
            PhonebackupSyncCoreServices.setPreference(mClient, "firstLaunch", true);
            PhonebackupSyncCoreServices.setPreference(mClient, "TermsAndConditions",0);
            Application.Current.Terminate();
        }
    }
}
