namespace Valraria.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;

    using Valraria.InfraStructure.Utilities;
    using Valraria.InfraStructure.ValrariaApi.Activities;
    using Valraria.Model.DataContracts.People;

    /// <summary>
    /// Viewmodel for the people selection page.
    /// </summary>
    public class ChoosePeopleViewModel : RequestBase
    {
        /// <summary>
        /// The <see cref="Contacts" /> property's name.
        /// </summary>
        public const string ContactsPropertyName = "Contacts";

        /// <summary>
        /// The contact collection.
        /// </summary>
        private ObservableCollection<ChoosableContact> contacts;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChoosePeopleViewModel" /> class.
        /// </summary>
        public ChoosePeopleViewModel()
        {
            // Contacts are only requested once a privacy message arrives, so this registration
            // must happen before the upload page sends one; the base Cleanup is what removes it
            // again.
            Messenger.Default.Register<NewUploadViewModel.NewVideoPrivacy>(this, PrivacySet);
            this.RegisterCommands();
        }

        /// <summary>
        /// Gets the choose people command.
        /// </summary>
        public RelayCommand ChoosePeopleCommand { get; private set; }

        /// <summary>
        /// Gets the select contact command.
        /// </summary>
        public RelayCommand<ChoosableContact> SelectContact { get; private set; }

        /// <summary>
        /// Gets or sets the contacts.
        /// </summary>
        public ObservableCollection<ChoosableContact> Contacts
        {
            get
            {
                return this.contacts;
            }

            set
            {
                // Reference comparison: assigning the same collection raises no change
                // notification.
                if (this.contacts == value)
                {
                    return;
                }

                this.contacts = value;
                this.RaisePropertyChanged(ContactsPropertyName);
            }
        }

        /// <summary>
        /// Registers all commands.
        /// </summary>
        private void RegisterCommands()
        {
            this.ChoosePeopleCommand = new RelayCommand(this.ChoosePeople);
            // The lambda discards the object result of contactSelected, which only exists to fit
            // this shape.
            this.SelectContact = new RelayCommand<ChoosableContact>(msg => this.contactSelected(msg));
        }

        /// <summary>
        /// Unregisters this instance from the Messenger class.
        /// To cleanup additional resources, override this method, clean
        /// up and then call base.Cleanup();.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
        }

        /// <summary>
        /// Clears the fields.
        /// </summary>
        public void ClearFields()
        {
            if (this.Contacts != null)
            {
                this.Contacts.Clear();
                // Clearing before dropping the reference empties any list still bound to the old
                // collection; a later load then starts with a fresh collection.
                this.Contacts = null;
            }
        }

        /// <summary>
        /// Handles a privacy change message sent from the <see cref="NewUploadViewModel"/>.
        /// </summary>
        /// <param name="priv">The <see cref="NewUploadViewModel.NewVideoPrivacy"/>.</param>
        private void PrivacySet(NewUploadViewModel.NewVideoPrivacy priv)
        {
            // Only the "users" privacy value triggers a contact load; every other value leaves the
            // list as it is.
            if (priv.Privacy == "users")
            {
                this.LoadData();
            }
        }

        /// <summary>
        /// Requests all contacts.
        /// </summary>
        private void LoadData()
        {
            // An empty or null url means no request is sent and Contacts stays as it was.
            string url = ContactsMethods.GetContactsUrl(null);
            if (!string.IsNullOrEmpty(url))
            {
                this.SendRequest(new RequestInfo(RequestInfo.RequestType.GetContacts, url, "GET", null));
            }
        }

        /// <summary>
        /// Handles the web responses.
        /// </summary>
        /// <param name="strResponse">Json response string.</param>
        /// <param name="info">Additional <see cref="RequestInfo"/>.</param>
        protected override void HandleResponse(string strResponse, RequestInfo info)
        {
            try
            {
                switch (info.MessageType)
                {
                    case RequestInfo.RequestType.GetContacts:
                        Contacts contacts = ValrariaJsonConverter.Deserialize<Contacts>(strResponse);
                        // The status is compared exactly with "ok"; any other status, or a null
                        // person list, adds nothing and keeps earlier contacts.
                        if (contacts.Status == "ok" && contacts.ContactsDetails.Persons != null)
                        {
                            // The collection is created lazily and then reused, so each further
                            // response appends; a second "users" message without ClearFields lists
                            // every contact again.
                            if (this.Contacts == null)
                            {
                                this.Contacts = new ObservableCollection<ChoosableContact>();
                            }

                            foreach (var details in contacts.ContactsDetails.Persons)
                            {
                                // Assumes every person carries a Portraits object; a missing one
                                // throws, the catch swallows it, and the contacts added before it
                                // stay in the list.
                                details.SelectedThUrl = this.getThumbnailInList(ThumbnailSize.Medium, details.Portraits.PortraitItems, ThumbnailOrientation.Portrait);
                                var newContact = new ChoosableContact { Contact = details };
                                this.Contacts.Add(newContact);
                            }
                        }

                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Choose the selected people.
        /// </summary>
        private void ChoosePeople()
        {
            // If Contacts was never loaded or was cleared, or no contact is selected, the
            // message carries an empty list.
            var args = new VideoPeopleMessage()
                {
                  People = (this.Contacts ?? new ObservableCollection<ChoosableContact>()).Where(contact => contact.Selected).Select(contact => contact.Contact.Id).ToList()
                };
            Messenger.Default.Send(args);
            // The message is sent before navigating back so that listeners already have the ids
            // when the previous page shows.
            ViewHandler.GoBack();
        }

        /// <summary>
        /// Switches the selection state on given contact.
        /// </summary>
        /// <param name="contact">The <see cref="ChoosableContact"/>.</param>
        /// <returns>The <see cref="object"/>.</returns>
        private object contactSelected(ChoosableContact contact)
        {
            // A null parameter is ignored, so a binding with no item does nothing.
            if (contact != null)
            {
                contact.Selected = !contact.Selected;
            }

            return null;
        }

        /// <summary>
        /// Messaage for sending people of a video.
        /// </summary>
        public class VideoPeopleMessage
        {
            /// <summary>
            /// Gets or sets the ids.
            /// </summary>
            public List<string> People { get; set; }
        }

        /// <summary>
        /// a contact that can be selected by user
        /// </summary>
        public class ChoosableContact : ViewModelBase
        {
            /// <summary>
            /// The <see cref="Contacts" /> property's name.
            /// </summary>
            public const string ContactsPropertyName = "Contacts";

            /// <summary>
            /// The <see cref="Selected" /> property's name.
            /// </summary>
            public const string SelectedPropertyName = "Selected";

            /// <summary>
            /// the contact.
            /// </summary>
            private PersonDetails contact;

            /// <summary>
            /// whether it is selected or not.
            /// </summary>
            private bool selected;

            /// <summary>
            /// Gets or sets the details of a contact.
            /// </summary>
            public PersonDetails Contact
            {
                get
                {
                    return this.contact;
                }

                set
                {
                    if (this.contact == value)
                    {
                        return;
                    }

                    this.contact = value;
                    // Raises "Contacts" as the name, matching the constant above rather than the
                    // property name Contact.
                    this.RaisePropertyChanged(ContactsPropertyName);
                }
            }

            /// <summary>
            /// Gets or sets the selected state.
            /// </summary>
            public bool Selected
            {
                get
                {
                    return this.selected;
                }

                set
                {
                    if (this.selected == value)
                    {
                        return;
                    }

                    this.selected = value;
                    this.RaisePropertyChanged(SelectedPropertyName);
                }
            }
        }
    }
}
