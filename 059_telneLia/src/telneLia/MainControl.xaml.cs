using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using lanmeVo;
using lanmeVo.WebServices.Common_Response;
using telneLia.Resources;
using telneLia.Views;

namespace telneLia
{
    /// <summary>
    /// The wrapper of the main page: the account site's web view, the login view, and the pages and
    /// alerts that open over them (EULA, privacy, forgot password, registration status, upgrade block).
    /// </summary>
    public partial class MainControl : UserControl, IResponseHandler
    {
        // What the PDF requests ask for; an empty bill end date is the current bill.
        public string pdfAccountId = "";
        public enum PDFAccountTypeEM { Wireless, Wireline, Uverse }
        public PDFAccountTypeEM pdfAccountType = PDFAccountTypeEM.Wireless;
        public string pdfBillEndDate = "";
        public string pdfBillRegionCode = "";
        public string pdfCssAccountId = "";
        public string pdfCssWrlssSubNmbr = "";
        public string pdfMyServiceActId = "";
        public string pdfMyServiceDocType = "";
        public string pdfMyServiceSubId = "";
        public string URLToLaunchBrowserWith = "";

        private UserControl enterPasswordCntrl;

        public MainControl()
        {
            InitializeComponent();
            LoginView.parentMainCntrl = this;
            setTitle();
        }

        public void setTitle()
        {
            TitleTxtBlk.Text = AppResources.ApplicationTitle;
        }

        public void ShowBackArrowBtn() { BackArrowBtn.Visibility = Visibility.Visible; }

        public void HideBackArrowBtn() { BackArrowBtn.Visibility = Visibility.Collapsed; }

        private void BackArrowBtn_Click(object sender, RoutedEventArgs e) { LoginView.GoBackAScreen(); }

        private void MenuBtn_Click(object sender, RoutedEventArgs e) { ((App)Application.Current).theMainPage.ShowRightNav(); }

        private void ShowOver(UIElement cntrl) { OverlayGrid.Children.Add(cntrl); }

        private void HideOver<T>() where T : UIElement
        {
            for (int i = OverlayGrid.Children.Count - 1; i >= 0; i--)
                if (OverlayGrid.Children[i] is T) OverlayGrid.Children.RemoveAt(i);
        }

        public void ShowLoginAlert(UserControl alertCntrl) { ShowOver(alertCntrl); }

        public void HideLoginAlert(UserControl alertCntrl) { OverlayGrid.Children.Remove(alertCntrl); }

        public void ShowEnterPassword(LoginSavedLoginsControl savedLogins)
        {
            LoginEnterUserControl cntrl = new LoginEnterUserControl();
            cntrl.Initialize(savedLogins);
            enterPasswordCntrl = cntrl;
            ShowOver(cntrl);
        }

        public void HideEnterPassword() { OverlayGrid.Children.Remove(enterPasswordCntrl); }

        public void ShowForgotUserPassword(int goToSite)
        {
            ForgotUserPasswordControl cntrl = new ForgotUserPasswordControl(PageOrientation.Portrait);
            ShowOver(cntrl);
            cntrl.GoToSite(goToSite);
        }

        public void HideForgotUserPassword() { HideOver<ForgotUserPasswordControl>(); }

        public void ShowRegistrationStatus(bool fromLogin) { ShowOver(new CheckRegistrationStatusControl()); }

        public void HideRegistrationStatus() { HideOver<CheckRegistrationStatusControl>(); }

        public void ShowPrivacyTerms(int goToSite)
        {
            PrivacyTermsControl cntrl = new PrivacyTermsControl(PageOrientation.Portrait);
            ShowOver(cntrl);
            cntrl.GoToSite(goToSite);
        }

        public void HidePrivacyTerms() { HideOver<PrivacyTermsControl>(); }

        public void ShowEULA(int goToSite)
        {
            EndUserLicenseAgreementControl cntrl = new EndUserLicenseAgreementControl();
            ShowOver(cntrl);
            cntrl.GoToSite(goToSite);
        }

        public void HideEULA() { HideOver<EndUserLicenseAgreementControl>(); }

        // The hidden tier switch: an invisible button in the header.
        private void SetupBtn_Click(object sender, RoutedEventArgs e) { ShowOver(new SetupControl()); }

        public void HideSetup() { HideOver<SetupControl>(); }

        public void HideSoftHard()
        {
            HideOver<SoftHardBlockControl>();
            // A required upgrade lets no one into the account.
            if (((App)Application.Current).upgradeMessageType == App.UpgrageMessageType.HARD_BLOCK)
                LogoutAndShowLogin(false);
        }

        /// <summary>
        /// After a login: an upgrade block from the server opens first, else the account site.
        /// </summary>
        public void HideLogin()
        {
            App app = (App)Application.Current;
            LoginView.Visibility = Visibility.Collapsed;
            if (app.upgradeMessageType != App.UpgrageMessageType.NO_BLOCK)
            {
                SoftHardBlockControl block = new SoftHardBlockControl();
                ShowOver(block);
                block.DisplayBlock();
            }
            if (app.upgradeMessageType != App.UpgrageMessageType.HARD_BLOCK)
            {
                MenuBtn.Visibility = Visibility.Visible;
                MainWebView.Visibility = Visibility.Visible;
                loadURLFromMobileNav(webServiceURL.DSS_PREFIX + "/lanmevo/#/nativeLogin?token=" + app.webServClient.authToken);
            }
            setTitle();
        }

        public void LogoutAndShowLogin(bool fromMenu)
        {
            App app = (App)Application.Current;
            app.theMainPage.HideRightNav();
            app.sessionLogout();
            app.upgradeMessageType = App.UpgrageMessageType.NO_BLOCK;
            MainWebView.Visibility = Visibility.Collapsed;
            MenuBtn.Visibility = Visibility.Collapsed;
            LoginView.Visibility = Visibility.Visible;
            LoginView.initOrResetLoginScreen();
            setTitle();
        }

        /// <summary>
        /// The account site asks for a bill's PDF: "PDFBILL|AccountNumber::287301234567|AccountType::Wireless|BillDate::2026-11-15|Region::"
        /// (an empty BillDate is the current bill, which is kept for later).
        /// </summary>
        private void MainWebView_ScriptNotify(object sender, NotifyEventArgs e)
        {
            const string PDF_BILL = "PDFBILL|";
            if (!e.Value.StartsWith(PDF_BILL) || !MainWebView.Source.AbsoluteUri.StartsWith(webServiceURL.DSS_PREFIX)) return;
            var values = e.Value.Substring(PDF_BILL.Length).Split('|').Select(p => p.Split(new[] { "::" }, StringSplitOptions.None))
                .ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "");
            pdfAccountId = values["AccountNumber"];
            Enum.TryParse(values["AccountType"], out pdfAccountType);
            pdfBillEndDate = values["BillDate"];
            pdfBillRegionCode = values["Region"];
            ((App)Application.Current).webServClient.StartPDFBillService(this);
        }

        public void responseCall(CommonResponse commonResponseObj) { }

        public void responseError(CommonResponse commonResponseObj) { LoginError(100, commonResponseObj, null, false); }

        public void NetworkError(ResponseDetail errorResposneDetail) { LoginError(3, null, errorResposneDetail, false); }

        public void loadURLFromMobileNav(string url)
        {
            MainWebView.Navigate(new Uri(url, UriKind.Absolute));
        }

        /// <summary>
        /// Tells the user why a login or request failed (errorCode 3: the network, 100: the server
        /// refused, 110: the server's alert on a login that went through). Returns whether the
        /// login goes on.
        /// </summary>
        public bool LoginError(int errorCode, CommonResponse response, ResponseDetail detail, bool silent)
        {
            if (detail == null)
                detail = response != null && response.responseDetailList.Count > 0 ? response.ResponseAtIndex(0) : ResponseDetail.ExtractDefaultResponse();
            if (!silent)
                MessageBox.Show(detail.description, detail.title, MessageBoxButton.OK);
            return errorCode == 110;
        }
    }
}
