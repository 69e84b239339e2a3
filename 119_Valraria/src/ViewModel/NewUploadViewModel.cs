/*
 * Holds the state of the new-video upload form and passes it on to the upload screen. Title,
 * Description, Privacy, VideoFile and VideoSize are bound fields; each setter raises a change
 * notice. SendVideo packs them into an UploadViewModel.UploadInfo message and then navigates
 * forward to the upload view. The size-derived texts are computed on read from the stored byte
 * count, so VideoSize must be set for them to refresh. ResetValues and ResetRecordTime return the
 * form to its blank state between uses.
 */
namespace Valraria.ViewModel
{
    using System;
    using System.Globalization;
    using System.Windows.Media.Imaging;
    using Microsoft.Xna.Framework.Media;
    using Valraria.Converters;
    using Valraria.InfraStructure.Utilities.Settings;
    using Valraria.InfraStructure.ValrariaApi.Activities;
    using Valraria.Model.DataContracts.VideoDetails;
    using Valraria.Resources.Localization;

    using GalaMsg = GalaSoft.MvvmLight.Messaging.Messenger;

    /// <summary>
    /// Sealed and derived from RequestBase, but this form issues no requests, so its response
    /// handler does nothing.
    /// </summary>
    public sealed class NewUploadViewModel : RequestBase
    {
        /// <summary>
        /// Messenger payload type that carries only a privacy string.
        /// </summary>
        public class NewVideoPrivacy
        {
            public string Privacy { get; set; }
        }

        /// <summary>
        /// Messenger payload that PasswordViewModel sends when the user saves a password.
        /// </summary>
        public class NewVideoPassword
        {
            public string Password { get; set; }
        }

        private const string privacyDefault = "";

        private string title;
        private string description;
        private string privacy = NewUploadViewModel.privacyDefault;
        private string filename;
        private long filesize;
        private string recordPositionText;
        /// <summary>
        /// Only ResetRecordTime assigns this, and it uses it just to build the zeroed position
        /// text.
        /// </summary>
        private TimeSpan recordTime;
        private WriteableBitmap _videoThumb;

        public NewUploadViewModel()
        {
            this.RegisterCommands();
        }

        /// <summary>
        /// Zeroes the record time and formats it as minutes and two-digit seconds, so the bound
        /// text reads "0:00".
        /// </summary>
        public void ResetRecordTime()
        {
            recordTime = TimeSpan.Zero;
            // InvariantCulture keeps the colon separator the same whatever the phone's locale is.
            this.RecordPositionText = recordTime.ToString(@"m\:ss", CultureInfo.InvariantCulture);
        }

        private void RegisterCommands()
        {
            // The privacy command passes its string parameter straight to OpenPrivacySettings, and
            // the send command takes no parameter.
            this.PrivacySettingsCommand = new GalaSoft.MvvmLight.Command.RelayCommand<string>(videoPrivacy => this.OpenPrivacySettings(videoPrivacy));
            this.SendCommand = new GalaSoft.MvvmLight.Command.RelayCommand(() => this.SendVideo());
        }

        /// <summary>
        /// Command that sets the selected privacy option
        /// </summary>
        public GalaSoft.MvvmLight.Command.RelayCommand<string> PrivacySettingsCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Command that sends the video to the uploader
        /// </summary>
        public GalaSoft.MvvmLight.Command.RelayCommand SendCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Sets the video privacy from the selected option
        /// </summary>
        public void OpenPrivacySettings(string videoPrivacy)
        {
            // Only these six option names are kept. Any other value, including null, clears
            // Privacy to an empty string, so a typo in a view's command parameter leaves privacy
            // blank.
            switch (videoPrivacy)
            {
                case ("anybody"):
                case ("nobody"):
                case ("contacts"):
                case ("users"):
                case ("password"):
                case ("disable"):
                    this.Privacy = videoPrivacy;
                    break;
                default:
                    this.Privacy = String.Empty;
                    break;
            }
        }

        /// <summary>
        /// Send the video to the background uploader
        /// </summary>
        public void SendVideo()
        {
            // The snapshot is taken from the current property values, so later edits to the form
            // do not change a message that has already been sent.
            var uploadInfo = new UploadViewModel.UploadInfo()
            {
                Title = this.Title,
                Description = this.Description,
                Privacy = this.Privacy,
                VideoPath = this.VideoFile,
                FileSize = this.VideoSize
            };

            // The info is sent on the default messenger before the view change, so whoever listens
            // for UploadInfo has it by the time the upload view is shown.
            GalaMsg.Default.Send<UploadViewModel.UploadInfo>(uploadInfo);
            InfraStructure.Utilities.ViewHandler.ChangeView(InfraStructure.Utilities.ViewHandler.Views.UploadView, null, InfraStructure.Utilities.NavigationStrategy.ForwardNormal);
        }

        /// <summary>
        /// Reset the form properties of the "Produce a new video" form
        /// </summary>
        public void ResetValues()
        {
            // Each assignment goes through its setter, so the bound controls are notified.
            // VideoThumb and RecordPositionText are left as they are.
            this.Title = string.Empty;
            this.Description = string.Empty;
            this.Privacy = NewUploadViewModel.privacyDefault;
            this.VideoFile = string.Empty;
            this.VideoSize = 0;
        }

        /// <summary>
        /// Gets or sets the video Title field
        /// </summary>
        public string Title
        {
            get
            {
                return this.title;
            }

            // Raises the change notice on every assignment, even when the value is unchanged.
            set
            {
                this.title = value;
                this.RaisePropertyChanged("Title");
            }
        }

        /// <summary>
        /// Gets or sets the video Description field
        /// </summary>
        public string Description
        {
            get
            {
                return this.description;
            }

            set
            {
                this.description = value;
                this.RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        /// Gets or sets the video Privacy field
        /// </summary>
        public string Privacy
        {
            get
            {
                return this.privacy;
            }

            set
            {
                this.privacy = value;
                this.RaisePropertyChanged("Privacy");
            }
        }

        /// <summary>
        /// Gets or sets the video Path field for uploading
        /// </summary>
        public string VideoFile
        {
            get
            {
                return this.filename;
            }

            set
            {
                this.filename = value;
                this.RaisePropertyChanged("VideoFile");
            }
        }

        public WriteableBitmap VideoThumb
        {
            get
            {
                return this._videoThumb;
            }

            set
            {
                this._videoThumb = value;
                this.RaisePropertyChanged("VideoThumb");
            }
        }

        /// <summary>
        /// Gets or sets the bytes size of the video
        /// </summary>
        public long VideoSize
        {
            get
            {
                return this.filesize;
            }

            // FileSizeText and VideoSizeWarning have no setters and are derived from this value,
            // so their notices are raised here as well to make the bindings re-read them.
            set
            {
                this.filesize = value;
                this.RaisePropertyChanged("VideoSize");
                this.RaisePropertyChanged("FileSizeText");
                this.RaisePropertyChanged("VideoSizeWarning");
            }
        }

        /// <summary>
        /// Gets an warning text for the send to upload video able state message box
        /// </summary>
        public string VideoSizeWarning
        {
            get
            {
                // Strict comparisons on the byte count: 12,000,000 gives the USB text, 7,500,000
                // and exactly 10,000,000 give the Wi-Fi text, and 5,000,000 or less gives null.
                if (this.VideoSize > 10000000)
                {
                    return AppResources.VIDEO_SIZE_USB_REQUIRED;
                }
                else if (this.VideoSize > 5000000)
                {
                    return AppResources.VIDEO_SIZE_WIFI_REQUIRED;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets the video file size text
        /// </summary>
        public string FileSizeText
        {
            get
            {
                string units;
                // ConvertSize returns a number plus its unit name, and "N1" formats that number
                // with one decimal and group separators, so 1234.56 becomes "1,234.6".
                string val = BytesConverter.ConvertSize(this.filesize, out units)
                    .ToString("N1", CultureInfo.InvariantCulture);

                string text = string.Format(CultureInfo.InvariantCulture, "{0} {1}", val, units);
                // The combined "value units" text is inserted into the localized format string.
                return string.Format(CultureInfo.InvariantCulture, AppResources.VIDEO_SIZE_FORMAT_TEXT, text);
            }
        }

        /// <summary>
        /// Bound text for the recording position, with no size or time logic of its own.
        /// </summary>
        public string RecordPositionText
        {
            get
            {
                return this.recordPositionText;
            }

            set
            {
                this.recordPositionText = value;
                this.RaisePropertyChanged("RecordPositionText");
            }
        }

        protected override void HandleResponse(string strResponse, InfraStructure.Utilities.RequestInfo info)
        {
        }
    }

}
