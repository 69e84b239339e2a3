/*
 * Shows the user's issues in two lists, an active library and an archive, with placeholder panels
 * for the empty and signed-out cases. Navigating to the page starts LoadData, which refreshes and
 * fetches the library, splits its issues on IsArchived, sorts them and binds them. A hold on an
 * item builds a context menu, and its handlers call DownloadManager. Archive and restore then redo
 * the same split, sort and rebind on the shared library. The app-bar sort button cycles a
 * page-level sort mode and rebinds, and Back after a protocol launch sends the user to MainPage
 * with an empty back stack.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;
using BrideZo.Resources;
using FenreVo.BaseClasses;
using FenreVo.Common;
using FenreVo.Model.Library;
using FenreVo.Util;
using FenreVo.ViewModels;
using TalnonoReaderWin8.Util;

namespace BrideZo
{

    public partial class LibraryPage : PhoneApplicationPage
    {
        /// <summary>
        /// Sort modes, cycled in this order by Sort_Click. sortMode starts at 0, so a new page
        /// opens in reverse-chronological order.
        /// </summary>
        private const int ReverseChronoSort = 0;
        private const int AlphaSort = 1;
        private const int ReverseAlphaSort = 2;

        /// <summary>
        /// Backs the ShowQueueCount property. The page is QueueCounter's DataContext, so setting
        /// this flag reaches that element. It defaults to false.
        /// </summary>
        public static readonly DependencyProperty ShowQueueCountProperty =
           DependencyProperty.Register("ShowQueueCount", typeof(Boolean), typeof(LibraryPage),
            new PropertyMetadata(false));   

        /// <summary>
        /// Assigned only when LoadData finishes. The archive and restore handlers later filter its
        /// IssueInfos again to rebuild both lists.
        /// </summary>
        private FenreVo.Model.Library.Library library;
        /// <summary>
        /// Both collections are replaced, never edited in place, each time they are filtered or
        /// sorted. After any rebuild the lists' ItemsSource must be assigned again, or they keep
        /// showing the old instances.
        /// </summary>
        ObservableCollection<IssueInfo> libraryCollection = new ObservableCollection<IssueInfo>();
        ObservableCollection<IssueInfo> archiveCollection = new ObservableCollection<IssueInfo>();
        TextBlock txtQueue;
        /// <summary>
        /// Holds one of the three sort constants. It keeps its value for the life of this page
        /// instance, so every rebuild reuses the user's last choice.
        /// </summary>
        private int sortMode;
        /// <summary>
        /// Set to the issue whose context menu is being built.
        /// </summary>
        private IssueInfo selectedIssue;
        public Boolean ShowQueueCount
        {
            get { return (Boolean)this.GetValue(LibraryPage.ShowQueueCountProperty); }
            set { this.SetValue(LibraryPage.ShowQueueCountProperty, value); }
        }

        /// <summary>
        /// Starts with the queue counter hidden, and shows it only when DownloadManager already has
        /// at least one queued download.
        /// </summary>
        public LibraryPage()
        {
            InitializeComponent();

            // Stays on screen until LoadData reaches its end and hides it.
            ProgressIndicatorHelper.ShowProgressIndicator(this, "");

            this.QueueCounter.DataContext = this;
            this.ShowQueueCount = false;
            if (DownloadManager.Instance.QueuedDownloads != null && DownloadManager.Instance.QueuedDownloads.Count > 0)
            {
                this.ShowQueueCount = true;
            }

            BuildLocalizedApplicationBar();
        }

        /// <summary>
        /// Replaces any existing application bar with one that has a single sort button.
        /// </summary>
        private void BuildLocalizedApplicationBar()
        {
            this.ApplicationBar = new ApplicationBar();
            ApplicationBarIconButton sortButton = new ApplicationBarIconButton(new Uri("/Assets/icons/sort.png", UriKind.Relative));
            sortButton.Text = AppResources.APPBAR_SORT;
            sortButton.Click += new EventHandler(Sort_Click);
            this.ApplicationBar.Buttons.Add(sortButton);
        }

        /// <summary>
        /// Rebuilds both collections as new sorted instances according to sortMode. Callers must
        /// rebind ItemsSource afterwards. Any other sortMode value leaves both collections
        /// unchanged.
        /// </summary>
        private void SortCollections()
        {
            switch (this.sortMode)
            {
                case LibraryPage.ReverseChronoSort:
                    // Each OrderBy or OrderByDescending call starts a new primary sort, but LINQ's
                    // sort is stable. The last key, Year, wins, and ties keep the order from the
                    // earlier passes: month, then day, both descending, then name ascending. For
                    // example, "B" and "A" with the same date come out A then B, and both come
                    // before an issue from an earlier year, whatever its month. IssueDate is
                    // parsed with Convert.ToDateTime under the current culture, and a string it
                    // cannot parse throws FormatException.
                    libraryCollection = this.libraryCollection.OrderBy(IssueInfo => IssueInfo.PublicationDisplayName)
                        .OrderByDescending(IssueInfo => Convert.ToDateTime(IssueInfo.IssueDate).Day)
                        .OrderByDescending(IssueInfo => Convert.ToDateTime(IssueInfo.IssueDate).Month)
                        .OrderByDescending(IssueInfo => Convert.ToDateTime(IssueInfo.IssueDate).Year).ToObservableCollection();

                    // Same four-pass ordering, applied to the archive list.
                    archiveCollection = this.archiveCollection.OrderBy(IssueInfo => IssueInfo.PublicationDisplayName)
                        .OrderByDescending(IssueInfo => Convert.ToDateTime(IssueInfo.IssueDate).Day)
                        .OrderByDescending(IssueInfo => Convert.ToDateTime(IssueInfo.IssueDate).Month)
                        .OrderByDescending(IssueInfo => Convert.ToDateTime(IssueInfo.IssueDate).Year).ToObservableCollection();

                    break;
                case LibraryPage.AlphaSort:
                    // Name ascending, using the default string comparer.
                    libraryCollection = this.libraryCollection.OrderBy(IssueInfo => IssueInfo.PublicationDisplayName).ToObservableCollection();
                    archiveCollection = this.archiveCollection.OrderBy(IssueInfo => IssueInfo.PublicationDisplayName).ToObservableCollection();

                    break;
                case LibraryPage.ReverseAlphaSort:
                    libraryCollection = this.libraryCollection.OrderByDescending(IssueInfo => IssueInfo.PublicationDisplayName).ToObservableCollection();
                    archiveCollection = this.archiveCollection.OrderByDescending(IssueInfo => IssueInfo.PublicationDisplayName).ToObservableCollection();

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// async void, so callers cannot await it. It first forces a refresh of the library, then
        /// reads it, and only after both awaits does it set visibility and bindings.
        /// </summary>
        private async void LoadData()
        {
            await AppManager.Instance.ForceUpdateLibrary();

            this.library = await AppManager.Instance.GetLibrary();
             
                // A null library means no library data came back. The placeholder shown then
                // depends on whether the user is signed in.
                if (this.library != null)
                {
                    // Non-empty library: the lists are shown and both "no issues" panels are
                    // hidden.
                    if (this.library.IssueInfos != null && this.library.IssueInfos.Count > 0)
                    {
                        this.LibraryList.Visibility = Visibility.Visible;
                        this.stkNoIssues.Visibility = Visibility.Collapsed;
                        this.stkReallyNoIssues.Visibility = Visibility.Collapsed;

                        // Splits on IsArchived, so each issue lands in exactly one of the two
                        // lists.
                        this.libraryCollection = this.library.IssueInfos.Where(item => item.IsArchived == false)
                                                        .ToObservableCollection();

                        this.archiveCollection = this.library.IssueInfos.Where(item => item.IsArchived == true)
                                                        .ToObservableCollection();

                        // The archive has its own empty placeholder, separate from the library's
                        // placeholders.
                        if (this.archiveCollection != null && this.archiveCollection.Count > 0)
                        {
                            this.ArchiveList.Visibility = Visibility.Visible;
                            this.stkArchiveEmpty.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            this.stkArchiveEmpty.Visibility = Visibility.Visible;
                            this.ArchiveList.Visibility = Visibility.Collapsed;
                        }

                        // Sorts before binding so both lists first appear in the current sort
                        // mode.
                        SortCollections();

                        LibraryList.ItemsSource = this.libraryCollection;
                        ArchiveList.ItemsSource = this.archiveCollection;
                    }

                    else
                    {//should not see this text unless you have no issues at all and have authenticated
                        // Library present but empty: the "really no issues" panel shows and both
                        // lists are hidden.
                        this.stkReallyNoIssues.Visibility = Visibility.Visible;
                        this.stkNoIssues.Visibility = Visibility.Collapsed;
                        this.stkArchiveEmpty.Visibility = Visibility.Visible;
                        this.LibraryList.Visibility = Visibility.Collapsed;
                        this.ArchiveList.Visibility = Visibility.Collapsed; ;
                    }
                }
                else
                {//user isnt authenticated or doesnt have a subscription yet
                    //since either way we need to ask the user to sign in, we dont care
                    //about which
                    if (SettingManager.Instance.IsUserSignIn)
                    {
                        // Signed in but no library: shows the same panel as an empty library.
                        this.stkReallyNoIssues.Visibility = Visibility.Visible;
                        this.stkNoIssues.Visibility = Visibility.Collapsed;
                        this.stkArchiveEmpty.Visibility = Visibility.Visible;
                         this.LibraryList.Visibility = Visibility.Collapsed;
                         this.ArchiveList.Visibility = Visibility.Collapsed; 
                    }
                    else
                    {
                        // Not signed in: shows stkNoIssues instead of the "really no issues"
                        // panel.
                        this.stkReallyNoIssues.Visibility = Visibility.Collapsed;
                        this.stkNoIssues.Visibility = Visibility.Visible;
                        this.stkArchiveEmpty.Visibility = Visibility.Visible;
                        this.LibraryList.Visibility = Visibility.Collapsed;
                        this.ArchiveList.Visibility = Visibility.Collapsed; 
                    }
                }
            // Every branch above falls through to here, so the indicator from the constructor is
            // hidden once loading finishes.
            ProgressIndicatorHelper.HideProgressIndicator(this);
        }

        /// <summary>
        /// LoadData is not awaited. The rest of this method runs as soon as LoadData yields at its
        /// first await, so the queue counter and the auto-download dialog can appear before the
        /// lists are filled.
        /// </summary>
        protected async override void OnNavigatedTo(NavigationEventArgs e)
        {
            LoadData();
            this.QueueCounter.DataContext = this;
            this.ShowQueueCount = false;
            this.QueueCounter.Visibility = Visibility.Collapsed;
            // Sets both the bound flag and Visibility directly, so the counter appears only while
            // downloads are queued.
            if (DownloadManager.Instance.QueuedDownloads != null && DownloadManager.Instance.QueuedDownloads.Count > 0)
            {
                this.ShowQueueCount = true;
                this.QueueCounter.Visibility = Visibility.Visible;
            }

            // A signed-in user with no stored UserSettings gets the auto-download question. The
            // Yes or No button each store a SettingsInfo, after which this check stays false.
            if (SettingManager.Instance.IsUserSignIn && SettingManager.Instance.UserSettings == null)
            {
                this.ShowAutoDownloadMessageBox();
            }

            // Loads the reading list so CreateContextMenu can look up an issue and decide whether
            // to offer Pin.
            if (!App.ReadingListViewModel.IsDataLoaded)
            {
                App.ReadingListViewModel.LoadData();
            }

        }
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // Applies only when the page was reached through a protocol launch. The back stack is
            // cleared and MainPage is opened in place of this page, so Back does not return to the
            // launching context, and Back from MainPage leaves the app.
            if (NavigationService.CurrentSource.OriginalString.Contains("Protocol?encodedLaunchUri"))
            {
                // Empties the whole back stack before redirecting.
                while (NavigationService.BackStack.Any())
                {
                    NavigationService.RemoveBackEntry();
                }

                // Subscribes before Navigate so the handler fires when MainPage arrives and can
                // drop this page's entry.
                App.RootFrame.Navigated += RemoveProtocolPageEntry;
                NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
                // Cancels the default Back so the page is not popped while the redirect is in
                // progress.
                e.Cancel = true;
            }

        }

        /// <summary>
        /// Unsubscribes first so the handler runs only once. It then removes the back entry left
        /// for this page, leaving MainPage with nothing behind it.
        /// </summary>
        private void RemoveProtocolPageEntry(object sender, NavigationEventArgs e)
        {
            App.RootFrame.Navigated -= RemoveProtocolPageEntry;
            App.RootFrame.RemoveBackEntry();
        }

        #region Context Menu
        /// <summary>
        /// Builds and opens a menu for a library item. It offers Delete, showing FileSize, for a
        /// downloaded issue, or Download otherwise. Share and Archive are always present, and Pin
        /// appears only when conditions allow it. The handlers get the issue back through the
        /// menu's Owner, which is the element attached at the end.
        /// </summary>
        private ContextMenu CreateContextMenu(UIElement ele, IssueInfo issueInfo)
        {
            var contextMenu = new ContextMenu();
            contextMenu.Background = new SolidColorBrush(Colors.Black);

            contextMenu.Padding = new Thickness(0);
            
            if (issueInfo.IsDownloaded)
            {
                var itemDelete = new MenuItem();
                itemDelete.Header = String.Format("{0} ({1})",AppResources.MENU_DELETE,issueInfo.FileSize);
                itemDelete.Foreground = new SolidColorBrush(Colors.White);
                itemDelete.Click += IssueInfo_Delete;
                contextMenu.Items.Add(itemDelete);
            }

            if (!issueInfo.IsDownloaded)
            {
                var itemDownload = new MenuItem();
                itemDownload.Header = AppResources.MENU_DOWNLOAD;
                itemDownload.Foreground = new SolidColorBrush(Colors.White);
                itemDownload.Click += IssueInfo_Download;
                contextMenu.Items.Add(itemDownload);
            }
            var itemshare = new MenuItem();
            itemshare.Header = AppResources.MENU_SHARE;
            itemshare.Foreground = new SolidColorBrush(Colors.White);
            itemshare.Click += IssueInfo_Share;
            contextMenu.Items.Add(itemshare);

            //only sure you can pin an issue if it is subscribed to. Since the pins come from the RL, if the issue isnt there
            //neither will the pin.
            ReadingListItemViewModel item = null;
            // The Pin option depends on a reading-list entry with the same IssueId. If the reading
            // list is not loaded yet, the search is skipped and Pin is not offered.
            if (App.ReadingListViewModel != null && App.ReadingListViewModel.IsDataLoaded)
            {
                foreach (var listItem in App.ReadingListViewModel.Items)
                {
                    if (listItem.IssueId.Equals(issueInfo.IssueId))
                    {
                        item = listItem;
                        break;
                    }
                }
            }

            // Pin is offered only for an issue found in the reading list that has no existing pin.
            if (item != null && !Utils.PinExists(item))
            {
                MenuItem itemPin = new MenuItem();
                itemPin.Header = AppResources.MENU_PIN;
                itemPin.Foreground = new SolidColorBrush(Colors.White);
                itemPin.Click += MenuItem_Pin;
                contextMenu.Items.Add(itemPin);

                
            }
            
            MenuItem itemArchive = new MenuItem();
            itemArchive.Foreground = new SolidColorBrush(Colors.White);
            itemArchive.Header = AppResources.MENU_ARCHIVE;
            itemArchive.Click += IssueInfo_Archive;
            contextMenu.Items.Add(itemArchive);

            this.selectedIssue = issueInfo;

            // Opens the menu at once, because the Hold gesture that triggered this has already
            // happened.
            contextMenu.IsOpen = true;

            // Attaching the menu to the element makes it the menu's Owner, which is how the item
            // handlers reach the IssueInfo through DataContext.
            ContextMenuService.SetContextMenu(ele, contextMenu);
            return contextMenu;
            
        }

        /// <summary>
        /// Searches the reading list again for the issue's IssueId, without the IsDataLoaded check,
        /// and creates a pin only when a match is found.
        /// </summary>
        private void MenuItem_Pin(object sender, RoutedEventArgs e)
        {
            var menuItem = (MenuItem)sender;

            IssueInfo issueInfo = ((ContextMenu)menuItem.Parent).Owner.DataContext as IssueInfo;

            ReadingListItemViewModel item = null;
            if (App.ReadingListViewModel != null)
            {
                foreach (var listItem in App.ReadingListViewModel.Items)
                {
                    if (listItem.IssueId.Equals(issueInfo.IssueId))
                    {
                        item = listItem;
                        break;
                    }
                }
            }

            if (item != null)
            {
                Utils.CreatePin(item);
            }
        }

        /// <summary>
        /// Archives the issue and then rebuilds both lists from library.IssueInfos. The move
        /// therefore shows only if ArchiveIssue changes IsArchived on the objects held by that
        /// library.
        /// </summary>
        private async void IssueInfo_Archive(object sender, RoutedEventArgs e)
        {
            var menuItem = (MenuItem)sender;

            IssueInfo issueInfo = ((ContextMenu)menuItem.Parent).Owner.DataContext as IssueInfo;

            if (issueInfo != null)
            {
                await DownloadManager.Instance.ArchiveIssue(issueInfo);

                //removed from libray to archive collection
                this.libraryCollection = this.library.IssueInfos.Where(item => item.IsArchived == false)
                                  .ToObservableCollection();

                this.archiveCollection = this.library.IssueInfos.Where(item => item.IsArchived == true)
                                .ToObservableCollection();
                
                // Keeps the current sort mode after the move.
                SortCollections();

                LibraryList.ItemsSource = this.libraryCollection;
                ArchiveList.ItemsSource = this.archiveCollection;

                // Toggles the archive placeholder against the new archive count, as LoadData does.
                if (this.archiveCollection != null && this.archiveCollection.Count > 0)
                {
                    this.stkArchiveEmpty.Visibility = Visibility.Collapsed;
                    this.ArchiveList.Visibility = Visibility.Visible;
                }
                else
                {
                    this.stkArchiveEmpty.Visibility = Visibility.Visible;
                    this.ArchiveList.Visibility = Visibility.Collapsed;
                }

                //if it existed in the RL it should have been deleted already when it was archived
                App.ReadingListViewModel.LoadData();

                // Shown only after the archive, the rebind and the reading-list reload have run.
                MessageBox.Show(String.Format(AppResources.MSG_ARCHIVED, issueInfo.PublicationDisplayName, issueInfo.IssueTitle));
            }
        }

        /// <summary>
        /// Deletes the downloaded content and confirms. Neither list is rebuilt here.
        /// </summary>
        private async void IssueInfo_Delete(object sender, RoutedEventArgs e)
        {
            var menuItem = (MenuItem)sender;

            IssueInfo issueInfo = ((ContextMenu)menuItem.Parent).Owner.DataContext as IssueInfo;

            if (issueInfo != null)
            {
                await DownloadManager.Instance.DeleteIssue(issueInfo);

                MessageBox.Show(String.Format(AppResources.MSG_DELETED, issueInfo.PublicationDisplayName, issueInfo.IssueTitle));
            }
        }

        /// <summary>
        /// A null issue and a missing network each produce their own message. Otherwise the
        /// download is started and not awaited, so the menu closes while it runs.
        /// </summary>
        private async void IssueInfo_Download(object sender, RoutedEventArgs e)
        {
            var menuItem = (MenuItem)sender;

            IssueInfo issueInfo = ((ContextMenu)menuItem.Parent).Owner.DataContext as IssueInfo;

            if (issueInfo == null)
            {
                MessageBox.Show(AppResources.MSG_UNABLE_TO_DOWNLOAD);
                return;
            }

            if (DeviceNetworkInformation.IsNetworkAvailable)
            {
                DownloadManager.Instance.DownloadIssue(issueInfo);
            }
            else
            {
                MessageBox.Show(AppResources.No_Internet);
            }

        }

        /// <summary>
        /// Builds the archive item's menu, which has a single Restore entry supplied through
        /// ItemsSource. It is attached to the element before it opens.
        /// </summary>
        private ContextMenu CreateContextMenuArchive(UIElement ele, IssueInfo issueInfo)
        {
            var contextMenu = new ContextMenu();
            contextMenu.Background = new SolidColorBrush(Colors.Black);
            ContextMenuService.SetContextMenu(ele, contextMenu);

            contextMenu.Padding = new Thickness(0);
            List<MenuItem> menuItems = new List<MenuItem>();
            var itemRestore = new MenuItem();
            itemRestore.Header = AppResources.MENU_RESTORE;
            itemRestore.Foreground = new SolidColorBrush(Colors.White);
            itemRestore.Click += itemRestore_Click;
            menuItems.Add(itemRestore);

            this.selectedIssue = issueInfo;
            contextMenu.ItemsSource = menuItems;
            contextMenu.IsOpen = true;
            return contextMenu;
        }

        /// <summary>
        /// Reads the issue from the menu item's own DataContext rather than the menu Owner, and
        /// does nothing if that is null. It otherwise mirrors IssueInfo_Archive in the opposite
        /// direction.
        /// </summary>
        private async void itemRestore_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = (MenuItem)sender;

            IssueInfo issueInfo = menuItem.DataContext as IssueInfo;

            if (issueInfo != null)
            {
                // Rebuilding from library.IssueInfos after this await depends on RestoreIssue
                // clearing IsArchived on those same objects.
                await DownloadManager.Instance.RestoreIssue(issueInfo);

                //reload the collection

                this.libraryCollection = this.library.IssueInfos.Where(item => item.IsArchived == false)
                          .ToObservableCollection();

                this.archiveCollection = this.library.IssueInfos.Where(item => item.IsArchived == true)
                                .ToObservableCollection();
                SortCollections();

                LibraryList.ItemsSource = this.libraryCollection;
                ArchiveList.ItemsSource = this.archiveCollection;

                if (this.archiveCollection != null && this.archiveCollection.Count > 0)
                {
                    this.stkArchiveEmpty.Visibility = Visibility.Collapsed;
                    this.ArchiveList.Visibility = Visibility.Visible;
                }
                else
                {
                    this.stkArchiveEmpty.Visibility = Visibility.Visible;
                    this.ArchiveList.Visibility = Visibility.Collapsed;
                }
                //restore includes removing all expired pins
                App.ReadingListViewModel.LoadData();

                MessageBox.Show(String.Format(AppResources.MSG_RESTORED, issueInfo.PublicationDisplayName, issueInfo.IssueTitle));
            }
        }

        /// <summary>
        /// Shares a store link built from the issue, with PubId as productId and IssueId as skuId.
        /// The subject and body both use the publication display name.
        /// </summary>
        private void IssueInfo_Share(object sender, RoutedEventArgs e)
        {
            var menuItem = (MenuItem)sender;

            IssueInfo issueInfo = ((ContextMenu)menuItem.Parent).Owner.DataContext as IssueInfo;

            string subject = String.Format(AppResources.SHARE_SUBJECT1, issueInfo.PublicationDisplayName);
            string body = String.Format(AppResources.SHARE_BODY1, issueInfo.PublicationDisplayName);
            string link = String.Format("http://www.magazinestore.example/browse/issues/index.jsp?productId={0}&skuId={1}", issueInfo.PubId, issueInfo.IssueId);

            ShareLinkTask shareLinkTask = new ShareLinkTask();
            shareLinkTask.Title = subject;
            shareLinkTask.LinkUri = new Uri(link, UriKind.Absolute);            
            shareLinkTask.Message = body;

            shareLinkTask.Show();
        }
        #endregion

        /// <summary>
        /// Hold on a library item opens the full library context menu.
        /// </summary>
        private void StackPanel_Hold_1(object sender, System.Windows.Input.GestureEventArgs e)
        {
            StackPanel panel = sender as StackPanel;
            IssueInfo issueInfo = panel.DataContext as IssueInfo;
            CreateContextMenu(sender as StackPanel, issueInfo);
        }

        /// <summary>
        /// Records a tap event that carries PubId and IssueId, then opens the issue in the Reader
        /// page.
        /// </summary>
        private void StackPanel_Tap_1(object sender, System.Windows.Input.GestureEventArgs e)
        {
            StackPanel panel = sender as StackPanel;
            IssueInfo issueInfo = panel.DataContext as IssueInfo;
            AnalyticsTrackingEvent analyticEvent = new AnalyticsTrackingEvent()
            {
                EventName = "Library - Click on Issue",
                IsTimed = false,
                EventParameters = new List<AnalyticsParam>()
                   {
                       new AnalyticsParam(){ Name = "PubId", Value =  issueInfo.PubId},
                       new AnalyticsParam(){ Name = "IssueId", Value =  issueInfo.IssueId}
                   }
            };
            AnalyticsManager.Instance.TrackEvent(analyticEvent);

            NavigateTo("Reader", issueInfo);
        }

        /// <summary>
        /// Hold on an archive item opens the Restore-only menu.
        /// </summary>
        private void StackPanel_Hold_2(object sender, System.Windows.Input.GestureEventArgs e)
        {
            StackPanel panel = sender as StackPanel;
            IssueInfo issueInfo = panel.DataContext as IssueInfo;
            CreateContextMenuArchive(sender as StackPanel, issueInfo);
        }

        private void StackPanel_Tap_2(object sender, System.Windows.Input.GestureEventArgs e)
        {
        }

        /// <summary>
        /// Builds the query string by plain concatenation. Commas are stripped from the name, title
        /// and date, and the name, title and thumbnail are escaped. The reader always opens at page 1.
        /// For example, pubName "Foo, Bar" becomes "Foo Bar".
        /// </summary>
        private void NavigateTo(string pageName, IssueInfo issueInfo)
        {
            var sb = new StringBuilder("/" + pageName + ".xaml");
            sb.Append("?pubId=" + issueInfo.PubId);
            sb.Append("&issueId=" + issueInfo.IssueId);
            sb.Append("&pubName=" + Uri.EscapeDataString(issueInfo.PublicationDisplayName.Replace(",", "")));
            sb.Append("&pubDate=" + Uri.EscapeDataString(issueInfo.IssueTitle.Replace(",", "")));
            sb.Append("&coverDate=" + issueInfo.IssueDate.Replace(",", ""));
            sb.Append("&thumbnail=" + Uri.EscapeDataString(issueInfo.Thumbnail));
            sb.Append("&pageNum=" + 1);
            sb.Append("&showPage=true");

            // With pageName "Reader", PubId 12 and IssueId 34, the URI begins
            // "/Reader.xaml?pubId=12&issueId=34&pubName=", followed by the escaped name.
            NavigationService.Navigate(new Uri(sb.ToString(), UriKind.Relative));
        }
         
        #region App Bar/ Auto dowloads

        /// <summary>
        /// Asks in a full-screen dialog whether to turn on Wi-Fi auto downloads. It offers a link
        /// to the settings page as extra content. The choice is written to SettingManager when the
        /// dialog is dismissed.
        /// </summary>
        private void ShowAutoDownloadMessageBox()
        {
            HyperlinkButton hyperlinkButton = new HyperlinkButton();
            hyperlinkButton.Content = "Go to Settings";
            hyperlinkButton.Margin = new Thickness(0, 28, 0, 8);
            hyperlinkButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            hyperlinkButton.Click += hyperlinkButton_Click;
            Microsoft.Phone.Controls.TiltEffect.SetIsTiltEnabled(hyperlinkButton, true);
            
            var messageBox = new CustomMessageBox()
            {
                Caption = AppResources.MSG_WIFI_AUTODOWNLOAD,
                Message = AppResources.MSG_WIFI_AUTODOWNLOAD_BODY,
                Content = hyperlinkButton,
                LeftButtonContent = AppResources.YES,
                RightButtonContent = AppResources.NO,
                IsFullScreen = true
            };

            // Only the two buttons store settings. Any other dismissal leaves UserSettings null,
            // so OnNavigatedTo asks again next time.
            messageBox.Dismissed += (s1, e1) =>
            {
                switch (e1.Result)
                {
                    // Yes stores 60 auto-download days and 90 auto-delete days, saves them, asks
                    // the app to schedule auto downloads and shows the queue counter flag.
                    case CustomMessageBoxResult.LeftButton:

                        SettingManager.Instance.UserSettings = new FenreVo.Model.Shared.SettingsInfo();
                        SettingManager.Instance.UserSettings.AutoDownloadDays = 60;
                        SettingManager.Instance.UserSettings.AutoDeleteDays = 90;

                        SettingManager.Instance.SaveSettings();

                        ((App)App.Current).TryToScheduleAutoDownloads();

                        this.ShowQueueCount = true;
                        
                        break;
                    case CustomMessageBoxResult.RightButton:

                        // No stores a fresh SettingsInfo with both day counts at 0. That still
                        // counts as answered for the OnNavigatedTo check.
                        SettingManager.Instance.UserSettings = new FenreVo.Model.Shared.SettingsInfo();
                        SettingManager.Instance.UserSettings.AutoDownloadDays = 0;
                        SettingManager.Instance.UserSettings.AutoDeleteDays = 0;
                        SettingManager.Instance.SaveSettings();
                        break;
                    default:
                        break;
                }
            };

            messageBox.Show();
        }

        private void hyperlinkButton_Click(Object sender, RoutedEventArgs e)
        {
            // Opens the Wi-Fi auto-download settings page from the link inside the dialog.
            NavigationService.Navigate(new Uri("/Views/Settings/WifiAutoDownloadsPage.xaml", UriKind.Relative));
        }

        private void btnJoin_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Views/Settings/JoinPage.xaml", UriKind.Relative));
        }

        private void btnSignIn_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Views/Settings/AccountPage.xaml", UriKind.Relative));
        }

        #endregion

        #region TextBlock Bindings

        // Queue TextBlock for Items in the Queue
        private void QueueTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            // The text block's DataContext is the queued-downloads collection itself, not the
            // page, unlike QueueCounter.
            txtQueue = sender as TextBlock;
            txtQueue.DataContext = TalnonoReaderWin8.Util.DownloadManager.Instance.QueuedDownloads;
        }
        #endregion

        #region Sort
        private void Sort_Click(object sender, EventArgs e)
        {
            // Cycles 0 → 1 → 2 → 0. From ReverseAlphaSort (2) it wraps to ReverseChronoSort (0),
            // and from 0 it moves to 1.
            this.sortMode = (this.sortMode == LibraryPage.ReverseAlphaSort) ? LibraryPage.ReverseChronoSort : this.sortMode + 1;

            SortCollections();

            // Rebinding is required because SortCollections replaced both collections with new
            // instances.
            LibraryList.ItemsSource = this.libraryCollection;
            ArchiveList.ItemsSource = this.archiveCollection;
        }
        #endregion
    }
}
