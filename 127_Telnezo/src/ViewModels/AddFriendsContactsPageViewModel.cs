/*
 * Backs a page that lists people the current user can follow, drawn from one of three sources
 * picked by a navigation parameter: email addresses from phone contacts, Facebook friend ids, or
 * the server's suggestions. OnNavigatedTo parses the option, and LoadData sends it to a matching
 * loader. Each loader sets the header, raises IsBusy around its server call and replaces Contacts
 * with the result. When the Facebook session has expired, LoginAsync shows the embedded browser at
 * the login URL. It returns a task that completes only when BrowserNavigatedCommandExecute gets an
 * access token from a navigated URI, and loginTCS is the state those two share.
 */
using Facebook;
using GalaSoft.MvvmLight;
using Microsoft.Phone.UserData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Telnezo.Api.Model;
using Telnezo.Common.Controllers;
using Telnezo.Common.Model.EventArgs;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Resources;
using Telnezo.Services.Contacts;
using Telnezo.Services.FacebookService;

namespace Telnezo.ViewModels
{
    public class AddFriendsContactsPageViewModel : VMBasePage
    {
        private readonly INavigationService navService;
        private readonly IContactsService contactsService;
        private readonly IFacebookService facebookService;
        private ObservableCollection<UserCardViewModel> contacts;
        public ObservableCollection<UserCardViewModel> Contacts 
        {
            get { return contacts; }
            set
            {
                contacts = value;
                RaisePropertyChanged("Contacts");
            }
        }

        private string headerText;
        public string HeaderText
        {
            get
            {
                return headerText;
            }
            set
            {
                headerText = value;
                RaisePropertyChanged("HeaderText");
            }
        }

        private bool isBrowserVisible;
        public bool IsBrowserVisible 
        {
            get { return isBrowserVisible; }
            set
            {
                isBrowserVisible = value;
                RaisePropertyChanged("IsBrowserVisible");
            }
        }

        private AddFriendsOptions currentOption;
        public AddFriendsOptions CurrentOption 
        {
            get { return currentOption; }
            set
            {
                currentOption = value;
                RaisePropertyChanged("CurrentOption");
            }
        }

        #region Facebook
        
        #region members
        
        /// <summary>
        /// Pending Facebook login. LoginAsync replaces it on each call, and
        /// BrowserNavigatedCommandExecute completes it with the access token.
        /// </summary>
        private TaskCompletionSource<string> loginTCS;

        #endregion

        #region Properties
        
        private Uri browserUrl;
        public Uri BrowserUri 
        {
            get { return browserUrl; }
            set
            {
                browserUrl = value;
                RaisePropertyChanged("BrowserUri");
            }
        }
        
        /// <summary>
        /// Built once in the constructor and run with each Uri the browser navigates to.
        /// </summary>
        private DelegateCommand<Uri> browserNavigatedCommand;
        public ICommand BrowserNavigatedCommand
        {
            get { return browserNavigatedCommand; }
        }

        #endregion

        #region Ctor
        
        public AddFriendsContactsPageViewModel(INavigationService navService,
            IContactsService contactsService, IFacebookService facebookService)
        {
            this.navService = navService;
            this.contactsService = contactsService;
            this.facebookService = facebookService;

            // Starts empty so bindings have a collection before a loader swaps in a new one.
            Contacts = new ObservableCollection<UserCardViewModel>();
            browserNavigatedCommand = new DelegateCommand<Uri>(BrowserNavigatedCommandExecute);
        }
        
        #endregion

        #region Methods
        
        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, string> dictionary)
        {
            // When the connection check fails, nothing loads and the base navigation handling is
            // skipped too.
            if (CheckConnection(false, true))
            {
                // Back navigation skips loading, so returning to the page keeps the list already
                // shown.
                if (e.NavigationMode != NavigationMode.Back && dictionary.ContainsKey(AppResources.AddFriendOptionKey))
                {
                    var optionString = dictionary[AppResources.AddFriendOptionKey];
                    // Enum.Parse is case-sensitive here and throws ArgumentException if the string
                    // names no AddFriendsOptions member.
                    CurrentOption = (AddFriendsOptions)Enum.Parse(typeof(AddFriendsOptions), optionString);
                    // The loaders are async void, so this await finishes as soon as the chosen
                    // loader reaches its first await. The base handler can therefore run before
                    // Contacts is filled.
                    await LoadData(CurrentOption);
                }

                base.OnNavigatedTo(e, dictionary);
            }
        }

        private async Task LoadData(AddFriendsOptions option)
        {
            switch (option)
            {
                case AddFriendsOptions.Facebook:
                    LoadFacebookFriends();
                    break;
                case AddFriendsOptions.MyContacts:
                    LoadMyContacts();
                    break;
                case AddFriendsOptions.Suggested:
                    LoadSuggestedFriends();
                    break;
                // An unlisted option leaves the header and list unchanged.
                default:
                    break;
            }
        }

        private async void LoadMyContacts()
        {
            if (CheckConnection(true, false))
            {
                HeaderText = AppResources.AddFriendsMyContactsHeader;
                IsBusy = true;
                var contacts = await contactsService.GetPhoneContacts();
                if (contacts != null)
                {
                    IList<string> phoneContacts = new List<string>();

                    // Collects every email address of every contact. Contacts with no email add
                    // nothing, and duplicate addresses are kept.
                    foreach (Contact contact in contacts)
                    {
                        foreach (var emailAddress in contact.EmailAddresses)
                        {
                            phoneContacts.Add(emailAddress.EmailAddress);
                        }
                    }

                    // Only emails are sent; the Facebook id list is null, and the answer is read
                    // from ContactsNotFollowings.
                    var result = await TelnezoClientFactory.Client.PartitionFriends(TelnezoClientFactory.CurrentUserCard, null, phoneContacts);

                    if (result != null && result.IsSuccess)
                    {
                        // Removes the current user by Id, then wraps each remaining card for
                        // display.
                        var userCards = result.ContactsNotFollowings.Where(c => c.Id != TelnezoClientFactory.CurrentUserCard.Id).Select(c => new UserCardViewModel(c)).ToList();
                        Contacts = new ObservableCollection<UserCardViewModel>(userCards);
                    }
                }
                // Cleared even when no contacts came back or the call was unsuccessful, in which
                // case the previous list stays.
                IsBusy = false;
            }
        }

        private async void LoadFacebookFriends()
        {
            if (CheckConnection(true, false))
            {
                // Waits until BrowserNavigatedCommandExecute completes the login task. The busy
                // flag and header are set only after this.
                if (facebookService.IsExpired)
                    await LoginAsync();

                IsBusy = true;

                HeaderText = AppResources.AddFriendsFacebookHeader;

                // Hides the browser once login is done, or when no login was needed.
                IsBrowserVisible = false;

                IList<string> friendsIds;
                try
                {
                    friendsIds = await facebookService.GetFriendsId(null);
                }
                catch (TaskCanceledException)
                {
                    // On cancellation the service is reset and the loader restarts from the top.
                    // That repeats the connection and expiry checks and may show the login browser
                    // again.
                    facebookService.Reset();
                    LoadFacebookFriends();
                    return;
                }

                // Only Facebook ids are sent here, with the email list null. The answer comes from
                // FacebookNotFollowings.
                var result = await TelnezoClientFactory.Client.PartitionFriends(TelnezoClientFactory.CurrentUserCard, friendsIds, null);

                if (result != null && result.IsSuccess)
                {
                    var userCards = result.FacebookNotFollowings.Where(c => c.Id != TelnezoClientFactory.CurrentUserCard.Id).Select(c => new UserCardViewModel(c)).ToList();
                    Contacts = new ObservableCollection<UserCardViewModel>(userCards);
                }
                IsBusy = false;
            }
        }

        private async void LoadSuggestedFriends()
        {
            HeaderText = AppResources.AddFriendsSuggestedHeader;
            IsBusy = true;
            var response = await TelnezoClientFactory.Client.FindSuggestedFriends(TelnezoClientFactory.CurrentUserCard);

            // A null response is checked here, as in the other loaders.
            if (response != null && response.IsSuccess)
            {
                // Unlike the other two loaders, this one has no connection check and does not
                // filter out the current user.
                var userCards = response.Followees.Select(c => new UserCardViewModel(c)).ToList();
                Contacts = new ObservableCollection<UserCardViewModel>(userCards);
            }

            IsBusy = false;
        }

        private Task LoginAsync()
        {
            // A fresh source each call, so LoadFacebookFriends waits only on the latest login.
            loginTCS = new TaskCompletionSource<string>();
            
            HeaderText = AppResources.AddFriendsFacebookHeader;

            IsBrowserVisible = true;
            // The login page URL is built from the app id and extended permissions in resources.
            // The bound browser is shown together with it.
            BrowserUri = facebookService.GetFacebookLoginUrl(AppResources.APPID, AppResources.EXTENDEDPERMISSIONS);
            
            return loginTCS.Task;
        }

        private void BrowserNavigatedCommandExecute(Uri uri)
        {
            // Each navigated URI is checked for a token. A null or unsuccessful result leaves the
            // login task pending, so the loader keeps waiting until some URI yields one.
            var result = facebookService.ObtainAccessToken(uri, false);

            if (result != null && result.IsSuccess)
            {
                loginTCS.SetResult(facebookService.AccessToken);
            }
        }
        
        #endregion

        #endregion
    }


}
