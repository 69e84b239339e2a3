/*
 * Terms-of-use page. It adds a single accept button to the app bar and passes the view model's
 * AcceptCommand to the base page's ExecuteCommand. It reports a page view on each navigation to
 * it. The terms list clears its selection after every change, so no item stays highlighted.
 */
using System.Windows.Controls;
using GoogleAnalytics;
using Telnezo.Common.ViewModels;
using Microsoft.Phone.Shell;
using System;

namespace Telnezo.Pages
{
    public partial class TermsOfUsePage : PageBasedView
    {
        ApplicationBarIconButton acceptButton;
        TermsOfUsePageViewModel viewModel;
        public TermsOfUsePage()
        {
            InitializeComponent();
            viewModel = DataContext as TermsOfUsePageViewModel;
            GenerateAppBar();
        }

        private void GenerateAppBar()
        {
            acceptButton = new ApplicationBarIconButton { IconUri = new Uri("/Assets/AppBar/check.png", UriKind.Relative), Text = Telnezo.Resources.AppResources.AcceptButton };
            acceptButton.Click += OnAcceptClick;
            ApplicationBar.Buttons.Add(acceptButton);
        }

        private void OnAcceptClick(object sender, EventArgs e)
        {
            ExecuteCommand(viewModel.AcceptCommand);
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            AnalyticsEngine.Current.GetTracker(App.AppTrackingId).SendView("Terms of use page");
            base.OnNavigatedTo(e);
        }

        private void ListBox_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            // Resetting to -1 undoes whatever the user tapped, so the list acts as read-only text.
            touListBox.SelectedIndex = -1;
        }
    }
}
