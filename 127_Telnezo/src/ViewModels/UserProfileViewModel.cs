/*
 * Backs a user profile page: it loads the current user's profile and avatar through the Telnezo
 * client, lets the user edit the display name and password and pick a new avatar photo, and
 * submits all of it from one command. Initialize fills the bound fields and starts the avatar
 * download. Picking a photo crops it into newAvatar and sets avatarChanged. The update command
 * reads that flag to decide whether to upload, and FillUserCardFields reads it to keep showing the
 * unsaved image. Errors from each update stage are joined into one message box, and separate
 * commands log out and reset the avatar on the server.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Telnezo.Api;
using Telnezo.Api.Model;
using Telnezo.Api.Response;
using Telnezo.Api.Response.StatusCodes;
using Telnezo.Common.ServicesDefinition.Login;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Resources;
using System.Threading.Tasks;
using Telnezo.Common.Controllers;
using Windows.Storage;

namespace Telnezo.ViewModels
{
    /// <summary>
    /// Telnezo user's profile view-model.
    /// </summary>
    public class UserProfileViewModel : VMBase
    {
        #region Private Fields

        /// <summary>
        /// Joins the separate error texts collected in UpdateUserProfileCommandExecute; each append
        /// adds it only when errorMessage already holds text, so the combined message never starts
        /// with a space.
        /// </summary>
        private const string MESSAGE_SEPARATOR = " ";
        
        private string userName;
        private string displayName;
        private string lastName;
        private string email;
        private string oldPassword;
        private string password;
        private string retypedPassword;
        private bool rememberMe;
        private bool isLoadingAvatar;
        /// <summary>
        /// Target pixel size for picked avatars, read from resources in the constructor. It is used
        /// both to resize the cropped photo and to encode the JPEG that is uploaded.
        /// </summary>
        private int defaultAvatarWidth;
        private int defaultAvatarHeight;
        /// <summary>
        /// originalAvatar is the image downloaded from the server, avatar is what the view binds
        /// to, and newAvatar is the cropped photo still waiting to be uploaded.
        /// </summary>
        private WriteableBitmap originalAvatar;
        private WriteableBitmap avatar;
        private WriteableBitmap newAvatar;
        /// <summary>
        /// Set when a photo is picked and cleared at the end of UpdateUserProfileCommandExecute
        /// whether or not errors were reported; while set, FillUserCardFields shows newAvatar
        /// instead of downloading the server image.
        /// </summary>
        private bool avatarChanged;

        private DelegateCommand updateUserProfileCommand;
        private DelegateCommand readTermsCommand;
        private DelegateCommand resetAvatarCommand;
        private DelegateCommand changePictureCommand;
        private DelegateCommand logoutCommand;

        /// <summary>
        /// Replaced by a new PhotoChooserTask on every ChangePictureCommandExecute call, and its
        /// Completed handler is attached each time.
        /// </summary>
        private PhotoChooserTask photoSelecter;

        private INavigationService navService;
        private ILoginService loginService;

        #endregion

        #region Public Properties

        public string UserName
        {
            get { return userName; }
            set
            {
                userName = value;
                RaisePropertyChanged("UserName");
            }
        }
        public string DisplayName
        {
            get { return displayName; }
            set
            {
                displayName = value;
                RaisePropertyChanged("DisplayName");
            }
        }
        public string LastName
        {
            get { return lastName; }
            set
            {
                lastName = value;
                RaisePropertyChanged("LastName");
            }
        }
        public string Email
        {
            get { return email; }
            set
            {
                email = value;
                RaisePropertyChanged("Email");
            }
        }
        public string OldPassword
        {
            get { return oldPassword; }
            set
            {
                oldPassword = value;
                RaisePropertyChanged("OldPassword");
            }
        }
        public string Password
        {
            get { return password; }
            set
            {
                password = value;
                RaisePropertyChanged("Password");
            }
        }
        public string RetypedPassword
        {
            get { return retypedPassword; }
            set
            {
                retypedPassword = value;
                RaisePropertyChanged("RetypedPassword");
            }
        }
        public bool RememberMe
        {
            get { return rememberMe; }
            set
            {
                rememberMe = value;
                RaisePropertyChanged("RememberMe");
            }
        }
        public WriteableBitmap Avatar
        {
            get { return avatar; }
            set
            {
                avatar = value;
                RaisePropertyChanged("Avatar");
            }
        }
        public bool IsLoadingAvatar
        {
            get { return isLoadingAvatar; }
            set
            {
                isLoadingAvatar = value;
                RaisePropertyChanged("IsLoadingAvatar");
            }
        }

        #region Commands

        public ICommand UpdateUserProfileCommand
        {
            get { return updateUserProfileCommand; }
        }
        public ICommand ReadTermsCommand
        {
            get { return readTermsCommand; }
        }
        public ICommand ChangePictureCommand
        {
            get { return changePictureCommand; }
        }
        public ICommand ResetAvatarCommand
        {
            get { return resetAvatarCommand; }
        }
        public ICommand LogoutCommand
        {
            get { return logoutCommand; }
        }
        #endregion

        #endregion

        #region Constructor

        public UserProfileViewModel(ILoginService loginService, INavigationService navService)
        {
            this.loginService = loginService;
            this.navService = navService;

            this.updateUserProfileCommand = new DelegateCommand(UpdateUserProfileCommandExecute);
            this.readTermsCommand = new DelegateCommand(ReadTermsCommandExecute);
            this.changePictureCommand = new DelegateCommand(ChangePictureCommandExecute);
            this.logoutCommand = new DelegateCommand(LogoutCommandExecute);
            this.resetAvatarCommand = new DelegateCommand(ResetAvatarCommandExecute);

            // Let's try to resolve avatar resize sizes
            if (!int.TryParse(AppResources.UserAvatarResizeWidth, out defaultAvatarWidth))
            {
                // A non-numeric or null resource value makes TryParse fail and leaves the size at
                // 150; the height below follows the same rule.
                defaultAvatarWidth = 150;
            } 
            
            if (!int.TryParse(AppResources.UserAvatarResizeHeight, out defaultAvatarHeight))
            {
                defaultAvatarHeight = 150;
            }
        }

        #endregion

        /// <summary>
        /// Fetches the profile for CurrentUserCard. On success it copies the names and email into
        /// the bound properties and starts the avatar load. On failure it shows a message chosen by
        /// status code and returns to the init page. ResetAvatarCommandExecute calls it again to
        /// refresh the page.
        /// </summary>
        public async Task Initialize()
        {
            TelnezoClient client = TelnezoClientFactory.Client;

            UserProfileResponse userProfileResponse =
                await client.GetUserProfile(TelnezoClientFactory.CurrentUserCard);
            UserProfile userProfile = default(UserProfile);

            if (userProfileResponse.IsSuccess)
            {
                userProfile = userProfileResponse.Value;
                FillUserCardFields(TelnezoClientFactory.CurrentUserCard, userProfile);
            }
            else
            {
                // SessionExpired and NoSuchUser get their own texts; every other reason falls back
                // to the generic server error.
                switch (userProfileResponse.Reason)
                {
                    case UserProfileStatusCodes.SessionExpired:
                        ShowMessageBox(AppResources.ErrorSessionExpired); 
                        break;
                    case UserProfileStatusCodes.NoSuchUser:
                        ShowMessageBox(AppResources.ErrorNoSuchUser);
                        break;
                    default:
                        ShowMessageBox(AppResources.UnknownServerError);
                        break;
                }

                // MessageBox.Show blocks until it is dismissed, so navigation happens only after
                // the user has read the error.
                navService.NavigateToInitPage(false);
            }
        }

        /// <summary>
        /// The names come from the card held by TelnezoClientFactory, while the email comes from
        /// the freshly fetched profile.
        /// </summary>
        private void FillUserCardFields(UserCard userCard, UserProfile userProfile)
        {
            this.UserName = userCard.Name;
            this.DisplayName = userCard.DisplayName;

            this.IsLoadingAvatar = true;
            // A blank 150×150 placeholder is shown while the real image loads; this size is fixed
            // and does not use defaultAvatarWidth or defaultAvatarHeight.
            this.Avatar = new System.Windows.Media.Imaging.WriteableBitmap(150, 150);

            if (!avatarChanged)
            {
                System.Windows.Media.Imaging.BitmapImage image = new System.Windows.Media.Imaging.BitmapImage();
                // IgnoreImageCache, together with the fresh Guid appended as a query string below
                // (AvatarUrl followed by "?" and a new Guid), forces a new download each time, so
                // an avatar changed on the server is shown instead of a cached copy.
                image.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.IgnoreImageCache;
                // The handler is attached before UriSource is set, and IsLoadingAvatar stays true
                // until it runs.
                image.ImageOpened += new EventHandler<RoutedEventArgs>(Avatar_ImageOpened);

                Uri uri = new Uri(String.Format("{0}?{1}", userCard.AvatarUrl, Guid.NewGuid()));
                image.UriSource = uri;
            }
            else
            {
                // A picked but not yet saved photo takes priority over the server image, so a
                // refresh does not discard it.
                Avatar = newAvatar;
                IsLoadingAvatar = false;
            }

            this.Email = userProfile.Email;
        }

        /// <summary>
        /// Runs when the download finishes. It copies the decoded BitmapImage into a
        /// WriteableBitmap, keeps it as originalAvatar, shows it and ends the loading state.
        /// </summary>
        private void Avatar_ImageOpened(object sender, RoutedEventArgs e)
        {
            System.Windows.Media.Imaging.BitmapImage image = (System.Windows.Media.Imaging.BitmapImage)sender;

            this.originalAvatar = new WriteableBitmap(image);
            this.Avatar = this.originalAvatar;
            this.IsLoadingAvatar = false;
        }

        /// <summary>
        /// Runs three stages in order: password, display name, then avatar. Each failure appends
        /// text to errorMessage and sets errorFlag. The first two stages run regardless of earlier
        /// failures, but the avatar stage is skipped once any error is flagged. At the end it shows
        /// either the combined errors or a success or no-change message.
        /// </summary>
        private async void UpdateUserProfileCommandExecute()
        {
            string errorMessage = string.Empty;
            bool errorFlag = false;
            this.IsBusy = true;

            // Password
            if (!String.IsNullOrWhiteSpace(this.Password) ||
                !String.IsNullOrWhiteSpace(this.RetypedPassword))
            {
                if (String.IsNullOrWhiteSpace(this.OldPassword))
                {
                    errorMessage += String.IsNullOrWhiteSpace(errorMessage) ? String.Empty : MESSAGE_SEPARATOR;
                    errorMessage += AppResources.ErrorOldPasswordEmpty;

                    errorFlag = true;
                }
                if (String.IsNullOrWhiteSpace(this.Password))
                {
                    errorMessage += String.IsNullOrWhiteSpace(errorMessage) ? String.Empty : MESSAGE_SEPARATOR;
                    errorMessage += AppResources.ErrorPasswordEmpty;

                    errorFlag = true;
                }
                if (String.IsNullOrWhiteSpace(this.RetypedPassword))
                {
                    errorMessage += String.IsNullOrWhiteSpace(errorMessage) ? String.Empty : MESSAGE_SEPARATOR;
                    errorMessage += AppResources.ErrorRetypedPasswordEmpty;

                    errorFlag = true;
                }
                // String.Equals is ordinal and case-sensitive, so "Abc" and "abc" count as a
                // mismatch.
                if (!String.Equals(this.Password, this.RetypedPassword))
                {
                    errorMessage += String.IsNullOrWhiteSpace(errorMessage) ? String.Empty : MESSAGE_SEPARATOR;
                    errorMessage += AppResources.ErrorPasswordMismatch;

                    errorFlag = true;
                }
                // The server is called only when all local checks pass. A server PasswordsMismatch
                // means the supplied current password was wrong, which is why it maps to the
                // "current password does not match" text.
                if (!errorFlag)
                {
                    TelnezoClient client = TelnezoClientFactory.Client;
                    ChangePasswordResponse res = await client.ChangePasswordAsync(TelnezoClientFactory.CurrentUserCard, this.OldPassword, this.Password);

                    if (!res.IsSuccess)
                    {
                        if (res.Reason == ChangePasswordStatusCodes.PasswordsMismatch)
                        {
                            errorMessage += String.IsNullOrWhiteSpace(errorMessage) ? String.Empty : MESSAGE_SEPARATOR;
                            errorMessage += AppResources.UserProfileCurrentPasswordDoesNotMatch;
                        }
                        else
                        {
                            errorMessage += String.IsNullOrWhiteSpace(errorMessage) ? String.Empty : MESSAGE_SEPARATOR;
                            errorMessage += AppResources.ErrorChangePasswordServerError;
                        }

                        errorFlag = true;
                    }
                }
            }

            // Profile
            
            if (!this.DisplayName.Equals(TelnezoClientFactory.CurrentUserCard.DisplayName))
            {
                // This stage runs only when the display name differs from the one on the current
                // card. Equals is called on DisplayName, so it must be non-null here. Both name
                // and email must be non-blank, though only the display name is sent.
                if (!String.IsNullOrWhiteSpace(this.DisplayName) &&
                    !String.IsNullOrWhiteSpace(this.Email))
                {
                    TelnezoClient client = TelnezoClientFactory.Client;
                    // Only DisplayName is set on the new profile; the other UserProfile members
                    // keep their defaults.
                    UserProfileModel profileModel = new UserProfileModel();
                    profileModel.Profile = new UserProfile();
                    profileModel.Profile.DisplayName = this.DisplayName;

                    UserProfileResponse userProfileResponse = await client.SetUserProfile(TelnezoClientFactory.CurrentUserCard, profileModel);
                    if (!userProfileResponse.IsSuccess)
                    {
                        errorFlag = true;
                        switch (userProfileResponse.Reason)
                        {
                            case UserProfileStatusCodes.DuplicateEmail:
                                errorMessage += String.IsNullOrWhiteSpace(errorMessage) ? String.Empty : MESSAGE_SEPARATOR;
                                errorMessage += AppResources.ErrorChangeProfileDuplicateEmail;
                                break;
                            case UserProfileStatusCodes.NoSuchUser:
                                errorMessage += String.IsNullOrWhiteSpace(errorMessage) ? String.Empty : MESSAGE_SEPARATOR;
                                errorMessage += AppResources.ErrorChangeProfileNoSuchUser;
                                break;
                            case UserProfileStatusCodes.SessionExpired:
                                errorMessage += String.IsNullOrWhiteSpace(errorMessage) ? String.Empty : MESSAGE_SEPARATOR;
                                errorMessage += AppResources.ErrorChangeProfileSessionExpired;
                                break;
                            default: 
                                errorMessage += String.IsNullOrWhiteSpace(errorMessage) ? String.Empty : MESSAGE_SEPARATOR;
                                errorMessage += AppResources.ErrorChangeProfileUnknownError;
                                break;
                        }           
                    }
                }
                else
                {
                    errorFlag = true;
                    errorMessage += String.IsNullOrWhiteSpace(errorMessage) ? String.Empty : MESSAGE_SEPARATOR;
                    errorMessage += AppResources.ErrorEmptyNameOrEmail;
                }
            }

            // Avatar
            if (!errorFlag && avatarChanged)
            {
                // Reached only if no earlier stage flagged an error and a photo was picked in this
                // session.
                TelnezoClient client = TelnezoClientFactory.Client;

                // The picked image is written as a JPEG to a uniquely named file in the app's
                // local folder, and that StorageFile is what gets uploaded.
                string fileName = Guid.NewGuid().ToString();
                StorageFile file = await ApplicationData.Current.LocalFolder.CreateFileAsync(fileName);
                using (Stream receivedStream = await file.OpenStreamForWriteAsync())
                {
                    // The image is scaled to defaultAvatarWidth × defaultAvatarHeight with
                    // orientation 0 and quality 100. The stream is closed when the using block
                    // ends, before the upload reads the file.
                    this.newAvatar.SaveJpeg(receivedStream, this.defaultAvatarWidth, this.defaultAvatarHeight, 0, 100);
                }

                try
                {
                    SetUserAvatarResponse avatarResponse =
                        await client.SetUserAvatarAsync(TelnezoClientFactory.CurrentUserCard, file);

                    if (!avatarResponse.IsSuccess)
                    {
                        errorFlag = true;

                        switch (avatarResponse.Reason)
                        {
                            case SetUserAvatarStatusCodes.SessionExpired:
                                errorMessage += String.IsNullOrWhiteSpace(errorMessage) ? String.Empty : MESSAGE_SEPARATOR;
                                errorMessage += AppResources.ErrorSessionExpired;
                                break;
                            case SetUserAvatarStatusCodes.NoSuchUser:
                                errorMessage += String.IsNullOrWhiteSpace(errorMessage) ? String.Empty : MESSAGE_SEPARATOR;
                                errorMessage += AppResources.ErrorNoSuchUser;
                                break;
                            default:
                                errorMessage += String.IsNullOrWhiteSpace(errorMessage) ? String.Empty : MESSAGE_SEPARATOR;
                                errorMessage += String.Format(AppResources.ErrorUndefinedError, avatarResponse.Reason);
                                break;
                        }
                    }
                    // The temporary file is deleted and newAvatar is shown whether or not the
                    // server accepted it; only an exception thrown in this block skips both steps.
                    await file.DeleteAsync();
                    this.Avatar = this.newAvatar;
                }
                catch (Exception)
                {
                    // Any exception from the upload or the delete becomes one generic message
                    // instead of propagating out of the async void handler.
                    errorFlag = true;

                    errorMessage += String.IsNullOrWhiteSpace(errorMessage) ? String.Empty : MESSAGE_SEPARATOR;
                    errorMessage += String.Format(AppResources.ErrorUndefinedError, AppResources.UnknownServerError);
                }
            }

            if (errorFlag)
            {
                ShowMessageBox(errorMessage);
            }
            else
            {
                // No error and nothing to change means both new-password fields are blank, no
                // photo was picked and the display name is unchanged.
                if (String.IsNullOrWhiteSpace(this.Password) &&
                    String.IsNullOrWhiteSpace(this.RetypedPassword) &&
                    !this.avatarChanged &&
                    this.DisplayName.Equals(TelnezoClientFactory.CurrentUserCard.DisplayName))
                {
                    ShowMessageBox(AppResources.UserProfileNoChanges);
                }
                else
                {
                    // Updating the card locally means the next display-name comparison treats the
                    // saved name as unchanged; the password fields are cleared so a second run
                    // does not resend them.
                    TelnezoClientFactory.CurrentUserCard.DisplayName = this.DisplayName;
                    ShowMessageBox(AppResources.UserProfileChangedOK);

                    this.Password = String.Empty;
                    this.RetypedPassword = String.Empty;
                    this.OldPassword = String.Empty;
                }
            }
            // The flag is cleared even after a failed upload, so the user must pick the photo
            // again to retry.
            this.avatarChanged = false;
            this.IsBusy = false;
        }

        /// <summary>
        /// Asks for confirmation with OK/Cancel. On OK it awaits logout, navigates to the init page
        /// and then calls RemoveHistory on the navigation service.
        /// </summary>
        public async void LogoutCommandExecute()
        {
            MessageBoxResult result = ShowMessageBox(AppResources.LogoutWarning, OKCancel: true);
            if (result == MessageBoxResult.OK)
            {
                // Logout here
                await loginService.Logout();
                navService.NavigateToInitPage(false);
                navService.RemoveHistory();
            }
        }

        private void ReadTermsCommandExecute()
        {
        }
        /// <summary>
        /// Asks the server to reset the avatar, reports the result, and then reruns Initialize to
        /// reload the profile. avatarChanged is not cleared here, so if a photo was picked but not
        /// saved, FillUserCardFields keeps showing that photo after the reset.
        /// </summary>
        private async void ResetAvatarCommandExecute()
        {
            TelnezoClient client = TelnezoClientFactory.Client;

            SetUserAvatarResponse response = await client.ResetUserAvatarAsync(TelnezoClientFactory.CurrentUserCard);

            if (!response.IsSuccess)
            {
                switch (response.Reason)
                {
                    case SetUserAvatarStatusCodes.SessionExpired:
                        ShowMessageBox(AppResources.ErrorChangeProfileSessionExpired); break;
                    case SetUserAvatarStatusCodes.NoSuchUser:
                        ShowMessageBox(AppResources.ErrorChangeProfileNoSuchUser); break;
                    default: ShowMessageBox(AppResources.ErrorChangeProfileUnknownError); break;
                }
            }
            else
            {
                ShowMessageBox(AppResources.UserProfileChangedOK);
            }
            await this.Initialize();
        }
        /// <summary>
        /// The chooser also offers the camera. Its result arrives later in selectedPhoto_Completed
        /// rather than in this method.
        /// </summary>
        private void ChangePictureCommandExecute()
        {
            this.photoSelecter = new PhotoChooserTask();
            this.photoSelecter.ShowCamera = true;
            this.photoSelecter.Completed += new EventHandler<PhotoResult>(selectedPhoto_Completed);

            this.photoSelecter.Show();
        }

        /// <summary>
        /// Takes the centred square of the chosen photo and resizes it to the avatar size. Example:
        /// an 800×600 photo gives x=(800−600)/2=100, y=0, size=600, so a 600×600 square cropped at
        /// (100,0) is then resized with nearest-neighbour sampling. A cancelled chooser or
        /// unreadable stream leaves every field unchanged.
        /// </summary>
        private void selectedPhoto_Completed(object sender, PhotoResult e)
        {
            if (e.TaskResult == TaskResult.OK)
            {
                if (e.ChosenPhoto.CanRead)
                {
                    System.Windows.Media.Imaging.BitmapImage image = new System.Windows.Media.Imaging.BitmapImage();
                    image.SetSource(e.ChosenPhoto);
                    System.Windows.Media.Imaging.WriteableBitmap wb = new System.Windows.Media.Imaging.WriteableBitmap(image);
                    int x;
                    int y;
                    int size;
                    if (wb.PixelWidth >= wb.PixelHeight)
                    {
                        x = (wb.PixelWidth - wb.PixelHeight) / 2;
                        y = 0;
                        size = wb.PixelHeight;
                    }
                    else
                    {
                        x = 0;
                        y = (wb.PixelHeight - wb.PixelWidth) / 2;
                        size = wb.PixelWidth;
                    }

                    wb = wb.Crop(x, y, size, size);
                    WriteableBitmap newAvatar = wb.Resize(this.defaultAvatarWidth, this.defaultAvatarHeight, WriteableBitmapExtensions.Interpolation.NearestNeighbor);
                    this.newAvatar = newAvatar;
                    this.Avatar = this.newAvatar;
                    this.avatarChanged = true;
                }
            }
        }

        /// <summary>
        /// Every box uses the profile page title. The default shows only OK, and the returned
        /// button lets LogoutCommandExecute tell OK from Cancel.
        /// </summary>
        private MessageBoxResult ShowMessageBox(string message, bool OKCancel = false)
        {
            string title = AppResources.UserProfilePageTitleText;
            MessageBoxResult retVal = MessageBox.Show(message, title, OKCancel ? MessageBoxButton.OKCancel : MessageBoxButton.OK);
            
            return retVal;
        }
    }
}
