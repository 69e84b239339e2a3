using IXNOTIAAppResources;
using com.tortatra.app;
using com.tortatra.basis;
using com.tortatra.service.phonebackupClient;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Phonebackup;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Resources;
using System.Windows.Controls;

namespace TALLERIA.Sources.Pages
{
    public partial class OngoingSyncInformationPage : PhoneApplicationPage
    {
        public OngoingSyncInformationPage()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Quits the application on pressing back key. Prevents navigation back to previous page.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            LaunchExit();
        }

        #region Event Handller
        private void OngoingSyncInformationPageButtonOK_Click(object sender, RoutedEventArgs e)
        {
            LaunchExit();
        }

       
        #endregion
        /// <summary>
        /// Launch exit with terminate method
        /// </summary>
        private void LaunchExit()
        {
            //SyncHistoryPage is back in the history, hence removing it on the exit from this
            NavigationService.RemoveBackEntry();
            Application.Current.Terminate();
        }
    }
}
