/*
 * View model for the registration form. Four bound text fields each recompute IsConsistent when
 * set; it is true only when all are non-blank and both passwords match. The create-user command
 * checks the same rules one at a time, then the email format. On the first failure it shows a
 * titled message and clears both password fields. When every check passes it hands the user name,
 * password and email to the terms-of-use page, and no account is created here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Telnezo.Common.Model.EventArgs;
using Telnezo.Common.ServicesDefinition.Login;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ServicesDefinition.UIMessages;
using Telnezo.Common.ServicesDefinition.Resources;
using Telnezo.Common.ServicesDefinition.Designer;


namespace Telnezo.Common.ViewModels
{
    public class VMRegisterPage : VMBasePage
    {
        private string userName;
        private string email;
        private string password;
        private string retypedPassword;
        private bool fromViewfinder;

        private bool isConsistent;


        //绑定用户名
        public string UserName
        {
            get { return userName; }
            set
            {
                // The field is stored before the change event and the check, so CheckConsistence
                // reads the new value; the same order holds for the other three fields.
                userName = value;
                RaisePropertyChanged("UserName");
                CheckConsistence();
            }
        }

        //绑定邮件
        public string Email
        {
            get { return email; }
            set
            {
                email = value;
                RaisePropertyChanged("Email");
                CheckConsistence();
            }
        }

        //所有字段都不为空且两次密码一致时才置为真
        public bool IsConsistent
        {
            get { return isConsistent; }
            set
            {
                isConsistent = value;
                RaisePropertyChanged("IsConsistent");
            }
        }

        //绑定输入的密码
        public string Password
        {
            get { return password; }
            set
            {
                password = value;
                RaisePropertyChanged("Password");
                CheckConsistence();
            }
        }

        //绑定确认的密码
        public string RetypedPassword
        {
            get { return retypedPassword; }
            set
            {
                retypedPassword = value;
                RaisePropertyChanged("RetypedPassword");
                CheckConsistence();
            }
        }

        //绑定创建用户的操作
        public ICommand CreateUserCommand
        {
            get { return createUserCommand; }
        }


        private INavigationService navService;
        private ILoginService loginService;
        private IResourcesService resourcesService;
        private IUIMessagesService msgServices;

        DelegateCommand createUserCommand;

        public VMRegisterPage(ILoginService loginService, INavigationService navService, IResourcesService resourcesService, IUIMessagesService msgServices) : base()
        {
            this.loginService = loginService;
            this.navService = navService;
            this.resourcesService = resourcesService;
            this.msgServices = msgServices;

            createUserCommand = new DelegateCommand(CreateUserCommandExecute);

            // Each assignment goes through its property, so CheckConsistence runs four times and
            // IsConsistent ends false with all fields empty.
            UserName = string.Empty;
            Password = string.Empty;
            RetypedPassword = string.Empty;
            Email = string.Empty;
        }

        public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, string> dictionary)
        {
            // Only whether the resolved key is present counts; the value is ignored.
            fromViewfinder = dictionary.Keys.Contains(resourcesService.GetResourceKeyContent("Key_fromviewfinder"));
            base.OnNavigatedTo(e, dictionary);
        }

        private void CheckConsistence()
        {
            // The comparison is ordinal and case-sensitive. Example: "Abc" and "abc" give false,
            // while "abc" and "abc" with the other fields filled give true.
            IsConsistent = !string.IsNullOrWhiteSpace(UserName) &&
                           !string.IsNullOrWhiteSpace(Email) &&
                           !string.IsNullOrWhiteSpace(Password) &&
                           !string.IsNullOrWhiteSpace(RetypedPassword) &&
                            Password == RetypedPassword;
        }

        //提交创建用户
        private void CreateUserCommandExecute()
        {
            #region 逐一检查信息是否完整，密码输入是否一致、邮箱地址是否合法

            // This guards the command even if the view invokes it while IsConsistent is false; the
            // check order decides which single message the user sees.
            if (string.IsNullOrWhiteSpace(UserName) || 
                string.IsNullOrWhiteSpace(Email) ||
                string.IsNullOrWhiteSpace(Password) ||
                string.IsNullOrWhiteSpace(RetypedPassword))
            {
                msgServices.ShowMessage(resourcesService.GetResourceKeyContent("RegisterErrorMissigField"),
                             resourcesService.GetResourceKeyContent("RegisterPageTitleText"), false);

                // Clearing through the properties reruns CheckConsistence, so IsConsistent becomes
                // false and the user must type both passwords again.
                Password = string.Empty;
                RetypedPassword = string.Empty;
                return;
            }

            // Password cannot be null here because the blank check above has already returned for
            // null values.
            if (!Password.Equals(RetypedPassword))
            {
                msgServices.ShowMessage(resourcesService.GetResourceKeyContent("RegisterErrorPasswordMismatch"),
                             resourcesService.GetResourceKeyContent("RegisterPageTitleText"), false);

                Password = string.Empty;
                RetypedPassword = string.Empty;
                return;
            }

            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$");
            if (!reg.IsMatch(Email))
            {
                msgServices.ShowMessage(resourcesService.GetResourceKeyContent("RegisterErrorEmailIncorrect"),
                             resourcesService.GetResourceKeyContent("RegisterPageTitleText"), false);

                Password = string.Empty;
                RetypedPassword = string.Empty;
                return;
            }
            #endregion

            // If navService is null, a fully valid form does nothing and shows no message.
            if (navService != null)
            {
                // The credentials travel as navigation arguments, so the terms-of-use page is
                // where registration continues.
                navService.NavigateToTermsOfUse(UserName, Password, Email);
            }
        }


    }
}
