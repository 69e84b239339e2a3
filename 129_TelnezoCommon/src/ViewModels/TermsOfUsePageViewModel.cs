/*
 * Shows the terms of use and lets the user accept them to finish registration. The constructor
 * reads a bundled text file and splits it into TextItem chunks for a list. OnNavigatedTo must then
 * supply the user name, password and email from registration, or the page goes back. Accepting
 * asks the login service to create the user. On success it opens the init page and clears history;
 * on failure it goes back. Cancelling only goes back when possible.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Telnezo.Common.Model;
using Telnezo.Common.Model.EventArgs;
using Telnezo.Common.ServicesDefinition.Login;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ServicesDefinition.Resources;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Api;
using Telnezo.Common.Controllers;

namespace Telnezo.Common.ViewModels
{
    public class TermsOfUsePageViewModel : VMBasePage
    {
        #region Private fields
        /// <summary>
        /// The collection is created here because the constructor's call to FillTextItems clears it
        /// and adds to it before any setter runs.
        /// </summary>
        private ObservableCollection<TextItem> touListContent = new ObservableCollection<TextItem>();

        private INavigationService navService;
        private ILoginService loginService;
        private IResourcesService resourcesService;

        private string username;
        private string password;
        private string email;
        private bool fromViewfinder;

        private DelegateCommand acceptCommand;
        private DelegateCommand cancelCommand;
        #endregion
        #region Public properties
        public ObservableCollection<TextItem> TouListContent
        {
            get { return this.touListContent; }
            set
            {
                this.touListContent = value;
                RaisePropertyChanged("TouListContent");
            }
        }
        public ICommand AcceptCommand
        {
            get { return this.acceptCommand; }
        }
        public ICommand CancelCommand
        {
            get { return this.cancelCommand; }
        }
        #endregion

        #region Constructor
        public TermsOfUsePageViewModel(INavigationService navService, IResourcesService resourcesService, ILoginService loginService)
        {
            this.navService = navService;
            this.resourcesService = resourcesService;
            this.loginService = loginService;

            this.acceptCommand = new DelegateCommand(AcceptCommandExecute);
            this.cancelCommand = new DelegateCommand(CancelCommandExecute);

            // The relative URI is resolved by the resources service against the app's packaged
            // assets.
            Uri uri = new Uri(@"Assets/TermsOfUse.txt", UriKind.Relative);
            Stream resource = this.resourcesService.GetAppResourceStream(uri);
            string result = string.Empty;

            // Any failure to read, including a null stream rejected by StreamReader, is swallowed.
            // The text stays empty and the list gets a single item holding only a line break.
            try
            {
                using (StreamReader sr = new StreamReader(resource))
                {
                    result = sr.ReadToEnd();
                }
            }
            catch (Exception)
            {
            }
            this.FillTextItems(result);
        }
        #endregion

        public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, string> dictionary)
        {
            // The key for this flag comes from resources, while the registration keys below are
            // literal strings. Only the key's presence matters, not its value.
            this.fromViewfinder = dictionary.Keys.Contains(resourcesService.GetResourceKeyContent("Key_fromviewfinder"));

            //TOU is always accessed from registration, so we need the registration information
            if (dictionary.ContainsKey("Key_RegisterUsername") && dictionary.ContainsKey("Key_RegisterPassword") && dictionary.ContainsKey("Key_RegisterEmail"))
            {
                // These values are kept for AcceptCommandExecute, which uses them to create the
                // account.
                this.username = dictionary["Key_RegisterUsername"];
                this.password = dictionary["Key_RegisterPassword"];
                this.email = dictionary["Key_RegisterEmail"];
            }
            else
            {
                // Without all three registration values the user cannot be created, so the page
                // leaves. Fields set on an earlier visit are kept.
                if (navService != null)
                    this.navService.NavigateBack();
                return;
            }
        }

        private async void AcceptCommandExecute()
        {
            // The credentials come from OnNavigatedTo. If that never stored them, they are still
            // null here.
            bool result = await this.loginService.CreateUser(this.username, this.password, this.email);

            if (result)
            {
                // The viewfinder flag from the navigation parameters is passed on. History is
                // removed after this navigation.
                this.navService.NavigateToInitPage(fromViewfinder);
                this.navService.RemoveHistory();

            }
            else
            {
                // A failed creation shows nothing here; the page simply returns when there is a
                // page to go back to.
                if (this.navService != null)
                    if (this.navService.CanGoBack)
                        this.navService.NavigateBack();
            }
        }
        private void CancelCommandExecute()
        {
            if (this.navService != null)
                if (this.navService.CanGoBack)
                    this.navService.NavigateBack();
        }
        /// <summary>
        /// Joins CRLF-separated lines into items of at least 300 characters. For example, lines of
        /// 200 and 150 characters first give 200 plus CRLF, which is 202. Adding the 150 gives 352,
        /// which reaches 300, so a 352-character item is emitted with no trailing break and the
        /// buffer is reset.
        /// </summary>
        private void FillTextItems(string str)
        {
            this.TouListContent.Clear();
            string[] paragraphs = str.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            StringBuilder currentContent = new StringBuilder();
            foreach (string paragraph in paragraphs)
            {
                currentContent.Append(paragraph);
                // The size check happens only after a whole line has been added, so items can go
                // well over 300. A single line of 300 or more characters becomes an item of its
                // own.
                if (currentContent.Length >= 300)
                {
                    this.TouListContent.Add(new TextItem(currentContent.ToString()));
                    currentContent.Length = 0;
                }
                else
                {
                    currentContent.Append("\r\n");
                }
            }
            // Leftover text under 300 characters becomes a final item, which ends with the CRLF
            // added above.
            if (currentContent.Length > 0)
            {
                this.TouListContent.Add(new TextItem(currentContent.ToString()));
            }
        }
    }
}
