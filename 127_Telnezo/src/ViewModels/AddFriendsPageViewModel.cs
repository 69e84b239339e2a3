/*
 * Drives the add-friends page by sending visual states (options, suggested, contact, Facebook and
 * invite lists, browser) through the MVVM Light messenger and filling the list the view binds to.
 * The contact and Facebook searches collect email addresses or Facebook ids and send them to
 * PartitionFriends, which splits them by whether they belong to users and whether those users are
 * followed. The Facebook search may first run a browser login: LoginAsync parks a
 * TaskCompletionSource in loginTCS, and the browser-navigated command completes it once a token
 * arrives. Each search raises IsBusy while it works and sets IsEmpty from the list it ends with.
 */
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Phone.UserData;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telnezo.Api;
using Telnezo.Api.Response;
using Telnezo.Api.Response.StatusCodes;
using Telnezo.Common.Controllers;
using Telnezo.Common.Model;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Resources;
using Telnezo.Services.Contacts;
using Telnezo.Services.FacebookService;
using Telnezo.Services.Invitations;
using Windows.System;

#pragma warning disable 4014

namespace Telnezo.ViewModels
{
    public class AddFriendsPageViewModel : VMBasePage
    {

        #region Fields

        private IContactsService contactsService = null;
        private IInvitationService invitationService;
        private INavigationService navService;
        private IFacebookService facebookService;

        private DelegateCommand suggestedCommand;
        private DelegateCommand findFacebookCommand;
        private DelegateCommand findContactsCommand;
        private DelegateCommand inviteFacebookCommand;
        private DelegateCommand inviteContactsCommand;
        private DelegateCommand<Contact> inviteContactToTelnezoCommand;
        private DelegateCommand<Uri> browserNavigatedCommand;
        private DelegateCommand cameraCommand;
        private DelegateCommand nextCommand;

        /// <summary>
        /// The last state sent to the view; OnBackKeyPress reads it to decide whether Back returns
        /// to the options or leaves the page.
        /// </summary>
        AddFriendsVisualStates currentVisualState = AddFriendsVisualStates.ShowOptions;
        private string headerText = string.Empty;

        /// <summary>
        /// Contacts who can be invited, grouped by initial letter for a jump list; filled only by
        /// the invite-from-contacts flow.
        /// </summary>
        IList<ContactsModel<string, Contact>> availableContacts;
        /// <summary>
        /// Results shared by the suggested, contacts and Facebook searches; each search clears it
        /// before loading, so only one result set shows at a time.
        /// </summary>
        IList<UserCardViewModel> searchContactsList;
        Uri browserUrl;
        bool hasNext;
        bool isEmpty;

        /// <summary>
        /// Replaced on each LoginAsync call and completed by BrowserNavigatedCommandExecute when a
        /// navigation yields a Facebook token; FindFacebookCommandExecute awaits its task.
        /// </summary>
        TaskCompletionSource<string> loginTCS;

        #endregion

        #region Ctor

        public AddFriendsPageViewModel(IContactsService contactsService,
            IInvitationService invitationService,
            INavigationService navService,
            IFacebookService facebookService)
        {
            this.contactsService = contactsService;
            this.invitationService = invitationService;
            this.navService = navService;
            this.facebookService = facebookService;

            suggestedCommand = new DelegateCommand(SuggestedCommandExecute);
            findFacebookCommand = new DelegateCommand(FindFacebookCommandExecute);
            findContactsCommand = new DelegateCommand(FindContactsCommandExecute);
            inviteFacebookCommand = new DelegateCommand(InviteFacebookCommandExecute);
            inviteContactsCommand = new DelegateCommand(InviteContactsCommandExecute);
            inviteContactToTelnezoCommand = new DelegateCommand<Contact>(InviteContactToTelnezoCommandExecute);
            cameraCommand = new DelegateCommand(CameraCommandExecute);
            browserNavigatedCommand = new DelegateCommand<Uri>(BrowserNavigatedCommandExecute);
            nextCommand = new DelegateCommand(NextCommandExecute);

            // Goes through the property so the view gets a change notification and starts with no
            // next page.
            HasNext = false;
        }


        #endregion

        #region Overriden Methods

        /// <summary>
        /// From any sub-view, Back returns to the options and cancels the page navigation; from the
        /// options state the event is left alone, so the page closes.
        /// </summary>
        public override void OnBackKeyPress(CancelEventArgs e)
        {
            if (currentVisualState != AddFriendsVisualStates.ShowOptions)
            {
                currentVisualState = AddFriendsVisualStates.ShowOptions;
                SendVisualState(currentVisualState);
                e.Cancel = true;
            }
        }

        #endregion

        #region Properties

        public bool HasNext
        {
            get { return hasNext; }
            set { hasNext = value; RaisePropertyChanged(() => HasNext); }
        }

        public ICommand NextCommand
        {
            get { return nextCommand; }
        }

        #endregion

        #region Properties

        public string HeaderText
        {
            get { return headerText; }
            set { headerText = value; RaisePropertyChanged(() => HeaderText); }
        }
        public bool IsEmpty
        {
            get { return isEmpty; }
            set { isEmpty = value; RaisePropertyChanged(() => IsEmpty); }
        }
        public Uri BrowserUri
        {
            get { return browserUrl; }
            set { browserUrl = value; RaisePropertyChanged(() => BrowserUri); }
        }

        public IList<ContactsModel<string, Contact>> AvailableContacts
        {
            get { return availableContacts; }
            set { availableContacts = value; RaisePropertyChanged(() => AvailableContacts); }
        }
        public IList<UserCardViewModel> SearchContactsList
        {
            get { return searchContactsList; }
            set { searchContactsList = value; RaisePropertyChanged(() => SearchContactsList); }
        }

        #endregion

        #region Commands

        public ICommand SuggestedCommand
        {
            get { return suggestedCommand; }
        }
        public ICommand BrowserNavigatedCommand
        {
            get { return browserNavigatedCommand; }
        }
        public ICommand FindFacebookCommand
        {
            get { return findFacebookCommand; }
        }
        public ICommand FindContactsCommand
        {
            get { return findContactsCommand; }
        }
        public ICommand InviteFacebookCommand
        {
            get { return inviteFacebookCommand; }
        }
        public ICommand InviteContactsCommand
        {
            get { return inviteContactsCommand; }
        }
        public ICommand InviteContactToTelnezoCommand
        {
            get { return inviteContactToTelnezoCommand; }
        }
        public ICommand CameraCommand
        {
            get { return cameraCommand; }
        }

        private void InviteContactToTelnezoCommandExecute(Contact contactToInvite)
        {
            if (contactToInvite != null)
            {
                // Email wins over SMS: the first address is used when any exists, otherwise the
                // first phone number; a contact with neither gets no invitation.
                if (contactToInvite.EmailAddresses.Any())
                {
                    invitationService.InviteByMail(AppResources.InvitationSubject, AppResources.InvitationBody, contactToInvite.EmailAddresses.First().EmailAddress);
                }
                else if (contactToInvite.PhoneNumbers.Any())
                {
                    invitationService.InviteBySms(AppResources.InvitationBody, contactToInvite.PhoneNumbers.First().PhoneNumber);
                }
            }
        }

        /// <summary>
        /// Lists phone contacts who can be invited: every email address of every contact goes to
        /// PartitionFriends, and a contact is kept only when all of its addresses come back as
        /// belonging to no user.
        /// </summary>
        async void InviteContactsCommandExecute()
        {
            if (!CheckConnection(true))
                return;

            currentVisualState = AddFriendsVisualStates.ShowInviteContacts;
            SendVisualState(currentVisualState);

            HeaderText = AppResources.Friends_InviteFromContacts;

            IsBusy = true;
            // Clearing first means a failed or empty load leaves no stale list and IsEmpty below
            // reflects only this run.
            AvailableContacts = null;

            var contacts = await contactsService.GetPhoneContacts();
            if (contacts != null)
            {
                var emailAddressList = new List<string>();
                var contactsWithMail = new List<Contact>();

                foreach (Contact c in contacts)
                {
                    foreach (var email in c.EmailAddresses)
                    {
                        emailAddressList.Add(email.EmailAddress);
                    }
                }

                PartitionFriendsResponse response = await TelnezoClientFactory.Client.PartitionFriends(TelnezoClientFactory.CurrentUserCard, null, emailAddressList);
                if (response != null && response.IsSuccess)
                {
                    foreach (Contact c in contacts)
                    {

                        // A contact without email starts as false and is dropped. Example: with
                        // a@x and b@y where only a@x is in ContactsNotUsers, b@y fails the check
                        // and the whole contact is dropped.
                        var toAdd = c.EmailAddresses.Count() > 0;
                        foreach (var n in c.EmailAddresses)
                        {
                            // if there is not one without a telnezo account, don't add it.
                            if (!response.ContactsNotUsers.Contains(n.EmailAddress))
                            {
                                toAdd = false;
                                break;
                            }
                        }

                        if (toAdd)
                            contactsWithMail.Add(c);
                    }


                    // Groups by the first letter of DisplayName for the jump list, e.g. "anna" and
                    // "Alex" both fall under "A". An empty DisplayName falls under an empty key.
                    AvailableContacts = contactsWithMail.Where(c => c.EmailAddresses.Any()).OrderBy(c => c.DisplayName)
                   .GroupBy(c => string.IsNullOrEmpty(c.DisplayName) ? string.Empty : c.DisplayName.Substring(0, 1).ToUpper())
                   .Select(c => new ContactsModel<string, Contact>(c)).ToList();
                }
            }

            // When contacts are null or the call fails, AvailableContacts stays null and the view
            // shows the empty state.
            IsEmpty = AvailableContacts == null || AvailableContacts.Count == 0;
            IsBusy = false;
        }

        async void InviteFacebookCommandExecute()
        {
            // Opens the Facebook app-request dialog outside the app with the app id and invitation
            // message from resources; nothing comes back to this view model.
            Uri uriFB = new Uri(
                string.Format(
                    "https://www.facebook.com/dialog/apprequests?app_id={0}&display=page&message={1}&redirect_uri=http://www.videoapp.example/",
                    AppResources.APPID,
                    AppResources.FacebookInvitation));
            await Launcher.LaunchUriAsync(uriFB);
        }

        /// <summary>
        /// Same address collection as the invite flow, but shows ContactsNotFollowings: users found
        /// among the phone contacts whom the current user doesn't follow.
        /// </summary>
        async void FindContactsCommandExecute()
        {
            if (!CheckConnection(true))
                return;

            currentVisualState = AddFriendsVisualStates.ShowContactFriends;
            SendVisualState(currentVisualState);

            HeaderText = AppResources.Friends_FindContacts;

            IsBusy = true;
            SearchContactsList = null;

           List<Contact> contacts =  await contactsService.GetPhoneContacts();

           if (contacts != null)
           {
               var emailAddressList = new List<string>();

               foreach (Contact c in contacts)
               {
                   foreach (var email in c.EmailAddresses)
                   {
                       emailAddressList.Add(email.EmailAddress);
                   }
               }


               PartitionFriendsResponse response = await TelnezoClientFactory.Client.PartitionFriends(TelnezoClientFactory.CurrentUserCard, null, emailAddressList);

               if (response != null && response.IsSuccess)
               {
                   // The current user's own card is removed, since their own address may be among
                   // the phone contacts.
                   SearchContactsList = response.ContactsNotFollowings.Where(c => c.Id != TelnezoClientFactory.CurrentUserCard.Id).Select(c => new UserCardViewModel(c)).ToList();
               }
           }

           IsEmpty = SearchContactsList == null || SearchContactsList.Count == 0;
           IsBusy = false;
        }


        /// <summary>
        /// Needs a live Facebook session: logs in when expired, then fetches friend ids and shows
        /// the FacebookNotFollowings partition.
        /// </summary>
        async void FindFacebookCommandExecute()
        {
            if (!CheckConnection(true))
                return;

            SearchContactsList = null;

            // Awaiting here holds the rest of the command until BrowserNavigatedCommandExecute
            // completes loginTCS, so the Facebook list state is sent only after login.
            if (facebookService.IsExpired)
            {
                await LoginAsync();
            }

            {
                IsBusy = true;
                currentVisualState = AddFriendsVisualStates.ShowFacebookFriends;
                SendVisualState(currentVisualState);

                HeaderText = AppResources.Friends_Suggestion;
            }

            IList<string> ListofFacebookIds;
            try
            {
                ListofFacebookIds = await facebookService.GetFriendsId(null);
            }
            catch (TaskCanceledException)
            {
                //probably due timeout. Try to login again.
                facebookService.Reset();
                // After Reset the command starts over without being awaited and repeats the expiry
                // check and search; this run returns at once, so it touches neither the list nor
                // IsBusy.
                FindFacebookCommandExecute();
                return;
            }
            

            // Only Facebook ids are sent here; the email list is null, the reverse of the contact
            // searches.
            PartitionFriendsResponse response = await TelnezoClientFactory.Client.PartitionFriends(TelnezoClientFactory.CurrentUserCard, ListofFacebookIds, null);

            if (response != null && response.IsSuccess)
            {
                SearchContactsList = response.FacebookNotFollowings.Where(c => c.Id != TelnezoClientFactory.CurrentUserCard.Id).Select(c => new UserCardViewModel(c)).ToList();
            }

            IsEmpty = SearchContactsList == null || SearchContactsList.Count == 0;
            IsBusy = false;
        }

        /// <summary>
        /// Loads the server's suggested friends; unlike the other searches it runs without a
        /// connection check.
        /// </summary>
        async void SuggestedCommandExecute()
        {
            currentVisualState = AddFriendsVisualStates.ShowSuggestedFriends;
            SendVisualState(currentVisualState);

            HeaderText = AppResources.Friends_Suggestion;

            IsBusy = true;
            SearchContactsList = null;

            FolloweesResponse response = await TelnezoClientFactory.Client.FindSuggestedFriends(TelnezoClientFactory.CurrentUserCard);

            // The response is null-checked here as it is in the other searches.
            if (response != null && response.IsSuccess)
            {
                SearchContactsList = response.Followees.Select(c => new UserCardViewModel(c)).ToList();
                // Set only on success, so a failed call keeps the previous HasNext value.
                HasNext = response.Next != null;
            }

            IsEmpty = SearchContactsList == null || SearchContactsList.Count == 0;
            IsBusy = false;
        }

        void CameraCommandExecute()
        {
            navService.NavigateToRecorder(false);
        }

        #endregion

        #region Methods

        /// <summary>
        /// The page receives AddFriendsVisualStates messages from the default messenger and
        /// switches its layout to match.
        /// </summary>
        void SendVisualState(AddFriendsVisualStates visualState)
        {
            Messenger.Default.Send(visualState);
        }

        /// <summary>
        /// Switches to the browser state and points BrowserUri at the Facebook login URL; the
        /// returned task completes only when loginTCS receives a token.
        /// </summary>
        Task LoginAsync()
        {
            loginTCS = new TaskCompletionSource<string>();
            currentVisualState = AddFriendsVisualStates.ShowBrowser;
            SendVisualState(currentVisualState);

            HeaderText = AppResources.Friends_FindFacebook;
            BrowserUri = facebookService.GetFacebookLoginUrl(AppResources.APPID, AppResources.EXTENDEDPERMISSIONS);
            
            // Send a consequence : to make the WebBrowser navigate to this Uri

                Messenger.Default.Send<Uri>(BrowserUri);
            // Returning the task rather than awaiting lets the caller suspend until the browser
            // flow calls SetResult.
            return loginTCS.Task;
        }

        /// <summary>
        /// Runs on each browser navigation; a navigation that yields no token leaves loginTCS
        /// pending, so login keeps waiting for a later navigation.
        /// </summary>
        void BrowserNavigatedCommandExecute(Uri uri)
        {
            // The false argument is passed through to the service as is.
            var fbResult = facebookService.ObtainAccessToken(uri, false);
            if (fbResult != null && fbResult.IsSuccess)
            {
                loginTCS.SetResult(facebookService.AccessToken);
            }
        }

        void NextCommandExecute()
        {
        }

        #endregion
    }
}
