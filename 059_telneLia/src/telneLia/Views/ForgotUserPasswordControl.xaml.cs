/*
 * Hosts the forgot-password and forgot-user-ID web flow in a freshly built browser and turns the
 * messages that flow sends back through script notifications into native login state. GoToSite
 * creates the browser and navigates to a URL built from the service prefix, device details and
 * language. ScriptNotify passes a message on only when the sending page matches the service's
 * scheme, host and port, and callNativeFunction parses it. A confirmation message updates or adds
 * a saved login, installs a new web service client with the session cookie on the App, runs the
 * login view's forgot-password handler and hides this control; error, logout and timeout messages
 * only hide it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

using telneLia.Utils;
using System.Net;
using telneLia.Model;
using System.Collections.ObjectModel;

namespace telneLia.Views
{
    public partial class ForgotUserPasswordControl : UserControl
    {
        public Boolean cookieLoaded = false;
        /// <summary>
        /// Query string built by GoToSite from the fixed flag, device ID, OS version and language
        /// joined with "&amp;"; it stays null until GoToSite runs.
        /// </summary>
        public String URLParams = null;
        /// <summary>
        /// Records the mode passed to GoToSite: 0 for the password flow, 1 for the user ID flow.
        /// </summary>
        public int userNameOrPassword;
        /// <summary>
        /// Replaced by a new browser on every GoToSite call, so it always refers to the newest one.
        /// </summary>
        public WebBrowser ForgotWebView;

        public ForgotUserPasswordControl(PageOrientation oreintation)
        {
            this.InitializeComponent();
            lanmeVo.lanmeVoDebug.WriteLine("ForgotUserPasswordControl -> ForgotUserPasswordControl : ");

            // These portrait sizes are overwritten right away by CheckOrientation with the
            // orientation the caller passes in.
            this.LayoutRoot.Width = Application.Current.Host.Content.ActualWidth;
            this.LayoutRoot.Height = Application.Current.Host.Content.ActualHeight - App.systemTrayHeight;

            NetworkUtils.PrintNetworkStatus();
            CheckOrientation(oreintation);
        }

        public void ForgotUserPasswordControl_OrientationChanged(object sender, EventArgs e)
        {
            PageOrientation orientation = ((OrientationChangedEventArgs)e).Orientation;

            CheckOrientation(orientation);
        }

        private void CheckOrientation(PageOrientation orientation)
        {
            if (orientation == PageOrientation.LandscapeLeft || orientation == PageOrientation.LandscapeRight)
            {
                // In landscape the host width and height are swapped; for a 480 by 800 host the
                // control becomes 728 wide and 480 high.
                this.LayoutRoot.Width = Application.Current.Host.Content.ActualHeight - 72;
                this.LayoutRoot.Height = Application.Current.Host.Content.ActualWidth;
            }
            else
            {
                this.LayoutRoot.Width = Application.Current.Host.Content.ActualWidth;
                this.LayoutRoot.Height = Application.Current.Host.Content.ActualHeight - App.systemTrayHeight;
            }
        }

        public void GoToSite(int goToSite)
        {
            userNameOrPassword = goToSite;

            CreateNewWebBrowser();
            string result = lanmeVo.webServiceURL.DSS_PREFIX + "/lanmevo/#/";
            string locate = "EN";
            // Any culture whose name starts with "es", such as es-US or es-MX, sends lang=ES;
            // every other culture sends EN.
            if (System.Globalization.CultureInfo.CurrentCulture.Name.StartsWith("es", StringComparison.OrdinalIgnoreCase)) {
                locate = "ES";
            }
            // Device values are URL-encoded so spaces or ampersands in them cannot break the query
            // string.
            string[] parms = {"redesignedFPWD=Y",
                                "udid="+System.Net.HttpUtility.UrlEncode(lanmeVo.DeviceInfo.GetDeviceUDID()),
                                "osVrsn="+System.Net.HttpUtility.UrlEncode(lanmeVo.DeviceInfo.GetDeviceOSVersion()),
                                "lang="+System.Net.HttpUtility.UrlEncode(locate)};
            URLParams = String.Join("&", parms);
            // Example: mode 0 yields the prefix followed by
            // /lanmevo/#/forgotPassword?redesignedFPWD=Y&udid=...&osVrsn=...&lang=EN&refId=FPWD_WIN,
            // and mode 1 uses forgotID with refId=FID_WIN. Any other value navigates to the bare
            // /lanmevo/#/ path with no parameters.
            if (goToSite == 0)
            {
                result += "forgotPassword";
                result = result + "?" + URLParams;
                result += "&refId=FPWD_WIN";
            }
            else if (goToSite == 1)
            {
                result += "forgotID";
                result = result + "?" + URLParams;
                result += "&refId=FID_WIN";
            }
 
            lanmeVo.lanmeVoDebug.WriteLine("ForgotUserPasswordControl -> GoToSite                    : " + result);
            // The result is parsed as an absolute URI, so DSS_PREFIX has to include a scheme and
            // host.
            ForgotWebView.Navigate(new Uri(result, UriKind.Absolute));
        }

        /// <summary>
        /// Handles one message from the web flow. A message containing FPWD_CONF| is a login
        /// confirmation made of name::value entries separated by |. Messages starting with
        /// loginError, logout or timeout only close the control, and anything else is logged and
        /// ignored.
        /// </summary>
        public void callNativeFunction(String funcStr)
        {
            lanmeVo.lanmeVoDebug.WriteLine("ForgotUserPasswordControl -> callNativeFunction        : ");

            String funcStrConf = "FPWD_CONF|";
             
            if (funcStr.Contains(funcStrConf))
            {
                lanmeVo.lanmeVoDebug.WriteLine("ForgotUserPasswordControl -> callNativeFunction        : function found " + funcStr);

                String aBestSessionID = "";
                String aLoginType = "";
                String aLoginID = "";
                String aToken = "";
                String aRemember = "";
                String aServerId = "";
                String aWebToken = "";

                // Skipping the marker's 10 characters assumes it sits at the very start of the
                // message.
                int startIndex = funcStrConf.Length;
                String subFuncStr = funcStr.Substring(startIndex);

                // Example: "FPWD_CONF|LoginID::user1|Token::t1|Remember::true" yields LoginID
                // user1, Token t1 and a remember flag of true. An entry without "::" is skipped,
                // and a later entry with the same name overwrites an earlier one.
                string[] topArray = subFuncStr.Split('|');
                foreach (string aStr in topArray)
                {
                    string[] splitStrs = { "::" };
                    // StringSplitOptions.None keeps empty pieces, so "Token::" gives an empty
                    // token value instead of being skipped.
                    string[] nameValuePair = aStr.Split(splitStrs, StringSplitOptions.None); // Splits on "::" and given StringSplitOptions
                    if (nameValuePair.Length < 2)
                    {
                        continue;
                    }
                    bool flagValue;

                    // Names are compared case-sensitively, so "token" would not match Token.
                    if (nameValuePair[0].Equals("WebToken"))
                    {
                        aWebToken = nameValuePair[1];
                    }
                    else if (nameValuePair[0].Equals("ServerId"))
                    {
                        aServerId = nameValuePair[1];
                    }
                    else if (nameValuePair[0].Equals("BestSessionID"))
                    {
                        aBestSessionID = nameValuePair[1];
                    }
                    else if (nameValuePair[0].Equals("LoginType"))
                    {
                        aLoginType = nameValuePair[1];
                    }
                    else if (nameValuePair[0].Equals("LoginID"))
                    {
                        aLoginID = nameValuePair[1];
                    }
                    else if (nameValuePair[0].Equals("Token"))
                    {
                        aToken = nameValuePair[1];
                    }
                    else if (bool.TryParse(nameValuePair[1], out flagValue))
                    {
                        aRemember = nameValuePair[1];
                    }
                }

                // An existing login with this ID only gets its tokens and server ID replaced; its
                // type, name and image stay as they were.
                ObservableCollection<Login> loginsFound = App.LoginsVM.FindLoginByID(aLoginID);
                Login aLogin;
                if (loginsFound.Count > 0)
                {
                    aLogin = loginsFound[0];
                    // The token is kept only when the remember flag reads "true" in any letter
                    // case; otherwise the stored login token is cleared to an empty string.
                    if (aRemember.ToUpper().Equals("TRUE"))
                    {
                        aLogin.LoginToken = aToken;
                    }
                    else
                    {
                        aLogin.LoginToken = "";
                    }
                    aLogin.AuthToken = aWebToken;
                    aLogin.ServerId = aServerId;
                    // Update login with new tokens
                    App.LoginsVM.UpdateLogin(aLogin);

                    lanmeVo.lanmeVoDebug.WriteLine("ForgotUserPasswordControl -> callNativeFunction        : login found and updated ");
                }
                else
                {
                    aLogin = new Login();
                    aLogin.UserName = aLoginID;
                    if (aRemember.ToUpper().Equals("TRUE"))
                    {
                        aLogin.LoginToken = aToken;
                    }
                    else
                    {
                        aLogin.LoginToken = "";
                    }
                    aLogin.AuthToken = aWebToken;
                    aLogin.ServerId = aServerId;

                    // Type strings map to login type IDs 1 to 4; an unknown or missing type falls
                    // back to 1, the same as MOBILE. FindLoginType must return at least one item
                    // for the chosen ID.
                    switch (aLoginType)
                    {
                        case "MOBILE":
                            aLogin.Type = App.LoginsVM.FindLoginType(1)[0];
                            break;
                        case "UVERSE":
                            aLogin.Type = App.LoginsVM.FindLoginType(2)[0];
                            break;
                        case "TELCO":
                            aLogin.Type = App.LoginsVM.FindLoginType(3)[0];
                            break;
                        case "SLID":
                            aLogin.Type = App.LoginsVM.FindLoginType(4)[0];
                            break;
                        default:
                            aLogin.Type = App.LoginsVM.FindLoginType(1)[0];
                            break;
                    }

                    // Make sure to format the username
                    aLogin = App.LoginsVM.formatUserName(aLogin);

                    // Set default icon for login
                    aLogin = App.LoginsVM.setUserImage(aLogin);

                    // Add the login
                    App.LoginsVM.AddLogin(aLogin);

                    lanmeVo.lanmeVoDebug.WriteLine("ForgotUserPasswordControl -> callNativeFunction        : login not found so it was added ");
                }

                // Finish logging in
                lanmeVo.webServiceClient wslogincontrol = new lanmeVo.webServiceClient();
                // The new client carries the session ID as a BESTSESSIONID cookie, and it replaces
                // the App's web service client together with the session ID and current login, all
                // before ForgotPwdLoginHandler is called and the control is hidden.
                wslogincontrol.cookieList.Add(new Cookie("BESTSESSIONID", aBestSessionID));
                ((App)Application.Current).webServClient = wslogincontrol;
                ((App)Application.Current).sessionId = aBestSessionID;
                ((App)Application.Current).currentLogin = aLogin;

                ((App)Application.Current).theMainPage.mainWrapperControl.LoginView.ForgotPwdLoginHandler();

                ((App)Application.Current).theMainPage.mainWrapperControl.HideForgotUserPassword();

            }
            else if (funcStr.StartsWith("loginError"))
            {
                // The loginError, logout and timeout branches differ only in how they are reached;
                // each one logs and closes the control without touching saved logins or the
                // session.
                lanmeVo.lanmeVoDebug.WriteLine("ForgotUserPasswordControl -> callNativeFunction        : function found " + funcStr);
                ((App)Application.Current).theMainPage.mainWrapperControl.HideForgotUserPassword();
            }
            else if (funcStr.StartsWith("logout"))
            {
                lanmeVo.lanmeVoDebug.WriteLine("ForgotUserPasswordControl -> callNativeFunction        : function found " + funcStr);
                ((App)Application.Current).theMainPage.mainWrapperControl.HideForgotUserPassword();
            }
            else if (funcStr.StartsWith("timeout"))
            {
                lanmeVo.lanmeVoDebug.WriteLine("ForgotUserPasswordControl -> callNativeFunction        : function found " + funcStr);
                ((App)Application.Current).theMainPage.mainWrapperControl.HideForgotUserPassword();
            }
            else
            {
                lanmeVo.lanmeVoDebug.WriteLine("ForgotUserPasswordControl -> callNativeFunction        : function not found " + funcStr);
            }
        }

        // Create new web view so the old cookies are gone after forgot
        public void CreateNewWebBrowser()
        {
            // Each call builds a new browser and adds it to LayoutRoot in grid cell 0,0; NaN width
            // and height with stretch alignment let it fill that cell.
            ForgotWebView = new WebBrowser();

            ForgotWebView.Margin = new Thickness(0);
            Grid.SetRow(ForgotWebView, 0);
            Grid.SetColumn(ForgotWebView, 0);
            ForgotWebView.Width = double.NaN;
            ForgotWebView.Height = double.NaN;
            ForgotWebView.HorizontalAlignment = HorizontalAlignment.Stretch;
            ForgotWebView.VerticalAlignment = VerticalAlignment.Stretch;
            // Script must be enabled for the page to raise ScriptNotify, which is the channel this
            // control listens on for callNativeFunction messages.
            ForgotWebView.IsScriptEnabled = true;
            ForgotWebView.IsGeolocationEnabled = true;

            ForgotWebView.Navigated += new EventHandler<System.Windows.Navigation.NavigationEventArgs>(ForgotWebView_Navigated);
            ForgotWebView.Navigating += new EventHandler<NavigatingEventArgs>(ForgotWebView_Navigating);
            ForgotWebView.NavigationFailed += new System.Windows.Navigation.NavigationFailedEventHandler(ForgotWebView_NavigationFailed);
            ForgotWebView.Loaded += new RoutedEventHandler(ForgotWebView_Loaded);
            ForgotWebView.LoadCompleted += new System.Windows.Navigation.LoadCompletedEventHandler(ForgotWebView_LoadCompleted);
            ForgotWebView.Unloaded += new RoutedEventHandler(ForgotWebView_Unloaded);
            ForgotWebView.LayoutUpdated += new EventHandler(ForgotWebView_LayoutUpdated);
            ForgotWebView.ScriptNotify += new EventHandler<NotifyEventArgs>(ForgotWebView_ScriptNotify);
            ForgotWebView.Visibility = System.Windows.Visibility.Visible;
            this.LayoutRoot.Children.Add(ForgotWebView);
        }

        private void ForgotWebView_LayoutUpdated(object sender, EventArgs e)
        {
        }

        private void ForgotWebView_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void ForgotWebView_Navigating(object sender, NavigatingEventArgs e)
        {
            lanmeVo.lanmeVoDebug.WriteLine("ForgotUserPasswordControl -> ForgotWebView_Navigating    : " + e.Uri.AbsoluteUri);


        }

        private void ForgotWebView_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            lanmeVo.lanmeVoDebug.WriteLine("ForgotUserPasswordControl -> ForgotWebView_Navigated     : " + e.Uri.AbsoluteUri);
        }

        private void ForgotWebView_NavigationFailed(object sender, System.Windows.Navigation.NavigationFailedEventArgs e)
        {
            lanmeVo.lanmeVoDebug.WriteLine("ForgotUserPasswordControl -> ForgotWebView_NavigationFailed : " + e.Uri.AbsoluteUri);

        }

        private void ForgotWebView_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {

        }

        private void ForgotWebView_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        // Handle javascript calls
        private void ForgotWebView_ScriptNotify(object sender, NotifyEventArgs e)
        {
            string callStr = e.Value;
            WebBrowser browser = sender as WebBrowser;
            // The check uses the browser's current Source rather than anything in the message; a
            // null or non-browser sender, or a page from any other origin, is dropped after
            // logging.
            if (browser == null || !IsServicePage(browser.Source))
            {
                lanmeVo.lanmeVoDebug.WriteLine("ForgotUserPasswordControl -> ForgotWebView_ScriptNotify    : ignored call from other page");
                return;
            }
            lanmeVo.lanmeVoDebug.WriteLine("ForgotUserPasswordControl -> ForgotWebView_ScriptNotify    : start native call " + callStr);
            callNativeFunction(callStr);
        }

        // Only pages served from the forgot password site may call native functions
        private static bool IsServicePage(Uri source)
        {
            // Only scheme, host and port are compared, so any path on the service host passes.
            // With an https prefix, an https page on that host with the default port matches,
            // while http on the same host or https on another host returns false. A null or
            // relative source, or a prefix that fails to parse, also returns false.
            Uri expected;
            if (source == null || !source.IsAbsoluteUri
                || !Uri.TryCreate(lanmeVo.webServiceURL.DSS_PREFIX, UriKind.Absolute, out expected))
            {
                return false;
            }
            return String.Equals(source.Scheme, expected.Scheme, StringComparison.OrdinalIgnoreCase)
                && String.Equals(source.Host, expected.Host, StringComparison.OrdinalIgnoreCase)
                && source.Port == expected.Port;
        }
    }
}
