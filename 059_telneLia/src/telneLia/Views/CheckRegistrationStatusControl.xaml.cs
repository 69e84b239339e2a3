/*
 * Shows the mobile registration web page in a WebBrowser built in code, and turns messages that
 * the page posts through ScriptNotify into app state. On load the control creates the browser
 * hidden and points it at the registration URL. When AlreadyBeenHere is false, it also starts a
 * 20-second timer that closes the view if no page finishes loading first. The first LoadCompleted
 * stops that timer, hides the checking elements and shows the browser. Script messages are acted
 * on only from pages whose scheme, host and port match the service prefix, and many outcomes of
 * callNativeFunction close the view through HideThisView.
 */
using System;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using lanmeVo;

using telneLia.Model;
using telneLia.Utils;
using Microsoft.Phone.Controls;
using System.Windows;
using System.Windows.Media;

namespace telneLia.Views
{
    public partial class CheckRegistrationStatusControl : UserControl
    {
        /// <summary>
        /// Built in code by CreateNewWebBrowser each time GoToSite runs; the handlers below all
        /// refer to whichever instance was created last.
        /// </summary>
        WebBrowser MobileRegistrationWebView;

        /// <summary>
        /// Fallback timeout, created only for a first-time visit; DisposeTimer sets it back to
        /// null, so calling DisposeTimer again does nothing.
        /// </summary>
        DispatcherTimer dispatcherTimer;

        /// <summary>
        /// Read in UserControl_Loaded and NavigationFailed; true hides the checking text, skips the
        /// 20-second timeout and lets a failed navigation show the browser.
        /// </summary>
        public bool AlreadyBeenHere
        {
            get;
            set;
        }
        public CheckRegistrationStatusControl()
        {
            InitializeComponent();
            LayoutRoot.Width = Application.Current.Host.Content.ActualWidth;
            // Height subtracts the app's system tray height from the host content height.
            LayoutRoot.Height = Application.Current.Host.Content.ActualHeight - App.systemTrayHeight;

            NetworkUtils.PrintNetworkStatus();
        }

        /// <summary>
        /// Called from both LoadCompleted and the timer tick, so whichever comes first stops the
        /// timeout.
        /// </summary>
        internal void DisposeTimer()
        {
            if (dispatcherTimer != null)
            {
                dispatcherTimer.Stop();
                dispatcherTimer = null;
            }
        }
        void GoToSite()
        {
            CreateNewWebBrowser();
            string lang = "EN";
            // Any culture name starting with es, such as es-MX, selects ES; every other culture
            // keeps EN.
            if (System.Globalization.CultureInfo.CurrentCulture.Name.StartsWith("es", StringComparison.OrdinalIgnoreCase)) lang = "ES";
            // The l query value carries the language chosen above, for example l=ES on a Spanish
            // device.
            string URL = lanmeVo.webServiceURL.DSS_PREFIX + "/lanmevo/un/mobileRegistration?d=windows&origination_point=nativelogin&l=" + lang;
            lanmeVo.lanmeVoDebug.WriteLine("MobileRegistrationControl -> GoToSite                    : " + URL);
            // Setting Source starts navigation; the LoadCompleted and NavigationFailed handlers
            // attached in CreateNewWebBrowser decide what is shown next.
            MobileRegistrationWebView.Source = new Uri(URL);
        }
        /// <summary>
        /// This method creates the browser
        /// </summary>
        void CreateNewWebBrowser()
        {
            MobileRegistrationWebView = new WebBrowser();
            MobileRegistrationWebView.Margin = new System.Windows.Thickness(0);
            Grid.SetRow(MobileRegistrationWebView, 2);
            Grid.SetColumn(MobileRegistrationWebView, 0);

            // NaN width and height mean automatic size, which with Stretch alignment lets the
            // browser fill row 2, column 0 of LayoutRoot.
            MobileRegistrationWebView.Width = System.Double.NaN;
            MobileRegistrationWebView.Height = System.Double.NaN;
            MobileRegistrationWebView.HorizontalAlignment = HorizontalAlignment.Stretch;
            MobileRegistrationWebView.VerticalAlignment = VerticalAlignment.Stretch;
            // Script must be on for the page to call window.external.notify, which raises
            // ScriptNotify below.
            MobileRegistrationWebView.IsScriptEnabled = true;
            MobileRegistrationWebView.IsGeolocationEnabled = true;

            MobileRegistrationWebView.Navigated += new EventHandler<NavigationEventArgs>(MobileRegistrationWebView_Navigated);
            MobileRegistrationWebView.Navigating += new EventHandler<NavigatingEventArgs>(MobileRegistrationWebView_Navigating);
            MobileRegistrationWebView.NavigationFailed += new NavigationFailedEventHandler(MobileRegistrationWebView_NavigationFailed);
            MobileRegistrationWebView.LoadCompleted += new LoadCompletedEventHandler(MobileRegistrationWebView_LoadCompleted);
            MobileRegistrationWebView.ScriptNotify += new EventHandler<NotifyEventArgs>(MobileRegistrationWebView_ScriptNotify);
            // Starts hidden; LoadCompleted, or NavigationFailed for a returning user, makes it
            // visible.
            this.MobileRegistrationWebView.Visibility = System.Windows.Visibility.Collapsed;
            this.LayoutRoot.Children.Add(MobileRegistrationWebView);
        }

        void MobileRegistrationWebView_LoadCompleted(object sender, NavigationEventArgs e)
        {
            lanmeVo.lanmeVoDebug.WriteLine("MobileRegistration -> MobileRegistrationWebView_LoadComplete");
            // Stops the fallback timeout so the timer cannot close the view after a page has
            // loaded.
            this.DisposeTimer();

            // Only the first completed load swaps the checking UI for the browser; later loads
            // skip this block.
            if (this.MobileRegistrationWebView.Visibility == Visibility.Collapsed)
            {
                this.ProgressBar.Visibility = Visibility.Collapsed;
                this.CheckingText.Visibility = Visibility.Collapsed;
                this.MainGrid.Visibility = Visibility.Collapsed;
                this.MobileRegistrationWebView.Visibility = Visibility.Visible;

            }

            // A page whose address contains registrationWelcome disables the back button, and any
            // other page enables it again, so the state follows each load.
            if (e.Uri.AbsoluteUri.Contains("registrationWelcome"))
            {
                this.BackBtn.IsEnabled = false;
            }
            else
            {
                this.BackBtn.IsEnabled = true;
            }
        }

        void MobileRegistrationWebView_Navigating(object sender, NavigatingEventArgs e)
        {
            lanmeVo.lanmeVoDebug.WriteLine("MobileRegistration -> MobileRegistrationWebView_Navigating : " + e.Uri);
        }
        void MobileRegistrationWebView_Navigated(object sender, NavigationEventArgs e)
        {
            lanmeVo.lanmeVoDebug.WriteLine("MobileRegistration -> MobileRegistrationWebView_Navigated : " + e.Uri);

        }

        void MobileRegistrationWebView_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            lanmeVo.lanmeVoDebug.WriteLine("MobileRegistration -> MobileRegistrationWebView_NavigationFailed");
            // A returning user has no timeout, so the browser is shown on failure rather than
            // leaving the checking UI up; a first-time user keeps the checking UI until the timer
            // closes the view.
            if (this.AlreadyBeenHere && this.MobileRegistrationWebView.Visibility == Visibility.Collapsed)
            {
                this.ProgressBar.Visibility = Visibility.Collapsed;
                this.CheckingText.Visibility = Visibility.Collapsed;
                this.MainGrid.Visibility = Visibility.Collapsed;
                this.MobileRegistrationWebView.Visibility = Visibility.Visible;
            }
        }

        void MobileRegistrationWebView_ScriptNotify(object sender, NotifyEventArgs e)
        {
            string data = e.Value;
            WebBrowser browser = sender as WebBrowser;
            Uri source = browser != null ? browser.Source : null;
            // Judges the message by the sender's current Source, that is, the page the browser
            // shows when the message arrives.
            if (!IsFromRegistrationSite(source))
            {
                lanmeVo.lanmeVoDebug.WriteLine("MobileRegistration -> MobileRegistrationWebVie_ScriptNotify    : ignored call from " + source);
                return;
            }
            lanmeVo.lanmeVoDebug.WriteLine("MobileRegistration -> MobileRegistrationWebVie_ScriptNotify    : start native call");
            this.callNativeFunction(data);
        }

        private bool IsFromRegistrationSite(Uri source)
        {
            Uri registrationBase;
            if (source == null || !source.IsAbsoluteUri || !Uri.TryCreate(lanmeVo.webServiceURL.DSS_PREFIX, UriKind.Absolute, out registrationBase))
            {
                return false;
            }
            return string.Equals(source.Scheme, registrationBase.Scheme, StringComparison.OrdinalIgnoreCase)
                && string.Equals(source.Host, registrationBase.Host, StringComparison.OrdinalIgnoreCase)
                && source.Port == registrationBase.Port;
        }

        void callNativeFunction(string funcStr)
        {
            lanmeVo.lanmeVoDebug.WriteLine("MobileRegistrationControl -> callNativeFunction : ===>  ");
            string MOBREG_CONFIG = "MOBREG_CONF";
            if (funcStr.Contains(MOBREG_CONFIG))
            {
                // Removes as many leading characters as the marker has, so the marker is expected
                // at the start; MOBREG_CONFaccessId::u1|savePassword::Y leaves
                // accessId::u1|savePassword::Y.
                string aStr = funcStr.Substring(MOBREG_CONFIG.Length);
                string alreadyBeenAtMobReg = String.Empty;
                string userName = String.Empty;
                string ltp = String.Empty;
                string wtp = String.Empty;
                string savePassword = String.Empty;
                // Each pipe segment is split on ::; unknown keys are ignored, a repeated key keeps
                // its last value, and absent keys stay empty strings.
                string[] aPair = aStr.Split('|');
                foreach (string p in aPair)
                {
                    var vals = p.Split(new[] { "::" }, StringSplitOptions.None);
                    if (vals[0].Equals("setAlreadyBeenHereOption"))
                    {
                        alreadyBeenAtMobReg = vals[1];
                    }
                    else if (vals[0].Equals("accessId"))
                    {
                        userName = vals[1];
                    }
                    else if (vals[0].Equals("authToken"))
                    {
                        ltp = vals[1];
                    }
                    else if (vals[0].Equals("webToken"))
                    {
                        wtp = vals[1];
                    }
                    else if (vals[0].Equals("savePassword"))
                    {
                        savePassword = vals[1];
                    }
                }
                if (alreadyBeenAtMobReg == string.Empty && userName == string.Empty && ltp == string.Empty && savePassword == string.Empty)
                {
                    // Every field but webToken is empty: the flag is cleared in memory only,
                    // without UpdateAPII, and the view closes.
                    lanmeVo.lanmeVoDebug.WriteLine("MobileRegistrationControl -> callNativeFunction: Already Been Here flag NOT saved ");
                    App.AppInfoVM.AllAPIItems[0].AlreadyBeenHere = false;
                    this.HideThisView();
                }
                else if (alreadyBeenAtMobReg.Equals("N") && userName == string.Empty && ltp.Equals("undefined") && savePassword.Equals("N"))
                {
                    // Flag N with an undefined authToken and savePassword N is handled the same
                    // way as the empty case.
                    lanmeVo.lanmeVoDebug.WriteLine("MobileRegistrationControl -> callNativeFunction: Already Been Here flag NOT saved ");
                    App.AppInfoVM.AllAPIItems[0].AlreadyBeenHere = false;
                    this.HideThisView();

                }
                else if (alreadyBeenAtMobReg.Equals("N") && userName == string.Empty && ltp == string.Empty && savePassword == string.Empty && wtp == string.Empty)
                {
                    // Flag N with every other value empty, webToken included, also clears the flag
                    // in memory and closes the view.
                    lanmeVo.lanmeVoDebug.WriteLine("MobileRegistrationControl -> callNativeFunction: Already Been Here flag NOT saved ");
                    App.AppInfoVM.AllAPIItems[0].AlreadyBeenHere = false;
                    this.HideThisView();
                }
                else if (alreadyBeenAtMobReg.Equals("Y"))
                {
                    // With flag Y, the two patterns below clear the flag as above; a login is
                    // built only when accessId, authToken and savePassword are all non-empty, and
                    // any other mix leaves the view open.
                    ApplicationInfoItem aaii = App.AppInfoVM.AllAPIItems[0];
                    if (userName == string.Empty && ltp.Equals("undefined") && savePassword.Equals("N"))
                    {
                        lanmeVo.lanmeVoDebug.WriteLine("MobileRegistrationControl -> callNativeFunction: Already Been Here flag NOT saved ");
                        App.AppInfoVM.AllAPIItems[0].AlreadyBeenHere = false;
                        this.HideThisView();
                    }
                    else if (userName == string.Empty && ltp == string.Empty && savePassword == string.Empty && wtp == string.Empty)
                    {
                        lanmeVo.lanmeVoDebug.WriteLine("MobileRegistrationControl -> callNativeFunction: Already Been Here flag NOT saved ");
                        App.AppInfoVM.AllAPIItems[0].AlreadyBeenHere = false;
                        this.HideThisView();

                    }
                    else if (userName != string.Empty && ltp != string.Empty && savePassword != string.Empty)
                    {
                        Login ALogin = new Login();
                        bool tmpSavePassword = false;
                        // The login token is kept only when savePassword is Y; any other value
                        // stores an empty token and leaves IsSavePassword false.
                        if (savePassword.Equals("Y"))
                        {
                            tmpSavePassword = true;
                            ALogin.LoginToken = ltp;
                        }
                        else
                        {
                            ALogin.LoginToken = "";
                        }
                        // The webToken value becomes AuthToken even when it is empty.
                        ALogin.AuthToken = wtp;
                        ALogin.UserName = userName;
                        // Uses the first type returned for id 1; formatUserName and setUserImage
                        // each return the login object that is used from then on.
                        ALogin.Type = App.LoginsVM.FindLoginType(1)[0];
                        ALogin = App.LoginsVM.formatUserName(ALogin);
                        ALogin = App.LoginsVM.setUserImage(ALogin);
                        App.LoginsVM.AddLogin(ALogin);
                        // A new service client and the new login are set on the app before
                        // ForgotPwdLoginHandler is called.
                        webServiceClient aClient = new webServiceClient();
                        aClient.IsSavePassword = tmpSavePassword;
                        ((App)Application.Current).webServClient = aClient;
                        ((App)Application.Current).currentLogin = ALogin;
                        ((App)Application.Current).theMainPage.mainWrapperControl.LoginView.ForgotPwdLoginHandler();
                        aaii.AlreadyBeenHere = true;
                        // Unlike the in-memory clears above, this stores AlreadyBeenHere true
                        // through UpdateAPII.
                        App.AppInfoVM.UpdateAPII(aaii);
                        ((App)Application.Current).hasLogginFromMobileRegister = true;
                        this.HideThisView();
                    }



                }
                else if (alreadyBeenAtMobReg.Equals("N") && userName == string.Empty && ltp == string.Empty && savePassword == string.Empty)
                {
                    // Reached only when flag N comes with a non-empty webToken, because the branch
                    // above already takes the case where webToken is empty too; this one saves the
                    // cleared flag through UpdateAPII.
                    ApplicationInfoItem aaii = App.AppInfoVM.AllAPIItems[0];
                    aaii.AlreadyBeenHere = false;
                    App.AppInfoVM.UpdateAPII(aaii);
                    this.HideThisView();

                }

            }
            else
            {
                // Without MOBREG_CONF, a message starting with logout or an empty message closes
                // the view; anything else is only logged and the view stays open.
                if (funcStr.StartsWith("logout"))
                {

                    lanmeVo.lanmeVoDebug.WriteLine("MobileRegistrationControl -> callNativeFunction        : function found " + funcStr);
                    this.HideThisView();

                }
                else if (funcStr == "")
                {
                    this.HideThisView();
                }
                else
                {
                    lanmeVo.lanmeVoDebug.WriteLine("MobileRegistrationControl -> callNativeFunction        : function not found " + funcStr);
                }
            }
        }

        /// <summary>
        /// Fires 20 seconds after a first-time load starts if no page has completed by then; it
        /// stops itself and closes the view.
        /// </summary>
        private void CheckTasks_Tick(object sender, EventArgs e)
        {
            lanmeVo.lanmeVoDebug.WriteLine("MobileRegistration -> Timer_Tick called");
            this.DisposeTimer();
            this.HideThisView();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on each Loaded event; CheckingText follows AlreadyBeenHere, and GoToSite builds
            // a new browser every time.
            if (AlreadyBeenHere)
            {
                this.CheckingText.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.CheckingText.Visibility = Visibility.Visible;
            }
            GoToSite();
            if (!AlreadyBeenHere)
            {
                // Only first-time users get the timer; returning users rely on NavigationFailed to
                // show the browser instead.
                dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
                dispatcherTimer.Tick += new EventHandler(CheckTasks_Tick);
                // TimeSpan(0, 0, 20) is 0 hours, 0 minutes and 20 seconds.
                dispatcherTimer.Interval = new TimeSpan(0, 0, 20);
                dispatcherTimer.Start();
            }
        }

        private void BackBtn_Click(object sender, RoutedEventArgs e)
        {
            // Goes back only within the browser's own history; on the first page the click does
            // nothing.
            if (MobileRegistrationWebView.CanGoBack)
            {
                MobileRegistrationWebView.GoBack();
            }

        }

        /// <summary>
        /// Closes this view by asking the main page's wrapper to hide the registration status.
        /// </summary>
        void HideThisView()
        {
            ((App)Application.Current).theMainPage.mainWrapperControl.HideRegistrationStatus();
        }
    }
}
