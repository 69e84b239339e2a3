/*
 * Drives the startup page. On navigation it asks once about running under the lock screen, checks
 * the network, reads launch parameters and may log out. It then tries automatic login and moves on
 * to the main hub or the recorder when that call returns false. The FirstTime flag gates the
 * login, register and Facebook commands: it starts true, is cleared before the awaits so the
 * commands do nothing while login runs, and then takes AutoLogin's result. The fromViewfinder
 * flag, read from the query dictionary, is forwarded to every navigation target that accepts it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Telnezo.Api.Services.Definition;
using Telnezo.Common.Model.EventArgs;
using Telnezo.Common.ServicesDefinition.AppIdle;
using Telnezo.Common.ServicesDefinition.DeviceNetwork;
using Telnezo.Common.ServicesDefinition.IsolatedStorage;
using Telnezo.Common.ServicesDefinition.Login;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ServicesDefinition.Resources;
using Telnezo.Common.ServicesDefinition.UIMessages;
using Telnezo.Common.ViewModels.Base;

namespace Telnezo.Common.ViewModels
{
    public class VMInitPage : VMBasePage
    {
        #region Fields

        private INavigationService navService;
        private IIsolatedStorageService storageService;
        private ILoginService loginService;
        private IAppIdleService appIdleService;
        private IResourcesService resourcesService;
        private IUIMessagesService msgService;
        private IDeviceNetworkService networkService;

        /// <summary>
        /// Starts true so the three commands work before OnNavigatedTo first clears it.
        /// </summary>
        private bool firstTime = true;
        /// <summary>
        /// True on a launch where the stored flag is missing or true. The stored value is switched
        /// to false as soon as that happens.
        /// </summary>
        private bool comicFirstTime = true;
        /// <summary>
        /// True when the navigation parameters contain the Key_fromviewfinder resource string as a
        /// key.
        /// </summary>
        private bool fromViewfinder;

        private DelegateCommand loginCommand;
        private DelegateCommand registerCommand;
        private DelegateCommand facebookLoginCommand;

        #endregion

        #region Constructor

        public VMInitPage(
                INavigationService navService,
                IIsolatedStorageService storageService,
                ILoginService loginService,
                IAppIdleService appIdleService,
                IResourcesService resourcesService,
                IUIMessagesService msgService,
                IDeviceNetworkService networkService)
        {
            this.loginService = loginService;
            this.navService = navService;
            this.storageService = storageService;
            this.appIdleService = appIdleService;
            this.resourcesService = resourcesService;
            this.msgService = msgService;
            this.networkService = networkService;

            this.loginCommand = new DelegateCommand(this.LoginCommandExecute);
            this.registerCommand = new DelegateCommand(this.RegisterCommandExecute);
            this.facebookLoginCommand = new DelegateCommand(this.OnFacebookLoginCommandExecuted);
        }

        #endregion

        #region Properties

        public bool FirstTime
        {
            get { return firstTime; }
            private set
            {
                firstTime = value;
                RaisePropertyChanged("FirstTime");
            }
        }

        public bool ComicFirstTime
        {
            get { return comicFirstTime; }
            private set
            {
                comicFirstTime = value;
                RaisePropertyChanged("ComicFirstTime");
            }
        }
        public ICommand FacebookLoginCommand
        {
            get
            {
                return this.facebookLoginCommand;
            }
        }

        public ICommand LoginCommand
        {
            get
            {
                return this.loginCommand;
            }
        }

        public ICommand RegisterCommand
        {
            get
            {
                return this.registerCommand;
            }
        }

        #endregion

        #region Command Delegates

        /// <summary>
        /// Like the other two commands, this navigates only while FirstTime is true and passes
        /// fromViewfinder along.
        /// </summary>
        private void LoginCommandExecute()
        {
            if (this.FirstTime)
            {
                this.navService.NavigateToLogin(this.fromViewfinder);
            }
        }

        private void RegisterCommandExecute()
        {
            if (this.FirstTime)
            {
                this.navService.NavigateToRegister(this.fromViewfinder);
            }
        }

        private void OnFacebookLoginCommandExecuted()
        {
            if (this.FirstTime)
            {
                this.navService.NavigateToFacebookLogin(this.fromViewfinder);
            }
        }

        #endregion
      
        #region Base Methods

        /// <summary>
        /// Declared async void, so callers cannot await it, and an exception thrown after an await
        /// is not returned to them.
        /// </summary>
        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, string> dictionary)
        {
            // Runs before the network check, so the lock-screen question is asked even when the
            // device is offline.
            this.QueryRunUnderLockscreen();

            // Only a fresh navigation is redirected. Returning to this page offline continues with
            // the normal flow.
            if (!this.networkService.IsNetworkAvailable() && e.NavigationMode == NavigationMode.New)
            {
                this.navService.NavigateToNoConnection();

                this.navService.RemoveHistory();

                return;
            }

            // Only the presence of the key matters; its value is ignored.
            this.fromViewfinder = dictionary.Keys.Contains(this.resourcesService.GetResourceKeyContent("Key_fromviewfinder"));

            // Falls back to true when the key has never been saved.
            if (this.storageService.ContainsKey("IsComicFirstTime"))
            {
                this.ComicFirstTime = this.storageService.Load<bool>("IsComicFirstTime");
            }
            else
            {
                this.ComicFirstTime = true;
            }

            // Stores false immediately, so later launches read false and ComicFirstTime is true
            // only on the launch that found it missing or true.
            if (this.ComicFirstTime)
            {
                this.storageService.Save("IsComicFirstTime", false);
            }

            // Cleared before the awaits so that taps on the commands during logout and auto-login
            // are ignored.
            this.FirstTime = false;

            await InitializeServiceClients(dictionary);

            // A false result sends the user onward. A true result keeps this page open and
            // re-enables the commands.
            this.FirstTime = await loginService.AutoLogin();

            if (!this.FirstTime)
            {
                if (this.fromViewfinder)
                {
                    this.navService.NavigateToRecorder(this.fromViewfinder);
                }
                else
                {
                    this.navService.NavigateToMainHubPage();
                }
                this.navService.RemoveBackEntry();
            }

            // Cleared only on this path; the offline early return leaves IsBusy as it was.
            this.IsBusy = false;

            base.OnNavigatedTo(e, dictionary);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Logs out only when the dictionary has the LogoutParameterKey key and its value parses as
        /// true. Boolean.TryParse ignores case and surrounding spaces, so "True" logs out, while
        /// "yes" or an empty value leaves logout false. Without the key nothing happens, whatever
        /// the network state.
        /// </summary>
        private async Task InitializeServiceClients(IDictionary<string, string> dictionary)
        {
            bool logout = this.networkService.IsNetworkAvailable();

            if (dictionary.ContainsKey(this.resourcesService.GetResourceKeyContent("LogoutParameterKey")))
            {
                logout = false;
                Boolean.TryParse(dictionary[this.resourcesService.GetResourceKeyContent("LogoutParameterKey")], out logout);
                if (logout)
                {
                    await this.loginService.Logout();

                    this.navService.RemoveHistory(); // En caso de que se haya realizado un logout
                }
            }
        }

        /// <summary>
        /// Asks the question only while no answer is stored under the Key_appidledetection resource
        /// key. The answer is saved either way, so the dialog appears once. On later calls, a
        /// stored true turns idle detection off again each time, and a stored false does nothing.
        /// </summary>
        private void QueryRunUnderLockscreen()
        {
            if (!this.storageService.ContainsKey(this.resourcesService.GetResourceKeyContent("Key_appidledetection")))
            {
                var dialogResult = this.msgService.ShowMessage(
                    this.resourcesService.GetResourceKeyContent("AppIdleDetection_Warning"),
                    this.resourcesService.GetResourceKeyContent("AppIDleDetection_Title"),
                    true);

                if (dialogResult)
                {
                    this.appIdleService.DeactivateApplicationIdleDetection();

                    this.storageService.Save(this.resourcesService.GetResourceKeyContent("Key_appidledetection"), true);
                }
                else
                {
                    this.storageService.Save(this.resourcesService.GetResourceKeyContent("Key_appidledetection"), false);
                }
            }
            else
            {
                if (this.storageService.Load<bool>(this.resourcesService.GetResourceKeyContent("Key_appidledetection")))
                {
                    this.appIdleService.DeactivateApplicationIdleDetection();
                }
            }
        }

        #endregion
    }
}
