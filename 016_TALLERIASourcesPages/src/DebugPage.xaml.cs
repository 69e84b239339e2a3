/*
 * Debug tools page. It tints the shared checkbox brush, mirrors the forceslowsync preference in a
 * checkbox, and reveals the clean-logs panel when the debug-mode configuration parameter is true.
 * Checking or unchecking the box writes forceslowsync as 1 or 0 at once. Buttons open the URL
 * settings page and the text-log viewer. Two confirmations run on worker tasks: one cleans the
 * WBXML logs and deletes the files in the phonebackup folder of isolated storage, and the other
 * deletes all contacts through ContactStoreUtils. Back returns to MainMenu.
 */
namespace TALLERIA.Sources.Pages
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;
    using Microsoft.Phone.Controls;
    using IXNOTIAAppResources;
    using com.tortatra.basis;
    using com.tortatra.service.phonebackupClient;
    using System.Windows.Navigation;
    using System.Threading.Tasks;
    using System.IO;
    using System.IO.IsolatedStorage;

    public partial class DebugPage : PhoneApplicationPage
    {
        private const string TAG = "DebugPage - ";

        private IPhonebackupClient mClient;
        private Phonebackup.ContactStoreUtils mContactStore;

        public DebugPage()
        {
            InitializeComponent();
            (Application.Current.Resources["PhoneRadioCheckBoxCheckBrush"] as SolidColorBrush).Color = ColorsUtils.ConvertHexStringToColour(ColorResources.CheckMarkColor);
            App currentApp = (App)Application.Current;
            mClient = currentApp.Client;
            mContactStore = new Phonebackup.ContactStoreUtils();

            // The preference is an integer flag, converted with Convert.ToInt32, and only the
            // value 1 checks the box.
            object forceSlowSync = PhonebackupSyncCoreServices.getPreference(mClient, "forceslowsync", 0);
            if (Convert.ToInt32(forceSlowSync) == 1)
            {
                CheckBoxSlowSync.IsChecked = true;
            }

            // Convert.ToBoolean turns the returned object into a flag; when it is true, the
            // clean-logs panel is made visible.
            object enableClean = PhonebackupSyncCoreServices.getConfigurationParameter(mClient, ConfigurationParameterKeys.DEBUGMODE_CONFIG_PARAM, false);
            if (Convert.ToBoolean(enableClean))
            {
                CleanLogsPanel.Visibility = Visibility.Visible;
            }
        }

        #region OVERRIDE METHODS
        
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Back is cancelled and replaced by a forward navigation to MainMenu, the same pattern
            // the About page uses.
            e.Cancel = true;
            Dispatcher.BeginInvoke(() =>
            {
                NavigationService.Navigate(new Uri("/Sources/Pages/MainMenu.xaml", UriKind.Relative));
            });
        }
        #endregion
        #region EVENT
        private void Button_AccountClick(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                NavigationService.Navigate(new Uri("/Sources/Pages/DebugUrls.xaml", UriKind.Relative));
            });
        }

        private void displayCleanconfirmation()
        {
            // The dialog and the cleanup run on a worker task rather than on the UI thread.
            Task.Factory.StartNew(() =>
            {
                if (mContactStore != null)
                {
                    MyMessageBoxResult result = MyMessageBox.Show(TextResources.Debug_page_clean_logs_text, TextResources.Debug_page_clean_logs_caption, TextResources.Debug_page_clean_logs_yes, TextResources.Debug_page_clean_logs_no);
                    switch (result)
                    {
                        case MyMessageBoxResult.Button1:

                            try
                            {
                                // WBXML logs are cleaned first. If that call throws, the file
                                // deletion below is skipped and only the error is logged.
                                PhonebackupSyncCoreServices.cleanWBXMLLogs(mClient);
                                //Clearing the contents of Log file
                                IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();
                                // IsolatedStorageFile.GetFileNames returns bare file names. Each
                                // one is therefore recombined with the phonebackup folder before
                                // DeleteFile.
                                string searchPattern = System.IO.Path.Combine("phonebackup" , "*.*");
                                string[] filesInroot = isolatedStorage.GetFileNames(searchPattern);
                                foreach (string s in filesInroot)
                                {
                                    isolatedStorage.DeleteFile(System.IO.Path.Combine("phonebackup", s));
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.e(TAG + "displayCleanconfirmation : " + ex.Message);
                            }
                            break;

                        // The second button and any other result leave the logs untouched.
                        case MyMessageBoxResult.Button2:
                            break;

                        default:
                            break;
                    }
                }
            });
        }

        private void Button_CleanLogsClick(object sender, RoutedEventArgs e)
        {
            displayCleanconfirmation();
        }
        private void HandleCheck(object sender, RoutedEventArgs e)
        {
            // Stores 1; HandleUnchecked stores 0. These match the value the constructor tests to
            // set the checkbox.
            PhonebackupSyncCoreServices.setPreference(mClient, "forceslowsync", 1);
        }

        private void HandleUnchecked(object sender, RoutedEventArgs e)
        {
            PhonebackupSyncCoreServices.setPreference(mClient, "forceslowsync", 0);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
                {
                    NavigationService.Navigate(new Uri("/Sources/Pages/TextLogsPage.xaml", UriKind.Relative));
                });
        }

         private void Button_Click_2(object sender, RoutedEventArgs e)
         {
            displayDeleteConfirmation();

        }

        /// <summary>
        /// The confirmation dialog is shown from a worker task, and only the first button starts
        /// the deletion.
        /// </summary>
        private void displayDeleteConfirmation()
         {
             Task.Factory.StartNew(() =>
             {
                 MyMessageBoxResult result;

                 result = MyMessageBox.Show(TextResources.Debug_page_delete_contacts_text, TextResources.Debug_page_delete_contacts, TextResources.Debug_page_delete_contacts_yes, TextResources.Debug_page_delete_contacts_no);
                    switch (result)
                    {
                        case MyMessageBoxResult.Button1:

                            try
                            {
                                // Deletion runs in a nested task that waits on DeleteAllContacts,
                                // so the dialog task ends at once. The catch here only covers
                                // starting that task, not failures inside the wait.
                                Task.Factory.StartNew(() =>
                                {
                                    if (mContactStore != null)
                                    {                                        
                                        var t = mContactStore.DeleteAllContacts();
                                        t.Wait();
                                    }
                                });
                            }
                            catch (Exception ex)
                            {
                                Log.e(TAG + "displayDeleteConfirmation : " + ex.Message);
                            }
                            break;

                        case MyMessageBoxResult.Button2:
                            break;

                        default:
                            break;
                    }
             });
         }
        #endregion
    }
}
