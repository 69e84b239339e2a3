using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Nokia.Beamer.NextGeneration.L10n;
using Nokia.Beamer.NextGeneration.ViewModels;

namespace Nokia.Beamer.NextGeneration.Views
{
    public partial class Connected : PhoneApplicationPage
    {
        /// REFERENCES TO VIEWMODEL AND METHODS TO OVERRIDE
        #region VIEWPOINT DATA

        private HomeViewModel m_viewModel;

        /// <summary>
        /// Occurs when this page is navigated to by the user.
        /// Resets backstack, subscribes to events, and calls
        /// initialization-command on the viewmodel
        /// </summary>
        /// <param name="e">Data regarding the navigation</param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Initialize all the viewmodel commands
            // and update data to the UI
            base.OnNavigatedTo(e);
            
            // DataContext must be a HomeViewModel; any other type makes this null and the next
            // line throws.
            m_viewModel = DataContext as HomeViewModel;
            // Subscribed on every visit and removed in OnNavigatedFrom, so handlers do not pile up
            // across visits.
            m_viewModel.PropertyChanged += PropertyChanged;
            // Seeds the button state once, since PropertyChanged only reports later changes.
            StopBeaming.IsEnabled = m_viewModel.CanStop;
            // Remove backstack to view
            while (NavigationService.BackStack.Count() > 0)
            {
                // Clearing the back stack makes Back leave the app from here instead of returning
                // to the earlier pages.
                NavigationService.RemoveBackEntry();
            }
            (DataContext as HomeViewModel).InitializeConnectedCommand.Execute(null);
        }

        /// <summary>
        /// Occurs when this page is navigated from
        /// Unsubscribe from events
        /// </summary>
        /// <param name="e">Data regarding the navigation</param>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Assumes OnNavigatedTo ran first; if it never did, m_viewModel is null here.
            m_viewModel.PropertyChanged -= PropertyChanged;
            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Initializes a new instance of the Connected class.
        /// Builds the localized application bar
        /// </summary>
        public Connected()
        {
            InitializeComponent();
            // Menu items are added in code so their text comes from the localized resources.
            BuildLocalizedApplicationBar();
        }

        #endregion

        /// MENU METHODS
        #region MENU METHODS

        /// On add participant event. Goes to the participant page
        private void AddParticipant_Click(object sender, EventArgs e)
        {
            (DataContext as HomeViewModel).AddParticipantsCommand.Execute(null);
        }

        /// On help event. Goes to the help page
        private void Help_Click(object sender, EventArgs e)
        {
            BeamerNavigator.NavigateToHelp();
        }

        /// On about event. Goes to the about page
        private void About_Click(object sender, EventArgs e)
        {
             BeamerNavigator.NavigateToAbout();
        }

        /// On settings event. Goes to the settings page
        private void Settings_Click(object sender, EventArgs e)
        {
            BeamerNavigator.NavigateToSettings();
        }

        #endregion

        /// Method that is called when a data-property that the UI needs is changed
        private void PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only CanStop matters to this page; all other property changes are ignored.
            if (e.PropertyName.Equals("CanStop"))
            {
                // The view model may raise this off the UI thread, so the control is updated
                // through the dispatcher.
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    // Reads the current value when the dispatched call runs, not the value at the
                    // time of the event.
                    StopBeaming.IsEnabled = m_viewModel.CanStop;
                });
            }
        }

        #region PRIVATE HELPER METHODS

        /// <summary>
        /// Builds the application bar and adds menu items.
        /// String literals are located in the AppResources resource file
        /// </summary>
        private void BuildLocalizedApplicationBar()
        {
            // Add AddParticipant
            var menuItem = new ApplicationBarMenuItem(AppResources.NLBeamerMenuParticipantsText);
            menuItem.Click += AddParticipant_Click;
            // Items show in the order they are added: participants, help, about, settings.
            ApplicationBar.MenuItems.Add(menuItem);

            // Help event
            menuItem = new ApplicationBarMenuItem(AppResources.NLBeamerMenuHelpText);
            menuItem.Click += Help_Click;
            ApplicationBar.MenuItems.Add(menuItem);

            // About event
            menuItem = new ApplicationBarMenuItem(AppResources.NLBeamerMenuAboutText);
            menuItem.Click += About_Click;
            ApplicationBar.MenuItems.Add(menuItem);
            
            // Settings event
            menuItem = new ApplicationBarMenuItem(AppResources.NLBeamerMenuSettingsText);
            menuItem.Click += Settings_Click;
            ApplicationBar.MenuItems.Add(menuItem);
        }

        #endregion
    }
}
