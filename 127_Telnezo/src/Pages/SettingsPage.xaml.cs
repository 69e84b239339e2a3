/*
 * Code-behind for a settings page that builds an app bar with a save button and a sign-out menu
 * item, each running a command on the ConfigurationViewModel taken from the DataContext. On every
 * navigation to the page it reports a page view to Google Analytics, then calls the view model's
 * own OnNavigatedTo.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Telnezo.Resources;
using Telnezo.ViewModels;

namespace Telnezo.Pages
{
    public partial class SettingsPage : PageBasedView
    {
        private ApplicationBarIconButton saveAppBarIcon;
        private ApplicationBarMenuItem signOutAppBarMenu;

        private ConfigurationViewModel viewModel;

        public SettingsPage()
        {
            InitializeComponent();
            // Null if the XAML DataContext is not a ConfigurationViewModel; every handler below
            // depends on it.
            viewModel = DataContext as ConfigurationViewModel;

            CreateAppBarIcons();
        }

        private void CreateAppBarIcons()
        {
            saveAppBarIcon = new ApplicationBarIconButton()
            {
                IconUri = new Uri("/Assets/AppBar/barIcon-Save.png", UriKind.Relative),
                Text = AppResources.ConfigurationPageSave
            };

            saveAppBarIcon.Click += OnSaveClicked;
            ApplicationBar.Buttons.Add(saveAppBarIcon);



            signOutAppBarMenu = new ApplicationBarMenuItem()
            {
                Text = AppResources.ConfigurationPageSignOut
            };

            signOutAppBarMenu.Click += OnSignOutClicked;
            ApplicationBar.MenuItems.Add(signOutAppBarMenu);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            var tracker = GoogleAnalytics.AnalyticsEngine.Current.GetTracker(App.AppTrackingId);
            tracker.SendView("Settings page");

            base.OnNavigatedTo(e);
            // Runs after the base call, with both arguments null; the casts pick which view-model
            // overload is called.
            viewModel.OnNavigatedTo((Telnezo.Common.Model.EventArgs.NavigationEventArgs)null, (IDictionary<string, string>)null);
        }

        private void OnSignOutClicked(object sender, EventArgs e)
        {
            ExecuteCommand(viewModel.SignOutCommand, null);
        }

        private void OnSaveClicked(object sender, EventArgs e)
        {
            // Focusing the page first makes a text box being edited lose focus, which is when a
            // default two-way TextBox binding writes its value, so the save command sees the
            // latest edit.
            Focus();
            ExecuteCommand(viewModel.SaveProfileCommand, null);
        }
    }
}
