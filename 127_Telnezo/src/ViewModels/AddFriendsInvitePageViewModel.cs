/*
 * Builds the list of phone contacts who can be invited. On navigation it loads the phone's
 * contacts, sends every one of their email addresses to the client's PartitionFriends call, and
 * keeps only the contacts whose addresses all come back in ContactsNotUsers, sorted by display
 * name. The invite command sends an invitation to the chosen contact by email to its first
 * address, or by SMS to its first phone number if it has no email. Contacts is replaced as a whole
 * rather than edited in place, and the setter's change notification makes bound lists refresh.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Microsoft.Phone.UserData;
using Microsoft.Phone.Shell;
using Telnezo.Common.Controllers;
using Telnezo.Common.Model.EventArgs;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Resources;
using Telnezo.Services.Contacts;
using Telnezo.Services.Invitations;

namespace Telnezo.ViewModels
{
    public class AddFriendsInvitePageViewModel : VMBasePage
    {
        private INavigationService navService;
        private IInvitationService invitationService;
        private IContactsService contactsService;

        /// <summary>
        /// Takes the contact bound to the tapped item as its parameter.
        /// </summary>
        private DelegateCommand<Contact> inviteCommand;
        private ObservableCollection<Contact> contacts;

        public ICommand InviteCommand
        {
            get { return this.inviteCommand; }
        }

        public ObservableCollection<Contact> Contacts
        {
            get
            {
                return this.contacts;
            }
            set
            {
                this.contacts = value;
                this.RaisePropertyChanged("Contacts");
            }
        }

        public AddFriendsInvitePageViewModel(INavigationService navService, IContactsService contactsService, IInvitationService invitationService)
        {
            this.navService = navService;
            this.contactsService = contactsService;
            this.invitationService = invitationService;

            this.inviteCommand = new DelegateCommand<Contact>(this.InviteContactToTelnezoCommandExecute);

            this.Contacts = new ObservableCollection<Contact>();
        }

        public override void OnNavigatedTo(NavigationEventArgs e, System.Collections.Generic.IDictionary<string, string> dictionary)
        {
            // LoadContacts is async void and is not awaited, so the base handler runs before the
            // contacts arrive.
            this.LoadContacts();

            base.OnNavigatedTo(e, dictionary);
        }

        /// <summary>
        /// Does nothing, and leaves Contacts as it was, when the connection check fails.
        /// </summary>
        private async void LoadContacts()
        {
            if(this.CheckConnection(true))
            {
                this.IsBusy = true;

                List<Contact> phoneContacts = await this.contactsService.GetPhoneContacts();

                if(phoneContacts != null)
                {
                    // Collects the addresses of all contacts into one flat list, with duplicates
                    // kept, so they can be sent in a single request.
                    List<string> emails = new List<string>();
                    IList<Contact> contactsWithEmail = new List<Contact>();

                    foreach (Contact contact in phoneContacts)
                    {
                        foreach (var email in contact.EmailAddresses)
                        {
                            emails.Add(email.EmailAddress);
                        }
                    }

                    var response = await TelnezoClientFactory.Client.PartitionFriends(TelnezoClientFactory.CurrentUserCard, null, emails);
                    // On a null or failed response, Contacts keeps its previous value and only
                    // IsBusy is reset.
                    if (response != null && response.IsSuccess)
                    {
                        foreach (Contact contact in phoneContacts)
                        {
                            // A contact with no emails starts as invalid. Example: with addresses
                            // a and b, if ContactsNotUsers holds a but not b, the loop breaks at b
                            // and the contact is dropped.
                            bool validContact = contact.EmailAddresses.Any();

                            foreach (var email in contact.EmailAddresses)
                            {
                                if (!response.ContactsNotUsers.Contains(email.EmailAddress))
                                {
                                    validContact = false;
                                    break;
                                }
                            }

                            if (validContact)
                            {
                                contactsWithEmail.Add(contact);
                            }
                        }

                        var orderedContacts = contactsWithEmail.Where(c => c.EmailAddresses.Any()).OrderBy(c => c.DisplayName).ToList();

                        this.Contacts = new ObservableCollection<Contact>(orderedContacts);
                    }
                }

                this.IsBusy = false;
            }
        }

        /// <summary>
        /// A null parameter is ignored, and a contact with neither an email nor a phone number gets
        /// no invitation.
        /// </summary>
        private void InviteContactToTelnezoCommandExecute(Contact contactToInvite)
        {
            if(contactToInvite != null)
            {
                if (contactToInvite.EmailAddresses.Any())
                {
                    this.invitationService.InviteByMail(AppResources.InvitationSubject, AppResources.InvitationBody, contactToInvite.EmailAddresses.First().EmailAddress);
                }
                else if (contactToInvite.PhoneNumbers.Any())
                {
                    this.invitationService.InviteBySms(AppResources.InvitationBody, contactToInvite.PhoneNumbers.First().PhoneNumber);
                }
            }
        }
    }
}
