using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.Controls.Interfaces;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Drive.Services;
using Drive.Utils;
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Drive.Pages
{
    public partial class PrivacyPage : ApplicationPage, IPrivacyPage
    {
        /// <summary>
        /// Forwards subscriptions to the hyperlink; handlers are stored on the control, not on the
        /// page.
        /// </summary>
        public event RoutedEventHandler PrivacyClick
        {
            add
            {
                PrivacyPolicyHyperlink.Click += value;
            }
            remove
            {
                PrivacyPolicyHyperlink.Click -= value;
            }
        }

        /// <summary>
        /// YourPrivacyLink is a TextBlock, so it offers Tap rather than Click; the opacity handlers
        /// give it pressed feedback.
        /// </summary>
        public event EventHandler<GestureEventArgs> YourPrivacyTap
        {
            add
            {
                YourPrivacyLink.Tap += value;
            }

            remove
            {
                YourPrivacyLink.Tap -= value;
            }
        }

        public ScrollableContainer PageScrollableContainer
        {
            get { return ScrollableContainer; }
        }

        /// <summary>
        /// Constructor for Privacy Page
        /// </summary>
        public PrivacyPage() : base()
        {
            InitializeComponent();            
        }

        #region IPrivacyPage Methods

        /// <summary>
        /// Show the go online dialog for Privacy page
        /// </summary>
        /// <param name="proceedAction">Function to be invoked after the user clicks YES on dialog</param>
        public void ShowGoOnlineDialog(Action proceedAction)
        {
            // Callback runs after the close animation so proceedAction may navigate safely.
            CommonDialogHelper.ShowGoOnlineDialog(StringResources.wp7_drive_go_online_to_open_internet_dlg, proceedAction, this, closeCallbackAfterAnimation: true);
        }

        #endregion

        /// <summary>
        /// Event that happens when the page is navigated
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void OnNavigatedTo(NavigationEventArgs e) 
        {
            // Text is rebuilt on each navigation, which picks up the current language and flow
            // direction.
            base.OnNavigatedTo(e);
            SetupText();
        }

        /// <summary>
        /// Event that happens when manipulation of the control starts
        /// </summary>
        /// <param name="sender">Object who issued the event</param>
        /// <param name="e">Event arguments</param>
        private void OnYourPrivacyManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            (sender as UIElement).Opacity = 0.5;
        }

        /// <summary>
        /// Event that happens when manipulation of the control completes
        /// </summary>
        /// <param name="sender">Object who issued the event</param>
        /// <param name="e">Event arguments</param>
        private void OnYourPrivacyManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            (sender as UIElement).Opacity = 1;
        }

        /// <summary>
        /// Setup the texts in Your Privacy Link
        /// </summary>
        private void SetupText()
        {
            // In right-to-left languages the product name is added as a separate left-to-right
            // Run, so a Latin product name keeps its own reading order inside the translated
            // sentence.
            if (Drive.FrameworkExtensions.FwUtils.IsRightToLeft())
            {
                // Formatting with an empty string leaves the translated text without the name; the
                // name is then placed at the front or back as its own Run.
                YourPrivacyLink.Text = string.Format(StringResources.wplegal_about_privacy_supplement, string.Empty);
                Run run = new Run() { Text = ApplicationService.ProductName, FlowDirection = FlowDirection.LeftToRight };
                // A format string that begins with a placeholder, for example "{0} ...", puts the
                // name first; any other text puts it last, even when the placeholder sits
                // mid-sentence.
                bool insert = StringResources.wplegal_about_privacy_supplement.StartsWith("{", StringComparison.InvariantCultureIgnoreCase);
                if (insert)
                    YourPrivacyLink.Inlines.Insert(0, run);
                else
                    YourPrivacyLink.Inlines.Add(run);
            }
            else
                YourPrivacyLink.Text = string.Format(StringResources.wplegal_about_privacy_supplement, ApplicationService.ProductName);
        }
    }
}
