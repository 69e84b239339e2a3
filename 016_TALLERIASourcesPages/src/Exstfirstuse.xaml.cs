/*
 * Asks a returning user whether to set the app up again. Loading the page sets the
 * TermsAndConditions preference to 0. Yes sets firstLaunch to false and TermsAndConditions to 1,
 * then opens RemoveExistingContacts if the device contact store holds any contact, and otherwise
 * opens the Sync page tagged with INITIATED_EXSTFIRSTUSE. No sets TermsAndConditions back to 0 and
 * opens ActivateLater, and Back exits the app.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using com.tortatra.basis;
using com.tortatra.service.phonebackupClient;
using com.quavizo.MelvoBex;
using com.quavizo.app;
using Phonebackup;

namespace TALLERIA.Sources.Pages
{
    public partial class Exstfirstuse : PhoneApplicationPage
    {
        private const string TAG = "Exstfirstuse - ";
        /// <summary>
        /// Query value naming this page as the origin; FirstUseWelcome also sends it to MainMenu.
        /// </summary>
        public const string INITIATED_EXSTFIRSTUSE = "FromExstFirstUse";

        private IPhonebackupClient mClient;
        public Exstfirstuse()
        {
            InitializeComponent();
            App app = (Application.Current as App);
            mClient = app.Client;
            this.Loaded += new RoutedEventHandler(Exstfirstuse_Loaded);
        }

        private void Exstfirstuse_Loaded(object sender, RoutedEventArgs events)
        {
            // Loaded runs each time the page enters the visual tree, so coming back here resets
            // the flag until Yes is pressed again.
            PhonebackupSyncCoreServices.setPreference(mClient, "TermsAndConditions", 0);

        }
        /// <summary>
        /// Clearing the back stack before Terminate leaves no earlier page to return to. The back
        /// press is not cancelled, and any exception is logged while the app keeps running.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            try
            {
                while (NavigationService.CanGoBack) NavigationService.RemoveBackEntry();
                Application.Current.Terminate();
            }
            catch (Exception _x)
            {
                Log.e(TAG + ":-" + _x.Message);
            }
            return;
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
        }

        private void FirstReUseButtonYes_Click(object sender, RoutedEventArgs e)
        {
            PhonebackupSyncCoreServices.setPreference(mClient, "firstLaunch", false);
            PhonebackupSyncCoreServices.setPreference(mClient, "TermsAndConditions", 1);
            ContactStoreUtils _myCSUtil = new ContactStoreUtils();
            // Existing contacts go through RemoveExistingContacts before any sync.
            if (_myCSUtil.GetContactCount() > 0) GoToRemoveContactsPage();
            else
            {
                PhonebackupSyncCoreServices.setPreference(mClient, "TermsAndConditions", 1);
                GoToSyncPage();
            }  
        }


       
        private void FirstReUseButtonNo_Click(object sender, RoutedEventArgs e)
        {
            PhonebackupSyncCoreServices.setPreference(mClient, "TermsAndConditions", 0);

            // Only the terms flag is reset here, and firstLaunch keeps its value.
            Dispatcher.BeginInvoke(() =>
            {
                NavigationService.Navigate(new Uri("/Sources/Pages/ActivateLater.xaml", UriKind.Relative));
            }
            );
        }


        private void GoToSyncPage()
        {
            Dispatcher.BeginInvoke(() =>
            {
                NavigationService.Navigate(new Uri("/Sources/Pages/Sync.xaml?initiated=" + INITIATED_EXSTFIRSTUSE, UriKind.Relative));
            }
            );
        }

        private void GoToRemoveContactsPage()
        {
            Dispatcher.BeginInvoke(() =>
            {
                NavigationService.Navigate(new Uri("/Sources/Pages/RemoveExistingContacts.xaml", UriKind.Relative));
            }
            );
        }

  }
}
