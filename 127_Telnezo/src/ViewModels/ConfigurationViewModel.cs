/*
 * Drives a profile and settings page: it exposes bindable properties for the display name, the
 * password-change fields, the avatar image and several toggles, and commands that act on them. The
 * constructor stores the injected services, builds the commands, reads the avatar size and loads
 * the name, avatar and configuration. The toggle setters write straight into the shared
 * ConfigurationModel and hand it back to the configuration service at once. The name and password
 * changes go to the API client only when the save command runs. A new avatar is cropped, resized,
 * uploaded and then re-downloaded through LoadAvatar, whose callback sets AvatarImage on the
 * dispatcher.
 */
#region Using Directives

using Microsoft.Phone.Tasks;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Telnezo.Api;
using Telnezo.Api.Model;
using Telnezo.Common.Controllers;
using Telnezo.Common.Model;
using Telnezo.Common.Model.EventArgs;
using Telnezo.Common.ServicesDefinition.AppIdle;
using Telnezo.Common.ServicesDefinition.Configuration;
using Telnezo.Common.ServicesDefinition.Dispatcher;
using Telnezo.Common.ServicesDefinition.Login;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ServicesDefinition.UIMessages;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Resources;
using Telnezo.Services.Location;
using Windows.Storage;


#endregion

namespace Telnezo.ViewModels
{
    /// <summary>
    /// Page view model whose properties raise change notifications by name, so each string passed
    /// to RaisePropertyChanged must match its property name for bindings to refresh.
    /// </summary>
    public class ConfigurationViewModel : VMBasePage
    {
        #region Constants

        private const String MESSAGE_SEPARATOR = " ";

        #endregion

        #region Private Members

        private IConfigurationService configurationService;
        private ILoginService loginService;
        private INavigationService navService;
        private IDispatcherService dispatcherService;
        private IAppIdleService appIdleService;
        private ILocationService locationService;
        private IUIMessagesService uiMessagesService;
        /// <summary>
        /// Holds the edited display name, which ProfileNameChanged compares against the current
        /// user card's DisplayName to decide whether a save or an unsaved-changes warning is
        /// needed.
        /// </summary>
        private String profileName;
        private String avatarUrl;
        /// <summary>
        /// Shared configuration object that the toggle properties read and mutate in place;
        /// SaveConfig pushes this same instance back to the configuration service.
        /// </summary>
        private ConfigurationModel configurationModel;
        /// <summary>
        /// Target pixel size for uploaded avatars, parsed from resources in the constructor, with
        /// 150 used when parsing fails.
        /// </summary>
        private Int32 defaultAvatarWidth;
        private Int32 defaultAvatarHeight;

        /// <summary>
        /// Password-change inputs bound from the page; SaveProfileCommandExecute only validates
        /// them when Password or RetypedPassword holds non-blank text.
        /// </summary>
        private string oldPassword;
        private string password;
        private string retypedPassword;

        #region Commands

        private DelegateCommand saveProfileCommand;
        private DelegateCommand clearProfileNameCommand;
        private DelegateCommand signOutCommand;
        private DelegateCommand changeAvatarCommand;
        private DelegateCommand resetAvatarCommand;
        #endregion

        /// <summary>
        /// Image decoded from the downloaded avatar bytes; it is only replaced when a download
        /// returns a non-empty body.
        /// </summary>
        private BitmapImage avatarImage;

        #endregion

        #region Public Members

        public String ProfileName
        {
            get
            {
                return this.profileName;
            }
            set
            {
                this.profileName = value;
                this.RaisePropertyChanged("ProfileName");
            }
        }
        /// <summary>
        /// Has no backing field and reads and writes the location service directly, so its value
        /// follows the service rather than this view model.
        /// </summary>
        public Boolean LocationEnabled
        {
            get
            {
                return locationService.LocationEnabled;
            }
            set
            {
                locationService.LocationEnabled = value;
                RaisePropertyChanged("LocationEnabled");
            }
        }

        public string OldPassword
        {
            get
            {
                return oldPassword;
            }
            set
            {
                oldPassword = value;
                RaisePropertyChanged("OldPassword");
            }
        }

        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                password = value;
                RaisePropertyChanged("Password");
            }
        }

        public string RetypedPassword
        {
            get
            {
                return retypedPassword;
            }
            set
            {
                retypedPassword = value;
                RaisePropertyChanged("RetypedPassword");
            }
        }



        public String AvatarUrl
        {
            get
            {
                return this.avatarUrl;
            }
            set
            {
                this.avatarUrl = value;
                this.RaisePropertyChanged("AvatarUrl");
            }
        }


        public BitmapImage AvatarImage
        {
            get
            {
                return this.avatarImage;
            }
            set
            {
                this.avatarImage = value;
                this.RaisePropertyChanged("AvatarImage");
            }
        }



        /// <summary>
        /// Each setter of this group mutates the shared model, notifies the view, then calls
        /// SaveConfig so the change reaches the configuration service right away instead of waiting
        /// for the save command.
        /// </summary>
        public Boolean SaveToCameraRoll
        {
            get
            {
                return configurationModel.SaveToCameraRoll;
            }
            set
            {
                configurationModel.SaveToCameraRoll = value;
                RaisePropertyChanged("SaveToCameraRoll");
                SaveConfig();
            }
        }

        public Boolean ShareToFacebook
        {
            get
            {
                return configurationModel.ShareToFacebook;
            }
            set
            {
                configurationModel.ShareToFacebook = value;
                RaisePropertyChanged("ShareToFacebook");
                SaveConfig();
            }
        }

        public Boolean ShareToTwitter
        {
            get
            {
                return configurationModel.ShareToTwitter;
            }
            set
            {
                configurationModel.ShareToTwitter = value;
                RaisePropertyChanged("ShareToTwitter");
                SaveConfig();
            }
        }

        /// <summary>
        /// Maps the lock-screen switch onto the idle service: true turns idle detection off, false
        /// turns it back on, and the getter reports the service state.
        /// </summary>
        public Boolean RunUnderLockscreen
        {
            get
            {
                return appIdleService.IsApplicationIdleDeactivated;
            }

            set
            {
                if (value)
                {
                    appIdleService.DeactivateApplicationIdleDetection();
                }
                else
                {
                    appIdleService.ActivateApplicationIdleDetection();
                }

            }
        }

        public Boolean IsPushNotificationsEnabled
        {
            get
            {
                return configurationModel.IsPushNotificationsEnabled;
            }
            set
            {
                configurationModel.IsPushNotificationsEnabled = value;
                RaisePropertyChanged("IsPushNotificationsEnabled");
                SaveConfig();
            }
        }

        /// <summary>
        /// Set by OnBackKeyPress when the name differs from the saved one, and cleared only after a
        /// fully successful save.
        /// </summary>
        public Boolean Dirty { get; set; }

        #region Commands

        public ICommand SignOutCommand
        {
            get
            {
                return signOutCommand;
            }
        }

        public ICommand ClearProfileNameCommand
        {
            get
            {
                return clearProfileNameCommand;
            }
        }

        public ICommand SaveProfileCommand
        {
            get
            {
                return saveProfileCommand;
            }
        }

        public ICommand ChangeAvatarCommand
        {
            get
            {
                return changeAvatarCommand;
            }
        }

        public ICommand ResetAvatarCommand
        {
            get
            {
                return resetAvatarCommand;
            }
        }

        #endregion

        /// <summary>
        /// Swapping the model raises change notifications for every toggle that reads from it, so
        /// bindings re-read the new instance instead of showing values from the old one.
        /// </summary>
        public ConfigurationModel ConfigModel
        {
            get
            {
                return configurationModel;
            }
            set
            {
                configurationModel = value;
                RaisePropertyChanged("ConfigModel");
                RaisePropertyChanged("SaveToCameraRoll");
                RaisePropertyChanged("ShareToFacebook");
                RaisePropertyChanged("ShareToTwitter");
                RaisePropertyChanged("IsPushNotificationsEnabled");
            }
        }


        #endregion

        #region Ctor

        /// <summary>
        /// All seven services are stored before any property is touched, because the ProfileName
        /// and ConfigModel setters below, and LoadAvatar, depend on them.
        /// </summary>
        public ConfigurationViewModel(IConfigurationService configurationService, INavigationService navService, ILoginService loginService, IDispatcherService dispatcherService, IAppIdleService appIdleService, ILocationService locationService, IUIMessagesService uiMessagesService)
        {
            this.configurationService = configurationService;
            this.navService = navService;
            this.loginService = loginService;
            this.dispatcherService = dispatcherService;
            this.appIdleService = appIdleService;
            this.locationService = locationService;
            this.uiMessagesService = uiMessagesService;

            signOutCommand = new DelegateCommand(this.SignOutCommandExecute);
            clearProfileNameCommand = new DelegateCommand(ClearProfileNameCommandExecute);
            saveProfileCommand = new DelegateCommand(SaveProfileCommandExecute);
            changeAvatarCommand = new DelegateCommand(ChangeAvatarCommandExecute);
            resetAvatarCommand = new DelegateCommand(ResetAvatarCommandExecute);

            // TryParse falls back to 150 when the resource text is not an integer; for example a
            // resource value of "abc" gives a 150 by 150 avatar.
            if (!Int32.TryParse(AppResources.UserAvatarResizeWidth, out defaultAvatarWidth))
            {
                defaultAvatarWidth = 150;
            }

            if (!Int32.TryParse(AppResources.UserAvatarResizeHeight, out defaultAvatarHeight))
            {
                defaultAvatarHeight = 150;
            }

            // With no current user card, the avatar download and the name load are skipped,
            // leaving ProfileName null and AvatarImage unset.
            if (TelnezoClientFactory.CurrentUserCard != null)
            {
                LoadAvatar();
                ProfileName = TelnezoClientFactory.CurrentUserCard.DisplayName;
            }

            // Assigned through the property rather than the field so the toggle bindings receive
            // their change notifications.
            ConfigModel = configurationService.CurrentConfiguration;

        }

        #endregion

        #region Base Class Override Members

        public override void OnNavigatedTo(NavigationEventArgs e, System.Collections.Generic.IDictionary<string, string> dictionary)
        {
            base.OnNavigatedTo(e, dictionary);
            // The location setting lives in the location service and may change while the page is
            // away, so the binding is told to re-read it on every visit.
            RaisePropertyChanged("LocationEnabled");
        }

        public override void OnBackKeyPress(CancelEventArgs e)
        {
            // ProfileNameChanged can show its own empty-name message box here, and a blank name
            // counts as unchanged, so no reminder follows it.
            Dirty = Dirty || ProfileNameChanged();

            if (Dirty)
            {
                // Shows a reminder only; the back navigation is still passed on to the base class
                // and is not cancelled here.
                uiMessagesService.ShowMessage(AppResources.SettingsDontForgetSaveMessage, "", false);
            }

            base.OnBackKeyPress(e);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the avatar URL from the user card's LargeAvatarUrl with a fresh Guid in a
        /// randomseed query value, using "&amp;" when the URL already has a query string and "?"
        /// otherwise, so every load asks for a different URL.
        /// </summary>
        private void LoadAvatar()
        {
            // LargeAvatarUrl to AvatarUrl
            if (TelnezoClientFactory.CurrentUserCard.LargeAvatarUrl.Contains("?"))
            {
                AvatarUrl = String.Format("{0}&randomseed={1}", TelnezoClientFactory.CurrentUserCard.LargeAvatarUrl, Guid.NewGuid());
            }
            else
            {
                AvatarUrl = String.Format("{0}?randomseed={1}", TelnezoClientFactory.CurrentUserCard.LargeAvatarUrl, Guid.NewGuid());
            }

            // The request is created from the freshly built AvatarUrl, so the random query value
            // is part of what is fetched.
            System.Net.HttpWebRequest _myRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(AvatarUrl);
            // For URLs other than the default avatar, no-cache headers and an If-Modified-Since of
            // one second ago are added, to keep intermediaries from answering with a stored copy.
            if (!AvatarUrl.Contains("defaultAvatar")) {
                _myRequest.Headers["Cache-control"] = "no-cache";
                _myRequest.Headers["Pragma"] = "no-cache";
                _myRequest.Headers["If-Modified-Since"] = DateTime.Now.Subtract(TimeSpan.FromSeconds(1)).ToString();
            }
            // The response is read asynchronously; the request object travels as the async state
            // so the callback can finish it.
            _myRequest.BeginGetResponse(new AsyncCallback(ReadWebRequestCallback), _myRequest);
        }


        /// <summary>
        /// Callback que es llama desde el proceso de actualización de la imagen
        /// </summary>
        private void ReadWebRequestCallback(IAsyncResult callbackResult)
        {
            // Recovers the request passed as state to BeginGetResponse, needed to call
            // EndGetResponse on the matching request.
            System.Net.HttpWebRequest myRequest = (System.Net.HttpWebRequest)callbackResult.AsyncState;
            try
            {
                // EndGetResponse runs on the callback's thread, before the dispatcher hop, and
                // throws here when the request failed.
                System.Net.HttpWebResponse myResponse = (System.Net.HttpWebResponse)myRequest.EndGetResponse(callbackResult);
                // BitmapImage and the bound AvatarImage are UI objects, so decoding and assignment
                // are handed to the dispatcher.
                dispatcherService.CallDispatcher(delegate()
                {
                    BitmapImage img = new BitmapImage();
                    // Clearing the default create options makes the bitmap decode immediately from
                    // the stream instead of delaying creation.
                    img.CreateOptions = BitmapCreateOptions.None;

                    using (System.IO.StreamReader httpwebStreamReader = new System.IO.StreamReader(myResponse.GetResponseStream()))
                    {
                        if (httpwebStreamReader.BaseStream.CanRead)
                        {
                            // The response body is copied into memory first so the bitmap gets a
                            // complete stream.
                            MemoryStream imageStream = new MemoryStream();
                            httpwebStreamReader.BaseStream.CopyTo(imageStream);
                            // An empty body leaves the previous AvatarImage untouched.
                            if (imageStream.Length > 0)
                            {
                                // CopyTo leaves the stream at its end, so it is rewound before
                                // SetSource reads it.
                                imageStream.Position = 0;
                                img.SetSource(imageStream);
                                AvatarImage = img;
                            }
                        }
                    }
                });
            }
            catch (Exception){}
    }

        /// <summary>
        /// Writes the current model back through the service's CurrentConfiguration setter, and
        /// does nothing before the service or model is set; this is why toggles fired while
        /// ConfigModel is null are not saved.
        /// </summary>
        private void SaveConfig()
        {
            if (configurationService != null && ConfigModel != null)
                configurationService.CurrentConfiguration = ConfigModel;
        }


        private async void SaveProfileCommandExecute()
        {
            // IsBusy guards against a second save starting while awaited calls of the first are
            // still running.
            if (IsBusy)
                return;

            IsBusy = true;
            var diagnosticMessage = string.Empty;
            bool error = false;

            // Everything below runs only when CheckConnection allows it; otherwise the method just
            // clears IsBusy.
            if (CheckConnection(true, false))
            {
                //aqui va el codigo de Cambiar el password de usuario
		        //Si algun dato esta lleno o en el caso de QA si no están vacios cambiar pass
                TelnezoClient _telnezoClient = TelnezoClientFactory.Client;

                // The password block is entered when Password or RetypedPassword is non-blank; for
                // example Password "abc" with RetypedPassword empty adds the retyped-empty and
                // mismatch errors and skips the server call.
                if(!(string.IsNullOrWhiteSpace(Password) && string.IsNullOrWhiteSpace(RetypedPassword))) {
                    if(string.IsNullOrWhiteSpace(OldPassword))
                    {
                        diagnosticMessage += (string.IsNullOrWhiteSpace(diagnosticMessage) ? MESSAGE_SEPARATOR : String.Empty) + AppResources.ErrorOldPasswordEmpty;
                        error = true;
                    }
                    if(string.IsNullOrWhiteSpace(Password))
                    {
                        diagnosticMessage += (string.IsNullOrWhiteSpace(diagnosticMessage) ? MESSAGE_SEPARATOR : String.Empty) + AppResources.ErrorPasswordEmpty;
                        error = true;
                    }
                    if(string.IsNullOrWhiteSpace(RetypedPassword))
                    {
                        diagnosticMessage += (string.IsNullOrWhiteSpace(diagnosticMessage) ? MESSAGE_SEPARATOR : String.Empty) + AppResources.ErrorRetypedPasswordEmpty;
                        error = true;
                    }
                    // An ordinal comparison, so passwords that differ only in letter case are
                    // reported as a mismatch.
                    if(!String.Equals(Password, RetypedPassword)) {
                        diagnosticMessage += (string.IsNullOrWhiteSpace(diagnosticMessage) ? MESSAGE_SEPARATOR : String.Empty) + AppResources.ErrorPasswordMismatch;
                        error = true;
                    }

                    // The server call happens only when every local check passed, so a local
                    // validation error never reaches ChangePasswordAsync.
                    if (!error)
                    {
                        // Sends the old and new passwords for the current user card; the awaited
                        // response decides which message is added.
                        var response = await _telnezoClient.ChangePasswordAsync(TelnezoClientFactory.CurrentUserCard, OldPassword, Password);
                        if (response.IsSuccess == false)
                        {
                            // ConflictWithCurrentState is shown as a wrong current password; every
                            // other failure reason gets the generic server error.
                            if (response.Reason == Api.Response.StatusCodes.ChangePasswordStatusCodes.ConflictWithCurrentState)
                            {
                                diagnosticMessage += (string.IsNullOrWhiteSpace(diagnosticMessage) ? MESSAGE_SEPARATOR : String.Empty) + AppResources.UserProfileCurrentPasswordDoesNotMatch;
                            }
                            else
                            {
                                diagnosticMessage += (string.IsNullOrWhiteSpace(diagnosticMessage) ? MESSAGE_SEPARATOR : String.Empty) + AppResources.ErrorChangePasswordServerError;
                            }
                            error = true;
                        }
                    }
                }

                // The name update runs even when the password part failed, so one save can report
                // errors from both steps in a single message.
                if (ProfileNameChanged())
                {
                    UserProfileModel userProfile = new UserProfileModel();

                    userProfile.Profile = new UserProfile();
                    userProfile.Profile.DisplayName = ProfileName;

                    // Only DisplayName is filled in the outgoing profile model.
                    var response = await _telnezoClient.SetUserProfile(TelnezoClientFactory.CurrentUserCard, userProfile);

                    if (response.IsSuccess == false)
                    {
                        error = true;

                        switch (response.Reason)
                        {
                            case Api.Response.StatusCodes.UserProfileStatusCodes.SessionExpired:
                                diagnosticMessage += (string.IsNullOrWhiteSpace(diagnosticMessage) ? MESSAGE_SEPARATOR : String.Empty) + AppResources.ErrorChangeProfileSessionExpired;
                                break;
                            case Api.Response.StatusCodes.UserProfileStatusCodes.NoSuchUser:
                                diagnosticMessage += (string.IsNullOrWhiteSpace(diagnosticMessage) ? MESSAGE_SEPARATOR : String.Empty) + AppResources.ErrorChangeProfileNoSuchUser;
                                break;
                            default:
                                diagnosticMessage += (string.IsNullOrWhiteSpace(diagnosticMessage) ? MESSAGE_SEPARATOR : String.Empty) + AppResources.ErrorChangeProfileUnknownError;
                                break;
                        }
                    }
                    else
                    {
                        // The local user card is updated only after the server accepts the new
                        // name, which makes later ProfileNameChanged checks return false.
                        TelnezoClientFactory.CurrentUserCard.DisplayName = ProfileName;
                    }
                }


                // Either the combined diagnostic text or the success message is shown, never both.
                if (error)
                {
                    ShowMessageBox(diagnosticMessage);
                }
                else
                {
                    //Si el cambio de perfil y/o cambio de password fue exitoso 
                    ShowMessageBox(AppResources.UserProfileChangedOK);
                    // Dirty is cleared only on this path, so any failed step keeps the
                    // unsaved-changes reminder active.
                    Dirty = false;
                }
            }

            // Reached on every path through this method that does not throw, including when the
            // connection check fails.
            IsBusy = false;
        }

        private async void SignOutCommandExecute()
        {
            // Asks with OK and Cancel buttons; anything other than OK leaves the user signed in.
            MessageBoxResult userOption = ShowMessageBox(AppResources.LogoutWarning, true);
            if (userOption == MessageBoxResult.OK)
            {
                // Logout is awaited before navigating so the session ends before the start page
                // appears, and RemoveHistory is called after the navigation.
                await loginService.Logout();
                navService.NavigateToInitPage(false);
                navService.RemoveHistory();
            }
        }

        private void ClearProfileNameCommandExecute()
        {
            // Sets the name to empty rather than null; saving it then trips the empty-name check
            // in ProfileNameChanged.
            ProfileName = string.Empty;
        }

        private void ChangeAvatarCommandExecute()
        {
            // Opens the phone's photo picker with the camera option enabled; the result arrives
            // later in photoSelecter_Completed.
            PhotoChooserTask photoSelecter = new PhotoChooserTask();
            photoSelecter.ShowCamera = true;

            // A new chooser and handler are created on each command run, so each selection is
            // handled by its own handler.
            photoSelecter.Completed += new EventHandler<PhotoResult>(photoSelecter_Completed);
            photoSelecter.Show();
        }

        async void photoSelecter_Completed(object sender, PhotoResult e)
        {
            Stream fileStream;

            // Cancelled selections or unreadable photo streams are ignored without any message.
            if (e.TaskResult == TaskResult.OK && e.ChosenPhoto.CanRead)
            {
                BitmapImage source = new BitmapImage();
                source.SetSource(e.ChosenPhoto);
                WriteableBitmap writeable = new WriteableBitmap(source);

                int x, y, side;
                // Takes the largest centred square; for an 800 by 600 photo x is (800-600)/2 =
                // 100, y is 0 and side is 600, while a 600 by 800 photo gives x 0, y 100, side
                // 600.
                if (writeable.PixelWidth >= writeable.PixelHeight)
                {
                    x = (writeable.PixelWidth - writeable.PixelHeight) / 2;
                    y = 0;
                    side = writeable.PixelHeight;
                }
                else
                {
                    x = 0;
                    y = (writeable.PixelHeight - writeable.PixelWidth) / 2;
                    side = writeable.PixelWidth;
                }

                writeable = writeable.Crop(x, y, side, side);

                // The square is scaled to the configured avatar size with nearest-neighbour
                // sampling; with the 150 fallback, 600 by 600 becomes 150 by 150.
                var avatar = writeable.Resize(defaultAvatarWidth, defaultAvatarHeight, WriteableBitmapExtensions.Interpolation.NearestNeighbor);
                // HACK: si navega al fotochooser y se devuelve antes que se cargue la imagen muestra excepcion
                try
                {
                    TelnezoClient telnezoClients = TelnezoClientFactory.Client;

                    // A Guid file name keeps each temporary upload file distinct in the app's
                    // local folder.
                    var fileName = Guid.NewGuid().ToString();
                    StorageFile avatarFile = await ApplicationData.Current.LocalFolder.CreateFileAsync(fileName);

                    using (fileStream = await avatarFile.OpenStreamForWriteAsync())
                    {
                        // Encodes as JPEG at the avatar size, orientation 0 and quality 100, and
                        // the using block closes the stream before the file is uploaded.
                        avatar.SaveJpeg(fileStream, defaultAvatarWidth, defaultAvatarHeight, 0, 100);
                    }

                    // On success the user card takes the server's new avatar URLs and LoadAvatar
                    // re-downloads the image from them.
                    var response = await telnezoClients.SetUserAvatarAsync(TelnezoClientFactory.CurrentUserCard, avatarFile);
                    if (response.IsSuccess)
                    {
                        TelnezoClientFactory.CurrentUserCard.AvatarUrl = response.AvatarUrl;
                        TelnezoClientFactory.CurrentUserCard.LargeAvatarUrl = response.LargeAvatarUrl;
                        LoadAvatar();
                    }
                    else
                    {
                        switch (response.Reason)
                        {
                            case Api.Response.StatusCodes.SetUserAvatarStatusCodes.SessionExpired:
                                ShowMessageBox(AppResources.ErrorSessionExpired);
                                break;
                            case Api.Response.StatusCodes.SetUserAvatarStatusCodes.NoSuchUser:
                                ShowMessageBox(AppResources.ErrorNoSuchUser);
                                break;
                            default:
                                ShowMessageBox(AppResources.ErrorChangeProfileUnknownError);
                                break;
                        }
                    }

                    // The temporary JPEG is permanently deleted once the upload response has been
                    // handled, whether it succeeded or not.
                    await avatarFile.DeleteAsync(StorageDeleteOption.PermanentDelete);
                }
                catch (Exception)
                {
                    ShowMessageBox(AppResources.ErrorChangeProfileUnknownError);
                }
            }
        }

        private async void ResetAvatarCommandExecute()
        {
            TelnezoClient telnezoClients = TelnezoClientFactory.Client;

            // RESET PROFILE IMAGE.
            var response = await telnezoClients.ResetUserAvatarAsync(TelnezoClientFactory.CurrentUserCard);

            // On success both avatar URLs on the user card are replaced with the ones the server
            // returned after the reset.
            if (response.IsSuccess)
            {
                TelnezoClientFactory.CurrentUserCard.AvatarUrl = response.AvatarUrl;
                TelnezoClientFactory.CurrentUserCard.LargeAvatarUrl = response.LargeAvatarUrl;
            }
            else
            {
                switch (response.Reason)
                {

					case Api.Response.StatusCodes.SetUserAvatarStatusCodes.SessionExpired:
                        ShowMessageBox(AppResources.ErrorChangeProfileSessionExpired);
						break ;
					case Api.Response.StatusCodes.SetUserAvatarStatusCodes.NoSuchUser:
                        ShowMessageBox(AppResources.ErrorChangeProfileNoSuchUser);
						break ;
					default:
                        ShowMessageBox(AppResources.ErrorChangeProfileUnknownError);
						break ;
				}
			}

            // Called whether or not the reset succeeded, so the image is re-fetched from whatever
            // LargeAvatarUrl the card now holds.
            LoadAvatar();
        }

        /// <summary>
        /// Returns true only when a user card exists, the name differs from its DisplayName and the
        /// name is not blank; a blank, changed name also shows an error box as a side effect.
        /// </summary>
        private Boolean ProfileNameChanged()
        {
            Boolean profileChanged = true;
            // A null card counts as unchanged, so callers never try to save a name without a user.
            if (TelnezoClientFactory.CurrentUserCard == null || String.Equals(ProfileName, TelnezoClientFactory.CurrentUserCard.DisplayName))
            {
                profileChanged = false;
            }
                //Validar que no este vacío
            else if(String.IsNullOrWhiteSpace(ProfileName))
            {
                ShowMessageBox(AppResources.ErrorEmptyName);
                profileChanged = false;
            }

            return profileChanged;
        }

        private MessageBoxResult ShowMessageBox(String message, Boolean OKCancel = false)
        {
            // Blocks until the user closes the box, using the profile page title as caption, and
            // returns which button was pressed.
            MessageBoxResult messageResult = MessageBox.Show(message, AppResources.UserProfilePageTitleText, OKCancel ? MessageBoxButton.OKCancel : MessageBoxButton.OK);

            return messageResult;
        }
        #endregion
    }



}
