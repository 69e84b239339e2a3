/*
 * Backs the share page with five commands, all built in the constructor. Email, messaging and
 * social media each read the share session URL and do nothing when it is null. Otherwise they hand
 * a formatted message to a phone compose or share task, then switch the service from RecentImage
 * to Live mode. Nearby opens the QR scanner, and the back key picks its target page from the
 * current service mode.
 */
using Microsoft.Phone.Tasks;
using Nokia.Beamer.NextGeneration.Commands;
using Nokia.Beamer.NextGeneration.L10n;
using Nokia.Beamer.Native.RT;
using System;
using System.Windows;
using System.Windows.Input;

namespace Nokia.Beamer.NextGeneration.ViewModels
{
    public class ShareViewModel : ViewModelBase
    {
        public ICommand EmailCommand { get; private set; }
        public ICommand MessagingCommand { get; private set; }
        public ICommand SocialMediaCommand { get; private set; }
        public ICommand NearbyCommand { get; private set; }
        public ICommand OnBackKeyCommand { get; private set; }

        public ShareViewModel()
        {
            EmailCommand = new DelegateCommand(EmailAction);
            MessagingCommand = new DelegateCommand(MessagingAction);
            SocialMediaCommand = new DelegateCommand(SocialMediaAction);
            NearbyCommand = new DelegateCommand(NearbyAction);
            OnBackKeyCommand = new DelegateCommand(OnBackKeyAction);
        }

        private void NearbyAction(object p)
        {
            BeamerNavigator.NavigateToQRScanner();
        }

        private void EmailAction(object p)
        {
            var url = App.ServiceCommunication.ShareSessionUrl;
            // With a null URL no task is shown and the service mode is left unchanged.
            if (url != null)
            {
                EmailComposeTask emailComposeTask = new EmailComposeTask();
                emailComposeTask.Subject = AppResources.NLBeamerShareEmailSubjectText;
                // The URL is the only format argument, so the resource text decides where it
                // appears in the body.
                emailComposeTask.Body = String.Format(AppResources.NLBeamerShareEmailBodyText, url);
                emailComposeTask.Show();

                // Checked after Show, so only a RecentImage session is moved to Live once the link
                // has been handed off; other modes are left as they are.
                if (App.ServiceCommunication.CurrentServiceMode == BeamerServiceMode.RecentImage)
                {
                    App.ServiceCommunication.SetMode(BeamerServiceMode.Live, false);
                }
            }
        }

        private void MessagingAction(object p)
        {
            var url = App.ServiceCommunication.ShareSessionUrl;
            if (url != null)
            {
                SmsComposeTask smsComposeTask = new SmsComposeTask();
                smsComposeTask.Body = String.Format(AppResources.NLBeamerShareMessagingBodyText, url);
                smsComposeTask.Show();

                if (App.ServiceCommunication.CurrentServiceMode == BeamerServiceMode.RecentImage)
                {
                    App.ServiceCommunication.SetMode(BeamerServiceMode.Live, false);
                }
            }
        }

        private void SocialMediaAction(object p)
        {
            var url = App.ServiceCommunication.ShareSessionUrl;
            if (url != null)
            {
                ShareLinkTask shareLinkTask = new ShareLinkTask();
                shareLinkTask.Title = AppResources.NLBeamerShareIconText;
                // With UriKind.Absolute the Uri constructor throws UriFormatException for a
                // relative or malformed URL, whereas the email and SMS paths only insert it as
                // text.
                shareLinkTask.LinkUri = new Uri(url, UriKind.Absolute);
                shareLinkTask.Message = string.Format(AppResources.NLBeamerShareSocialnetworkBodyText, url);
                shareLinkTask.Show();

                if (App.ServiceCommunication.CurrentServiceMode == BeamerServiceMode.RecentImage)
                {
                    App.ServiceCommunication.SetMode(BeamerServiceMode.Live, false);
                }
            }
        }

        private void OnBackKeyAction(object p)
        {
            // Any mode other than RecentImage returns to the connected page, while a RecentImage
            // session goes back to the home page.
            if (App.ServiceCommunication.CurrentServiceMode != BeamerServiceMode.RecentImage)
            {
                BeamerNavigator.NavigateToConnected();
            }
            else
            {
                BeamerNavigator.NavigateToHome();
            }
        }
    }
}
