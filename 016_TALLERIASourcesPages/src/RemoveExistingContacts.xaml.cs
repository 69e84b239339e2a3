/*
 * Asks whether existing phone contacts should be removed before the first sync. Both answers store
 * TermsAndConditions as 1 and firstLaunch as false. Yes locks both buttons and the back key, shows
 * a progress indicator, and deletes all contacts on a BackgroundWorker, whose completion handler
 * unlocks the page and opens Sync with FromMenu. No instead goes to MainMenu with DoAuth=true and
 * FromExstFirstUse, and MainMenu turns that into navigation to Sync tagged FromExstFirstUse.
 */
using IXNOTIAAppResources;
using com.tortatra.app;
using com.tortatra.basis;
using com.tortatra.service.phonebackupClient;
using Microsoft.Phone.Controls;
using Phonebackup;
using System;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Resources;
using System.Windows.Controls;

namespace TALLERIA.Sources.Pages
{
    public partial class RemoveExistingContacts : PhoneApplicationPage
    {
        private const string TAG = "RemoveExistingContacts - ";

        IPhonebackupClient mClient;
        BackgroundWorker backgroundWorker;
        /// <summary>
        /// Created on the first Yes and reused afterwards, as is backgroundWorker.
        /// </summary>
        Phone.Controls.ProgressIndicator progress;

        /// <summary>
        /// Bool used to check the deletion is in progress.
        /// </summary>
        bool isRemovingContacts = false;

        public RemoveExistingContacts()
        {
            InitializeComponent();
            App myApp = (App)Application.Current;
            mClient = myApp.Client;
        }


        #region overriden method
        /// <summary>
        /// Blocks the back key while the contacts are being removed.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            if (BAppConfig.DEBUG)
                Log.d("PHONEBACKUP", TAG + "OnBackKeyPress");

            // Back is blocked only while the delete runs; the completed handler clears the flag
            // and navigates away.
            if (isRemovingContacts)
            {
                // Cancelling only while the flag is set lets back behave normally before Yes is
                // pressed and after the completion handler clears the flag.
                e.Cancel = true;
            }
        }
        #endregion
        #region Event Handler
        private void RemoveContactsButtonYes_Click(object sender, RoutedEventArgs e)
        {
            isRemovingContacts = true;
            // Disabling both buttons keeps RunWorkerAsync from being called again while the worker
            // is busy, which BackgroundWorker rejects with an exception.
            RemoveContactsButtonNo.IsEnabled = false;
            RemoveContactsButtonYes.IsEnabled = false;
            
            // The preferences are written before the delete starts, so they stay set even if the
            // deletion does not finish.
            PhonebackupSyncCoreServices.setPreference(mClient, "TermsAndConditions", 1);
            PhonebackupSyncCoreServices.setPreference(mClient, "firstLaunch", false);
            if (progress == null)
            {
                progress = new Phone.Controls.ProgressIndicator();

            }
            // The handlers are attached only when the worker is first created, so later presses do
            // not subscribe them a second time.
            if (backgroundWorker == null)
            {
                backgroundWorker = new BackgroundWorker();
                backgroundWorker.DoWork += backgroundWorker_DoWork;
                backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;

            }
            progress.Show();
            progress.Text = TextResources.PhoneControlDeletingContact;
            backgroundWorker.RunWorkerAsync();
        }

        private void RemoveContactsButtonNo_Click(object sender, RoutedEventArgs e)
        {
            PhonebackupSyncCoreServices.setPreference(mClient, "TermsAndConditions", 1);
            PhonebackupSyncCoreServices.setPreference(mClient, "firstLaunch", false);
            Dispatcher.BeginInvoke(() => 
            {
                NavigationService.Navigate(new Uri("/Sources/Pages/MainMenu.xaml?DoAuth=true" + "&initiated=FromExstFirstUse", UriKind.Relative));
            });
		}

        #endregion
        #region background process
        void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Unlocks the flag and buttons before navigating, so the page is back in its normal
            // state if the user returns to it.
            Dispatcher.BeginInvoke(() =>
            {
                isRemovingContacts = false;
                RemoveContactsButtonNo.IsEnabled = true;
                RemoveContactsButtonYes.IsEnabled = true;
                NavigationService.Navigate(new Uri("/Sources/Pages/Sync.xaml?initiated=" + MainMenu.INITIATED_MENU, UriKind.Relative));
                progress.Hide();
            });
        }

        void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            ContactStoreUtils util = new ContactStoreUtils();
            //delete all contact
            Task<bool> res = util.DeleteAllContacts();
            // Waiting here keeps the worker busy until the deletion task finishes, so
            // RunWorkerCompleted fires only after all contacts have been processed.
            res.Wait();
        }
        #endregion
    }
}
