/*
 * Backs the account screen: when an AccountArgs message names the account view it issues two GET
 * requests, one for the user's profile and one for the upload quota, through RequestBase's request
 * tracking. Responses return to HandleResponse, which deserializes them by request type and
 * publishes them through change-notifying properties, also storing the premium flag in user
 * settings. Commands cover logging out, opening the premium view through the main view model and
 * composing a feedback email.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Phone.Tasks;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Patterns.Dependencies;
using velneNex.Umbrella.Utilities.Tiles;
using Valraria.Constants;
using Valraria.InfraStructure.Utilities;
using Valraria.InfraStructure.Utilities.Settings;
using Valraria.InfraStructure.ValrariaApi;
using Valraria.InfraStructure.ValrariaApi.Activities;
using Valraria.Model.DataContracts.People;
using Valraria.Model.DataContracts.Upload;
using Valraria.Resources.Localization;
using System.Windows;

namespace Valraria.ViewModel
{
    public class AccountViewModel : RequestBase
    {
        private const string userDetailsPropertyName = "UserDetails";
        private Valraria.Model.DataContracts.People.PersonDetails userDetails;
        private const string userQuotaPropertyName = "UserQuota";
        private Valraria.Model.DataContracts.Upload.Quota userQuota;
        private const string isReadyPropertyName = "IsReady";
        private bool isReady = true;
        public AccountViewModel()
        {
            registerCommands();
            // Every AccountArgs message sent through the default messenger reaches loadData, which
            // filters by target view.
            Messenger.Default.Register<AccountArgs>(this, loadData);
        }

        public PersonDetails UserDetails
        {
            get
            {
                return userDetails;
            }
            set
            {
                // Null and values equal to the current one are ignored, so a change is raised only
                // for a new value and the property can never be cleared back to null.
                if (value != null && !value.Equals(userDetails))
                {
                    userDetails = value;
                    RaisePropertyChanged(userDetailsPropertyName);
                }
            }
        }
        public Quota UserQuota
        {
            get
            {
                return userQuota;
            }
            set
            {
                if (value != null && !value.Equals(userQuota))
                {
                    userQuota = value;
                    RaisePropertyChanged(userQuotaPropertyName);
                }
            }
        }
        public bool IsReady
        {
            get
            {
                return isReady;
            }
            set
            {
                // Unlike the other properties, this raises a change even when the value is
                // unchanged.
                isReady = value;
                RaisePropertyChanged(isReadyPropertyName);
            }
        }

        public RelayCommand LogoutCommand
        {
            get;
            private set;
        }
        public RelayCommand ValrariaPlusCommand
        {
            get;
            private set;
        }
        public RelayCommand SendFeedbackCommand
        {
            get;
            private set;
        }
        public RelayCommand OpenStatsCommand { get; private set; }


        /// <summary>
        /// Dispatches on the request type stored in the RequestInfo; any exception during
        /// deserialization or assignment is caught and dropped, so a bad response leaves the screen
        /// showing what it had before.
        /// </summary>
        protected override void HandleResponse(string strResponse, RequestInfo info)
        {
            try
            {
                switch (info.MessageType)
                {
                    case RequestInfo.RequestType.PeopleInfo:
                        PeopleInfo peopleInfo = ValrariaJsonConverter.Deserialize<PeopleInfo>(strResponse);
                        if (peopleInfo.Status == "ok" && peopleInfo.Person != null)
                        {
                            // The medium portrait thumbnail is chosen before UserDetails is
                            // assigned, so bound views see the selected URL together with the new
                            // person.
                            peopleInfo.Person.SelectedThUrl = getThumbnailInList(ThumbnailSize.Medium, peopleInfo.Person.Portraits.PortraitItems, ThumbnailOrientation.Portrait);
                            UserDetails = peopleInfo.Person;
                            // Only the exact string "1" marks a plus account; any other value,
                            // including null, clears the flag in user settings.
                            if (UserDetails.IsPlus == "1")
                            {
                                UserSettings.Instance.IsPlus = true;
                            }
                            else
                            {
                                UserSettings.Instance.IsPlus = false;
                            }
                        }
                        break;
                    case RequestInfo.RequestType.UploadQuota:
                        Quota quota = ValrariaJsonConverter.Deserialize<Quota>(strResponse);
                        if (quota.Status == "ok" && quota != null)
                        {
                            UserQuota = quota;
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        private void OpenFeedbackEmail()
        {
            IsReady = false;
            // Any exception from building or showing the compose task is swallowed, so a failure
            // leaves no message to the user.
            try
            {
                EmailComposeTask email = new EmailComposeTask();
                email.Subject = AppResources.ACCOUNT_SENDFEEDBACK_SUBJECT_STRING;
                email.To = AppResources.ABOUT_EMAIL_ADRESS_SUPPORT_STRING;
                email.Body = "";
                email.Show();
            }
            catch (Exception)
            {
            }
        }

        private void loadData(AccountArgs e)
        {
            if (e.TargetView == ViewHandler.Views.AccountView)
            {
                // The two requests go out independently; responses may arrive in either order and
                // are told apart by their request type.
                getUserInfo();
                getQuota();
            }
        }

        private void getUserInfo()
        {
            string url = People.GetInfoUrl(null);
            // An empty URL skips the request entirely, so nothing is added to the pending list.
            if (!string.IsNullOrEmpty(url))
            {
                SendRequest(new RequestInfo(RequestInfo.RequestType.PeopleInfo, url, "GET", null));
            }
        }

        private void getQuota()
        {
            string url = Upload.GetQuotaUrl();
            if (!string.IsNullOrEmpty(url))
            {
                SendRequest(new RequestInfo(RequestInfo.RequestType.UploadQuota, url, "GET", null));
            }
        }

        private void OpenValrariaPlusView()
        {
            // Runs the premium command on the locator's Main view model rather than handling the
            // navigation here.
            var locator = new ViewModelLocator();
            locator.Main.ValrariaPlusCommand.Execute(null);
        }

        private void registerCommands()
        {
            // Commands are created in the constructor before the message registration, so they
            // exist before any data loads.
            LogoutCommand = new RelayCommand(Logout);
            ValrariaPlusCommand = new RelayCommand(OpenValrariaPlusView);
            SendFeedbackCommand = new RelayCommand(OpenFeedbackEmail);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("velnenex.Usage", "NV0006:DisposeRxSubscriptions", Justification = "Fire and forget.  We're not async here.")]
        private void Logout()
        {
            // Nothing changes unless the user confirms with OK.
            MessageBoxResult result = MessageBox.Show("If you log out pinned tiles with private content will be deleted.\n\nIs this what you want?", "Private content", MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                // Settings are cleared and the upload state reset before unpinning the tile; the
                // unpin result is ignored and only an error is logged.
                UserSettings.Instance.Logout();

                ViewModelLocator.ClearUpload();

                this.ServiceLocator().GetInstance<ITileService>().UnpinTile("MyVideos", null)
                .Subscribe(_ =>
                    {
                    },
                    ex => this.Log().Error(ex)
                    );
            }
        }
    }
}
