/*
 * Shows one magazine issue or excerpt in three views: single pages (portrait slide view) or
 * two-page spreads (landscape slide view), article text built from downloaded HTML, and a table of
 * contents. OnNavigatedTo reads the query string once and calls StartReading. StartReading fetches
 * the issue from the web service, starts an IssueContentDownloader and picks the first view. The
 * downloader's PropertyChanged events later open the text view or fall back to pages. The two
 * SelectionChanged handlers keep both slide views on the same page through the shared issue,
 * currentPage and pageNumber, render pages on demand and free bitmaps further away. A half-second
 * timer tells a single tap from a double tap, so a single tap can hit-test the page's link areas.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Shapes;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Primitives;
using Telerik.Windows.Controls.SlideView;
using Windows.Storage;
using Windows.System;
using BrideZo.Common;
using BrideZo.Resources;
using FenreVo.Model.Explore;
using FenreVo.Model.Library;
using FenreVo.Model.Shop;
using FenreVo.PdfRasterization;
using FenreVo.Services;
using FenreVo.Util;
using FenreVo.ViewModels;
using Microsoft.Phone.Tasks;
using Page = FenreVo.Model.Library.Page;
using Publication = FenreVo.Model.Shop.Publication;

namespace BrideZo
{
    public partial class Reader : PhoneApplicationPage
    {
        /// <summary>
        /// Filled from the navigation query string in OnNavigatedTo; each stays empty when its key
        /// is absent, and most are passed on to the reading-list item.
        /// </summary>
        string thumbnailUrl = "";
        string blurb = "";
        string pubId = "";
        string issueId = "";
        string catId = "";
        string catName = "";
        string excerptId = "";
        string productUrl = "";
        string articleTitle = "";
        string articleFilename = "";
        string publicationName = "";
        string publicationDate = "";
        string coverDate = "";
        /// <summary>
        /// Set from the frame orientation on first navigation and on every orientation change; it
        /// decides which slide view supplies the tapped page and how the text-view button is
        /// offered.
        /// </summary>
        private bool isLandscape = false;
        private Issue issue;
        private IssueContentDownloader downloader;
        /// <summary>
        /// True only when the query string carries an excerptId. It switches StartReading to the
        /// excerpt feed, hides the contents button and makes the page open in text view.
        /// </summary>
        private bool isExcerpt = false;
        private bool startWithPageView = false;
        private bool startWithToc = false;
        /// <summary>
        /// Once set for an excerpt whose text was empty or failed to load, the back key and the
        /// application bar stop offering the text view for the rest of the page's life.
        /// </summary>
        private bool suppressTextView = false;
        /// <summary>
        /// Parsed with Int16.Parse, so a query value outside -32768..32767 or not numeric throws
        /// during navigation.
        /// </summary>
        private int articleIndex = 0;
        /// <summary>
        /// Base size for the article text; FontSizeIcon_Click toggles it between 18 and 27, and
        /// Parse_Html_Content scales each block from it.
        /// </summary>
        private double theFontSize = 18d;
        private string articleHtml = "";
        /// <summary>
        /// Distance, in bound folio pairs, at which PagesPortrait_SelectionChanged drops rendered
        /// page bitmaps: 3 on low-memory devices, 5 otherwise.
        /// </summary>
        private int offset = App.IsLowMemDevice ? 3 : 5;
        private ReadingListItemViewModel readingListItem;
        private Page currentPage;
        /// <summary>
        /// A value of 1 is read by StartReading as "no bookmarked page" and replaced with the
        /// number of the first page in the issue.
        /// </summary>
        private int pageNumber = 1;
        private bool isTextView = false;
        private bool isFromBookmark = false;
        /// <summary>
        /// True only from the constructor until the first OnNavigatedTo, so coming back to this
        /// page instance does not reload the issue.
        /// </summary>
        bool _isNewPageInstance;
        /// <summary>
        /// While false, the matching SelectionChanged handler returns at once, so selections made
        /// while the slide views fill up cannot move currentPage away from the bookmarked page.
        /// </summary>
        bool navigatedToBookmarkLandscape = false;
        bool navigatedToBookmarkPortrait = false;
        /// <summary>
        /// Article chosen for the text view. Excerpts keep it after loading so the back key can
        /// return to the text; full issues clear it so the next request picks again from
        /// pageNumber.
        /// </summary>
        FenreVo.Model.Library.TextArticle _article;
        bool articleLoaded;
        /// <summary>
        /// Guards Show_Text_View against running twice at once; every exit path of that method
        /// clears it.
        /// </summary>
        bool showingTextView;
        /// <summary>
        /// True while the tapped page image is at zoom 1; the landscape double tap zooms in only
        /// then.
        /// </summary>
        bool readyToGrow = true;
        RadWindow popup;
        /// <summary>
        /// Page whose article list filled the popup; ArticleTitle_Click indexes that same list with
        /// the button's Tag.
        /// </summary>
        int popupPageNumber;
        List<ConvertedTextBlock> convertedHtmlList = null;
        ObservableCollection<ConvertedTextBlock> convertedHtmlCollection = null;
        /// <summary>
        /// Non-null while a single tap waits out its half second; a second tap in that time stops
        /// and clears it, so DoTapStuff does nothing and the gesture is left to the double-tap
        /// handler.
        /// </summary>
        DispatcherTimer tapTimer;
        PanAndZoomImage tappedImage;
        ManipulationCompletedEventArgs tapEvent;

        public Reader()
        {
            InitializeComponent();
            this._isNewPageInstance = true;
        }

        /// <summary>
        /// Back has two special cases. For an excerpt shown as pages, whose article HTML has
        /// already loaded, it returns to the text view instead of leaving. With the article popup
        /// open, it closes the popup and shows pages, because the popup itself ignores the back
        /// button. Any other case uses the default back navigation.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            if (isExcerpt && PageView.Visibility == System.Windows.Visibility.Visible && !suppressTextView)
            {
                bool useExistingArticleHtml = false;
                if (this._article != null && articleHtml != null && !articleHtml.Trim().Equals(""))
                {
                    useExistingArticleHtml = true;
                }

                if (useExistingArticleHtml)
                {
                    this.Show_Text_View(this._article, useExistingArticleHtml);
                    e.Cancel = true;
                    return;
                }
            }
            else if(popup != null && popup.IsOpen)
            {
                // Page view is shown before the popup closes, so the page under the popup is
                // visible the moment it goes away.
                Show_Page_View();
                popup.IsOpen = false;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// An excerpt whose text view is still allowed stays on this page; in every other case the
        /// method navigates back.
        /// </summary>
        private void ShowTextOrGoBack()
        {
            if (this.isExcerpt && !this.suppressTextView)
            {
                return;
            }

            this.NavigationService.GoBack();
        }

        /// <summary>
        /// Tells the downloader to stop and disposes it when the page is left by Back, so it does not
        /// keep working once the page is gone; a page left forward keeps it for its return.
        /// </summary>
        protected override void OnNavigatingFrom(System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);
            if (downloader != null && e.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
            {
                downloader.KillIt = true;
                downloader.Dispose();
            }
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            if (this._isNewPageInstance)
            {
                ApplicationBar.IsVisible = false;
                // Any of the three landscape values counts as landscape. A LandscapeRight frame
                // gets a 30-pixel right margin, other landscape values a 30-pixel left margin. The
                // article list is capped at 475 pixels in landscape and 770 in portrait.
                if (((PhoneApplicationFrame)App.Current.RootVisual).Orientation == PageOrientation.Landscape || ((PhoneApplicationFrame)App.Current.RootVisual).Orientation == PageOrientation.LandscapeLeft || ((PhoneApplicationFrame)App.Current.RootVisual).Orientation == PageOrientation.LandscapeRight)
                {
                    isLandscape = true;
                }
                if (isLandscape)
                {
                    if (((PhoneApplicationFrame)App.Current.RootVisual).Orientation == PageOrientation.LandscapeRight)
                    {
                        LayoutRoot.Margin = new System.Windows.Thickness(0, 0, 30, 0);
                    }
                    else
                    {
                        LayoutRoot.Margin = new System.Windows.Thickness(30, 0, 0, 0);                        
                    }
                    ArticleList.MaxHeight = 475;
                }
                else
                {
                    ArticleList.MaxHeight = 770;
                }

                // Each key is optional. A missing key keeps the field's initial value.
                if (NavigationContext.QueryString.ContainsKey("index"))
                    articleIndex = Int16.Parse(NavigationContext.QueryString["index"]);
                if (NavigationContext.QueryString.ContainsKey("blurb"))
                    blurb = NavigationContext.QueryString["blurb"];
                if (NavigationContext.QueryString.ContainsKey("pubId"))
                    pubId = NavigationContext.QueryString["pubId"];
                if (NavigationContext.QueryString.ContainsKey("issueId"))
                    issueId = NavigationContext.QueryString["issueId"];
                if (NavigationContext.QueryString.ContainsKey("catId"))
                    catId = NavigationContext.QueryString["catId"];
                if (NavigationContext.QueryString.ContainsKey("catName"))
                    catName = NavigationContext.QueryString["catName"];
                if (NavigationContext.QueryString.ContainsKey("excerptId"))
                {
                    // The presence of excerptId alone, whatever its value, makes the page work in
                    // excerpt mode.
                    excerptId = NavigationContext.QueryString["excerptId"];
                    isExcerpt = true;
                }
                if (NavigationContext.QueryString.ContainsKey("productUrl"))
                    productUrl = NavigationContext.QueryString["productUrl"];
                if (NavigationContext.QueryString.ContainsKey("articleTitle"))
                {
                    articleTitle = NavigationContext.QueryString["articleTitle"];
                    LoadingArticleTitle.Text = articleTitle;
                }
                if (NavigationContext.QueryString.ContainsKey("articleFilename"))
                    articleFilename = NavigationContext.QueryString["articleFilename"];
                if (NavigationContext.QueryString.ContainsKey("pubName"))
                    publicationName = NavigationContext.QueryString["pubName"];
                // The loading caption uses publicationName, which is read just above, so the order
                // of these checks matters; without pubDate no caption is built at all.
                if (NavigationContext.QueryString.ContainsKey("pubDate"))
                {
                    publicationDate = NavigationContext.QueryString["pubDate"];
                    LoadingPublicationName.Text = publicationName + " - " + publicationDate;
                }
                if (NavigationContext.QueryString.ContainsKey("coverDate"))
                    coverDate = NavigationContext.QueryString["coverDate"];
                if (NavigationContext.QueryString.ContainsKey("thumbnail"))
                    thumbnailUrl = NavigationContext.QueryString["thumbnail"];
                // Int32.Parse throws FormatException for a non-numeric pageNum.
                if (NavigationContext.QueryString.ContainsKey("pageNum"))
                    pageNumber = Int32.Parse(NavigationContext.QueryString["pageNum"]);
                // Only the presence of showToc and showPage is tested; their values are ignored.
                if (NavigationContext.QueryString.ContainsKey("showToc"))
                    startWithToc = true;
                if (NavigationContext.QueryString.ContainsKey("showPage"))
                    startWithPageView = true;

                // isExcerpt == false passes true for a full issue and false for an excerpt. The
                // item carries the starting pageNumber, which UpdateApplicationBar keeps in step
                // for bookmarks and pins.
                readingListItem = new ReadingListItemViewModel(articleIndex, pubId, issueId, catId, catName, excerptId, isExcerpt == false, false, productUrl, publicationName, blurb, publicationDate, coverDate, articleTitle, thumbnailUrl, DateTime.Now, pageNumber, false);
                // StartReading is async void and is not awaited, so the page finishes navigation
                // and clears _isNewPageInstance while the issue is still being fetched.
                this.StartReading(pubId, issueId, excerptId);
            }
            this._isNewPageInstance = false;
        }

        /// <summary>
        /// Flattens the articles of all TOC sections in section order, then groups them by each
        /// article's SectionTitle. It is reached only through LoadToc, which Show_TOC calls after
        /// checking that sections exist.
        /// </summary>
        private List<Group<FenreVo.Model.Library.TextArticle>> GetTocSections()
        {
            var articleList = new List<FenreVo.Model.Library.TextArticle>();
            foreach (ArticleSection section in issue.TOCArticleSections)
            {
                articleList.AddRange(section.Articles);
            }
            return GetItemGroups<FenreVo.Model.Library.TextArticle>(articleList, c => c.SectionTitle);
        }

        /// <summary>
        /// LINQ grouping yields groups in order of each key's first appearance, with items in their
        /// original order. For example, keys A, B, A give group A with the first and third items,
        /// then group B with the second.
        /// </summary>
        private static List<Group<T>> GetItemGroups<T>(IEnumerable<T> itemList, Func<T, string> getKeyFunc)
        {
            var groupList = from item in itemList
                            group item by getKeyFunc(item) into g
                            select new Group<T>(g.Key, g);
            return groupList.ToList();
        }

        /// <summary>
        /// Loads the issue, starts the downloader, and picks the first view. An excerpt opens in
        /// text view unless showPage was given. A full issue opens on the bookmarked page, or the
        /// first page when pageNumber is 1, with showToc and showPage able to override. Because it
        /// is async void, exceptions from the awaited calls are not caught here.
        /// </summary>
        private async void StartReading(string pubId, string issueId, string excerptId)
        {
            if (isExcerpt)
            {
                this.issue = await WebServiceHelper.Instance.GetExcerptDataFeed(pubId, issueId, excerptId);
            }
            else
            {
                this.issue = await WebServiceHelper.Instance.GetIssueWithArticleInfo(pubId, issueId);
            }
            
            // A null issue from either feed ends the reading session: a message, a hidden bar, and
            // back navigation when there is a page to return to.
            if (this.issue == null)
            {
                MessageBox.Show("There was an error loading this magazine from the server. Please try again later.");
                this.ApplicationBar.IsVisible = false;
                if (this.NavigationService.CanGoBack)
                {
                    this.NavigationService.GoBack();
                }
                return;
            }

            if (isExcerpt && !startWithPageView)
                isTextView = true;

            // The handler is attached before DownloadAsync is called, so none of the downloader's
            // property notifications are raised before this page listens.
            downloader = new IssueContentDownloader(issue, isExcerpt, readingListItem);
            downloader.PropertyChanged += downloader_PropertyChanged;
            downloader.DownloadAsync();

            PubName.Text = issue.PubName;
            PubDate.Text = issue.IssueTitle;
            TocPubName.Text = issue.PubName;
            TocPubDate.Text = issue.IssueTitle;

            // With isFromBookmark false, both navigation flags are set at once, so the excerpt's
            // slide views react to selection immediately.
            if (isExcerpt && !startWithPageView)
            {
                GetProductInfo();
                PagesPortrait.ItemsSource = issue.PortraitFolioPairs;
                PagesLandscape.ItemsSource = issue.BoundFolioPairs;

                if (!isFromBookmark)
                {
                    navigatedToBookmarkLandscape = true;
                    navigatedToBookmarkPortrait = true;
                }
            }
            else
            {
                // The first folio pair's left page number is used, or its right page number when
                // the pair has no left page. With no bookmark to land on, both selection handlers
                // are enabled straight away.
                if (pageNumber == 1)
                {
                    if (this.issue.FolioPairs[0].LeftPage != null)
                    {
                        pageNumber = this.issue.FolioPairs[0].LeftPage.Number;
                    }
                    else if (this.issue.FolioPairs[0].RightPage != null)
                    {
                        pageNumber = this.issue.FolioPairs[0].RightPage.Number;
                    }

                    navigatedToBookmarkLandscape = true;
                    navigatedToBookmarkPortrait = true;
                }
                Page thePage = await this.issue.GetPage(pageNumber);
                currentPage = thePage;
                PagesPortrait.ItemsSource = issue.PortraitFolioPairs;                
                PagesLandscape.ItemsSource = issue.BoundFolioPairs;
                // A bookmarked page: the portrait view jumps to the pair at GetPageSequence and
                // the landscape view to the pair at GetFolioIndexFromFolioString. Each jump
                // happens only when its list is already long enough, and missing page bitmaps are
                // forced to render.
                if (pageNumber > 1)
                {
                    int folioIndex = issue.GetPageSequence(currentPage.Folio);
                    if (issue.PortraitFolioPairs != null && issue.PortraitFolioPairs.Count > folioIndex)
                    {
                        navigatedToBookmarkPortrait = true;
                        
                        FolioPair fp = issue.PortraitFolioPairs[folioIndex];
                        PagesPortrait.SelectedItem = fp;
                        if (fp.LeftPage != null)
                        {
                            currentPage = fp.LeftPage;
                            if (fp.LeftPage.PageSource == null)
                            {
                                if (await downloader.ForceDownloadPageAndRender(fp.LeftPage))
                                {

                                }
                            }
                        }
                    }

                    int idx = issue.GetFolioIndexFromFolioString(currentPage.Folio);
                    if (issue.BoundFolioPairs != null && issue.BoundFolioPairs.Count > idx)
                    {
                        navigatedToBookmarkLandscape = true;
                        FolioPair fp = issue.BoundFolioPairs[idx];
                        PagesLandscape.SelectedItem = fp;
                        if (fp.LeftPage != null)
                        {
                            currentPage = fp.LeftPage;

                            if (fp.LeftPage.PageSource == null)
                            {
                                if (await downloader.ForceDownloadPageAndRender(fp.LeftPage))
                                {

                                }
                            }
                        }
                        if (fp.RightPage != null)
                        {
                            if (fp.RightPage.PageSource == null)
                            {
                                if (await downloader.ForceDownloadPageAndRender(fp.RightPage))
                                {

                                }
                            }
                        }
                    }
                    // When a list was too short for the bookmarked index, its CollectionChanged
                    // handler waits for it to grow and then makes the selection.
                    if (!navigatedToBookmarkPortrait)
                    {
                        issue.PortraitFolioPairs.CollectionChanged += new NotifyCollectionChangedEventHandler(PortraitFolioPairs_CollectionChanged);
                    }
                    if (!navigatedToBookmarkLandscape)
                    {
                        issue.BoundFolioPairs.CollectionChanged += new NotifyCollectionChangedEventHandler(BoundFolioPairs_CollectionChanged);
                    }
                }
            }
            // The three start choices are checked in turn. showToc also hides the loading view; an
            // excerpt without showPage ends in the text view.
            if (startWithToc)
            {
                this.Show_TOC();
                LoadingView.Visibility = System.Windows.Visibility.Collapsed;
            }
            if (startWithPageView)
            {
                LoadingView.Visibility = System.Windows.Visibility.Collapsed;
                PageView.Visibility = System.Windows.Visibility.Visible;
            }
            if (isExcerpt && !startWithPageView)
                this.Show_Text_View();
            UpdateApplicationBar();
        }

        /// <summary>
        /// Runs on every change to the bound pairs; the first change after which the list reaches
        /// the bookmarked folio index selects that spread and sets the flag, which makes later
        /// changes do nothing.
        /// </summary>
        void BoundFolioPairs_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            int folioIndex = issue.GetFolioIndexFromFolioString(currentPage.Folio);
            if (!navigatedToBookmarkLandscape && issue.BoundFolioPairs.Count > folioIndex)
            {
                navigatedToBookmarkLandscape = true;
                PagesLandscape.SelectedItem = issue.BoundFolioPairs[folioIndex];
            }
        }

        /// <summary>
        /// Portrait counterpart of the handler above. It uses GetPageSequence as the index and
        /// selects the single-page pair once the list is long enough.
        /// </summary>
        void PortraitFolioPairs_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            int folioIndex = issue.GetPageSequence(currentPage.Folio);
            if (!navigatedToBookmarkPortrait && issue.PortraitFolioPairs.Count > folioIndex)
            {
                navigatedToBookmarkPortrait = true;
                PagesPortrait.SelectedItem = issue.PortraitFolioPairs[folioIndex];
            }
        }

        private void LoadToc()
        {
            TOCList.ItemsSource = GetTocSections();
        }

        /// <summary>
        /// Replaces everything in the article panel with a centered, wrapped notice that the text
        /// is unavailable.
        /// </summary>
        private void AddNoText()
        {
            this.ArticleStackPanel.Children.Clear();

            TextBlock block = new TextBlock();
            block.Text = "The text for this article could not be retrieved. Tap on any of the images above to view the full page instead.";
            block.FontSize = 16;
            block.LineHeight = 21;
            block.CharacterSpacing = 20;
            block.TextAlignment = TextAlignment.Center;
            block.TextWrapping = TextWrapping.Wrap;
            this.ArticleStackPanel.Children.Add(block);
        }

        /// <summary>
        /// Replaces the article panel's contents with a centered "loading" line and an
        /// indeterminate progress bar.
        /// </summary>
        private void AddLoadingText()
        {
            this.ArticleStackPanel.Children.Clear();

            TextBlock block = new TextBlock();
            block.Text = "article text loading...";
            block.FontSize = 16;
            block.LineHeight = 21;
            block.CharacterSpacing = 20;
            block.TextAlignment = TextAlignment.Center;
            this.ArticleStackPanel.Children.Add(block);

            ProgressBar newProgressBar = new ProgressBar();
            newProgressBar.IsIndeterminate = true;
            newProgressBar.IsEnabled = true;
            this.ArticleStackPanel.Children.Add(newProgressBar);
        }

        /// <summary>
        /// Moves the portrait view to the page bookmarked "toc", then shows the contents list. An
        /// issue without TOC sections shows the page view instead.
        /// </summary>
        private async void Show_TOC()
        {
            if (this.LoadingView.Visibility == System.Windows.Visibility.Visible)
            {
                this.LoadingView.Visibility = System.Windows.Visibility.Collapsed;
            }

            Page tocPage = null;

            // Any failure in the lookup is swallowed, for example a page whose Bookmark is null or
            // a sequence index outside the portrait list; the contents view is still attempted
            // below.
            try
            {
                foreach (Page page in this.issue.Pages)
                {
                    if (page.Bookmark.Equals("toc"))
                    {
                        tocPage = page;
                        break;
                    }
                }

                if (tocPage != null)
                {
                    PagesPortrait.SelectedItem = issue.PortraitFolioPairs[issue.GetPageSequence(tocPage.Folio)];
                }
            }
            catch { }

            if (this.issue.TOCArticleSections != null && issue.TOCArticleSections.Count > 0)
            {
                this.LoadToc();
                this.PageView.Visibility = System.Windows.Visibility.Collapsed;
                this.TextView.Visibility = System.Windows.Visibility.Collapsed;
                this.TocView.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.PageView.Visibility = System.Windows.Visibility.Visible;
                this.TextView.Visibility = System.Windows.Visibility.Collapsed;
                this.TocView.Visibility = System.Windows.Visibility.Collapsed;
            }

            this.UpdateApplicationBar();
        }

        /// <summary>
        /// Looks for the portrait pair whose left page number equals pageNumber and selects it.
        /// When the landscape view has no selection yet, it also selects the spread holding
        /// currentPage and renders both of its sides. It then shows the page view and leaves text
        /// mode.
        /// </summary>
        private async void Show_Page_View()
        {
            FolioPair fp;
            FolioPair bp;
            bool foundPage = false;
            for (int i = 0; i < issue.PortraitFolioPairs.Count; i++)
            {
                fp = issue.PortraitFolioPairs[i];
                if (fp.LeftPage != null)
                {
                    if (fp.LeftPage.Number == this.pageNumber)
                    {
                        foundPage = true;
                        this.PagesPortrait.SelectedItem = fp;

                        if (fp.LeftPage == null)
                        {
                            if (!Microsoft.Phone.Net.NetworkInformation.DeviceNetworkInformation.IsNetworkAvailable && isExcerpt)
                            {
                                MessageBox.Show("You are not connected to the Internet");
                                ShowTextOrGoBack();
                                return;
                            }
                            else
                            {
                                await downloader.ForceDownloadPageAndRender(fp.LeftPage);
                            }
                        }

                        // Only the first time: once the landscape view has a selection, the
                        // portrait and landscape handlers keep the two views in step themselves.
                        if (this.PagesLandscape.SelectedItem == null)
                        {
                            if (currentPage == null)
                            {
                                currentPage = fp.LeftPage;
                            }
                            FolioPair tfp = issue.BoundFolioPairs[issue.GetFolioIndexFromFolioString(currentPage.Folio)];
                            this.PagesLandscape.SelectedItem = tfp;

                            // If either side of the spread lacks a bitmap, both sides are rendered
                            // again from their PDFs at 480 pixels wide.
                            bool y = false;
                            if (tfp.LeftPage != null && tfp.LeftPage.PageSource == null)
                            {
                                y = true;
                            }
                            if (tfp.RightPage != null && tfp.RightPage.PageSource == null)
                            {
                                y = true;
                            }
                            if (y)
                            {
                                if (await GeneratePagesForFolioPair(tfp, true))
                                {

                                }
                            }
                        }

                        break;
                    }
                }
            }

            // If the page number wasn't found in the portrait,  the user switched orientation to Mag. Pick the first
            // page in the magazine for the portrait
            if (!foundPage)
            {
                // The first portrait pair needs a left page here; that page also becomes
                // pageNumber and currentPage, so bookmarks and the bar follow it.
                fp = issue.PortraitFolioPairs[0];
                this.pageNumber = fp.LeftPage.Number;
                this.currentPage = fp.LeftPage;
                this.PagesPortrait.SelectedItem = fp;
                
                if (fp.LeftPage.PageSource == null)
                {
                    if (await downloader.ForceDownloadPageAndRender(fp.LeftPage))
                    {

                    }
                }

                if (this.PagesLandscape.SelectedItem == null)
                {
                    bp = issue.BoundFolioPairs[issue.GetFolioIndexFromFolioString(currentPage.Folio)];
                    this.PagesLandscape.SelectedItem = bp;

                    bool y = false;
                    if (bp.LeftPage != null && bp.LeftPage.PageSource == null)
                    {
                        y = true;
                    }
                    if (bp.RightPage != null && bp.RightPage.PageSource == null)
                    {
                        y = true;
                    }
                    if (y)
                    {
                        if (await GeneratePagesForFolioPair(bp, true))
                        {

                        }
                    }
                }
                foundPage = true;
            }

            // Display the page view
            if (foundPage)
            {
                // foundPage is always true by this point, since the fallback above sets it.
                this.LoadingView.Visibility = System.Windows.Visibility.Collapsed;
                this.TocView.Visibility = System.Windows.Visibility.Collapsed;
                this.TextView.Visibility = System.Windows.Visibility.Collapsed;
                this.PageView.Visibility = System.Windows.Visibility.Visible;
                this.isTextView = false;
            }

            this.UpdateApplicationBar();
        }

        /// <summary>
        /// Chooses an article, shows thumbnails of its spread, reads its HTML from the downloader's
        /// folder and shows the text. With useExistingArticleHtml it only makes the already built
        /// text visible again. Empty HTML or any failure falls back to the page view: an excerpt
        /// then gives up text view for good, a full issue just clears the article. A page with
        /// several articles opens a choice popup instead.
        /// </summary>
        private async void Show_Text_View(FenreVo.Model.Library.TextArticle article = null, bool useExistingArticleHtml = false)
        {
            // A call made while another is still running is dropped rather than queued.
            if (showingTextView)
            {
                return;
            }

            showingTextView = true;
            this.isTextView = true;
            this.ApplicationBar.IsVisible = false;
            if (PageView.Visibility == System.Windows.Visibility.Visible)
            {
                this.PageView.Visibility = System.Windows.Visibility.Collapsed;
            }
            this.TocView.Visibility = System.Windows.Visibility.Collapsed;

            if (!useExistingArticleHtml)
            {
                try
                {
                    if (this._article == null)
                    {
                        this._article = article;
                    }

                    // An article passed in is used only when none is remembered; otherwise one is
                    // looked up from the page-to-article map.
                    if (_article == null)
                    {
                        if (issue.PageNumberToArticlesMapping != null && issue.PageNumberToArticlesMapping.Count > 0)
                        {
                            if (isExcerpt)
                            {
                                // An excerpt reads the first article on the left page of the
                                // second portrait pair; this needs at least two portrait pairs,
                                // and that pair needs a left page.
                                _article = issue.PageNumberToArticlesMapping[issue.PortraitFolioPairs[1].LeftPage.Number][0];
                            }
                            else
                            {
                                // For a full issue, a page with no map entry throws
                                // KeyNotFoundException, which the general catch below turns into
                                // the page view.
                                if (issue.PageNumberToArticlesMapping[pageNumber].Count() > 1)
                                {
                                    ShowMultipleArticlesPopup(pageNumber);
                                    showingTextView = false;
                                    return;
                                }
                                else
                                {
                                    _article = issue.PageNumberToArticlesMapping[pageNumber][0];
                                }
                            }
                        }
                    }

                    FolioPair fp;
                    if (_article != null)
                    {
                        this.currentPage = issue.GetPageFast(_article.Folio);
                        int idx = issue.GetFolioIndexFromFolioString(_article.Folio);
                        fp = issue.FolioPairs[idx];
                    }
                    else
                    {
                        // Without an article the second folio pair's thumbnails are shown, but
                        // reading _article.FileName below then throws, and the general catch falls
                        // back to the page view.
                        fp = issue.FolioPairs[1];
                    }
                    
                    if (fp.LeftPage != null)
                    {
                        if (fp.LeftPage.RenderedThumbnail == null)
                        {
                            await downloader.ForceDownloadPageAndRender(fp.LeftPage);
                        }
                    }
                    if (fp.RightPage != null)
                    {
                        if (fp.RightPage.RenderedThumbnail == null)
                        {
                            await downloader.ForceDownloadPageAndRender(fp.RightPage);
                        }
                    }
                    this.Thumbnails.DataContext = fp;

                    // The HTML file is named by the article and read as a whole from the
                    // downloader's local folder.
                    StorageFile file = await downloader.LocalFolder.GetFileAsync(_article.FileName);
                    this.articleHtml = "";
                    Stream stream = await file.OpenStreamForReadAsync();
                    using (StreamReader sr = new StreamReader(stream))
                    {
                        this.articleHtml = sr.ReadToEnd();
                    }

                    // A blank file (empty or only whitespace) counts as no text.
                    if (articleHtml.Trim().Equals(""))
                    {
                        showingTextView = false;
                        if (isExcerpt)
                        {
                            suppressTextView = true;
                        }
                        else
                        {
                            this._article = null;
                        }
                        Show_Page_View();
                    }
                    else
                    {
                        // A full issue forgets the article right after loading, so the next text
                        // view request picks one again from the current page.
                        if (!isExcerpt)
                        {
                            this._article = null;
                        }
                        if (this.LoadingView.Visibility == System.Windows.Visibility.Visible)
                        {
                            this.LoadingView.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        this.TocView.Visibility = System.Windows.Visibility.Collapsed;
                        this.PageView.Visibility = System.Windows.Visibility.Collapsed;
                        this.TextView.Visibility = System.Windows.Visibility.Visible;
                        this.isTextView = true;
                        UpdateApplicationBar();
                        ApplicationBar.IsVisible = true;

                        articleLoaded = true;
                        if (!articleHtml.Trim().Equals(""))
                        {
                            // Parse_Html_Content is not awaited; the text view is already visible
                            // while the blocks are built.
                            Parse_Html_Content();
                        }
                    }
                }
                catch (FileNotFoundException)
                {
                    if (this.isTextView)
                    {
                        Show_Text_View(article);
                    }
                }
                catch (Exception)
                {
                    // For an excerpt, any failure stops text view from being offered again; for a
                    // full issue, only the chosen article is forgotten. The guard is cleared
                    // before Show_Page_View so later requests can run.
                    if (isExcerpt)
                    {
                        suppressTextView = true;
                    }
                    else
                    {
                        this._article = null;
                    }
                    this.showingTextView = false;
                    Show_Page_View();
                }
            }
            else
            {
                // The text blocks built earlier are still bound to the article list, so only the
                // views and the bar need switching.
                if (this.LoadingView.Visibility == System.Windows.Visibility.Visible)
                {
                    this.LoadingView.Visibility = System.Windows.Visibility.Collapsed;
                }
                this.TextView.Visibility = System.Windows.Visibility.Visible;
                this.isTextView = true;
                UpdateApplicationBar();
                ApplicationBar.IsVisible = true;
            }

            // Also reached after the empty-text fallback and after both catch blocks.
            this.showingTextView = false;
        }

        /// <summary>
        /// Builds a centered popup with one hyperlink per article on the given page. Each link's
        /// Tag holds its position in the page's article list, and that position is turned back into
        /// an article on click. Back and outside taps do not close the popup; OnBackKeyPress closes
        /// it instead.
        /// </summary>
        private void ShowMultipleArticlesPopup(int pageNumber)
        {
            this.popupPageNumber = pageNumber;
            popup = new RadWindow();
            popup.WindowSizeMode = WindowSizeMode.FitContentOnce;
            popup.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            popup.IsAnimationEnabled = true;
            popup.IsClosedOnBackButton = false;
            popup.IsClosedOnOutsideTap = false;
            popup.Placement = Telerik.Windows.Controls.PlacementMode.Center;

            RadScaleAnimation scaleAnimation = new RadScaleAnimation();
            popup.OpenAnimation = scaleAnimation;

            // The window itself is transparent; the border supplies a half-transparent black panel
            // (alpha 100) with a white 1-pixel outline.
            popup.Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));

            int count = 0;
            Border outerbord = new Border();
            outerbord.Background = new SolidColorBrush(Color.FromArgb(100, 0, 0, 0));
            outerbord.BorderThickness = new Thickness(1);
            outerbord.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            outerbord.Width = 430;
            outerbord.Margin = new Thickness(25, 0, 25, 0);
            outerbord.Padding = new Thickness(16);
            outerbord.HorizontalAlignment = HorizontalAlignment.Center;
            outerbord.VerticalAlignment = VerticalAlignment.Center;

            popup.Content = outerbord;
            StackPanel sp = new StackPanel { Width = 430, HorizontalAlignment = HorizontalAlignment.Center};
            TextBlock t = new TextBlock();
            t.Text = "Which article do you want to read?";
            t.FontFamily = (FontFamily)App.Current.Resources["PhoneFontFamilyRegular"];
            t.FontSize = 22;
            t.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            t.Margin = new Thickness(20, 0, 20, 0);
            t.TextTrimming = TextTrimming.WordEllipsis;
            t.TextAlignment = TextAlignment.Left;
            sp.Children.Add(t);

            // Links follow the order of the page's article list, so Tag 0 is the first article, 1
            // the second, and so on.
            foreach (FenreVo.Model.Library.TextArticle article in issue.PageNumberToArticlesMapping[pageNumber])
            {
                HyperlinkButton HPB;
                HPB = new System.Windows.Controls.HyperlinkButton()
                {
                    Content = article.Title,
                    Margin = new Thickness(8, 24, 8, 0),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                    Tag = count,
                };
                HPB.Click += ArticleTitle_Click;
                TiltEffect.SetIsTiltEnabled(HPB, true);
                sp.Children.Add(HPB);
                count++;
            }

            outerbord.Child = sp;

            popup.IsOpen = true;
        }

        /// <summary>
        /// Turns the link's Tag back into an index into the same page's article list, opens that
        /// article and closes the popup.
        /// </summary>
        void ArticleTitle_Click(object sender, RoutedEventArgs e)
        {
            HyperlinkButton theClick = sender as HyperlinkButton;
            int index = Int32.Parse(theClick.Tag.ToString());
            FenreVo.Model.Library.TextArticle article = issue.PageNumberToArticlesMapping[popupPageNumber][index];
            this.Show_Text_View(article);
            popup.IsOpen = false;
        }

        /// <summary>
        /// With reparse true (the default), the HTML is converted again. With false, the existing
        /// blocks are reused unless there are none. Each block's size is a multiple of theFontSize:
        /// h1 1.23, h2 1.12, p with class "byline" 0.72, anything else 1.32. At 18 that gives
        /// 22.14, 20.16, 12.96 and 23.76; at 27 it gives 33.21, 30.24, 19.44 and 35.64.
        /// </summary>
        private async Task Parse_Html_Content(bool reparse = true)
        {
            // The font-size toggle passes false, so changing size does not reread or reconvert the
            // HTML.
            if (convertedHtmlCollection == null || convertedHtmlCollection.Count == 0 || reparse)
            {
                convertedHtmlCollection = new HtmlToText().ConvertHtmlToStringCollection(articleHtml);
            }

            if (convertedHtmlCollection != null && convertedHtmlCollection.Count > 0)
            {
                this.ArticleStackPanel.Children.Clear();

                foreach (var t in convertedHtmlCollection)
                {
                    // The h1/h2 tests come first, so only paragraphs, not headings, can be treated
                    // as bylines.
                    if (t.tag.Equals("h1"))
                    {
                        t.fontSize = theFontSize * 1.23;
                        t.fontfamily = (FontFamily)App.Current.Resources["PhoneFontFamilyCondensedSemibold"];
                    }
                    else if (t.tag.Equals("h2"))
                    {
                        t.fontSize = theFontSize * 1.12;
                        t.fontfamily = (FontFamily)App.Current.Resources["PhoneFontFamilyCondensedSemibold"];
                    }
                    else if (t.tag.Equals("p") && t.classname.Equals("byline"))
                    {
                        t.fontSize = theFontSize * 0.72;
                        t.fontfamily = (FontFamily)App.Current.Resources["PhoneFontFamilyCondensedItalic"];
                    }
                    else
                    {
                        t.fontSize = theFontSize * 1.32;
                        t.fontfamily = (FontFamily)App.Current.Resources["PhoneFontFamilyRegular"];
                    }   
                    this.ArticleList.ItemsSource = convertedHtmlCollection;
                }
            }
        }

        /// <summary>
        /// The returned task is not awaited, so the product section appears later, once the feed
        /// answers.
        /// </summary>
        private void GetProductInfo()
        {
            GetPublication(productUrl);
        }

        /// <summary>
        /// The product section becomes visible only when the feed returns a publication; with null
        /// it keeps its XAML state.
        /// </summary>
        private async Task GetPublication(string url)
        {
            Publication p = await WebServiceHelper.Instance.GetPublicationFeed(url);

            if (p != null)
            {
                this.ProductSection.Visibility = System.Windows.Visibility.Visible;
                this.ProductSection.DataContext = p;
            }
        }

        /// <summary>
        /// Reacts to the downloader's progress. "DownloadedArticle" opens the text view while text
        /// mode is wanted but the text is not yet showing. An excerpt jumps to any page that has
        /// articles; a full issue only reacts to its current page. "ArticlesDownloaded" with an
        /// empty page-to-article map falls back to pages.
        /// </summary>
        async void downloader_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (this.issue != null)
            {
                if (e.PropertyName.Equals("DownloadedArticle"))
                {
                    if (isTextView)
                    {
                        if (isExcerpt && issue.PageNumberToArticlesMapping.ContainsKey(downloader.DownloadedArticle) && TextView.Visibility != System.Windows.Visibility.Visible)
                        {
                            this.pageNumber = downloader.DownloadedArticle;
                            this.currentPage = await this.issue.GetPage(this.pageNumber);
                            this.Show_Text_View();
                        }
                        else if (downloader.DownloadedArticle == currentPage.Number && TextView.Visibility != System.Windows.Visibility.Visible)
                        {
                            this.pageNumber = currentPage.Number;
                            this.Show_Text_View();
                        }
                    }
                }
                else if (e.PropertyName.Equals("ArticlesDownloaded"))
                {
                    // An empty map after all articles are in means there is no text to show; an
                    // excerpt also stops offering text view.
                    if (isTextView && issue.PageNumberToArticlesMapping.Count == 0)
                    {
                        if (isExcerpt)
                        {
                            this.suppressTextView = true;
                        }
                        this.Show_Page_View();
                    }
                }
                // Once the downloaded page count reaches the issue's page count, the page stops
                // listening to the downloader, whichever property changed.
                if (downloader.NumPagesDownloaded >= this.issue.Pages.Count())
                {
                    downloader.PropertyChanged -= downloader_PropertyChanged;                            
                }
            }
            else
            {
                downloader.PropertyChanged -= downloader_PropertyChanged;
            }
        }

        /// <summary>
        /// The image's Tag, "Left" or otherwise, chooses which page of the folio pair bound to that
        /// image becomes current before the page view is shown.
        /// </summary>
        private void Thumbnail_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Find the folio the page uses by looking for the icon
            Image img = sender as Image;
            FolioPair fp = (img as FrameworkElement).DataContext as FolioPair;

            foreach (FolioPair folioPair in issue.PortraitFolioPairs)
            {
                if (img.Tag.Equals("Left"))
                {
                    currentPage = fp.LeftPage;
                }
                else
                {
                    currentPage = fp.RightPage;
                }
                pageNumber = currentPage.Number;
            }

            this.Show_Page_View();
        }

        /// <summary>
        /// Uses the tapped entry's article and page number, so the text view and later bookmarks
        /// point at that article's page.
        /// </summary>
        private void TOC_Article_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            FenreVo.Model.Library.TextArticle article = (sender as StackPanel).DataContext as FenreVo.Model.Library.TextArticle;

            this.pageNumber = article.PageNumber;
            this.TocView.Visibility = System.Windows.Visibility.Collapsed;
            this.Show_Text_View(article);
        }

        /// <summary>
        /// Rebuilds the bar from scratch after each view change. In order: contents (full issues,
        /// outside the TOC), bookmark (outside the TOC, signed in, not yet bookmarked), page view
        /// (in text or TOC), text view (in pages or TOC, when text exists), font size (in text),
        /// and a pin menu item when no tile exists. Any exception is swallowed, leaving whatever
        /// buttons were already added.
        /// </summary>
        private void UpdateApplicationBar()
        {
            this.ApplicationBar.Buttons.Clear();

            try
            {
                if (this.TocView.Visibility == System.Windows.Visibility.Collapsed && !isExcerpt)
                {
                    ApplicationBarIconButton newTocButton = new ApplicationBarIconButton(new Uri("/Assets/icons/toc.png", UriKind.Relative));
                    newTocButton.Text = "contents";
                    newTocButton.Click += new EventHandler(TOCIcon_Click);
                    this.ApplicationBar.Buttons.Add(newTocButton);
                }

                if (this.TocView.Visibility == System.Windows.Visibility.Collapsed)
                {
                    // Keeps the reading-list item's page in step, so the bookmark check and a
                    // later pin use the page now shown.
                    readingListItem.PageNumber = pageNumber;

                    if (SettingManager.Instance.IsUserSignIn && !readingListItem.IsAlreadyBookmarked())
                    {
                        ApplicationBarIconButton newToggleButton = new ApplicationBarIconButton(new Uri("/Assets/icons/bookmark.png", UriKind.Relative));
                        newToggleButton.Text = "bookmark";
                        newToggleButton.Click += new EventHandler(Bookmark_Click);
                        this.ApplicationBar.Buttons.Add(newToggleButton);
                    }
                }

                if (this.isTextView || this.TocView.Visibility == System.Windows.Visibility.Visible)
                {
                    ApplicationBarIconButton newPageViewButton = new ApplicationBarIconButton(new Uri("/Assets/icons/page-view.png", UriKind.Relative));
                    newPageViewButton.Text = "page view";
                    newPageViewButton.Click += new EventHandler(PageViewIcon_Click);
                    this.ApplicationBar.Buttons.Add(newPageViewButton);
                }

                if (!this.isTextView || this.TocView.Visibility == System.Windows.Visibility.Visible)
                {
                    // Text view is offered only when the issue has a page-to-article map and text
                    // view is not suppressed. In portrait this also needs an entry for
                    // currentPage; in landscape, an entry for either side of the selected spread.
                    if (this.issue.PageNumberToArticlesMapping != null && this.issue.PageNumberToArticlesMapping.Count > 0 && !suppressTextView)
                    {
						bool showButton = false;

						if (isExcerpt)
						{
							showButton = true;
						}
						else if (!isLandscape)
						{
							if (this.issue.PageNumberToArticlesMapping != null && this.issue.PageNumberToArticlesMapping.ContainsKey(currentPage.Number))
							{
								showButton = true;
							}
						}
						else
						{
							var fp = PagesLandscape.SelectedItem as FolioPair;

							// In landscape, text view is offered when either page of the spread
							// has articles; a missing page on either side is skipped.
							if ((fp.LeftPage != null && this.issue.PageNumberToArticlesMapping.ContainsKey(fp.LeftPage.Number)) || (fp.RightPage != null && this.issue.PageNumberToArticlesMapping.ContainsKey(fp.RightPage.Number)))
							{
								showButton = true;
							}
						}

						if (showButton)
						{
							ApplicationBarIconButton newTextViewButton = new ApplicationBarIconButton(new Uri("/Assets/icons/text-view.png", UriKind.Relative));
							newTextViewButton.Text = "text view";
							newTextViewButton.Click += new EventHandler(TextViewIcon_Click);
							this.ApplicationBar.Buttons.Add(newTextViewButton);
						}
                    }
                }

                if (isTextView)
                {
                    ApplicationBarIconButton newFontSizeButton = new ApplicationBarIconButton(new Uri("/Assets/icons/font-size.png", UriKind.Relative));
                    newFontSizeButton.Text = "fontsize";
                    newFontSizeButton.Click += new EventHandler(FontSizeIcon_Click);
                    this.ApplicationBar.Buttons.Add(newFontSizeButton);
                }

                this.ApplicationBar.MenuItems.Clear();
                if (!Utils.PinExists(readingListItem))
                {
                    ApplicationBarMenuItem newPinButton = new ApplicationBarMenuItem();
                    newPinButton.Text = "pin";
                    newPinButton.Click += new EventHandler(PinToStart_Click);
                    this.ApplicationBar.MenuItems.Add(newPinButton);
                }
                this.ApplicationBar.IsVisible = true;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Stores the reading-list item with the bound spread that holds currentPage and the
        /// issue's PDF password. The bar is then rebuilt, so the bookmark button is checked again
        /// against IsAlreadyBookmarked.
        /// </summary>
        private void Bookmark_Click(object sender, EventArgs e)
        {
            readingListItem.Created = DateTime.Now;

            BookmarkManager.Instance.AddBookmark(readingListItem, issue.FolioPairs[issue.GetFolioIndexFromFolioString(currentPage.Folio)], issue.PdfPassword);
            MessageBox.Show("The page has been bookmarked. You can access it any time from the Bookmarks page.");
            this.UpdateApplicationBar();
        }

        private void PinToStart_Click(object sender, EventArgs e)
        {
            FenreVo.Util.Utils.CreatePin(readingListItem);
        }
        
        /// <summary>
        /// 18 becomes 27 and any other size becomes 18; the current blocks are restyled without
        /// reconverting the HTML.
        /// </summary>
        private async void FontSizeIcon_Click(object sender, EventArgs e)
        {
            if (this.theFontSize == 18d)
            {
                this.theFontSize = 27d;
            }
            else
            {
                this.theFontSize = 18d;
            }

            await this.Parse_Html_Content(false);
        }

        private void TOCIcon_Click(object sender, EventArgs e)
        {
            this.Show_TOC();
        }

        private void PageViewIcon_Click(object sender, EventArgs e)
        {
            this.Show_Page_View();
        }

        private void TextViewIcon_Click(object sender, EventArgs e)
        {
            this.Show_Text_View();
        }       

        /// <summary>
        /// Landscape shows the spread view with a minimized bar and renders any missing side of the
        /// selected spread. Portrait restores the single-page view, clears the margin and shows the
        /// bar. Both finish by scrolling the article list back to its first block.
        /// </summary>
        private async void PhoneApplicationPage_OrientationChanged_1(object sender, OrientationChangedEventArgs e)
        {
            if (e.Orientation == PageOrientation.LandscapeLeft || e.Orientation == PageOrientation.LandscapeRight || e.Orientation == PageOrientation.Landscape)
            {
                this.isLandscape = true;

                // The side of the 30-pixel margin is read from the frame's orientation, not from
                // the event's.
                if (((PhoneApplicationFrame)App.Current.RootVisual).Orientation == PageOrientation.LandscapeRight)
                {
                    LayoutRoot.Margin = new System.Windows.Thickness(0, 0, 30, 0);
                }
                else
                {
                    LayoutRoot.Margin = new System.Windows.Thickness(30, 0, 0, 0);
                }
                ApplicationBar.Mode = ApplicationBarMode.Minimized;

                PagesLandscape.Visibility = System.Windows.Visibility.Visible;
                PagesPortrait.Visibility = System.Windows.Visibility.Collapsed;
                LandscapeHint.Visibility = System.Windows.Visibility.Visible;
                PortraitHint.Visibility = System.Windows.Visibility.Collapsed;

                // No spread may be selected yet, for example before the first landscape selection;
                // then nothing is rendered.
                FolioPair fp = PagesLandscape.SelectedItem as FolioPair;
                if (fp != null)
                {
                    if (fp.LeftPage != null && fp.LeftPage.PageSource == null)
                    {
                        if (await downloader.ForceDownloadPageAndRender(fp.LeftPage))
                        {

                        }
                    }
                    if (fp.RightPage != null && fp.RightPage.PageSource == null)
                    {
                        if (await downloader.ForceDownloadPageAndRender(fp.RightPage))
                        {

                        }
                    }
                }

                this.ArticleList.MaxHeight = 475;
            }
            else
            {
                this.isLandscape = false;
                LayoutRoot.Margin = new System.Windows.Thickness(0, 0, 0, 0);
                ApplicationBar.IsVisible = true;

                PagesLandscape.Visibility = System.Windows.Visibility.Collapsed;
                PagesPortrait.Visibility = System.Windows.Visibility.Visible;
                LandscapeHint.Visibility = System.Windows.Visibility.Collapsed;
                PortraitHint.Visibility = System.Windows.Visibility.Visible;
                this.ArticleList.MaxHeight = 770;
            }

            if (convertedHtmlCollection != null && convertedHtmlCollection.Count > 0)
            {
                this.ArticleList.ScrollTo(convertedHtmlCollection[0]);
            }
        }

        /// <summary>
        /// Ignored until the bookmarked page has been selected. The pair's left page becomes
        /// current. Bitmaps of the bound pairs exactly offset places before and after are freed.
        /// The page is rendered if needed and the move is logged, then the landscape view is moved
        /// to the matching spread. Unless memory is low, the next spread is rendered ahead of time.
        /// Every failure is swallowed.
        /// </summary>
        private async void PagesPortrait_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!this.navigatedToBookmarkPortrait)
            {
                return;
            }

            try
            {
                FolioPair fp = (sender as RadSlideView).SelectedItem as FolioPair;
            
                if (fp != null)
                {
                    if (fp.LeftPage != null)
                    {
                        currentPage = fp.LeftPage;
                        pageNumber = currentPage.Number;

                        // Freeing bitmaps is indexed in bound-pair (spread) positions, not
                        // portrait positions.
                        int folioIdx = issue.GetFolioIndexFromFolioString(currentPage.Folio);
                        // Release left or right pages that are sequences away from the current and
                        // regenerate later
                        try
                        {
                            // Example with offset 5 and folioIdx 7: spread 2 is freed here, and
                            // spread 12 below if the list has more than 12 spreads; the pages in
                            // between keep their bitmaps.
                            if (folioIdx >= offset)
                            {
                                FolioPair old = issue.BoundFolioPairs[folioIdx - offset];
                                if (old.LeftPage != null)
                                {
                                    old.LeftPage.PageSource = null;
                                }
                                if (old.RightPage != null)
                                {
                                    old.RightPage.PageSource = null;
                                }
                            }
                        }
                        catch
                        {
                        }

                        try
                        {
                            if (folioIdx < issue.BoundFolioPairs.Count - offset)
                            {
                                FolioPair old = issue.BoundFolioPairs[folioIdx + offset];
                                if (old.LeftPage != null)
                                {
                                    old.LeftPage.PageSource = null;
                                }
                                if (old.RightPage != null)
                                {
                                    old.RightPage.PageSource = null;
                                }
                            }
                        }
                        catch
                        {
                        }

                        if (fp.LeftPage.PageSource == null)
                        {
                            if (await downloader.ForceDownloadPageAndRender(fp.LeftPage))
                            {

                            }
                        }

                        // Send analytics about moving to the page
                        AnalyticsTrackingEvent trackPageEvent = new AnalyticsTrackingEvent();
                        trackPageEvent.EventName = "Reader - Page View";
                        trackPageEvent.IsTimed = false;
                        trackPageEvent.EventParameters = new List<AnalyticsParam>
                            {
                                new AnalyticsParam() { Name = "PubId", Value = pubId },
                                new AnalyticsParam() { Name = "IssueId", Value = issueId },
                                new AnalyticsParam() { Name = "ExcerptId", Value = excerptId },
                                new AnalyticsParam() { Name = "PageNumber", Value = pageNumber.ToString() },
                                new AnalyticsParam() { Name = "Orientation", Value = isLandscape ? "Landscape" : "Portrait" }
                            };
                        AnalyticsManager.Instance.TrackEvent(trackPageEvent);
                    }
                }

                // A portrait pair without a left page leaves currentPage unchanged, so the
                // landscape view stays on its previous spread.
                int fidx = issue.GetFolioIndexFromFolioString(currentPage.Folio);
                FolioPair bp = issue.BoundFolioPairs[fidx];
                PagesLandscape.SelectedItem = bp;

                if (bp.RightPage != null && bp.RightPage.PageSource == null)
                {
                    if (await downloader.ForceDownloadPageAndRender(bp.RightPage))
                    {

                    }
                }

                UpdateApplicationBar();

                if (LoadingView.Visibility == System.Windows.Visibility.Visible)
                {
                    this.LoadingView.Visibility = System.Windows.Visibility.Collapsed;
                }

                // Prefetch happens only when a next spread exists and the device is not low on
                // memory.
                if (!App.IsLowMemDevice && fidx < issue.BoundFolioPairs.Count - 1)
                {
                    FolioPair nextbp = issue.BoundFolioPairs[fidx + 1];

                    if (nextbp.LeftPage != null && nextbp.LeftPage.PageSource == null)
                    {
                        if (await downloader.ForceDownloadPageAndRender(nextbp.LeftPage))
                        {

                        }
                    }
                    if (nextbp.RightPage != null && nextbp.RightPage.PageSource == null)
                    {
                        if (await downloader.ForceDownloadPageAndRender(nextbp.RightPage))
                        {

                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Ignored until the bookmarked spread has been selected. The spread's left page becomes
        /// current and both sides are rendered if needed. The portrait view then moves to
        /// currentPage's position, which can raise the portrait handler in turn. A spread with only
        /// a right page leaves currentPage as it was. Failures are swallowed.
        /// </summary>
        private async void PagesLandscape_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!this.navigatedToBookmarkLandscape)
            {
                return;
            }

            try
            {
                FolioPair bp = (sender as RadSlideView).SelectedItem as FolioPair;

                if (bp != null)
                {

                    if (bp.LeftPage != null)
                    {
                        currentPage = bp.LeftPage;
                        pageNumber = currentPage.Number;
                        if (bp.LeftPage.PageSource == null)
                        {
                            if (await downloader.ForceDownloadPageAndRender(bp.LeftPage))
                            {

                            }
                        }
                    }

                    if (bp.RightPage != null && bp.RightPage.PageSource == null)
                    {
                        if (await downloader.ForceDownloadPageAndRender(bp.RightPage))
                        {

                        }
                    }
                }

                FolioPair fp = issue.PortraitFolioPairs[issue.GetPageSequence(currentPage.Folio)];
                PagesPortrait.SelectedItem = fp;

                UpdateApplicationBar();

                if (LoadingView.Visibility == System.Windows.Visibility.Visible)
                {
                    this.LoadingView.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Makes a thumbnail at 30% of the page's PDF size, cached as pthumb_&lt;number&gt;.jpg in
        /// the downloader's folder. If the cached file exists it is loaded directly. Otherwise
        /// pageN.pdf is opened with the issue password, the page's size is updated, and the render
        /// is saved as JPEG at quality 100. It returns false only when the cached image fails to
        /// load or the PDF cannot be opened; a failed render still returns true, with no thumbnail
        /// set.
        /// </summary>
        private async Task<bool> GeneratePreview(Page page)
        {
            bool result;
            bool isPrerendered = true;
            double pct = 0.3;
            string href = String.Format("page{0}.pdf", page.Number);
            string ohref = downloader.LocalFolder.Path + "\\pthumb_" + page.Number + ".jpg";
            // A cached thumbnail skips the PDF entirely, so the page's Width and Height are not
            // refreshed on this path.
            if (await Utils.DoesFileExistAsync(ohref, true))
            {
                try
                {
                    int pw = page.Width;
                    int pias = page.Height;
                    page.RenderedThumbnail = new BitmapImage(new Uri(ohref));
                    result = true;
                    return result;
                }
                catch (Exception e1)
                {
                    result = false;
                    return result;
                }
            }
            using (PdfDocument pdf = await PdfDocument.CreatePdfDocument(downloader.LocalFolder.Path + "\\" + href, issue.PdfPassword))
            {
                if (pdf == null)
                {
                    result = false;
                }
                else
                {
                    page.Width = pdf.PageWidth;
                    page.Height = pdf.PageHeight;
                    // Example: a 612x792 page gives (int)183.6 = 183 by (int)237.6 = 237 pixels.
                    int w = (int)((double)page.Width * pct);
                    int h = (int)((double)page.Height * pct);

                    if (isPrerendered)
                    {
                        try
                        {
                            WriteableBitmap b = await pdf.render(w, h);

                            StorageFile of = await downloader.LocalFolder.CreateFileAsync("pthumb_" + page.Number + ".jpg", CreationCollisionOption.ReplaceExisting);
                            using (Stream str = await of.OpenStreamForWriteAsync())
                            {
                                b.SaveJpeg(str, b.PixelWidth, b.PixelHeight, 0, 100);
                                str.Close();
                            }

                            page.RenderedThumbnail = new BitmapImage(new Uri(of.Path));
                            result = true;
                        }
                        catch (Exception exc)
                        {
                            result = true;
                        }
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Renders the left page, and the right page too when doBothPages is set, at a fixed width
        /// of 480 pixels with the height scaled to keep the aspect ratio. Each rendered side has
        /// its progress flag turned off. It returns false as soon as a PDF cannot be opened, so a
        /// failed left page means the right is never tried.
        /// </summary>
        private async Task<bool> GeneratePagesForFolioPair(FolioPair fp, bool doBothPages = false)
        {
            if (fp.LeftPage != null)
            {
                Page page = fp.LeftPage;
                string href = String.Format("page{0}.pdf", page.Number);
                using (PdfDocument pdf = await PdfDocument.CreatePdfDocument(downloader.LocalFolder.Path + "\\" + href, issue.PdfPassword))
                {
                    if (pdf != null)
                    {
                        page.Width = pdf.PageWidth;
                        page.Height = pdf.PageHeight;
                        int w = 480;
                        // Example: a 612x792 page gives pct 480/612 ≈ 0.784 and a height of
                        // (int)621.2 = 621.
                        double pct = 480f / page.Width;
                        int h = (int)(page.Height * pct);

                        Page lpage = fp.LeftPage;
                        WriteableBitmap bsource = await pdf.render(w, h);
                        lpage.PageSource = bsource;
                        fp.LeftPageShowProgress = false;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            // Runs only when doBothPages is set; both callers here pass true.
            if (doBothPages && fp.RightPage != null)
            {
                Page page = fp.RightPage;
                string href = String.Format("page{0}.pdf", page.Number);
                using (PdfDocument pdf = await PdfDocument.CreatePdfDocument(downloader.LocalFolder.Path + "\\" + href, issue.PdfPassword))
                {
                    if (pdf != null)
                    {
                        page.Width = pdf.PageWidth;
                        page.Height = pdf.PageHeight;
                        int w = 480;
                        double pct = 480f / page.Width;
                        int h = (int)(page.Height * pct);

                        Page rpage = fp.RightPage;
                        WriteableBitmap bsource = await pdf.render(w, h);
                        rpage.PageSource = bsource;
                        fp.RightPageShowProgress = false;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// When signed in and online, the server is first asked whether the excerpt's issue is
        /// already owned, and if so the purchase stops with a message. Offline or signed out, that
        /// check is skipped. The commerce URL then carries the profile's email and device id, both
        /// empty without a profile, and is opened with the system launcher after the analytics
        /// event is sent.
        /// </summary>
        private async void BuyIssue_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Publication tItem = ((FrameworkElement)this.ProductSection).DataContext as Publication;

            // If the user is signed in, do a quick check to see if the access on the issue is correct.
            // If enabled=true, it's already in the library. This shouldn't happen, but sometimes there
            // are race conditions, so we just handle this here
            if (SettingManager.Instance.IsUserSignIn)
            {
                if (Microsoft.Phone.Net.NetworkInformation.DeviceNetworkInformation.IsNetworkAvailable == true)
                {
                    if (await WebServiceHelper.Instance.CheckAccess(tItem.DetailedExcerptIssueInfo.Id) == true)
                    {
                        MessageBox.Show("This issue already exists in your library");
                        return;
                    }
                }
            }

            // Now start the purchase flow
            String email = SettingManager.Instance.Profile != null ? SettingManager.Instance.Profile.Email : String.Empty;
            String deviceid = SettingManager.Instance.Profile != null ? SettingManager.Instance.Profile.UserDeviceId : String.Empty;
            // The product is identified by the publication id and the excerpt's full-issue id; the
            // final argument is an empty string.
            string urlString = SettingManager.ProcessCommerceUrl(SettingManager.Instance.DefaultCommerceURL, email, deviceid, tItem.Id, tItem.DetailedExcerptIssueInfo.Id, "");

            // Send analytics about buying the issue
            AnalyticsTrackingEvent trackShopEvent = new AnalyticsTrackingEvent();
            trackShopEvent.EventName = "Reader - Buy Single Issue";
            trackShopEvent.IsTimed = false;
            trackShopEvent.EventParameters = new List<AnalyticsParam>
            {
                new AnalyticsParam() { Name = "PubId", Value = tItem.Id },
                new AnalyticsParam() { Name = "IssueId", Value = tItem.DetailedExcerptIssueInfo.Id }
            };
            AnalyticsManager.Instance.TrackEvent(trackShopEvent);

            var success = await Windows.System.Launcher.LaunchUriAsync(new Uri(urlString));
        }

        /// <summary>
        /// Same flow as BuyIssue_Tap, but the ownership check and the commerce URL use the
        /// publication's subscription offer id in place of the issue id.
        /// </summary>
        private async void Subscribe_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Publication tItem = ((FrameworkElement)this.ProductSection).DataContext as Publication;

            // If the user is signed in, do a quick check to see if the access on the issue is correct.
            // If enabled=true, it's already in the library. This shouldn't happen, but sometimes there
            // are race conditions, so we just handle this here
            if (SettingManager.Instance.IsUserSignIn)
            {
                if (Microsoft.Phone.Net.NetworkInformation.DeviceNetworkInformation.IsNetworkAvailable == true)
                {
                    // A true answer means the offer is already owned, so no purchase URL is
                    // opened.
                    if (await WebServiceHelper.Instance.CheckAccess(tItem.Offer.Id) == true)
                    {
                        MessageBox.Show("You already have subscription to this magazine");
                        return;
                    }
                }
            }

            // Now start the purchase flow
            String email = SettingManager.Instance.Profile != null ? SettingManager.Instance.Profile.Email : String.Empty;
            String deviceid = SettingManager.Instance.Profile != null ? SettingManager.Instance.Profile.UserDeviceId : String.Empty;
            string urlString = SettingManager.ProcessCommerceUrl(SettingManager.Instance.DefaultCommerceURL, email, deviceid, tItem.Id, tItem.Offer.Id, "");

            // Send analytics about subscribing
            AnalyticsTrackingEvent trackShopEvent = new AnalyticsTrackingEvent();
            trackShopEvent.EventName = "Reader - Subscribe";
            trackShopEvent.IsTimed = false;
            trackShopEvent.EventParameters = new List<AnalyticsParam>
            {
                new AnalyticsParam() { Name = "PubId", Value = tItem.Id },
                new AnalyticsParam() { Name = "IssueId", Value = tItem.DetailedExcerptIssueInfo.Id }
            };
            AnalyticsManager.Instance.TrackEvent(trackShopEvent);

            var success = await Windows.System.Launcher.LaunchUriAsync(new Uri(urlString));
        }
        #region pan/zoom

        /// <summary>
        /// A first tap arms the half-second timer and remembers the image and event for DoTapStuff.
        /// A second tap inside that time disarms it. After any gesture, an image back at zoom 1
        /// shows its sibling images again and allows a new double-tap zoom; a zoomed image blocks
        /// it.
        /// </summary>
        private void PanAndZoomImage_ManipulationCompleted_1(object sender, ManipulationCompletedEventArgs e)
        {
            if (e.IsTapGesture())
            {
                if (tapTimer == null)
                {
                    tapTimer = new DispatcherTimer();
                    tapTimer.Interval = TimeSpan.FromSeconds(.5);

                    tappedImage = sender as PanAndZoomImage;
                    tapEvent = e;
                    
                    tapTimer.Tick += new EventHandler(DoTapStuff);
                    tapTimer.Start();
                }
                else
                {
                    tapTimer.Stop();
                    tapTimer = null;
                }
            }

            // Siblings are the other images in the same StackPanel, told apart by their Tag, for
            // example the other half of a landscape spread.
            PanAndZoomImage zi = sender as PanAndZoomImage;
            if (zi.Zoom == 1)
            {
                StackPanel sp = (StackPanel)((FrameworkElement)zi).Parent as StackPanel;
                var tag = ((FrameworkElement)zi).Tag;
                foreach (PanAndZoomImage pzi in sp.Children)
                {
                    if (!((FrameworkElement)pzi).Tag.Equals(tag))
                    {
                        pzi.Visibility = System.Windows.Visibility.Visible;
                    }
                }

                this.readyToGrow = true;
            }
            else
            {
                this.readyToGrow = false;
            }
        }

        /// <summary>
        /// A pinch that leaves the image above zoom 1 hides its sibling images, so the zoomed page
        /// has the panel to itself.
        /// </summary>
        private void PanAndZoomImage_ManipulationDelta_1(object sender, ManipulationDeltaEventArgs e)
        {
            if (e.PinchManipulation != null)
            {
                PanAndZoomImage zi = sender as PanAndZoomImage;
                if (zi.Zoom > 1)
                {
                    StackPanel sp = (StackPanel)((FrameworkElement)zi).Parent as StackPanel;
                    var tag = ((FrameworkElement)zi).Tag;
                    foreach (PanAndZoomImage pzi in sp.Children)
                    {
                        if (!((FrameworkElement)pzi).Tag.Equals(tag))
                        {
                            pzi.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The handler is added with handledEventsToo set to true, so double taps reach it even
        /// after the image's own manipulation handling has marked them handled.
        /// </summary>
        private void PanAndZoomImage_Loaded(object sender, RoutedEventArgs e)
        {
            // Remove in case the page is navigated to more than once
            this.RemoveHandler(UIElement.DoubleTapEvent, new EventHandler<System.Windows.Input.GestureEventArgs>(PanAndZoomImage_DoubleTap));

            // Register on each instance for double tap
            PanAndZoomImage zi = sender as PanAndZoomImage; zi.AddHandler(UIElement.DoubleTapEvent, new EventHandler<System.Windows.Input.GestureEventArgs>(PanAndZoomImage_DoubleTap), true);
        }

        /// <summary>
        /// Landscape only: when the image is close to unzoomed (below 1.05) and allowed to grow,
        /// zoom is set to 2 and the other half of the spread is hidden.
        /// </summary>
        private void PanAndZoomImage_DoubleTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (isLandscape)
            {
                PanAndZoomImage zi = sender as PanAndZoomImage;
                if (zi.Zoom < 1.05 && this.readyToGrow)
                {
                    zi.Zoom = 2;
                    StackPanel sp = (StackPanel)((FrameworkElement)zi).Parent as StackPanel;
                    var tag = ((FrameworkElement)zi).Tag;
                    foreach (PanAndZoomImage pzi in sp.Children)
                    {
                        if (!((FrameworkElement)pzi).Tag.Equals(tag))
                        {
                            pzi.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same single-tap timer as ManipulationCompleted_1, without the zoom and sibling handling.
        /// </summary>
        private void PanAndZoomImage_ManipulationCompleted_2(object sender, ManipulationCompletedEventArgs e)
        {
            if (e.IsTapGesture())
            {
                if (tapTimer == null)
                {
                    tapTimer = new DispatcherTimer();
                    tapTimer.Interval = TimeSpan.FromSeconds(.5);

                    tappedImage = sender as PanAndZoomImage;
                    tapEvent = e;

                    tapTimer.Tick += new EventHandler(DoTapStuff);
                    tapTimer.Start();
                }
                else
                {
                    tapTimer.Stop();
                    tapTimer = null;
                }
            }
        }

        /// <summary>
        /// Runs half a second after a single tap. It finds the page under the tap and tests the tap
        /// point against that page's areas, which are stored as fractions of the page. The first
        /// area that contains the point wins. A page area jumps the portrait view to the target
        /// page after resetting zoom; a link area opens its Href with the system launcher.
        /// </summary>
        private async void DoTapStuff(object sender, EventArgs e)
        {
            // A second tap may already have cleared the timer, so a tick arriving late does
            // nothing.
            if (tapTimer == null)
            {
                return;
            }

            tapTimer.Stop();
            tapTimer = null;

            var o = this.tapEvent.ManipulationOrigin;

            Page tp;
            // In portrait the tapped page is always currentPage; in landscape the image's Tag
            // picks the left or right page of the selected spread.
            if (!isLandscape)
            {
                tp = currentPage;
            }
            else
            {
                if (tappedImage.Tag.Equals("Left"))
                {
                    tp = (PagesLandscape.SelectedItem as FolioPair).LeftPage;
                }
                else
                {
                    tp = (PagesLandscape.SelectedItem as FolioPair).RightPage;
                }
            }

            // The tap origin and the image size are both multiplied by the zoom, so areas are
            // compared in the same scaled space.
            if (tp.Areas != null && tp.Areas.Count() > 0)
            {
                float s = (float)tappedImage.Zoom;
                double offx = 0;
                double offy = 0;
                double sox = (o.X * s) + offx;
                double soy = (o.Y * s) + offy;
                Point so = new Point(sox, soy);
                double folioh = tappedImage.DesiredSize.Height * s;
                double foliow = tappedImage.DesiredSize.Width * s;

                foreach (FenreVo.Model.Library.Area p in tp.Areas)
                {
                    // Example at zoom 1 with a 480x620 image and a tap at (240,310): an area with
                    // X 0.4, Y 0.4, Width 0.2 and Height 0.2 spans 192-288 by 248-372, so it is
                    // hit. The comparisons are strict, so a tap exactly on an edge misses.
                    double left = p.Coords.X * foliow + offx;
                    double top = p.Coords.Y * folioh + offy;
                    double width = p.Coords.Width * foliow;
                    double height = p.Coords.Height * folioh;

                    if (so.X > left && so.X < (left + width) && so.Y > top && so.Y < (top + height))
                    {
                        // Zoom and pan are reset before jumping, and the other half of the spread
                        // is shown again in landscape, so the target page opens unzoomed; an Href
                        // that maps to no sequence just ends the search.
                        if (p.Type == AreaType.Page)
                        {
                            try
                            {
                                tappedImage.Pan = new Point(0, 0);
                                tappedImage.Zoom = 1;
                                if (isLandscape)
                                {
                                    StackPanel sp = (StackPanel)((FrameworkElement)tappedImage).Parent as StackPanel;
                                    var tag = ((FrameworkElement)tappedImage).Tag;
                                    foreach (PanAndZoomImage pzi in sp.Children)
                                    {
                                        if (!((FrameworkElement)pzi).Tag.Equals(tag))
                                        {
                                            pzi.Visibility = System.Windows.Visibility.Visible;
                                        }
                                    }

                                    this.readyToGrow = true;
                                }

                                this.PagesPortrait.SelectedItem = issue.PortraitFolioPairs[issue.GetPageSequence(p.Href)];
                                break;
                            }
                            catch
                            {
                                break;
                            }
                        }
                        else if (p.Type == AreaType.Link)
                        {
                            // An Href that is not a valid absolute URI throws, which stops the
                            // search without opening anything.
                            try
                            {
                                var uri = new System.Uri(p.Href);
                                var success = await Windows.System.Launcher.LaunchUriAsync(uri);
                                break;
                            }
                            catch
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// A list of items with a Title, one per TOC section, as built by GetItemGroups and used as
        /// the contents list's ItemsSource.
        /// </summary>
        public class Group<T> : List<T>
        {
            public Group(string name, IEnumerable<T> items)
                : base(items)
            {
                Title = name;
            }

            public string Title { get; set; }
        }


    }
}
