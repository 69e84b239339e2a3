/*
 * Code-behind for a friend-finding page that turns view model property changes into UI changes: a
 * visual state switch, a browser navigation or the visibility of a follow-all button. When the
 * embedded browser finishes a navigation, the new address goes back to the view model's
 * BrowserNavigatedCommand. The view model decides where the browser goes and learns where it ended
 * up. The follow-all button runs the follow command of each listed card not yet followed.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Controls;
using GoogleAnalytics;
using Microsoft.Phone.Controls;
using Telnezo.ViewModels;

namespace Telnezo.Pages
{
	public partial class AddFriendsContactsPage : PageBasedView
	{
	    private AddFriendsContactsPageViewModel viewModel;

		public AddFriendsContactsPage()
		{
			this.InitializeComponent();

		    // Read once, after InitializeComponent has applied the XAML; if DataContext is another
		    // type the field stays null and no property handler is attached.
		    this.viewModel = this.DataContext as AddFriendsContactsPageViewModel;
            if (this.viewModel != null)
            {
                this.viewModel.PropertyChanged += ViewModelOnPropertyChanged;
            }

		    this.web.IsScriptEnabled = true;
		    this.web.Navigated += this.OnWebBrowserNavigated;
		}

        private void OnWebBrowserNavigated(object sender, NavigationEventArgs e)
        {
            // Uses the field directly, so it relies on the constructor cast having found the
            // expected view model.
            this.ExecuteCommand(this.viewModel.BrowserNavigatedCommand, e.Uri);
        }

        #region EventHandlers

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "CurrentOption")
            {
                // An option with no case here leaves the current visual state as it is.
                switch (this.viewModel.CurrentOption)
                {
                                        case AddFriendsOptions.Facebook:
                        VisualStateManager.GoToState(this, "FacebookState", true);
                        break;
                    case AddFriendsOptions.MyContacts:
                        VisualStateManager.GoToState(this, "MyContactsState", true);
                        break;
                    case AddFriendsOptions.Suggested:
                        VisualStateManager.GoToState(this, "SuggestedState", true);
                        break;
                }
            }
            else if(propertyChangedEventArgs.PropertyName == "BrowserUri")
            {
                // Each new BrowserUri records a page view and clears browser cookies before
                // loading the address.
                AnalyticsEngine.Current.GetTracker(App.AppTrackingId).SendView("Add friend page");
                this.web.ClearCookiesAsync();
                this.web.Navigate(this.viewModel.BrowserUri);
            }
            else if (propertyChangedEventArgs.PropertyName == "Contacts")
            {
                // An empty list hides the button: a Count of 0 collapses it, while a Count of 3
                // shows it.
                if (this.viewModel.Contacts.Count == 0)
                {
                    this.buttonttFollowAll.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.buttonttFollowAll.Visibility = Visibility.Visible;
                }
            }
        }

        private void ButtonttFollowAll_OnClick(object sender, RoutedEventArgs e)
        {
            // Walks whatever ItemsSource holds; items that are not UserCardViewModel, or are
            // already followed, are skipped, so a second press only follows the rest.
            foreach (var item in this.ContactList.ItemsSource)
            {
                var viewmodel= item as UserCardViewModel;

                if (viewmodel != null && !viewmodel.IsFollowedByLoggedInUser)
                {
                    this.ExecuteCommand(viewmodel.FollowCommand);
                }
            }
        }

        #endregion

		
	}
}
