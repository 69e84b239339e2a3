/*
 * Shows the saved bookmarks held by the settings singleton, toggles an empty-state panel and lets
 * the user open or delete an entry. Construction shows the progress indicator and builds the app
 * bar. Each navigation to the page binds the list, sets the empty state and hides the indicator. A
 * tap turns the entry into a query-string URI for the Reader page. A hold attaches a one-item
 * context menu whose delete handler removes the bookmark and checks the empty state again.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Input;
using System.Windows.Media;
using BrideZo.Resources;
using FenreVo.Model;
using FenreVo.Util;
using System.Text;
using FenreVo;
using FenreVo.ViewModels;
using FenreVo.Model.Library;
using FenreVo.DataRequests;
using FenreVo.Common;
using Windows.ApplicationModel.Resources;
using FenreVo.Controls;
using Telerik.Windows.Controls;


namespace BrideZo {
	public partial class BookmarksPage : PhoneApplicationPage {
		public BookmarksPage() {
			InitializeComponent();
            // The indicator shown here is hidden in OnNavigatedTo after LoadSomeData runs, so it
            // stays up from construction until the first navigation completes.
            ProgressIndicatorHelper.ShowProgressIndicator(this, "");
            // Bindings in the page's XAML that name no source resolve against this page's own
            // members.
            DataContext = this;
            BuildLocalizedApplicationBar();
		}

        private void BuildLocalizedApplicationBar() {
            // A fresh bar with a single button is built per page instance; its click goes to
            // LibraryPage.
            ApplicationBar = new ApplicationBar();
            ApplicationBarIconButton button = new ApplicationBarIconButton(new Uri("/Assets/icons/library.png", UriKind.Relative));
            button.Text = AppResources.APPBAR_LIBRARY;
            button.Click += new EventHandler(LibraryButton_Click);
            ApplicationBar.Buttons.Add(button);
        }     

        /// <summary>
        /// There is no await in the body, so the method runs to completion before OnNavigatedTo
        /// hides the progress indicator.
        /// </summary>
        async private void LoadSomeData() {
            Section_ReadingList.DataContext = SettingManager.Instance;                  
            // A null list and an empty list both show the no-results panel; only a list with at
            // least one bookmark collapses it.
            if (SettingManager.Instance.Bookmarks != null) {
                if (SettingManager.Instance.Bookmarks.Count == 0) {
                    stkNoResults.Visibility = Visibility.Visible;                  
                }
                else {
                    stkNoResults.Visibility = Visibility.Collapsed;                   
                }
            }
            else {
                stkNoResults.Visibility = Visibility.Visible;               
            }
        }

		/// <summary>
		/// This runs on every arrival, including back navigation, so the list and empty state are
		/// refreshed each time the page is shown.
		/// </summary>
		protected override void OnNavigatedTo(NavigationEventArgs e) {
            base.OnNavigatedTo(e);
            LoadSomeData();
			ProgressIndicatorHelper.HideProgressIndicator(this);
		}

		protected override void OnNavigatedFrom(NavigationEventArgs e) {
		}

        /// <summary>
        /// Builds "/{pageName}.xaml?..." from the item. Example: pageName "Reader", an issue with
        /// PublicationId 12, IssueId 34, PageNumber 7 and showPage true gives
        /// "/Reader.xaml?pubId=12&amp;blurb=…&amp;index=…&amp;issueId=34&amp;pubName=…&amp;pubDate=…&amp;coverDate=…&amp;thumbnail=…&amp;pageNum=7&amp;showPage=true".
        /// </summary>
        private void NavigateTo(string pageName, ReadingListItemViewModel issueInfo, bool showText = true, bool showToc = false, bool showPage = false) {
            StringBuilder sb = new StringBuilder("/" + pageName + ".xaml");
            sb.Append("?pubId=" + issueInfo.PublicationId);
            sb.Append("&blurb=" + HttpUtility.UrlEncode(issueInfo.Blurb));
            sb.Append("&index=" + issueInfo.Index);
            sb.Append("&issueId=" + issueInfo.IssueId);            
            // Category, excerpt, title and product URL parameters are only added for entries that
            // are not whole issues.
            if (!issueInfo.IsIssue) {
                sb.Append("&catId=" + issueInfo.CatId);
                sb.Append("&catName=" + issueInfo.CatName);
                sb.Append("&excerptId=" + issueInfo.ExcerptId);
                // Commas are stripped from the text values, while the blurb, title, publication name,
                // date, thumbnail and productUrl are URL-encoded. Any other value holding '&' or '=' would still split the query.
                sb.Append("&articleTitle=" + HttpUtility.UrlEncode(issueInfo.DisplayName.Replace(",", "")));
                sb.Append("&productUrl=" + HttpUtility.UrlEncode(issueInfo.ProductUrl));
            }
            sb.Append("&pubName=" + HttpUtility.UrlEncode(issueInfo.PublicationName.Replace(",", "")));
            sb.Append("&pubDate=" + HttpUtility.UrlEncode(issueInfo.DisplayDate.Replace(",", "")));
            sb.Append("&coverDate=" + issueInfo.CoverDate.Replace(",", ""));
            sb.Append("&thumbnail=" + HttpUtility.UrlEncode(issueInfo.Thumbnail));
            //User is returning to the page they left off on the last time they read the issue. 
            sb.Append(String.Format("&pageNum={0}", issueInfo.PageNumber));
            // showToc wins when both flags are true; with neither set, no view flag is appended.
            if (showToc) {
                sb.Append("&showToc=true");
            }
            else if (showPage) {
                sb.Append("&showPage=true");
            }
            NavigationService.Navigate(new Uri(sb.ToString(), UriKind.Relative));
        }

        private void ReadingList_Tap_1(object sender, System.Windows.Input.GestureEventArgs e) {
            // The sender is the tapped StackPanel, whose DataContext is the bound entry; showPage
            // is passed as true so the reader opens at the saved page.
            var issueInfo = (sender as StackPanel).DataContext as ReadingListItemViewModel;
            NavigateTo("Reader", issueInfo, issueInfo.IsArticle, false, true);
        }

        private void ReadingList_Hold_1(object sender, System.Windows.Input.GestureEventArgs e) {
            var issueInfo = (sender as StackPanel).DataContext as ReadingListItemViewModel;
            // The menu is attached to the held panel and opened at once inside CreateContextMenu.
            var menu = CreateContextMenu(sender as UIElement, issueInfo, null);
        }

        private ContextMenu CreateContextMenu(UIElement ele, ReadingListItemViewModel issueInfo, TextArticle article = null) {
            ContextMenu menu = new ContextMenu();
            menu.Background = new SolidColorBrush(Colors.Black);            
            // MenuItem_Delete reads the menu item's DataContext as the held entry, so the menu
            // must be attached to the element that carries that view model.
            ContextMenuService.SetContextMenu(ele, menu);
            menu.Padding = new Thickness(0);
            var items = new List<MenuItem>();
            var delString = AppResources.MENU_DELETE;
            MenuItem delete = new MenuItem() { Header = delString };
            delete.Foreground = new SolidColorBrush(Colors.White);
            delete.Click += new RoutedEventHandler(MenuItem_Delete);
            items.Add(delete);
            menu.ItemsSource = items;
            menu.IsOpen = true;
            return menu;
        }

        private void MenuItem_Delete(object sender, RoutedEventArgs e) {
            MenuItem mi = sender as MenuItem;
            var issueInfo = mi.DataContext as ReadingListItemViewModel;
            // The empty state is checked again because this deletion may have emptied the list,
            // e.g. one bookmark deleted leaves a count of 0 and the panel becomes visible.
            BookmarkManager.Instance.DeleteBookmark(issueInfo);
            if (SettingManager.Instance.Bookmarks.Count == 0) {
                stkNoResults.Visibility = Visibility.Visible;
            }
            else {
                stkNoResults.Visibility = Visibility.Collapsed;
            }
        }

        private void LibraryButton_Click(object sender, EventArgs e) {
            NavigationService.Navigate(new Uri("/LibraryPage.xaml", UriKind.Relative));
        }
    }
}
