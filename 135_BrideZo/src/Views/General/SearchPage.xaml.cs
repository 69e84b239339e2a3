/*
 * Runs a title search against the web service, binds the first publication list of the result to
 * the page, and shows a no-results panel when that list's total is zero. The search icon and the
 * Enter key both go through DoSearch, with a progress indicator shown around the call. The query
 * is kept in a field, so that tapping a result can log it with the chosen publication before the
 * page navigates to the product page using that result's link.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using BrideZo.Resources;
using FenreVo.Common;
using FenreVo.Model.Search;
using FenreVo.Services;
using FenreVo.Util;

namespace BrideZo.Views.General {
    public partial class SearchPage : PhoneApplicationPage {
        /// <summary>
        /// Holds the text most recently passed to DoSearch. It is read by the result-click event
        /// and is set even when the network is down or the search fails.
        /// </summary>
        private string query;

        public SearchPage()
        {
            InitializeComponent();
        }

        #region Event Handler(s)
        private async void Search_ActionIconTapped(object sender, EventArgs e)
        {
            ProgressIndicatorHelper.ShowProgressIndicator(this, "searching...");
            // The indicator is hidden only after DoSearch returns. DoSearch reports its own
            // failures through message boxes, so the hide also runs on those paths.
            await DoSearch(((TextBox)sender).Text);
            ProgressIndicatorHelper.HideProgressIndicator(this);
        }

        private async void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter starts a search; other keys reach the text box as normal.
            if (e.Key == Key.Enter) {
                ProgressIndicatorHelper.ShowProgressIndicator(this, "searching...");
                await DoSearch(((TextBox)sender).Text);
                ProgressIndicatorHelper.HideProgressIndicator(this);
            }
        }
        #endregion eventhandler

        #region Helpers
        /// <summary>
        /// Returns the total hit count of the first publication list. It returns 0 when the network
        /// is unavailable or when anything inside the try throws.
        /// </summary>
        protected async Task<int> DoSearch(string queryText)
        {
            query = queryText;
            if (DeviceNetworkInformation.IsNetworkAvailable) {
                //search
                try {
                    PubTitleSearchResult results = await WebServiceHelper.Instance.SearchByTitle(queryText);
                    // Only the first publication list is shown, and its items become the page's
                    // data context for the bindings.
                    this.DataContext = results.PublicationLists[0].PublicationInfos;

                    //Start tracking
                    var analyticEvent = new AnalyticsTrackingEvent();
                    analyticEvent.EventName = "Shop - Search";
                    analyticEvent.IsTimed = false;
                    analyticEvent.EventParameters = new List<AnalyticsParam>();
                    analyticEvent.EventParameters.Add(new AnalyticsParam { Name = "Query", Value = queryText });
                    // Result logs how many items this response holds, which can differ from Total,
                    // the value used below for the no-results check and the return value.
                    analyticEvent.EventParameters.Add(new AnalyticsParam { Name = "Result", Value = results.PublicationLists[0].PublicationInfos.Count.ToString() });
                    AnalyticsManager.Instance.TrackEvent(analyticEvent);

                    //Check result
                    if (results.PublicationLists[0].Total > 0) {
                        stkNoResults.Visibility = System.Windows.Visibility.Collapsed;
                    } else {
                        stkNoResults.Visibility = System.Windows.Visibility.Visible;
                    }

                    return results.PublicationLists[0].Total;
                } catch {
                    MessageBox.Show(AppResources.ServicesDown);
                }
            } else {
                MessageBox.Show(AppResources.No_Internet);
            }
            return 0;
        }
        #endregion Helpers

        #region EventHandlers
        private void Publication_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            //track event
            SearchPublicationInfo info = (sender as StackPanel).DataContext as SearchPublicationInfo;
            // Logs the stored query together with the id and display name of the tapped
            // publication, taken from the tapped panel's data context.
            var analyticEvent = new AnalyticsTrackingEvent() {
                EventName = "Search - Result Click",
                IsTimed = false,
                EventParameters = new List<AnalyticsParam>() { new AnalyticsParam() { Name = "Query", Value = query }, new AnalyticsParam() { Name = "PubId", Value = info.PublicationId }, new AnalyticsParam() { Name = "DisplayName", Value = info.DisplayName } }
            };
            AnalyticsManager.Instance.TrackEvent(analyticEvent);

            //navigate
            System.Text.StringBuilder sb = new System.Text.StringBuilder("/ProductPage.xaml?");
            // Href is escaped, so any query string it holds stays inside the url value of the
            // ProductPage query.
            sb.Append("url=" + Uri.EscapeDataString(info.AtomLink.Href));
            NavigationService.Navigate(new Uri(sb.ToString(), UriKind.Relative));
        }
        #endregion eventhandlers

    }
}
