/*
 * Shows one publication loaded from a feed URL given in the query string, binds it as the page's
 * DataContext, and lets the user subscribe, buy the featured issue, open a past issue or share.
 * OnNavigatedTo loads it through GetPublication and then hides the progress indicator that the
 * constructor showed. The tap and share handlers all read the publication field that
 * GetPublication sets. Both purchase handlers take the same path: they require sign-in and a
 * network, ask the web service whether access already exists, and otherwise build a commerce URL,
 * record an analytics event and hand the URL to the system launcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Threading.Tasks;
using FenreVo.Util;
using FenreVo.Common;
using Microsoft.Phone.Net.NetworkInformation;
using Windows.System;
using FenreVo.Util.MessageBox;
using FenreVo;
using FenreVo.Model.Shop;
using BrideZo.Resources;
using FenreVo.Services;

namespace BrideZo
{
    public partial class ProductPage : PhoneApplicationPage
    {
        /// <summary>
        /// Stays null until GetPublication receives a non-null feed. The subscribe, buy and share
        /// handlers return early while it is null, before they read any of its members.
        /// </summary>
        Publication publication = null;

        public ProductPage()
        {
            this.InitializeComponent();

            // Shown with empty text while the feed loads. OnNavigatedTo hides it at its end,
            // whether or not anything was loaded.
            ProgressIndicatorHelper.ShowProgressIndicator(this, "");

            // Set the localized application bar
            this.BuildLocalizedApplicationBar();
        }

        /// <summary>
        /// The bar holds a single share button, wired to ApplicationBarShare_Click.
        /// </summary>
        private void BuildLocalizedApplicationBar()
        {
            ApplicationBar = new ApplicationBar();

            ApplicationBarIconButton shareButton = new ApplicationBarIconButton(new Uri("/Assets/icons/share.png", UriKind.Relative));
            shareButton.Text = AppResources.APPBAR_SHARE;
            shareButton.Click += ApplicationBarShare_Click;
            ApplicationBar.Buttons.Add(shareButton);
        }

        protected async override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // This only checks that some parameter exists; the "url" key is then read directly.
            // With no parameters nothing is fetched and the page keeps no data.
            if (NavigationContext.QueryString.Count > 0)
            {
                var url = NavigationContext.QueryString["url"];
                await GetPublication(url);
            }
            // Runs after the awaited fetch, so the indicator stays visible for the whole request.
            ProgressIndicatorHelper.HideProgressIndicator(this);
        }

        private async Task GetPublication(string url)
        {
            publication = await WebServiceHelper.Instance.GetPublicationFeed(url);
            if (publication != null)
            {
                this.DataContext = publication;

                // Both a null list and an empty one collapse the past-issues list, so the page
                // never shows an empty section.
                if (publication.OtherIssueInfos == null || publication.OtherIssueInfos.Count() == 0)
                    SingleIssuesList.Visibility = Visibility.Collapsed;
            }
            else
            {
                // A null result is treated as the service being unreachable.
                MessageBox.Show(AppResources.ServicesDown);
                // When there is no page to return to, the user stays on this page with nothing
                // bound once the message is closed.
                if (NavigationService.BackStack.Any())
                    NavigationService.GoBack();
            }
        }

        private async void Subscribe_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Check state of user whether last session is valid
            if (SettingManager.Instance.IsUserSignIn && DeviceNetworkInformation.IsNetworkAvailable)
            {
                // A tap that arrives before the feed has loaded does nothing and shows no message.
                if (publication == null)
                    return;
                // Check if active subscription exists
                var accessValidation = await WebServiceHelper.Instance.CheckAccess(publication.Offer.Id);
                // True means an active subscription for the offer already exists, so no purchase
                // URL is opened.
                if (accessValidation)
                {
                    MessageBox.Show(AppResources.MSG_ALREADY_HAVE_SUBSCRIPTION);
                }
                else
                {
                    // When there is no profile, empty strings are passed rather than null. The
                    // commerce URL carries the offer id in the slot where BuyIssue_Tap passes the
                    // issue id.
                    string email = SettingManager.Instance.Profile != null ? SettingManager.Instance.Profile.Email : string.Empty;
                    string userDeviceId = SettingManager.Instance.Profile != null ? SettingManager.Instance.Profile.UserDeviceId : string.Empty;

                    // Navigate to Buy Subscription
                    var storeSubscriptionCommerceUrl = SettingManager.ProcessCommerceUrl(SettingManager.Instance.DefaultCommerceURL,
                                                                                email,
                                                                                userDeviceId,
                                                                                publication.Id,
                                                                                publication.Offer.Id,
                                                                                "");

                    AnalyticsTrackingEvent trackingEvent = new AnalyticsTrackingEvent();
                    trackingEvent.EventName = "Product - Subscribe";
                    trackingEvent.IsTimed = false;
                    // Even for a subscription, the event records the featured issue's id together
                    // with the publication id.
                    trackingEvent.EventParameters = new List<AnalyticsParam>() 
                    { 
                        new AnalyticsParam() { Name = "PubId", Value = publication.Id } ,
                        new AnalyticsParam() { Name = "IssueId", Value = publication.DetailedExcerptIssueInfo.Id } 
                    };
                    AnalyticsManager.Instance.TrackEvent(trackingEvent);

                    // The commerce URL is opened by the system launcher, and this page stays where
                    // it is.
                    await Launcher.LaunchUriAsync(new Uri(storeSubscriptionCommerceUrl));
                }
            }
            else
            {
                // Reached when the user is signed out or offline. The network is tested first, so
                // an offline user sees the no-internet message even if also signed out. An online
                // user who is signed out is sent to the account page with the fromProductPage
                // flag.
                if (!DeviceNetworkInformation.IsNetworkAvailable)
                    MessageBox.Show(AppResources.No_Internet);
                else
                    NavigationService.Navigate(new Uri("/Views/Settings/AccountPage.xaml?fromProductPage", UriKind.Relative));
            }
        }

        /// <summary>
        /// Mirrors Subscribe_Tap, but checks access and builds the commerce URL with the featured
        /// issue's id instead of the offer id.
        /// </summary>
        private async void BuyIssue_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // check state of user whether last session is valid
            if (SettingManager.Instance.IsUserSignIn && DeviceNetworkInformation.IsNetworkAvailable)
            {
                if (publication == null)
                    return;
                // Check if the issue is already owned
                var accessValidation = await WebServiceHelper.Instance.CheckAccess(publication.DetailedExcerptIssueInfo.Id);
                if (accessValidation)
                {
                    MessageBox.Show(AppResources.MSG_ALREADY_EXISTS_IN_LIBRARY);
                }
                else
                {
                    string email = SettingManager.Instance.Profile != null ? SettingManager.Instance.Profile.Email : string.Empty;
                    string userDeviceId = SettingManager.Instance.Profile != null ? SettingManager.Instance.Profile.UserDeviceId : string.Empty;
                    var storeSubscriptionCommerceUrl = 
                        SettingManager.ProcessCommerceUrl(SettingManager.Instance.DefaultCommerceURL,
                                                                      email, userDeviceId, 
                                                                      publication.Id,
                                                                      publication.DetailedExcerptIssueInfo.Id,
                                                                      "");

                    AnalyticsTrackingEvent trackingEvent = new AnalyticsTrackingEvent();
                    trackingEvent.EventName = "Product - Buy Single Issue";
                    trackingEvent.IsTimed = false;
                    trackingEvent.EventParameters = new List<AnalyticsParam>()
                    {
                        new AnalyticsParam() { Name = "PubId", Value =  publication.Id } ,
                        new AnalyticsParam() { Name = "IssueId", Value= publication.DetailedExcerptIssueInfo.Id }
                    };
                    AnalyticsManager.Instance.TrackEvent(trackingEvent);

                    await Launcher.LaunchUriAsync(new Uri(storeSubscriptionCommerceUrl));
                }
            }
            else
            {
                if (!DeviceNetworkInformation.IsNetworkAvailable)
                    MessageBox.Show(AppResources.No_Internet);
                else
                    NavigationService.Navigate(new Uri("/Views/Settings/AccountPage.xaml?fromProductPage", UriKind.Relative));
            }
        }

        private void SingleIssuesList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SingleIssuesList.SelectedItem != null)
            {
                var issueInfoDetail = SingleIssuesList.SelectedItem as FenreVo.Model.Explore.DetailedExcerptIssueInfo;
                // Clearing the selection raises SelectionChanged again with a null item, which the
                // outer check ignores. It also lets the same issue be picked again later.
                SingleIssuesList.SelectedItem = null;
                // Opens a new instance of this page for the chosen issue; its feed link,
                // URL-encoded, becomes the url parameter that OnNavigatedTo reads.
                StringBuilder link = new StringBuilder(@"/ProductPage.xaml?");
                link.Append("url=" + HttpUtility.UrlEncode(issueInfoDetail.AtomLink.Href));

                AnalyticsTrackingEvent trackingEvent = new AnalyticsTrackingEvent();
                trackingEvent.EventName = "Product - Past Single Issue Clicked";
                trackingEvent.IsTimed = false;
                trackingEvent.EventParameters = new List<AnalyticsParam>() 
                { 
                    new AnalyticsParam() { Name = "IssueId", Value = issueInfoDetail.Id } 
                };
                AnalyticsManager.Instance.TrackEvent(trackingEvent);

                NavigationService.Navigate(new Uri(link.ToString(), System.UriKind.Relative));
            }
        }

        private void ApplicationBarShare_Click(object sender, EventArgs e)
        {
            if (publication == null)
                return;
            string subject = string.Format(AppResources.SHARE_SUBJECT1, publication.DisplayName);
            string message = string.Format(AppResources.SHARE_BODY3, publication.DisplayName);
            // The store link is built from the publication id as productId and the featured issue
            // id as skuId.
            string url = string.Format("http://www.store.example/browse/issues/index.jsp?productId={0}&skuId={1}", publication.Id, publication.DetailedExcerptIssueInfo.Id);
            // The store link is URL-encoded because its own ? and & would otherwise split
            // SharePage's query string.
            NavigationService.Navigate(new Uri("/SharePage.xaml?subject=" + subject + "&message=" + message + "&url=" + HttpUtility.UrlEncode(url), UriKind.Relative));
        }
    }
}
