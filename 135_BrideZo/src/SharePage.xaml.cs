/*
 * Shares a subject, message and link taken from the page's navigation query string by messaging,
 * email or social networks. The constructor fills a list of three options, each tagged with a
 * string. OnNavigatedTo stores the query values in fields. Tapping an item routes by its tag to
 * one of three share methods, which read those fields and open the matching phone task.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using System.Windows.Navigation;
using BrideZo.LibraryService;
using BrideZo.LibraryService.Response;
using BrideZo.ViewModels;

namespace BrideZo
{
    public partial class SharePage : PhoneApplicationPage
    {

        private string subject;
        private string message;
        private string url;


        public ObservableCollection<ShareOption> shareOptions;

        public SharePage()
        {
            InitializeComponent();

            // The tags "messaging", "email" and "social" must match the strings ShareOption_Tap
            // compares against, or a tap does nothing.
            this.shareOptions = new ObservableCollection<ShareOption>();
            this.shareOptions.Add(new ShareOption(BrideZo.Resources.AppResources.MESSAGING, "messaging"));
            this.shareOptions.Add(new ShareOption(BrideZo.Resources.AppResources.EMAIL, "email"));
            this.shareOptions.Add(new ShareOption(BrideZo.Resources.AppResources.SOCIAL_NETWORKS, "social"));
            ShareList.ItemsSource = this.shareOptions;

        }

        protected async override void OnNavigatedTo(NavigationEventArgs e)
        {
            // A missing key leaves its field unchanged, so it is still null on a first visit and
            // the share methods treat it as absent.
            if(NavigationContext.QueryString.ContainsKey("subject"))
            {
                subject = NavigationContext.QueryString["subject"];
            }
            if(NavigationContext.QueryString.ContainsKey("message"))
            {
                message = NavigationContext.QueryString["message"];
            }
            if(NavigationContext.QueryString.ContainsKey("url"))
            {
                url = NavigationContext.QueryString["url"];
            }
        }

        private void ShareOption_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Expects the handler to be attached to ListBoxItems whose DataContext is a
            // ShareOption.
            ShareOption shareOption = (sender as ListBoxItem).DataContext as ShareOption;


            if (shareOption.LinkTag.Equals("messaging"))
            {
                this.ShareSMS();
            }
            else if (shareOption.LinkTag.Equals("email"))
            {
                this.ShareEmail();
            }
            else if (shareOption.LinkTag.Equals("social"))
            {
                this.ShareSocial();
            }
        }

        private void ShareSocial()
        {
            // Without a url, a plain status update is shared and subject is not used.
            if (url == null)
            {
                ShareStatusTask shareStatusTask = new ShareStatusTask();
                shareStatusTask.Status = message;
                shareStatusTask.Show();
                return;
            }
            ShareLinkTask shareLinkTask = new ShareLinkTask();
            shareLinkTask.Title = subject;
            // UriKind.Absolute makes the Uri constructor throw for a relative url string.
            shareLinkTask.LinkUri = new Uri(url, UriKind.Absolute);
            shareLinkTask.Message = message;
            shareLinkTask.Show();
        }
        private void ShareEmail()
        {
            var emailComposeTask = new EmailComposeTask();

            emailComposeTask.Subject = subject;
            // C# concatenation treats null as empty, so message "Hi" with no url gives the body
            // "Hi\n".
            emailComposeTask.Body = message + "\n" + url;
            

            emailComposeTask.Show();
        }
        private void ShareSMS()
        {
            SmsComposeTask smsComposeTask = new SmsComposeTask();

            smsComposeTask.Body = message + "\n" + url;
            smsComposeTask.Show();
        }
    }
}
