/*
 * Page that takes its ShareViewModel from the data context when shown and hands every back-key
 * press to that view model's command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Nokia.Beamer.NextGeneration.L10n;
using Microsoft.Phone.Shell;
using Nokia.Beamer.Components.Sharing;
using Windows.Phone.PersonalInformation;
using Windows.Phone.PersonalInformation.Provisioning;
using Windows.ApplicationModel.Contacts;
using Nokia.Beamer.NextGeneration.ViewModels;
using Microsoft.Phone.Tasks;

namespace Nokia.Beamer.NextGeneration.Views
{
	public partial class Share : PhoneApplicationPage
	{
        private ShareViewModel m_ViewModel;

		public Share()
		{
			InitializeComponent();
            App.SetFlowDirection(this);
		}

        protected override void OnNavigatedTo(NavigationEventArgs e)
		{
            base.OnNavigatedTo(e);
            // OnBackKeyPress relies on this field, so the page's DataContext must be a
            // ShareViewModel by the time the page is shown.
            m_ViewModel = this.DataContext as ShareViewModel;
        }
        
        /// <summary>
        /// e.Cancel is left unset and the command gets null, so back navigation still goes ahead
        /// after the command runs.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            m_ViewModel.OnBackKeyCommand.Execute(null);
        }
	}
}
