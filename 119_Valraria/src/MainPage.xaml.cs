/*
 * Hosts the main phone page: each time it is shown it broadcasts a MainViewArgs message asking the
 * main view to update its collections, and on a fresh navigation it reads the query string to open
 * a video or a channel directly. Application bar handlers forward to commands on the shared main
 * view model, queued on the dispatcher. Bar items that need an account are enabled or disabled
 * from the current login state on every navigation to the page.
 */
using System;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Navigation;
using GalaSoft.MvvmLight.Messaging;
using Valraria.InfraStructure.Utilities;
using Valraria.ViewModel;
using Valraria.InfraStructure.Utilities.Settings;
using System.Collections.Generic;
using System.Reactive.Linq;
using Microsoft.Practices.ServiceLocation;
using Valraria.Client.Contracts;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
using System.Windows;

namespace Valraria
{
    public partial class MainPage : PhoneApplicationPage
    {
        // Constructor
        public MainPage()
        {
            InitializeComponent();            
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("velnenex.Usage", "NV0006:DisposeRxSubscriptions", Justification = "Legacy code")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Legacy code")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("velnenex.Usage", "NV0012:DoNotUseServiceLocatorCurrent", Justification = "Legacy code")]
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Sent on every navigation, including back navigation, so collections refresh whenever
            // the page becomes visible.
            Messenger.Default.Send(new MainViewArgs(ViewHandler.Views.MainView, MainViewArgs.MainViewUpdateIds.Collections));
            // Deep links are handled only for a new navigation, so returning to the page with Back
            // does not reopen the same video or channel.
            if (e.NavigationMode == NavigationMode.New)
            {
                // check for query string variables
                IDictionary<string, string> queryString = NavigationContext.QueryString;
                // A "v" key wins over "c"; if both are present only the video is opened.
                if (queryString.ContainsKey("v"))
                {
                    // Open the given video
                    var videoId = queryString["v"];
                    // Queued on the dispatcher so the command runs after the navigation handling
                    // has finished.
                    Dispatcher.BeginInvoke(() => ViewModelLocator.MainStatic.VideoCommand.Execute(videoId));
                }
                else if (queryString.ContainsKey("c"))
                {
                    // Open the given channel
                    var channelId = queryString["c"];
                    // The channel is fetched first to get its name; ObserveOn moves the callback
                    // to the dispatcher scheduler so OpenChannel runs on the UI thread, and a
                    // failed lookup is only logged.
                    ServiceLocator.Current.GetInstance<IChannelsService>().Get(channelId).ObserveOn(ServiceLocator.Current.GetInstance<ISchedulers>().Dispatcher).Subscribe(channel => ViewModelLocator.MainStatic.OpenChannel(channelId, channel.Name), ex => this.Log().Error(ex));
                }
            }

            SetAppBarMenuItemsVisibility();
        }

        /// <summary>
        /// The indexes follow the order of items declared for the application bar: menu item 0 and
        /// buttons 0 and 1 are enabled only while the user is logged in, so reordering the bar's
        /// items means changing these indexes and casts.
        /// </summary>
        private void SetAppBarMenuItemsVisibility()
        {
            bool needEnableBarItems = UserSettings.Instance.IsLoggedIn;
            ApplicationBarMenuItem feedbackMenuItem = (ApplicationBarMenuItem)ApplicationBar.MenuItems[0];
            feedbackMenuItem.IsEnabled = needEnableBarItems;

            ApplicationBarIconButton uploadButton = (ApplicationBarIconButton)ApplicationBar.Buttons[0];
            uploadButton.IsEnabled = needEnableBarItems;

            ApplicationBarIconButton recordButton = (ApplicationBarIconButton)ApplicationBar.Buttons[1];
            recordButton.IsEnabled = needEnableBarItems;
        }

        private void ApplicationBarIconButton_Upload(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(() => ViewModelLocator.MainStatic.UploadManagerCommand.Execute(null));
        }

        private void ApplicationBarIconButton_Record(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(() => ViewModelLocator.MainStatic.UploadCommand.Execute(null));
        }

        private void ApplicationBarIconButton_Search(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(() => ViewModelLocator.MainStatic.SearchCommand.Execute(null));
        }
        private void ApplicationBarIconButton_Account(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(() => ViewModelLocator.MainStatic.AccountCommand.Execute(null));
        }

        private void ApplicationBarIconButton_About(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(() => ViewModelLocator.MainStatic.AboutCommand.Execute(null));
        }
    }
}
