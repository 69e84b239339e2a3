/*
 * Drives the phone-number verification step of signup: the user types the code sent to their
 * phone, the page authenticates with the phone number and that code, and on success it checks the
 * account's service eligibility before moving to the final signup page. Every server call goes
 * through the shared SignupManager singleton, whose single success and failure delegates are
 * multicast. Each request adds this page's handler pair just before the call, and each handler
 * removes its own pair first, so a later response for another request does not also reach this
 * page. Signup values arrive as query parameters and are stored locally until authentication
 * finishes or the user leaves.
 */
namespace FamilyMap.UI
{
    using RenraVel;
    using LLDataManager;
    using DALVERO;
    using CyvoTro;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Shell;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Navigation;

    public class VerificationScreen : PhoneApplicationPage
    {
        /// <summary>
        /// Holds the EMAIL, PHONE and PASSWORD query values; filled in OnNavigatedTo and read by
        /// verification, code resend and the onward navigation. Values may be null if a parameter
        /// was missing.
        /// </summary>
        private Dictionary<string, string> paramDict;
        /// <summary>
        /// True when the page was opened with a non-empty FROM_SPLASH parameter; the back key then
        /// returns to the signup form instead of the previous page.
        /// </summary>
        private bool isSignupInComplete;
        internal ProgressBar progress_bar;
        internal TextBlock txt_phone;
        internal Border border_password;
        internal TextBox tb_code;
        internal Button btn_verify;
        private bool _contentLoaded;

        public VerificationScreen()
        {
            this.InitializeComponent();
            // The progress bar can only be set after InitializeComponent has assigned the field
            // from the loaded layout.
            this.progress_bar.IsIndeterminate = false;
        }

        /// <summary>
        /// Failure path of DoAuth: clears the stored signup values and detaches the auth handlers
        /// before showing the error. Only the exact BadCredentials message is replaced by its
        /// ForgotPassword variant; every other exception is shown unchanged.
        /// </summary>
        private void AuthFailed(Exception e)
        {
            LocalStorageManager.GetLocalStorage().RemoveSignUpDict();
            if (e.Message == "AuthenticationException$BadCredentials")
            {
                e = new Exception("AuthenticationException$BadCredentials_ForgotPassword");
            }
            this.RemoveAuthDelegates();
            this.ShowProgressRing(false);
            // The popup is queued on the page dispatcher, so it runs on the UI thread whichever
            // thread the callback arrives on.
            base.Dispatcher.BeginInvoke(new ShowErrorPopup(IXNOTIAUtils.ShowErrorPopupWithTitle), new object[] { e });
        }

        /// <summary>
        /// Success path of DoAuth. A result that is not an AuthResult just hides the progress ring.
        /// If the allowed permissions contain SHOW_ACCOUNT_DETAILS, the page stops with the ring
        /// hidden and does not navigate. Otherwise the session token is stored and the eligibility
        /// lookup starts, with the ring still showing until that lookup's handlers are removed.
        /// </summary>
        private void AuthSuccess(object authResult)
        {
            LocalStorageManager.GetLocalStorage().RemoveSignUpDict();
            AuthResult result = authResult as AuthResult;
            this.RemoveAuthDelegates();
            if (result != null)
            {
                if (result.loginInfo.allowed != null)
                {
                    foreach (string permission in result.loginInfo.allowed)
                    {
                        if (permission.Equals("SHOW_ACCOUNT_DETAILS"))
                        {
                            this.ShowProgressRing(false);
                            return;
                        }
                    }
                }
                // The token is stored before the phone-details request starts.
                AccountManager.Instance.sessionToken = result.token;
                base.Dispatcher.BeginInvoke(delegate
                {
                    this.GetSignupPhoneDetails();
                });
            }
            else
            {
                this.ShowProgressRing(false);
            }
        }

        /// <summary>
        /// Returns true only for the three SERVICE_ALLOWED statuses. Every other status, including
        /// null or an unknown value, queues an error popup and returns false. Only
        /// ALREADY_REGISTERED changes the title; all the other cases keep "Error".
        /// </summary>
        private bool AvailabileForService(string available)
        {
            string title = "Error";
            switch (available)
            {
                case "SERVICE_ALLOWED":
                case "SERVICE_ALLOWED_DEMO":
                case "SERVICE_ALLOWED_NO_TRIAL":
                    return true;

                case "ALREADY_REGISTERED":
                    {
                        title = "FamilyMap® account already exists";
                        string msg = "The phone number you entered is already signed up for Contoso FamilyMap®. Please go back and select Log In.";
                        base.Dispatcher.BeginInvoke(delegate
                        {
                            IXNOTIAUtils.ShowErrorPopup(title, msg);
                        });
                        return false;
                    }
                case "UNAVAILABLE_FOR_ACCOUNT_TYPE":
                {
                    string msg = "Your account is not eligible for this service. For more information, contact your Customer Service representatitve.";
                    base.Dispatcher.BeginInvoke(delegate
                    {
                        IXNOTIAUtils.ShowErrorPopup(title, msg);
                    });
                    return false;
                }
                case "UNAVAILABLE_FOR_ACCOUNT_TYPE_CORPORATE_LIABLE":
                {
                    string msg = "Your Corporate Liable account is not eligible for this service. For more information, contact your Customer Service representatitve.";
                    base.Dispatcher.BeginInvoke(delegate
                    {
                        IXNOTIAUtils.ShowErrorPopup(title, msg);
                    });
                    return false;
                }
                case "UNAVAILABLE_FOR_ACCOUNT_TYPE_PREPAID":
                {
                    string msg = "Your Prepaid account is not eligible for this service. For more information, contact your Customer Service representatitve.";
                    base.Dispatcher.BeginInvoke(delegate
                    {
                        IXNOTIAUtils.ShowErrorPopup(title, msg);
                    });
                    return false;
                }
                case "DEVICE_INCOMPATIBLE":
                {
                    string msg = "The phone number you supplied is incompatible with this service.";
                    base.Dispatcher.BeginInvoke(delegate
                    {
                        IXNOTIAUtils.ShowErrorPopup(title, msg);
                    });
                    return false;
                }
            }
            // Reached for any status no case above matches.
            string defaultMsg = "Your account does not appear to be eligible for Contoso FamilyMap®. You will not be billed for this service at this time. Think that this might be a mistake? Try signing up again at www.contoso.example/familymap or call Contoso Customer Support at 1-800-555-0100.";
            base.Dispatcher.BeginInvoke(delegate
            {
                IXNOTIAUtils.ShowErrorPopup(title, defaultMsg);
            });
            return false;
        }

        /// <summary>
        /// The _contentLoaded guard makes repeated calls do nothing, so the layout is loaded and
        /// the named controls are looked up only once.
        /// </summary>
        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (!this._contentLoaded)
            {
                this._contentLoaded = true;
                Application.LoadComponent(this, new Uri("/FamilyMap;component/CoreUI/SignupScreen/VerificationScreen.xaml", UriKind.Relative));
                this.progress_bar = (ProgressBar) base.FindName("progress_bar");
                this.txt_phone = (TextBlock) base.FindName("txt_phone");
                this.border_password = (Border) base.FindName("border_password");
                this.tb_code = (TextBox) base.FindName("tb_code");
                this.btn_verify = (Button) base.FindName("btn_verify");
            }
        }

        /// <summary>
        /// Delegate.Remove finds the handler by matching target and method, so a new delegate
        /// instance is enough to remove the one added in DoAuth.
        /// </summary>
        private void RemoveAuthDelegates()
        {
            SignupManager instance = SignupManager.Instance;
            instance.successCallback = (SignupManagerReqSuccessNotifier) Delegate.Remove(instance.successCallback, new SignupManagerReqSuccessNotifier(this.AuthSuccess));
            SignupManager manager2 = SignupManager.Instance;
            manager2.failedCallback = (SignupManagerReqFailWithException) Delegate.Remove(manager2.failedCallback, new SignupManagerReqFailWithException(this.AuthFailed));
        }

        /// <summary>
        /// Also stops the indeterminate animation that ResendCode started, using the dispatcher.
        /// </summary>
        private void RemoveResendCodeDelegates()
        {
            base.Dispatcher.BeginInvoke(delegate
            {
                this.progress_bar.IsIndeterminate = false;
            });
            SignupManager instance = SignupManager.Instance;
            instance.successCallback = (SignupManagerReqSuccessNotifier) Delegate.Remove(instance.successCallback, new SignupManagerReqSuccessNotifier(this.ResendCodeSuccess));
            SignupManager manager2 = SignupManager.Instance;
            manager2.failedCallback = (SignupManagerReqFailWithException) Delegate.Remove(manager2.failedCallback, new SignupManagerReqFailWithException(this.ResendCodeFailed));
        }

        /// <summary>
        /// Hides the progress ring that has stayed visible since DoAuth, whichever way the
        /// eligibility lookup ends.
        /// </summary>
        private void RemoveSignupPhoneDetailsGetDelegates()
        {
            this.ShowProgressRing(false);
            SignupManager instance = SignupManager.Instance;
            instance.successCallback = (SignupManagerReqSuccessNotifier) Delegate.Remove(instance.successCallback, new SignupManagerReqSuccessNotifier(this.SignupPhoneDetailsGetSuccess));
            SignupManager manager2 = SignupManager.Instance;
            manager2.failedCallback = (SignupManagerReqFailWithException) Delegate.Remove(manager2.failedCallback, new SignupManagerReqFailWithException(this.SignupPhoneDetailsGetFailed));
        }

        /// <summary>
        /// Requests a new code for the stored phone number with descriptor type PHONENUMBER. The
        /// handlers are attached before RequestCredential so the response cannot arrive before
        /// them.
        /// </summary>
        private void ResendCode()
        {
            base.Dispatcher.BeginInvoke(delegate
            {
                this.progress_bar.IsIndeterminate = true;
            });
            TDescriptor descriptor = new TDescriptor {
                data = this.paramDict["PHONE"],
                type = "PHONENUMBER"
            };
            SignupManager instance = SignupManager.Instance;
            instance.successCallback = (SignupManagerReqSuccessNotifier) Delegate.Combine(instance.successCallback, new SignupManagerReqSuccessNotifier(this.ResendCodeSuccess));
            SignupManager manager2 = SignupManager.Instance;
            manager2.failedCallback = (SignupManagerReqFailWithException) Delegate.Combine(manager2.failedCallback, new SignupManagerReqFailWithException(this.ResendCodeFailed));
            manager2.RequestCredential(descriptor);
        }

        private void ResendCodeFailed(Exception e)
        {
            this.RemoveResendCodeDelegates();
            base.Dispatcher.BeginInvoke(new ShowErrorPopup(IXNOTIAUtils.ShowErrorPopupWithTitle), new object[] { e });
        }

        /// <summary>
        /// Shows the confirmation popup only when the result is a DeliveryResult whose actionTaken
        /// is SMS_SENT; any other result detaches the handlers and shows nothing.
        /// </summary>
        private void ResendCodeSuccess(object deliveryResult)
        {
            this.RemoveResendCodeDelegates();
            DeliveryResult result = deliveryResult as DeliveryResult;
            if ((result != null) && (result.actionTaken == "SMS_SENT"))
            {
                string title = R.GetErrorTitle("VerificationCodeResent_Title");
                string content = R.GetErrorContent("VerificationCodeResent");
                // The resource text is a format string whose placeholder receives the formatted
                // phone number.
                content = string.Format(content, Util.FormatPhoneNumber(this.paramDict["PHONE"], true));
                base.Dispatcher.BeginInvoke(delegate
                {
                    IXNOTIAUtils.ShowErrorPopup(title, content);
                });
            }
        }

        private void SignupPhoneDetailsGetFailed(Exception e)
        {
            this.RemoveSignupPhoneDetailsGetDelegates();
            base.Dispatcher.BeginInvoke(new ShowErrorPopup(IXNOTIAUtils.ShowErrorPopupWithTitle), new object[] { e });
        }

        /// <summary>
        /// Checks only the entries whose mdn equals the entered phone number. The first such entry
        /// that is not eligible shows its popup, and the method returns without navigating. If
        /// every matching entry is eligible, or none matches, the page moves on to the final signup
        /// screen, passing the three values escaped.
        /// </summary>
        private void SignupPhoneDetailsGetSuccess(object phInfo)
        {
            this.RemoveSignupPhoneDetailsGetDelegates();
            foreach (TSignUpPhoneDetails details in (phInfo as TSignUpPhoneInfo).phones)
            {
                if (details.mdn.Equals(this.paramDict["PHONE"]) && !this.AvailabileForService(details.available))
                {
                    return;
                }
            }
            base.Dispatcher.BeginInvoke(delegate
            {
                base.NavigationService.Navigate(new Uri("/CoreUI/SignupScreen/FinalSignupScreen.xaml?EMAIL=" + QueryValue(this.paramDict["EMAIL"]) + "&PHONE=" + QueryValue(this.paramDict["PHONE"]) + "&PASSWORD=" + QueryValue(this.paramDict["PASSWORD"]), UriKind.Relative));
            });
        }

        /// <summary>
        /// Records the resend analytics event, then asks for a new code.
        /// </summary>
        private void TextBlock_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.VERIFICATION_SCREEN.ToString(), R.GetResourceString(""), ATTFM_WP8_GAEvents.RESEND_VERIFICATION_CODE.ToString(), new int?());
            this.ResendCode();
        }

        /// <summary>
        /// Keeps Verify disabled while the code box is empty; one character is enough to enable it.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.tb_code.Text.Length < 1)
            {
                this.btn_verify.IsEnabled = false;
            }
            else
            {
                this.btn_verify.IsEnabled = true;
            }
        }

        /// <summary>
        /// Controls the progress bar and the Verify button together on the dispatcher: true starts
        /// the animation and disables Verify, false stops it and enables Verify.
        /// </summary>
        public void ShowProgressRing(bool showRing)
        {
            base.Dispatcher.BeginInvoke(delegate
            {
                this.progress_bar.IsIndeterminate = showRing;
                this.btn_verify.IsEnabled = !showRing;
            });
        }

        /// <summary>
        /// Starts authentication. Handlers are combined before manager2.DoAuth is called, and
        /// AuthSuccess or AuthFailed removes them.
        /// </summary>
        private void DoAuth(TPhoneNumberPasswordAuthCredential cred)
        {
            this.ShowProgressRing(true);
            SignupManager instance = SignupManager.Instance;
            instance.successCallback = (SignupManagerReqSuccessNotifier) Delegate.Combine(instance.successCallback, new SignupManagerReqSuccessNotifier(this.AuthSuccess));
            SignupManager manager2 = SignupManager.Instance;
            manager2.failedCallback = (SignupManagerReqFailWithException) Delegate.Combine(manager2.failedCallback, new SignupManagerReqFailWithException(this.AuthFailed));
            manager2.DoAuth(cred);
        }

        /// <summary>
        /// Called from AuthSuccess through the dispatcher; the reply goes to
        /// SignupPhoneDetailsGetSuccess or SignupPhoneDetailsGetFailed.
        /// </summary>
        private void GetSignupPhoneDetails()
        {
            SignupManager instance = SignupManager.Instance;
            instance.successCallback = (SignupManagerReqSuccessNotifier) Delegate.Combine(instance.successCallback, new SignupManagerReqSuccessNotifier(this.SignupPhoneDetailsGetSuccess));
            SignupManager manager2 = SignupManager.Instance;
            manager2.failedCallback = (SignupManagerReqFailWithException) Delegate.Combine(manager2.failedCallback, new SignupManagerReqFailWithException(this.SignupPhoneDetailsGetFailed));
            manager2.GetSignupPhoneDetails();
        }

        /// <summary>
        /// For a signup that started from the splash screen, the back key is cancelled and the user
        /// is sent to the signup form with the stored values and FROM_VERIFY=true. Otherwise normal
        /// back handling runs. In both cases the stored signup values are cleared afterwards.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            IStorageInterface storage;
            if (this.isSignupInComplete)
            {
                e.Cancel = true;
                storage = LocalStorageManager.GetLocalStorage();
                // The stored values must be read here, before RemoveSignUpDict at the end of this
                // method deletes them.
                Dictionary<string,string> signupDict = storage.GetSignupDict();
                base.NavigationService.Navigate(new Uri("/CoreUI/SignupScreen/SignupScreen.xaml?EMAIL=" + QueryValue(signupDict["EMAIL"]) + "&PHONE=" + QueryValue(signupDict["PHONE"]) + "&PASSWORD=" + QueryValue(signupDict["PASSWORD"]) + "&FROM_VERIFY=true", UriKind.Relative));
            }
            else
            {
                base.OnBackKeyPress(e);
            }
            storage = LocalStorageManager.GetLocalStorage();
            storage.RemoveSignUpDict();
        }

        /// <summary>
        /// Runs only on forward navigation when no logout is pending, so returning to this page
        /// keeps the earlier paramDict. Missing query parameters leave null values, which
        /// QueryValue later turns into empty strings.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (!Constant.logOutRequest && (e.NavigationMode != NavigationMode.Back))
            {
                string email;
                string phone;
                string password;
                string fromSplash = null;
                base.NavigationContext.QueryString.TryGetValue("EMAIL", out email);
                base.NavigationContext.QueryString.TryGetValue("PHONE", out phone);
                base.NavigationContext.QueryString.TryGetValue("PASSWORD", out password);
                base.NavigationContext.QueryString.TryGetValue("FROM_SPLASH", out fromSplash);
                this.paramDict = new Dictionary<string, string>();
                this.paramDict.Add("EMAIL", email);
                this.paramDict.Add("PHONE", phone);
                this.paramDict.Add("PASSWORD", password);
                this.txt_phone.Text = string.Format(R.GetResourceString("verification_screen_text1"), Util.FormatPhoneNumber(phone, true));
                this.btn_verify.IsEnabled = false;
                // Any non-empty FROM_SPLASH value counts; its content is not checked.
                this.isSignupInComplete = (fromSplash != null) && (fromSplash.Length > 0);
                if (this.isSignupInComplete)
                {
                    // Removes the newest back-stack entry, the page that navigated here, so a
                    // later back press cannot reach it.
                    base.NavigationService.RemoveBackEntry();
                }
                // Saved so OnBackKeyPress can rebuild the signup form; it is cleared on auth
                // success, on auth failure, or on back.
                LocalStorageManager.GetLocalStorage().StoreSignUpDict(this.paramDict);
            }
        }

        /// <summary>
        /// Turns null into an empty string and percent-escapes everything else, for example "a b+c"
        /// becomes "a%20b%2Bc", so reserved characters cannot split the query string.
        /// </summary>
        private static string QueryValue(string value)
        {
            return (value == null) ? string.Empty : Uri.EscapeDataString(value);
        }

        /// <summary>
        /// The typed verification code is sent as the credential's password, together with the
        /// stored phone number.
        /// </summary>
        private void Button_Continue_Click(object sender, RoutedEventArgs e)
        {
            TPhoneNumberPasswordAuthCredential cred = new TPhoneNumberPasswordAuthCredential();
            cred.phoneNumber = this.paramDict["PHONE"];
            cred.password = this.tb_code.Text;
            this.DoAuth(cred);
        }
    }
}
