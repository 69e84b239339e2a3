/*
 * Drives Facebook sign-in through an in-page browser. The login command builds the Facebook login
 * URL and broadcasts it on the default MVVM Light messenger, and the browser-navigated command
 * checks each URI the browser reaches for an access token. Once a token is obtained, the browser
 * is hidden and Login resolves the Facebook user id and signs into the app. On success it
 * navigates to the recorder or the main hub and trims history; on failure it goes back. The
 * fromViewfinder flag, set when the page is navigated to, picks the destination.
 */
namespace Telnezo.ViewModels
{
    using System;
    using System.Linq;
    using System.Windows.Input;

    using Telnezo.Common.Interfaces;
    using Telnezo.Common.ServicesDefinition.Dispatcher;
    using Telnezo.Common.ServicesDefinition.Login;
    using Telnezo.Common.ServicesDefinition.Navigation;
    using Telnezo.Common.ViewModels.Base;
    using Telnezo.Resources;
    using Telnezo.Services.FacebookService;

    using Facebook;

    public class FacebookPageViewModel : VMBasePage
    {
        #region Fields - Services

        private ILoginService loginService;

        private IFacebookService facebookService;

        private IDispatcherService dispatcherService;

        #endregion

        #region Fields - Commands

        private INavigationService navService;

        private DelegateCommand loginCommand;

        private DelegateCommand<Uri> browserNavigatedCommand;

        #endregion

        #region Logic Fields

        private bool fromViewfinder;

        /// <summary>
        /// Starts true so the browser shows first; it becomes false only after a successful token
        /// result.
        /// </summary>
        private bool showBrowser = true;

        #endregion

        public FacebookPageViewModel(ILoginService loginService, IFacebookService facebookService, INavigationService navService, IDispatcherService dispatcherService)
        {
            this.loginService = loginService;
            this.facebookService = facebookService;
            this.dispatcherService = dispatcherService;
            this.navService = navService;

            this.loginCommand = new DelegateCommand(this.LoginCommandExecute);
            this.browserNavigatedCommand = new DelegateCommand<Uri>(this.BrowserNavigatedCommandExecute);

            this.fromViewfinder = false;
        }

        #region ICommands

        public ICommand LoginCommand
        {
            get { return this.loginCommand; }
        }

        public ICommand BrowserNavigatedCommand
        {
            get { return this.browserNavigatedCommand; }
        }

        #endregion

        #region Properties 

        public bool ShowBrowser
        {
            get
            {
                return this.showBrowser;
            }

            set
            {
                this.showBrowser = value;
                // The property name is passed as a literal, so renaming ShowBrowser needs this
                // string changed too.
                this.RaisePropertyChanged("ShowBrowser");
            }
        }

        #endregion

        #region INavigation Methods

        public override void OnNavigatedTo(Common.Model.EventArgs.NavigationEventArgs e, System.Collections.Generic.IDictionary<string, string> dictionary)
        {
            base.OnNavigatedTo(e, dictionary);
            // Only the presence of the key counts, not its value; a page opened without the key
            // resets the flag to false.
            this.fromViewfinder = dictionary.Keys.Contains(AppResources.Key_fromviewfinder);
        }

        public override void OnNavigatedFrom(Common.Model.EventArgs.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
        }

        #endregion

        #region Private Methods

        private void LoginCommandExecute()
        {
            var uri = this.facebookService.GetFacebookLoginUrl(AppResources.APPID, AppResources.EXTENDEDPERMISSIONS);
            // The URI is sent with no token, so every Uri subscriber of the default messenger
            // receives it.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<Uri>(uri);
        }

        private void BrowserNavigatedCommandExecute(Uri uri)
        {
            // Called for each browser navigation; a null or unsuccessful result leaves the browser
            // visible so the Facebook flow can continue, and Login runs only after a successful
            // result.
            var facebookResult = this.facebookService.ObtainAccessToken(uri, true);

            if (facebookResult != null && facebookResult.IsSuccess)
            {
                this.ShowBrowser = false;
                 Login();
            }
        }

        /// <summary>
        /// async void, so any exception from the token lookup or the app login is caught here and
        /// counts as a failed login. The result is acted on inside the dispatcher, because
        /// navigation has to run on the UI thread.
        /// </summary>
        private async void Login()
        {
            bool isSuccess;
            try
            {
                var facebookToken = this.facebookService.AccessToken;
                var facebookUserId = await this.facebookService.GetUserId();
                var facebookExpiry = this.facebookService.Expires;
                isSuccess = await this.loginService.LoginFacebook(facebookUserId, facebookToken, facebookExpiry);
            }
            catch (Exception)
            {
                isSuccess = false;
            }
            this.dispatcherService.CallDispatcher(
                () =>
                {
                    if (isSuccess)
                    {
                        if (this.fromViewfinder)
                        {
                            // The flag passed on is always true here, so the recorder is opened
                            // with fromViewfinder=1.
                            this.navService.NavigateToRecorder(this.fromViewfinder);
                        }
                        else
                        {
                            this.navService.NavigateToMainHubPage();
                        }

                        // Both branches drop the two newest back-stack entries right after
                        // requesting navigation.
                        this.navService.RemoveBackEntry();
                        this.navService.RemoveBackEntry();
                    }
                    else
                    {
                        // On any failure, including an exception caught above, the user is
                        // returned to the previous page.
                        this.navService.NavigateBack();
                    }
                });
        }

        #endregion
    }
}
