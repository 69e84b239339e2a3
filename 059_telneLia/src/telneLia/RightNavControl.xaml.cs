/*
 * Builds the right-hand navigation menu and turns a tapped item into navigation in the main page.
 * The constructor creates the view model with a local database connection string and starts its
 * JSON call. It also creates a FusionUtils helper. buildUIListOfLinks turns each entry of
 * mobileNavVM.mobileNavList into one list box row, in list order. The selection handler depends on
 * that order to map a list box index back to an entry. Selections and the button handlers call
 * into the App's main page: most hide this menu first, then ask the main wrapper control to show a
 * page or load a URL, which for most menu items comes from cleanUpURL.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Linq;
using telneLia.Model;
using telneLia.ViewModel;
using System.Windows.Shapes;
using Microsoft.Phone.Tasks;
using lanmeVo;

using telneLia.Utils;

namespace telneLia
{
    public partial class RightNavControl : UserControl
    {

        /// <summary>
        /// Set by the selection handler to the entry last tapped. It keeps that value after the
        /// list box selection is cleared.
        /// </summary>
        public telneLia.Model.MobNavDisplayMenuItem linkSelected;
        /// <summary>
        /// The order of its mobileNavList is both the row order on screen and the index order the
        /// selection handler reads back.
        /// </summary>
        public MobileNavigationViewModel mobileNavVM;
        private FusionUtils _fusionUtils;

        
        public RightNavControl()
        {
            
            InitializeComponent();

            bottomVersionTxtBlk.Text = "myVALDARIX v" + lanmeVo.webServiceURL.APP_VERSION_VIEWABLE;

            // Windows Phone local database connection string pointing at a file in isolated
            // storage; the view model receives it as is.
            String TestId = "Data Source=isostore:/MobNav.sdf";
            mobileNavVM = new MobileNavigationViewModel(TestId);
            mobileNavVM.startJSONCall();


            _fusionUtils = new FusionUtils();
            // The same helper is used later by the "more" item to report installed apps.
            _fusionUtils.CheckProductDescription();


        }

        
        /// <summary>
        /// Clears the list box and adds one Grid per entry. Each Grid has a 2-pixel row 0 for a
        /// separator and a row 1 holding a 400-wide Canvas with the text and chevron. Entries are
        /// added in list order, so row i shows ElementAt(i).
        /// </summary>
        public void buildUIListOfLinks() {


            rightNavListBox.Items.Clear();

            // Only the first "findAStore" entry gets the strip image; any later entry with that id
            // falls back to the grey separator.
            bool adddedTheLineAtTheFirstRow = false;
            // One-based position, so cnt equal to Count marks the last entry. For example, with 5
            // entries only the fifth gets the taller row and the bottom line.
            int cnt = 0;

            foreach (MobNavDisplayMenuItem theLink in mobileNavVM.mobileNavList) {

                cnt++;

                System.Windows.Controls.Grid theGrid = new System.Windows.Controls.Grid();
                theGrid.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                theGrid.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                theGrid.Margin = new Thickness(0, 0, 0, 0);
                theGrid.ShowGridLines = false;

                System.Windows.Controls.ColumnDefinition gridCol1 = new System.Windows.Controls.ColumnDefinition();
                theGrid.ColumnDefinitions.Add(gridCol1);

                System.Windows.Controls.RowDefinition gridRow1 = new System.Windows.Controls.RowDefinition();
                gridRow1.Height = new GridLength(2);
                theGrid.RowDefinitions.Add(gridRow1);



                System.Windows.Controls.RowDefinition gridRow2 = new System.Windows.Controls.RowDefinition();

                // The last row is 65 high instead of 60 so the bottom line, drawn at canvas top 60
                // and 2 high, ends at 62 and stays inside the row.
                if (cnt == mobileNavVM.mobileNavList.Count ) {

                    gridRow2.Height = new GridLength(65);

                } else {

                    gridRow2.Height = new GridLength(60);

                }

                theGrid.RowDefinitions.Add(gridRow2);


                

                   
                System.Windows.Controls.Canvas ListBoxLinkCanvas = new Canvas();

                ListBoxLinkCanvas.Width = 400;
                ListBoxLinkCanvas.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                ListBoxLinkCanvas.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                ListBoxLinkCanvas.Margin = new Thickness(0, 0, 0, 0);

                Grid.SetRow(ListBoxLinkCanvas, 1);
                Grid.SetColumn(ListBoxLinkCanvas, 0);

                // The strip image is placed 3 pixels above the canvas top, reaching up over the
                // 2-pixel separator row, and it replaces the grey rectangle for that row.
                if (String.Compare(theLink.id, "findAStore") == 0 && adddedTheLineAtTheFirstRow == false) {

                    BitmapImage theImageBitmap = new BitmapImage(new Uri("/Assets/Images/ThreeBarNavMenuStrip.png", UriKind.Relative));

                    System.Windows.Controls.Image threebarTopImage = new System.Windows.Controls.Image();
                    threebarTopImage.Source = theImageBitmap;
                    threebarTopImage.Height = 5;
                    threebarTopImage.Width = 400;
                    threebarTopImage.Stretch = Stretch.Fill;
                    threebarTopImage.Margin = new Thickness(0);

                    Canvas.SetLeft(threebarTopImage, 0);
                    Canvas.SetTop(threebarTopImage, -3);

                    ListBoxLinkCanvas.Children.Add(threebarTopImage);

                    adddedTheLineAtTheFirstRow = true;


                } else {

                    // Semi-transparent grey bar in row 0, indented 12 pixels by its margin.
                    System.Windows.Shapes.Rectangle lineRectTop = new System.Windows.Shapes.Rectangle();

                    lineRectTop.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    lineRectTop.VerticalAlignment = System.Windows.VerticalAlignment.Top;

                    lineRectTop.Height = 2;
                    lineRectTop.Width = 400;
                    lineRectTop.Margin = new Thickness(12, 0, 0, 0);
                    lineRectTop.Stroke = new SolidColorBrush(Colors.LightGray);
                    lineRectTop.StrokeThickness = 0;
                    lineRectTop.Fill = new SolidColorBrush(Color.FromArgb(100, 95, 95, 95));

                    

                    Grid.SetRow(lineRectTop, 0);
                    Grid.SetColumn(lineRectTop, 0);

                    theGrid.Children.Add(lineRectTop);
                    
                }

                   

                    // Text starts at (12, 12) and wraps within 360 pixels, so long labels grow
                    // downward rather than running under the chevron.
                    TextBlock linkTxtBlk = new TextBlock();

                    linkTxtBlk.Margin = new Thickness(0, 0, 0, 0);
                    linkTxtBlk.Width = 360;
                    linkTxtBlk.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                    linkTxtBlk.FontSize = 23;
                    linkTxtBlk.TextWrapping = TextWrapping.Wrap;
                    linkTxtBlk.Text = theLink.value;

                    Canvas.SetLeft(linkTxtBlk, 12);
                    Canvas.SetTop(linkTxtBlk, 12);

                    ListBoxLinkCanvas.Children.Add(linkTxtBlk);

                    BitmapImage chevronBitmap = new BitmapImage(new Uri("/Assets/Images/SideNavigation/gallaToUpdatedTableCellChevron.png", UriKind.Relative));

                    System.Windows.Controls.Image chevronImage = new System.Windows.Controls.Image();
                    chevronImage.Source = chevronBitmap;
                    chevronImage.Height = 24;
                    chevronImage.Width = 24;
                    chevronImage.Margin = new Thickness(0);

                    Canvas.SetLeft(chevronImage, 370);
                    Canvas.SetTop(chevronImage, 18);

                    ListBoxLinkCanvas.Children.Add(chevronImage);




                    // Only the last entry gets a closing line under it, drawn inside its canvas
                    // rather than in a grid row.
                    if (cnt == mobileNavVM.mobileNavList.Count) {

                        System.Windows.Shapes.Rectangle lineRect = new System.Windows.Shapes.Rectangle();

                        lineRect.Height = 2;
                        lineRect.Width = 400;
                        lineRect.Margin = new Thickness(12, 0, 0, 0);
                        lineRect.Stroke = new SolidColorBrush(Colors.LightGray);
                        lineRect.StrokeThickness = 0;
                        lineRect.Fill = new SolidColorBrush(Color.FromArgb(100, 95, 95, 95));

                        Canvas.SetLeft(lineRect, 0);
                        Canvas.SetTop(lineRect, 60);

                        ListBoxLinkCanvas.Children.Add(lineRect);


                    }

                // The "more" entry adds a 36-pixel globe icon at (10, 10) and moves the text to x
                // 60, just past the icon's right edge at 46.
                if (String.Compare(theLink.id, "more") == 0) {

                        BitmapImage helpBitmap = new BitmapImage(new Uri("/Assets/Images/globe.png", UriKind.Relative));

                        System.Windows.Controls.Image helpImage = new System.Windows.Controls.Image();
                        helpImage.Source = helpBitmap;
                        helpImage.Height = 36;
                        helpImage.Width = 36;

                        Canvas.SetLeft(helpImage, 10);
                        Canvas.SetTop(helpImage, 10);

                        ListBoxLinkCanvas.Children.Add(helpImage);

                        Canvas.SetLeft(linkTxtBlk, 60);
                        Canvas.SetTop(linkTxtBlk, 12);

                }

                    theGrid.Children.Add(ListBoxLinkCanvas);
               

                rightNavListBox.Items.Add(theGrid);


            }


        }




        /// <summary>
        /// Terms and privacy share ShowPrivacyTerms: this handler passes 1 and privacyBtn_Click
        /// passes 0.
        /// </summary>
        private void termsBtn_Click(object sender, RoutedEventArgs e) {

            ((App)Application.Current).theMainPage.HideRightNav();
            ((App)Application.Current).theMainPage.mainWrapperControl.ShowPrivacyTerms(1);

        }

        private void privacyBtn_Click(object sender, RoutedEventArgs e) {

            ((App)Application.Current).theMainPage.HideRightNav();
            ((App)Application.Current).theMainPage.mainWrapperControl.ShowPrivacyTerms(0);

        }

        private void licenseIXNOTIABtn_Click(object sender, RoutedEventArgs e) {

            ((App)Application.Current).theMainPage.HideRightNav();
            ((App)Application.Current).theMainPage.mainWrapperControl.ShowEULA(1);
            
        }

        /// <summary>
        /// Unlike the other handlers, this one does not call HideRightNav before acting.
        /// </summary>
        private void LogoutBtn_Click(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).theMainPage.mainWrapperControl.LogoutAndShowLogin(true);
        }

        /// <summary>
        /// Navigates the main web view directly to a fixed absolute address instead of going
        /// through loadURLFromMobileNav.
        /// </summary>
        private void testLinkIXNOTIABtn_Click(object sender, RoutedEventArgs e) {

            ((App)Application.Current).theMainPage.HideRightNav();

            ((App)Application.Current).theMainPage.mainWrapperControl.MainWebView.Navigate(new Uri("https://dssqa1-m.stage.carrier.example/lanmevo/#/nativeLogout"));

        }


        
        private void rightNavListBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {

            

            // Setting SelectedIndex back to -1 at the end raises SelectionChanged again; this
            // check makes that second call do nothing.
            if (rightNavListBox.SelectedIndex != -1) {

                // Assumes the rows were built from this same list in the same order, since the
                // index is taken straight from the list box.
                linkSelected = mobileNavVM.mobileNavList.ElementAt(rightNavListBox.SelectedIndex);

                lanmeVo.lanmeVoDebug.WriteLine("RightNavControl -> rightNavListBox_SelectionChanged : link " + linkSelected.value);

                ((App)Application.Current).theMainPage.HideRightNav();

                // "findAStore" and "contactUs" go to fixed mobile pages and ignore the entry's
                // href.
                if (String.Compare(linkSelected.id, "findAStore") == 0) {

                    //launch the find a store

                    String fullURLToSend = "https://m.carrier.example/find-a-store.m.html";

                    lanmeVo.lanmeVoDebug.WriteLine("RightNavControl -> rightNavListBox_SelectionChanged : send to myVALDARIX web site " + fullURLToSend);

                    ((App)Application.Current).theMainPage.mainWrapperControl.loadURLFromMobileNav(fullURLToSend);

                } else if (String.Compare(linkSelected.id, "contactUs") == 0) {

                    String fullURLToSend = "https://m.carrier.example/contact.m.html";

                    lanmeVo.lanmeVoDebug.WriteLine("RightNavControl -> rightNavListBox_SelectionChanged : send to myVALDARIX web site " + fullURLToSend);

                    ((App)Application.Current).theMainPage.mainWrapperControl.loadURLFromMobileNav(fullURLToSend);

                } else if (String.Compare(linkSelected.id, "launchInBrowser") == 0) {

                    // Opens the system browser with the wrapper's URLToLaunchBrowserWith. The Uri
                    // constructor throws if that string is not an absolute URI.
                    WebBrowserTask webBrowserTask = new WebBrowserTask();
                    webBrowserTask.Uri = new Uri(((App)Application.Current).theMainPage.mainWrapperControl.URLToLaunchBrowserWith, UriKind.Absolute);
                    webBrowserTask.Show();
                    lanmeVo.lanmeVoDebug.WriteLine("RightNavControl -> rightNavListBox_SelectionChanged : launch IE " + ((App)Application.Current).theMainPage.mainWrapperControl.URLToLaunchBrowserWith);

                } else if (String.Compare(linkSelected.id, "more") == 0) {

                    // The href is first made absolute. With a relative href and id "more", that
                    // prefix is MOBNAV_PREFIX. A query naming the caller and OS is then appended,
                    // along with the URL-encoded installed-apps string from FusionUtils.
                    String fullURLToSend = cleanUpURL(linkSelected.href, linkSelected.id);

                    String theApps = _fusionUtils.GetInstalledApps();

                    theApps = System.Net.HttpUtility.UrlEncode(theApps);

                    fullURLToSend = fullURLToSend + "?referer=lanmevoApp&os=windows&installedapps=" + theApps;

                    lanmeVo.lanmeVoDebug.WriteLine("RightNavControl -> rightNavListBox_SelectionChanged : URL " + fullURLToSend);

                    ((App)Application.Current).theMainPage.mainWrapperControl.loadURLFromMobileNav(fullURLToSend);


                } else {

                    // Any other id uses its href as normalized by cleanUpURL.
                    String fullURLToSend = cleanUpURL(linkSelected.href, linkSelected.id);

                    lanmeVo.lanmeVoDebug.WriteLine("RightNavControl -> rightNavListBox_SelectionChanged : send to myVALDARIX web site " + fullURLToSend);

                    ((App)Application.Current).theMainPage.mainWrapperControl.loadURLFromMobileNav(fullURLToSend);

                }

                // Clearing the selection lets the same entry be tapped again and still raise
                // SelectionChanged.
                rightNavListBox.SelectedIndex = -1;
                
            }

        }




        /// <summary>
        /// Normalizes an entry's href into the URL to load. Relative paths starting with "/" get a
        /// prefix chosen by itemId, and both "pivots" and unknown ids use ECOM_PREFIX. For example,
        /// itemId "shop" with href "/cart" gives SHOP_PREFIX + "/cart". A null href gives an empty
        /// string. The listed contact-us addresses map to the fixed mobile contact page, and any
        /// other value is returned unchanged.
        /// </summary>
        public String cleanUpURL(String hrefStr, String itemId) {

            String finalURLToSend;

            if (hrefStr != null && hrefStr.StartsWith("/")) {

                if (itemId.Equals("pivots")) {

                    finalURLToSend = lanmeVo.webServiceURL.ECOM_PREFIX + hrefStr;

                } else if (itemId.Equals("lanmeVo")) {

                    finalURLToSend = lanmeVo.webServiceURL.DSS_PREFIX + hrefStr;
               
                } else if (itemId.Equals("support")) {

                    finalURLToSend = lanmeVo.webServiceURL.SUPPORT_PREFIX + hrefStr;

                } else if (itemId.Equals("shop")) {

                    finalURLToSend = lanmeVo.webServiceURL.SHOP_PREFIX + hrefStr;

                } else if (itemId.Equals("more")) {

                    finalURLToSend = lanmeVo.webServiceURL.MOBNAV_PREFIX + hrefStr;

                } else {

                    finalURLToSend = lanmeVo.webServiceURL.ECOM_PREFIX + hrefStr;

                }

            } else if (hrefStr == null) {

                // The empty result is passed on to loadURLFromMobileNav like any other URL.
                finalURLToSend = "";

            } else if (hrefStr.Equals("http://www.carrier.example/econtactus/") || hrefStr.Equals("https://www.carrier.example/econtactus/") ||
                hrefStr.Equals("https://www.carrier.example/econtactus") || hrefStr.Equals("http://www.carrier.example/econtactus") ||
                hrefStr.Equals("http://www.carrier.example/econtactus/ ") || hrefStr.Equals("https://www.carrier.example/econtactus/ ") ||
                hrefStr.Equals("https://www.carrier.example/econtactus ") || hrefStr.Equals("http://www.carrier.example/econtactus ")) {


                // The eight matches cover http and https, with or without a trailing slash, with
                // or without a trailing space. Matching is exact and case-sensitive, so any other
                // spelling falls through to the final branch.
                finalURLToSend = "https://m.carrier.example/contact.m.html";


            } else {

                finalURLToSend = hrefStr;

            }


            // Trim removes surrounding whitespace, such as a trailing space on an href that is
            // passed through unchanged or on a relative path after its prefix is added.
            return finalURLToSend.Trim();
        
        }


    }
}
