/*
 * Shows one of three documents in a web browser control, chosen by the navigation query string: a
 * ToU key selects terms, a PP key selects privacy, and anything else selects the improvement
 * program. On load, the terms and privacy pages are navigated to fixed addresses on the UI thread,
 * and the improvement page navigates straight to its address. A second path fetches document
 * addresses through the NOA SDK and downloads the HTML with the shared WebClient. It then rewrites
 * links, strips images and the body wrapper, and wraps the result in a themed, scaled HTML shell
 * passed to NavigateToString. Failures go through HandleError, which records errorState so that a
 * later return to this page instance goes straight back.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using Nokia.Noa.Sdk;
using Nokia.Noa.Sdk.Interface;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Media.Animation;
using Microsoft.Phone.Info;
using System.Globalization;

namespace Nokia.FUE.Pages
{
    public partial class ToUPPDetailPage : BasePage
    {
        /// <summary>
        /// Which document the page shows; OnNavigatedTo sets it from the query string before the
        /// Loaded handler switches on it.
        /// </summary>
        private enum DataSource
        {
            TermsOfUse,
            PrivacyPolicy,
            ImprovementProgram
        }

        private DataSource dataSource;
        /// <summary>
        /// Set only by HandleError; saved to page State on a forward navigation away and read back
        /// when the same instance is visited again.
        /// </summary>
        private bool errorState;
        /// <summary>
        /// A new client is created in each Loaded handler; RetrieveData and the completion handler
        /// subscribe and unsubscribe on whichever instance is current.
        /// </summary>
        private WebClient webClient;
        private ProgressIndicator progressIndicator;

        private Uri ImprovementUri = new Uri("http://www.vendor.example/privacy");

        /// <summary>
        /// Filled from script notifications sent by the generated page's init function.
        /// </summary>
        private int clientHeight = 0;
        private int scrollHeight = 0;

        /// <summary>
        /// True for a freshly constructed page; OnNavigatingFrom clears it so that OnNavigatedTo
        /// can tell a return visit from a first one.
        /// </summary>
        private bool newPageInstance
        {
            get;
            set;
        }

        public ToUPPDetailPage()
        {
            InitializeComponent();

            newPageInstance = true;

            Loaded += this.ToUPPDetailPage_Loaded;

            webBrowser.FlowDirection = System.Windows.FlowDirection.LeftToRight;

            // Initialize progress bar
            progressIndicator = new ProgressIndicator();
            progressIndicator.IsVisible = true;
            progressIndicator.IsIndeterminate = true;
            // The indeterminate indicator runs from construction until a load completes or an
            // error occurs; webBrowser_Navigating turns it back on.
            SystemTray.SetProgressIndicator(this, progressIndicator);

            errorState = false;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // Only the presence of the key matters, so ?ToU or ?PP with no value is enough;
            // without either key the improvement program is shown.
            if (NavigationContext.QueryString.ContainsKey("ToU"))
            {
                dataSource = DataSource.TermsOfUse;
            }
            else if (NavigationContext.QueryString.ContainsKey("PP"))
            {
                dataSource = DataSource.PrivacyPolicy;
            }
            else
            {
                dataSource = DataSource.ImprovementProgram;
            }

            // Restore the error state and leave the page if an error occurred
            if (!newPageInstance)
            {
                // The cast assumes OnNavigatedFrom stored this key during a forward navigation
                // away from this instance; a missing key would throw here.
                errorState = (bool)State["ErrorState"];
                if (errorState)
                {
                    // Going back at once means a user who returns to a failed page does not stay
                    // on it.
                    NavigationService.GoBack();
                }
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            // Nothing is saved when leaving by Back, since the page is then leaving the back
            // stack.
            if (!(NavigationMode.Back == e.NavigationMode))
            {
                State["ErrorState"] = errorState;
            }
        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);
            // Runs before every departure, so every later OnNavigatedTo on this instance takes the
            // restore path.
            newPageInstance = false;
        }

        void ToUPPDetailPage_Loaded(object sender, RoutedEventArgs e)
        {
            webClient = new WebClient();

            switch (dataSource)
            {
                case DataSource.TermsOfUse:
                case DataSource.PrivacyPolicy:
                    // Navigating the browser to an address lets its LoadCompleted and
                    // NavigationFailed handlers drive the indicator and the error handling.
                    GetUrls();
                    break;

                case DataSource.ImprovementProgram:
                    WebHeaderCollection headers = new WebHeaderCollection();
                    String languageDelimited = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
                    // Example: with a French culture the header becomes fr,en-gb;q=0.8,en;q=0.7,
                    // which ranks the user's language first and English variants after it.
                    headers[HttpRequestHeader.AcceptLanguage] = languageDelimited + ",en-gb;q=0.8,en;q=0.7";
                    webClient.Headers = headers;
                    webBrowser.Navigate(ImprovementUri);
                    break;
            }

            // Shown for all three sources, even before the document has finished loading.
            this.ShowAppBar(null);
        }

        private void GetUrls()
        {
            try
            {
                switch (dataSource)
                {
                    case DataSource.TermsOfUse:
                        // The navigation runs later on the dispatcher; the catch below covers only
                        // queuing it, and failures of the navigation itself arrive through
                        // webBrowser_NavigationFailed.
                        Dispatcher.BeginInvoke(() =>
                            {
                                webBrowser.Navigate(new Uri("http://www.vendor.example/mmo-serviceterms"));
                            });
                        break;

                    case DataSource.PrivacyPolicy:
                        Dispatcher.BeginInvoke(() =>
                            {
                                webBrowser.Navigate(new Uri("http://www.vendor.example/mmo-privacypolicy"));
                            });
                        break;
                }
            }
            catch
            {
                this.HandleError();
            }
        }

        /// <summary>
        /// Static, so all page instances share it and the SDK is created and initialized at most
        /// once per process.
        /// </summary>
        private static INoaInterface noaInterface = null;
        private static bool noaSdkInitialized = false;

        private void RetrieveNokiaUrls()
        {
            if (noaInterface == null)
            {
                noaInterface = new NoaInterface();
            }

            // Initialize NOA SDK
            if (!noaSdkInitialized)
            {
                noaInterface.Initialize(
                    "YOUR_NOA_APP_ID",
                    "YOUR_NOA_APP_SECRET",
                    ServerUrl.PROD9X,
                    "FUEApolloClient",
                    new System.Collections.Generic.Dictionary<string, string>()
                );

                noaSdkInitialized = true;
            }

            // The country is the last dash-separated part of the culture name, e.g. en-GB gives
            // GB; a neutral name such as en has no dash and yields en itself.
            string[] parts = System.Globalization.CultureInfo.CurrentCulture.Name.Split(new Char[] { '-' });
            string countryCode = parts.Last();

            // Subscribed per request and removed in the handler, so repeated calls do not stack
            // handlers on the shared interface.
            noaInterface.RetrieveNokiaUrlsResponseEvent += NokiaUrlsResponseEvent;
            noaInterface.RetrieveNokiaUrls(countryCode, System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName, URLFormat.WEB);
        }

        private void NokiaUrlsResponseEvent(ErrorStatus status, NokiaUrls urls)
        {
            noaInterface.RetrieveNokiaUrlsResponseEvent -= NokiaUrlsResponseEvent;
            // Any status other than 600 is treated as a failure; HandleError is queued on the
            // dispatcher because it touches page UI.
            if ((int)status != 600)
            {
                this.Dispatcher.BeginInvoke(() =>
                {
                    this.HandleError();
                });
                return;
            }

            // The improvement program has no case here, so nothing is loaded for it.
            switch (dataSource)
            {
                case DataSource.TermsOfUse:
                    this.Dispatcher.BeginInvoke(() =>
                        {
                            this.RetrieveData(
                                new Uri(urls.TermsOfServiceUrl));
                        });
                    break;

                case DataSource.PrivacyPolicy:
                    this.Dispatcher.BeginInvoke(() =>
                        {
                            this.RetrieveData(
                                new Uri(urls.PrivacyPolicyUrl));
                        });
                    break;
            }
        }

        private void DetailPageClose_Click(object sender, RoutedEventArgs e)
        {
            // The back navigation runs in the callback passed to HideAppBar, after the app bar has
            // been hidden.
            HideAppBar(
                (s, a) =>
                {
                    NavigationService.GoBack();
                });
        }

        private void RetrieveData(Uri uri)
        {
            this.Dispatcher.BeginInvoke(() =>
                {
                    // The completion handler removes this subscription first thing, so each
                    // download subscribes exactly once.
                    webClient.DownloadStringCompleted += this.webClient_DownloadStringCompleted;
                    webClient.DownloadStringAsync(uri);
                });
        }

        void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            webClient.DownloadStringCompleted -= this.webClient_DownloadStringCompleted;

            progressIndicator.IsIndeterminate = false;

            // Error is checked first, so Result, which throws for a failed download, is read only
            // on success; an empty or whitespace-only body also counts as a failure.
            if (e.Error != null || (String.IsNullOrWhiteSpace(e.Result)))
            {
                this.HandleError();
                return;
            }

            bool lockTaken = false;
            try
            {
                // The lock is held only while the rendering work is queued; the queued delegate
                // runs later, after Monitor.Exit.
                Monitor.Enter(this, ref lockTaken);
                this.Dispatcher.BeginInvoke(() =>
                    {
                        // The viewport width is the app content width less 6, e.g. 480 gives 474.
                        int margin = (int)Application.Current.Host.Content.ActualWidth - 6;

                        String backgroundColor;
                        String foregroundColor;

                        // The theme is read from the PhoneLightThemeVisibility resource: the light
                        // theme gives black text on white, any other theme gives white text on
                        // black.
                        if ((Visibility)Resources["PhoneLightThemeVisibility"] == Visibility.Visible)
                        {
                            backgroundColor = "#ffffff";
                            foregroundColor = "#000000";
                        }
                        else
                        {
                            backgroundColor = "#000000";
                            foregroundColor = "#ffffff";
                        }

                        String data;
                        try
                        {
                            // Rewrites each anchor that fits the pattern, where group 1 is the
                            // href value and group 2 is the link text.
                            data = Regex.Replace(e.Result.Trim(),
                                "<a\\s.*?href\\s*=\\s*['\"](.*?)['\"]>(.*?)</a>", // Pattern for hyperlinks
                                urlMatch =>
                                {
                                    var link = urlMatch.Value;

                                    var linkText = urlMatch.Groups[2].Value;
                                    // In case the url doesn't contain any spaces, insert a space so that
                                    // the url will come down a line when too long
                                    if (linkText.Length > 42
                                        && linkText.IndexOf(' ') == -1
                                        && linkText.IndexOf('/') != -1)
                                    {
                                        int at;
                                        // Break after the last slash within the first 42
                                        // characters, e.g. a 50-character link text whose last
                                        // slash there is at index 30 gives 31.
                                        at = linkText.Substring(0, 42).LastIndexOf('/') + 1;

                                        if (at < 26)
                                        {
                                            // If that slash comes before index 25, break at a
                                            // fixed 40 characters instead.
                                            at = 40;
                                        }

                                        // Turns a position in the link text into a position in the
                                        // whole anchor, e.g. link text starting 12 characters into
                                        // the match turns 31 into 43.
                                        at = at + urlMatch.Groups[2].Index - urlMatch.Index;
                                        link = link.Substring(0, at) + " " + link.Substring(at);
                                    }

                                    // If the link doesn't start with a #, it's an external link
                                    if (!urlMatch.Groups[1].Value.StartsWith("#"))
                                    {
                                        // Drops the first three characters, which the pattern
                                        // guarantees are <a plus one whitespace character, and
                                        // adds the nounderline class; a space inserted above
                                        // always lies past them.
                                        link = "<a class=\"nounderline\" " + link.Substring(3);
                                    }

                                    return link;
                                },
                                RegexOptions.IgnoreCase | RegexOptions.Singleline);

                            // Remove all img tags
                            data = Regex.Replace(data, "<img\\s.*?>", "",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline);

                            // Extract the body tag contents
                            var match = Regex.Match(data,
                                "<body\\s.*?>(.*?)</body>",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline);

                            if (match.Success)
                            {
                                // The pattern needs a body tag with attributes; a bare body tag
                                // does not match and the whole processed text is kept.
                                data = match.Groups[1].Value;
                            }
                        }
                        catch
                        {
                            // Any regex failure falls back to the unprocessed, trimmed response.
                            data = e.Result.Trim();
                        }

                        try
                        {
                            int h1size = 18;        // pt
                            int h2size = 18;        // pt
                            int h3size = 20;        // pt
                            int h4size = 20;        // pt
                            int fontSize = 18;      // pt
                            int tmpSize = 1;

                            object physicalScreenResolution;
                            bool res = DeviceExtendedProperties.TryGetValue(
                                    "PhysicalScreenResolution", out physicalScreenResolution);

                            if (res)
                            {
                                // On a 1080x1920 screen every size shrinks to 80% and is
                                // truncated, so 18 becomes 14 and 20 becomes 16.
                                if ((Size)physicalScreenResolution == new Size(1080, 1920))
                                {
                                    h1size = (int)(0.8 * h1size);
                                    h2size = (int)(0.8 * h2size);
                                    h3size = (int)(0.8 * h3size);
                                    h4size = (int)(0.8 * h4size);
                                    fontSize = (int)(0.8 * fontSize);
                                }
                            }
                            // The page's right-to-left direction is carried into the HTML as
                            // DIR=RTL, because the browser control itself was fixed to
                            // left-to-right in the constructor.
                            var flow = this.FlowDirection == System.Windows.FlowDirection.RightToLeft ? " DIR=\"RTL\"" : "";

                            // The shell sets a fixed, non-zoomable viewport, themed heading and
                            // link colours, and a script that reports scrollHeight and
                            // clientHeight on load and scrollTop on each scroll through
                            // window.external.notify, which reaches webBrowser_ScriptNotify; the
                            // 1pt div is drawn in the background colour, so its dashes are not
                            // visible.
                            webBrowser.NavigateToString(
                                "<html" + flow + "><meta name=\"viewport\" content=\"width=" + margin + ", height=device-height, initial-scale=1.0, user-scalable=no\"/>" +
                                "<head>" +
                                "<STYLE type=\"text/css\">" +
                                ".nounderline {text-decoration:none} " +
                                "A {color:" + foregroundColor + "} " +
                                "H1 {font-color:" + foregroundColor + ";font-weight:600;font-size:" + h1size + "pt} " +
                                "H2 {font-color:" + foregroundColor + ";font-weight:600;font-size:" + h2size + "pt} " +
                                "H3 {font-color:" + foregroundColor + ";font-weight:600;font-size:" + h3size + "pt} " +
                                "H4 {font-color:" + foregroundColor + ";font-weight:600;font-size:" + h4size + "pt}" +
                                "</STYLE>" +
                                "<script type=\"text/javascript\">" +
                                "function naviagateToId(id){ document.getElementById(id).scrollIntoView(true); }" +
                                "function onScrollPosChanged(e) { window.external.notify(\"scrollTop=\" + document.body.scrollTop.toString()); }" +
                                "function init() { " +
                                    "window.external.notify(\"scrollHeight=\" + document.body.scrollHeight.toString());" +
                                    "window.external.notify(\"clientHeight=\" + document.body.clientHeight.toString());" +
                                    "window.onscroll = onScrollPosChanged; " +
                                    "}" +
                                "window.onload = init;" +
                                "</script>" +
                                "</head>" +
                                "<body style=\"background-color:" + backgroundColor + ";color:" + foregroundColor +
                                ";font-size:" + fontSize + "pt;font-family:Segoe WP;margin:0\">" +
                                "<div id=\"#dummy_tag\" style=\"font-size:" + tmpSize + "pt;color:" + backgroundColor + "\">---</div>" +
                                data +
                                "</body></html>");
                        }
                        catch
                        {
                            this.HandleError();
                        }
                    });
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        void webBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // Stops the indicator and fades the browser in from its current opacity to fully
            // opaque over 250 ms.
            progressIndicator.IsIndeterminate = false;
            var sb = new Storyboard();
            var da = new DoubleAnimation()
            {
                Duration = new Duration(new TimeSpan(0, 0, 0, 0, 250)),
                From = webBrowser.Opacity,
                To = 1.0
            };
            Storyboard.SetTarget(da, webBrowser);
            Storyboard.SetTargetProperty(da, new PropertyPath("Opacity"));
            sb.Children.Add(da);
            this.Dispatcher.BeginInvoke(() => sb.Begin());
        }

        void webBrowser_Navigating(object sender, Microsoft.Phone.Controls.NavigatingEventArgs e)
        {
            // Every navigation, including NavigateToString, restarts the indicator until
            // LoadCompleted or an error stops it.
            progressIndicator.IsIndeterminate = true;
        }

        void webBrowser_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            this.HandleError();

        }

        /// <summary>
        /// The shared failure path for downloads, SDK responses and browser navigation failures.
        /// </summary>
        private void HandleError()
        {
            progressIndicator.IsIndeterminate = false;
            SystemTray.SetIsVisible(this, false);

            errorState = true;

            HideAppBar(null);

            var messageBoxResult = ShowConnectionErrorMessageBox();

            // OK or a dismissed box (None) leaves the page; any other result keeps the user here
            // with the app bar restored, while errorState stays true.
            if (MessageBoxResult.OK == messageBoxResult ||
                MessageBoxResult.None == messageBoxResult)
            {
                NavigationService.GoBack();
            }
            else
            {
                ShowAppBar(null);
            }
        }

        private void webBrowser_ScriptNotify(object sender, Microsoft.Phone.Controls.NotifyEventArgs e)
        {
            int height = 0;
            // Messages have the form name=value, and any message that does not split into exactly
            // two parts or has a non-integer value is ignored; e.g. scrollHeight=1200 sets
            // scrollHeight to 1200.
            string[] textValue = e.Value.Split(new Char[] { '=' });

            if (textValue.Length != 2 || !int.TryParse(textValue[1], out height))
            {
                return;
            }

            // scrollTop reports are parsed but not stored.
            if (textValue[0] == "scrollTop")
            {
                return;
            }
            else if (textValue[0] == "scrollHeight")
            {
                scrollHeight = height;
            }
            else if (textValue[0] == "clientHeight")
            {
                clientHeight = height;
            }
        }
    }
}
