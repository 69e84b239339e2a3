/*
 * View model for the login page. UserName and Password feed IsConsistent, which is true only when
 * both hold non-whitespace text. On arrival it notes whether the from-viewfinder key was passed
 * and prefills the cached user name. The login command sets busy, calls the login service, and on
 * success goes to the recorder or the main hub, then drops two back entries. Any exception sends
 * the user to the no-connection page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Telnezo.Common.Model.EventArgs;
using Telnezo.Common.ServicesDefinition.Designer;
using Telnezo.Common.ServicesDefinition.Login;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ServicesDefinition.Resources;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Api.Cache;

namespace Telnezo.Common.ViewModels
{
    public class VMLoginPage : VMBasePage
    {
        private string userName;
        private string password;
        private bool fromViewfinder;
        private INavigationService navService;
        private ILoginService loginService;
        private IResourcesService resourcesService;

        /// <summary>
        /// Recomputed on every UserName or Password set, so it starts false while both fields are
        /// null.
        /// </summary>
        private bool isConsistent;

        public string UserName
        {
            get { return userName; }
            // The field is stored before CheckConsistence runs, so the check sees the new value.
            set { userName = value; CheckConsistence(); RaisePropertyChanged("UserName"); }
        }
        
        public string Password
        {
            get { return password; }
            set { password = value; CheckConsistence(); RaisePropertyChanged("Password"); }
        }

        public bool IsConsistent
        {
            get { return isConsistent; }
            // Private, so only CheckConsistence changes it and the binding cannot force it true.
            private set
            {
                isConsistent = value;
                RaisePropertyChanged("IsConsistent");
            }
        }

        DelegateCommand loginCommand;
        DelegateCommand forgotPasswordCommand;
        DelegateCommand clearUserNameFieldCommand;

        public VMLoginPage(ILoginService loginService, INavigationService navService, IResourcesService resourcesService) : base()
        {
            this.loginService = loginService;
            this.navService = navService;
            this.resourcesService = resourcesService;

            loginCommand = new DelegateCommand(LoginCommandExecute);
            forgotPasswordCommand = new DelegateCommand(ForgotPasswordCommandExecute);
            clearUserNameFieldCommand = new DelegateCommand(ClearUserNameFieldCommandExecute);
        }

        /// <summary>
        /// Declared async void, so callers cannot await it. base.OnNavigatedTo runs only after the
        /// cached user name has been read.
        /// </summary>
        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, string> dictionary)
        {
            // Only whether the resolved key is present counts; the value stored under it is
            // ignored.
            fromViewfinder = dictionary.Keys.Contains(resourcesService.GetResourceKeyContent("Key_fromviewfinder"));

            string storedUserName = await IsolatedStorageCacheProvider.Get<String>("storedUserName");
            // A missing or empty cached name leaves any name already typed in place.
            if (!string.IsNullOrEmpty(storedUserName))
            {
                UserName = storedUserName;
            }

            base.OnNavigatedTo(e, dictionary);
        }

        private void CheckConsistence()
        {
            // Example: UserName "bob" and Password "   " give false, because whitespace-only text
            // counts as blank.
            IsConsistent = !string.IsNullOrWhiteSpace(UserName) && !string.IsNullOrWhiteSpace(Password);
        }
        //绑定登录操作
        public ICommand LoginCommand
        {
            get { return loginCommand; }
        }

        //绑定忘记密码的操作
        public ICommand ForgotPasswordCommand
        {
            get { return forgotPasswordCommand; }
        }

        public ICommand ClearUserNameFieldCommand
        {
            get { return clearUserNameFieldCommand; }
        }

        private void ClearUserNameFieldCommandExecute()
        {
            // Set through the property, not the field, so IsConsistent drops to false and bindings
            // update.
            UserName = string.Empty;
        }

        private async void LoginCommandExecute()
        {
            // IsBusy is set before the await and cleared in finally, so it resets on success, on a
            // false result and on an exception.
            IsBusy = true;
            try
            {

            bool successful = await loginService.Login(UserName, Password);

            // A false result only clears busy; no message is shown here.
            if (successful)
            {
                if (fromViewfinder)
                {
                    navService.NavigateToRecorder(fromViewfinder);
                }
                else
                {
                    navService.NavigateToMainHubPage();
                }
                // The two removals come after the forward navigation has been requested, so two
                // back-stack entries are gone once the new page shows.
                navService.RemoveBackEntry();
                navService.RemoveBackEntry();
            }

            }
            catch (Exception)
            {
                // Every exception, whether from the login call or from navigation, is treated as a
                // lost connection.
                navService.NavigateToNoConnection();
            }
            finally
            {
                IsBusy = false;
            }
        }

        //转到重置密码页面
        private void ForgotPasswordCommandExecute()
        {
            navService.NavigateToResetPassword();
        }

       
    }
}
