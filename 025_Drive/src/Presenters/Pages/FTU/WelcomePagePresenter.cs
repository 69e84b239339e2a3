/*
 * Builds the legal text shown on the first-run welcome page and records acceptance when the user
 * presses start. Setup must run first: it stores the page and subscribes to its events. Each
 * navigation to the page clears its paragraphs and rebuilds them, so the text follows the current
 * consent state and string resources. The acceptance sentence is split at two placeholders, and
 * hyperlinks are inserted in their place. Pressing start saves acceptance, navigates to the
 * default page and removes the welcome page from the back stack.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Navigation;
using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces.FTU;
using Drive.Services;
using Drive.Utils;

namespace Drive.Presenters.Pages.FTU
{
    public class WelcomePagePresenter : ApplicationPagePresenter
    {
        /// <summary>
        /// Set once in Setup; both handlers below use it, so Setup must run before the page raises
        /// any event.
        /// </summary>
        private IWelcomePage welcomePage;

        public override void Setup(IPage page)
        {
            welcomePage = (IWelcomePage)page;

            welcomePage.StartButtonClick += OnStartButtonClicked;
            welcomePage.NavigatedTo += OnNavigatedTo;
        }

        private void OnNavigatedTo(object sender, NavigationEventArgs e)
        {
            LoadConfirmationText();
        }

        private void LoadConfirmationText()
        {
            // Chooses which of the two improvement-program notices fills the last paragraph.
            var centralizedConsent = ApplicationContext.Services.Analytics.HasCentralizedConsent;

            var confirmationText = StringResources.wplegal_terms_acceptance;
            var serviceTermsLinkText = StringResources.wp7_drive_service_terms_link;
            var privacyPolicyLinkText = StringResources.wp7_drive_privacy_policy_link;
            var privacySupplementText = StringResources.wplegal_privacy_supplement_information;
            var improvementText = centralizedConsent ? StringResources.wplegal_improvement_program_notice_controls_device
                : StringResources.wplegal_improvement_program_notice_controls_app;

            // The acceptance resource must contain "{0}" before "{1}". If either is missing,
            // IndexOf returns -1 and the Substring calls below throw. Example: for "Accept {0} and
            // {1}." index0 is 7 and index1 is 15.
            var index0 = confirmationText.IndexOf("{0}");
            var index1 = confirmationText.IndexOf("{1}");

            var confirmationTextPart1 = confirmationText.Substring(0, index0);
            // Adding 3 skips each placeholder. With the example above, part 1 is Substring(0, 7) =
            // "Accept ", part 2 is Substring(10, 5) = " and ", and part 3 is Substring(18) = ".".
            var confirmationTextPart2 = confirmationText.Substring(index0 + 3, index1 - (index0 + 3));
            var confirmationTextPart3 = confirmationText.Substring(index1 + 3);

            // Both brushes are shared by all three links: the foreground brush for normal text and
            // the subtle brush on mouse-over.
            var foregroundBrush = AppResources.Get<SolidColorBrush>("UI_Application_Foreground_Brush");
            var subtleBrush = AppResources.Get<SolidColorBrush>("UI_Application_Subtle_Brush");

            // TargetName "_blank" makes each link open its address outside the app's own frame.
            var serviceTermsLink = new Hyperlink
                                       {
                                           NavigateUri = new Uri("http://legal.example/privacy/services/terms/service"),
                                           TargetName = "_blank",
                                           Foreground = foregroundBrush,
                                           MouseOverForeground = subtleBrush
                                       };
            var privacyPolicyLink = new Hyperlink
                                        {
                                            NavigateUri = new Uri("http://legal.example/privacy/policy"),
                                            TargetName = "_blank",
                                            Foreground = foregroundBrush,
                                            MouseOverForeground = subtleBrush
                                        };
            var privacySupplementLink = new Hyperlink
                                            {
                                                NavigateUri = new Uri("http://legal.example/privacy/services/map-apps"),
                                                TargetName = "_blank",
                                                Foreground = foregroundBrush,
                                                MouseOverForeground = subtleBrush
                                            };

            serviceTermsLink.Inlines.Add(serviceTermsLinkText);
            privacyPolicyLink.Inlines.Add(privacyPolicyLinkText);
            privacySupplementLink.Inlines.Add(privacySupplementText);

            // clear current texts
            welcomePage.ClearTexts();

            // Notice text
            var bodyParagraph = new Paragraph();
            bodyParagraph.Inlines.Add(StringResources.wplegal_notice_text);
            welcomePage.AddTexts(bodyParagraph);

            // Safety text
            bodyParagraph = new Paragraph();
            bodyParagraph.Inlines.Add(StringResources.wplegal_notice_text_safety);
            welcomePage.AddTexts(bodyParagraph);

            // DRIVE TERMS
            bodyParagraph = new Paragraph();
            // The leading line break sets this paragraph apart from the ones above; the later
            // sections start the same way.
            bodyParagraph.Inlines.Add(new LineBreak());
            bodyParagraph.Inlines.Add(StringResources.wplegal_notice_text_mapsensor_drive);
            welcomePage.AddTexts(bodyParagraph);

            // TERMS AND CONDITIONS
            bodyParagraph = new Paragraph();
            bodyParagraph.Inlines.Add(new LineBreak());
            // Pieces go in the order of the placeholders: text, service-terms link, middle text,
            // privacy link, trailing text. The privacy-supplement link follows on its own line.
            bodyParagraph.Inlines.Add(confirmationTextPart1);
            bodyParagraph.Inlines.Add(serviceTermsLink);
            bodyParagraph.Inlines.Add(confirmationTextPart2);
            bodyParagraph.Inlines.Add(privacyPolicyLink);
            bodyParagraph.Inlines.Add(confirmationTextPart3);
            bodyParagraph.Inlines.Add(new LineBreak());
            bodyParagraph.Inlines.Add(privacySupplementLink);
            welcomePage.AddTexts(bodyParagraph);

            // CEIP
            bodyParagraph = new Paragraph();
            bodyParagraph.Inlines.Add(new LineBreak());
            bodyParagraph.Inlines.Add(StringResources.wplegal_improvement_program_notice);
            welcomePage.AddTexts(bodyParagraph);

            bodyParagraph = new Paragraph();
            bodyParagraph.Inlines.Add(improvementText);
            welcomePage.AddTexts(bodyParagraph);
        }

        private void OnStartButtonClicked(object sender, EventArgs e)
        {
            var settingsService = ApplicationContext.Services.AppSettings;
            // Acceptance is written to app settings and then read back; navigation continues only
            // if the stored value reads as true.
            settingsService.TermsAndConditionsAccepted = true;
            bool termsAndConditionsAccepted = settingsService.TermsAndConditionsAccepted;

            if (!termsAndConditionsAccepted)
            {
                return;
            }

            // Navigates relative to the welcome page's URI, then removes a back-stack entry so
            // that Back from the default page does not return to the welcome page.
            NavigationHelper.NavigateToDefault(welcomePage.Uri);
            NavigationHelper.RemoveBackEntry();
        }
    }
}
