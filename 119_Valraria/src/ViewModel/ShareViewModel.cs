/*
 * Lets the user share the currently selected video by e-mail, SMS or a social network link, each
 * through the matching phone launcher task. The video's data arrives by messenger: the constructor
 * subscribes to VideoSelectedArgs and keeps only messages aimed at the share view, storing them in
 * fields that the three commands later read. Each command marks the model busy, builds its task
 * from localized text plus the stored values and shows it, logging any exception instead of
 * letting it propagate.
 */
using System;
using System.Globalization;
using Microsoft.Phone.Tasks;
using Valraria.InfraStructure.Utilities;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Command;
using Valraria.Resources.Localization;

namespace Valraria.ViewModel
{ 
    public sealed class ShareViewModel : ViewModelBase
    {
        #region State data and definitions
        /// <summary>
        /// Filled from ReadVideoId of the last message aimed at the share view and used as the link
        /// in every share; null until such a message arrives.
        /// </summary>
        String videoURL;
        String videoTitle;
        System.Windows.Visibility _nfcPanelVisibility;

        const string isReadyPropertyName = "IsReady";
        bool isReady = true;
        #endregion

        #region Properties

        public System.Windows.Visibility NfcPanelVisibility
        {
            get { return _nfcPanelVisibility; }
            set
            {
                _nfcPanelVisibility = value;
                RaisePropertyChanged("NfcPanelVisibility");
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
                isReady = value;
                RaisePropertyChanged(isReadyPropertyName);
            }
        }
        #endregion

        #region Constructors/Destructors/Cleanup

        public ShareViewModel()
        {
            RegisterCommands();
            // The subscription is tied to this instance as recipient, so only messages sent after
            // construction are received.
            Messenger.Default.Register<VideoSelectedArgs>(this, VideoID);

            this.NfcPanelVisibility = System.Windows.Visibility.Collapsed;
        }

        private void VideoID(VideoSelectedArgs e)
        {
            // Messages aimed at other views, such as the details view, are ignored so they do not
            // overwrite the stored video.
            if (e.TargetView == ViewHandler.Views.ShareView)
            {
                videoURL = e.ReadVideoId;
                videoTitle = e.ReadVideoTitle;
            }
        }

        #endregion

        #region Command methods
        public RelayCommand EmailSharing { get; private set; }
        public RelayCommand SMSSharing { get; private set; }
        public RelayCommand SocialSharing { get; private set; }

        private void RegisterCommands()
        {
            EmailSharing = new RelayCommand(openEmailSharing);
            SMSSharing = new RelayCommand(openSMSSharing);
            SocialSharing = new RelayCommand(openSocialSharing);
        }

        private void openEmailSharing()
        {
            // IsReady is set false before the task is built and shown, the same as in the other
            // two share commands.
            IsReady = false;
            try
            {
                EmailComposeTask email = new EmailComposeTask
                {
                    Subject = AppResources.SHARE_EMAIL_SUBJECT + " " + videoURL,
                    Body = AppResources.SHARE_EMAIL_BODY + ": " + videoTitle + " " + videoURL,
                };
                email.Show();
            }
            catch (Exception ex)
            {
                // The exception is logged with the method name and not rethrown, so a failed
                // launch leaves the command without visible effect.
                Logging.Instance.PrintToAppErrorLog(string.Format(CultureInfo.InvariantCulture, "ShareViewModel::openEmailSharing Msg: {0}", ex.Message));
            }
        }

        private void openSMSSharing()
        {
            IsReady = false;
            try
            {
                SmsComposeTask sms = new SmsComposeTask
                {
                    Body = AppResources.SHARE_SMS_BODY + " " + videoTitle + " " + videoURL,
                };
                sms.Show();
            }
            catch (Exception ex)
            {
                Logging.Instance.PrintToAppErrorLog(string.Format(CultureInfo.InvariantCulture, "ShareViewModel::openSMSSharing Msg: {0}", ex.Message));
            }
        }

        private void openSocialSharing()
        {
            IsReady = false;
            try
            {
                ShareLinkTask share = new ShareLinkTask
                {
                    LinkUri = new Uri(videoURL, UriKind.Absolute),
                    Message = AppResources.SHARE_SOCIALMEDIA_MESSAGE,
                    Title = AppResources.SHARE_SOCIALMEDIA_TITLE + ": " + videoTitle,
                };
                share.Show();
            }
            catch (Exception ex)
            {
                Logging.Instance.PrintToAppErrorLog(string.Format(CultureInfo.InvariantCulture, "ShareViewModel::openSocialSharing Msg: {0}", ex.Message));
            }
        }
        #endregion        
    }
}
