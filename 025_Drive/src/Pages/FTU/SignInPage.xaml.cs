/*
 * Shows a sign-in page that switches between a signed-out layout and a signed-in layout, and
 * passes its Sign In and Next button clicks on as events to whoever subscribes. The two state
 * setters queue their UI changes on the page's dispatcher, so they can be called from any thread.
 * The Next button's label changes with the state.
 */
namespace Drive.Pages.FTU
{
    using Drive.Common.Assets.i18n;
    using Drive.FrameworkExtensions;
    using Drive.Pages.Interfaces.FTU;
    using Microsoft.Phone.Controls;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Sign-in page of the FTU.
    /// </summary>
    public partial class SignInPage : ApplicationPage, ISignInPage
    {
        /// <summary>
        /// Raised by the click handlers below, with this page as sender and an empty EventArgs;
        /// nothing is raised while there are no subscribers.
        /// </summary>
        public event EventHandler<EventArgs> NextButtonClick;
        public event EventHandler<EventArgs> SignInButtonClick;
        
        public SignInPage()
        {
            this.InitializeComponent();
        }

        public string PageTitleText
        {
            set { this.ApplicationTitle.Text = value; }
        }

        /// <summary>
        /// Sets the page to the signed-out state.
        /// </summary>
        public void SetSignedOutState()
        {
            // BeginInvoke queues the change and returns at once, so the layout has not yet
            // switched when this method returns.
            this.Dispatcher.BeginInvoke(() =>
            {
                this.SignedOutContainer.Visibility = Visibility.Visible;
                this.SignedInContainer.Visibility = Visibility.Collapsed;
                this.NextButton.Content = StringResources.wp7_drive_mycommute_ftu_eyecatcher_btn;
            });
        }

        /// <summary>
        /// Sets the page to the signed-in state.
        /// </summary>
        /// <param name="userEmail">Email of the account that was signed in.</param>
        public void SetSignedInState(string userEmail)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                this.SignedOutContainer.Visibility = Visibility.Collapsed;
                this.SignedInContainer.Visibility = Visibility.Visible;
                // The email is inserted into the localized format string; a null email shows as
                // empty text.
                this.UserEmailTextBlock.Text = string.Format(StringResources.wp_drive_SignedInAs, userEmail);
                this.NextButton.Content = StringResources.wp_drive_ftu_next;
            });
        }

        public void ShowDialog(Dialog dialog)
        {
            dialog.Show(this);
        }       

        private void OnSignInClicked(object sender, RoutedEventArgs e)
        {
            if (this.SignInButtonClick != null)
            {
                this.SignInButtonClick(this, new EventArgs());
            }
        }

        private void OnNextButtonClicked(object sender, RoutedEventArgs e)
        {
            if (this.NextButtonClick != null)
            {
                this.NextButtonClick(this, new EventArgs());
            }
        }
    }
}
