using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Phone.Shell;
using Nokia.Beamer.NextGeneration.L10n;
using Nokia.Beamer.NextGeneration;
using Nokia.Beamer.NextGeneration.ViewModels;
using Nokia.Beamer.NextGeneration.Views.Menu;

namespace Nokia.Beamer.NextGeneration.Views
{
    public partial class Home : Microsoft.Phone.Controls.PhoneApplicationPage
    {
        /// REFERENCES TO VIEWMODEL AND METHODS TO OVERRIDE
        #region VIEWPOINT DATA

        private HomeViewModel m_viewModel; // Viewmodel containing data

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

            m_viewModel = DataContext as HomeViewModel;
            // Unsubscribed in OnNavigatedFrom; keep the two paired so the page is not kept alive
            // by the view model.
            m_viewModel.PropertyChanged += PropertyChanged;

            // Remove backstack to home view
            while (NavigationService.BackStack.Count() > 0)
            {
                // Home acts as the root, so Back from here leaves the app.
                NavigationService.RemoveBackEntry();
            }
            // Runs after the handler is attached, so Connected changes raised while initializing
            // reach the page.
            m_viewModel.InitializeHomeCommand.Execute(null);
        }

        /// <summary>
        /// Occurs when this page is navigated from
        /// Unsubscribe from events
        /// </summary>
        /// <param name="e">Data regarding the navigation</param>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            m_viewModel.PropertyChanged -= PropertyChanged;
            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Initializes a new instance of the Home class.
        /// Sets the flow direction and builds the localized application bar
        /// </summary>
        public Home()
        {
            InitializeComponent();
            // Called after InitializeComponent so the named elements already exist.
            App.SetFlowDirection(this);
            BuildLocalizedApplicationBar();
        }

        #endregion

        /// Method that is called when a data-property that the UI needs is changed
        private void PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Connected"))
            {
                if (m_viewModel.Connected)
                {
                    // Connected but with an empty session URL there is no link to share, so the
                    // panel stays dimmed.
                    if (!App.ServiceCommunication.BaseSessionUrl.Equals(""))
                    {
                        // Storyboard animation
                        TextStoryboard.Stop();
                        try
                        {
                            TextStoryboard.Begin();
                        }
                        catch (Exception)
                        {
                            // If the storyboard cannot start, the end state it animates to is set
                            // directly: full opacity and accent titles.
                            HomeLinkPanel.Opacity = 1;
                            ShareNearbyTitleText.Foreground = Application.Current.Resources["PhoneAccentBrush"] as SolidColorBrush;
                            ShareRemotelyTitleText.Foreground = Application.Current.Resources["PhoneAccentBrush"] as SolidColorBrush;
                        }
                    }
                    else
                    {
                        // Dimmed state: panel at 0.2 opacity and titles in the normal brush, the
                        // same as when disconnected.
                        HomeLinkPanel.Opacity = 0.2f;
                        ShareNearbyTitleText.Foreground = Application.Current.Resources["BeamerTitleNormalBrush"] as SolidColorBrush;
                        ShareRemotelyTitleText.Foreground = Application.Current.Resources["BeamerTitleNormalBrush"] as SolidColorBrush;
                        
                    }
                }
                else
                {
                    HomeLinkPanel.Opacity = 0.2f;
                    ShareNearbyTitleText.Foreground = Application.Current.Resources["BeamerTitleNormalBrush"] as SolidColorBrush;
                    ShareRemotelyTitleText.Foreground = Application.Current.Resources["BeamerTitleNormalBrush"] as SolidColorBrush;
                }
            }
        }

        #region MENU METHODS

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

        #region PRIVATE HELPER METHODS

        /// <summary>
        /// Builds the application bar and adds menu items.
        /// String literals are located in the AppResources resource file
        /// </summary>
        private void BuildLocalizedApplicationBar()
        {
            // Help event
            var menuItem = new ApplicationBarMenuItem(AppResources.NLBeamerMenuHelpText);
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
