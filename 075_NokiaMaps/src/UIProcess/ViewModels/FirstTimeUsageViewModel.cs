/*
 * Backs the first-run legal and privacy screen. It supplies localized captions and notices, builds
 * the terms paragraph with inline links, and exposes the command that records acceptance.
 * InlinePrivacyTermsContent creates hyperlinks bound to WebsiteCommand and passes them, with a
 * template string, to FormatInlineTextLinks. That method cuts the template at each brace
 * placeholder and interleaves styled runs with the links. The accept command saves the acceptance
 * to the shared settings, starts the map's location source, adjusts the current navigation
 * message, and then navigates the root frame to RedirectPath.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Nokia.Maps.i18n;
using Nokia.Maps.Navigation;
using Nokia.Maps.Navigation.Mapper;
using Nokia.Maps.Services;
using Nokia.Maps.UIProcess.Commands;

namespace Nokia.Maps.UIProcess.ViewModels
{
    public class FirstTimeUsageViewModel : ViewModelBase
    {
        /// <summary>
        /// Built lazily by the AcceptPrivacyCommand getter and reused on later reads, unless it is
        /// replaced through the internal setter.
        /// </summary>
        private ICommand acceptPrivacyCommand;
        /// <summary>
        /// Starts as true, so a bound control shows the accepted state until something sets it to
        /// false.
        /// </summary>
        private bool accepted = true;


        public FirstTimeUsageViewModel()
        {
            // Default target after acceptance; callers may overwrite RedirectPath before the
            // command runs.
            this.RedirectPath = new Uri("/Nokia.Maps;component/UIProcess/Main.xaml", UriKind.Relative);
        }

        /// <summary>
        /// Static, so the caption depends only on whether the what's-new page will be shown: "next"
        /// when it will, "start" otherwise.
        /// </summary>
        public static string AcceptButtonCaption
        {
            get
            {
                if (WhatsNewPage.ShowWhatsNew)
                {
                    return LocalizedResourceStrings.wplegal_rebrand_next;
                }
                else
                {
                    return LocalizedResourceStrings.wplegal_welcome_softkey_start;
                }
            }
        }

        public bool Accepted
        {
            get
            {
                return this.accepted;
            }
            set
            {
                // PropertyChanged is raised only on a real change; assigning the same value is
                // silent.
                if (this.accepted != value)
                {
                    this.accepted = value;
                    OnPropertyChanged("Accepted");
                }
            }
        }

        public string LegalNotice
        {
            get { return AppResources.wplegal_notice_text + " " + AppResources.wplegal_notice_text_safety; }
        }

        /// <summary>
        /// Picks which controls sentence follows the common improvement-program notice. The
        /// device-level wording is used only when an analytics service exists and reports
        /// centralized consent; a null service falls back to the app-level wording.
        /// </summary>
        public string NacNotice
        {
            get
            {
                if (Nokia.Maps.Services.Analytics.AnalyticsService.Current != null
                    && Nokia.Maps.Services.Analytics.AnalyticsService.Current.UsingCentralizedConsent)
                {
                    return AppResources.wplegal_improvement_program_notice + " "
                        + AppResources.wplegal_improvement_program_notice_controls_device;
                }
                else
                {
                    return AppResources.wplegal_improvement_program_notice + " "
                         + AppResources.wplegal_improvement_program_notice_controls_app;
                }
            }
        }

        public ICommand AcceptPrivacyCommand
        {
            get
            {
                // Only the first read creates the command, so every binding shares one instance.
                if (this.acceptPrivacyCommand == null)
                {
                    this.acceptPrivacyCommand = new OfflineAssetsInstallerCommand(() =>
                        {
                            // Acceptance, the start of location tracking and the version stamp are
                            // all set before the single Save call, so they are persisted together
                            // before any navigation happens.
                            SettingsService.Current.ApplicationSettings.FTUAccepted = true;
                            MapService.Current.MapControl.LocationSource.Start();
                            SettingsService.Current.ApplicationSettings.LastFTUVersion = 2;
                            SettingsService.Current.Save();
                            
                            if (NavigationMessage.Current == null && NokiaUriMapper.EntryPoint == AppEntrypoint.Main)
                            {
                                //in case FTU initiated from To Here of other destination is later converted to setting FTU
                                //set back to default to refresh pin and route toggle button
                                NavigationMessage.Current = new DefaultMapNavigationMessage(true);
                            }
                            else if (NavigationMessage.Current is FTUNavigationMessage)
                            {
                                //in case FTU directly launch from live station, will need to reset the NavigationMessage
                                NavigationMessage.Current = null;
                            }

                            // The query carries FTU=FTUPage, which tells the redirect target that
                            // it was reached from this screen.
                            var querystring = new Dictionary<string, string>();
                            querystring.Add("FTU", "FTUPage");
                            ((Frame)Application.Current.GetRootFrame()).Navigate(Helper.FormatQueryString(this.RedirectPath, querystring));
                        });
                }
                return this.acceptPrivacyCommand;
            }
            // Lets internal code replace the lazily built command, for example with a different
            // implementation.
            internal set { this.acceptPrivacyCommand = value; }
        }

        public ICommand WebsiteCommand
        {
            get
            {
                // A new command instance is returned on each read; the target address comes from
                // each hyperlink's CommandParameter.
                return new NavigateWebsiteCommand(null);
            }
        }

        public Uri RedirectPath { get; set; }

        /// <summary>
        /// Builds a fresh RichTextBox on every read, so each binding gets its own control rather
        /// than a shared one.
        /// </summary>
        public RichTextBox InlinePrivacyTermsContent
        {
            get
            {
                RichTextBox control = new RichTextBox() { Name = "PrivacyTermsContentText" };

                string raw = LocalizedResourceStrings.wplegal_terms_acceptance;
                var linkNokiaMorePPPolicy = new Hyperlink();
                linkNokiaMorePPPolicy.Inlines.Add(LocalizedResourceStrings.wplegal_privacy_supplement_information);
                linkNokiaMorePPPolicy.Command = WebsiteCommand;
                // The address comes from application resources; the ToString call throws if the
                // key is absent.
                linkNokiaMorePPPolicy.CommandParameter = Application.Current.Resources["FTUURL_NokiaMorePrivacyPolicy"].ToString();

                Paragraph formatText;
                // A signed-in account counts as having accepted the service terms, so only the
                // supplementary privacy link is shown.
                if (TermsAccepted())
                {
                    // The template is replaced by a single placeholder: the result is a run of one
                    // space, the link, and an empty trailing run.
                    raw = " {3}";
                    formatText = FirstTimeUsageViewModel.FormatInlineTextLinks(raw, new Hyperlink[] { linkNokiaMorePPPolicy });
                }
                else
                {
                    var linkNokiaServiceTerms = new Hyperlink();
                    linkNokiaServiceTerms.Inlines.Add(LocalizedResourceStrings.wplegal_nokia_service_terms);
                    linkNokiaServiceTerms.Command = WebsiteCommand;
                    linkNokiaServiceTerms.CommandParameter = Application.Current.Resources["FTUURL_NokiaServiceTerms"].ToString();

                    var linkNokiaPrivacyPolicy = new Hyperlink();
                    linkNokiaPrivacyPolicy.Inlines.Add(LocalizedResourceStrings.wplegal_nokia_privacy_policy);
                    linkNokiaPrivacyPolicy.Command = WebsiteCommand;
                    linkNokiaPrivacyPolicy.CommandParameter = Application.Current.Resources["FTUURL_NokiaPrivacyPolicy"].ToString();

                    // Appending " {3}" gives the localized template one more placeholder for the
                    // third link. The number inside the braces is ignored, because links are
                    // consumed in array order.
                    raw += " {3}";
                    formatText = FirstTimeUsageViewModel.FormatInlineTextLinks(raw, new Hyperlink[] { linkNokiaServiceTerms, linkNokiaPrivacyPolicy, linkNokiaMorePPPolicy });
                }

                control.Blocks.Add(formatText); // Add Paragraph to RichTextBlock

                return control;
            }
        }

        /// <summary>
        /// True only when an account service exists and reports a signed-in user.
        /// </summary>
        private static bool TermsAccepted()
        {
            return AccountService.Current != null && AccountService.Current.IsSignedIn;
        }

        /// <summary>
        /// Splits baseText at brace placeholders and fills them with the links, in order, whatever
        /// number a placeholder holds. For example, "A {0} B {1} C {3}" with three links gives run
        /// "A ", link 0, run " B ", link 1, run " C ", link 2, run "". Leftover placeholders stay
        /// as literal text in the last run; leftover links are dropped.
        /// </summary>
        private static Paragraph FormatInlineTextLinks(String baseText, Hyperlink[] links)
        {
            var blockParagraph = new Paragraph();
            var size = (Double)Application.Current.Resources["PhoneFontSizeNormal"];
            // Add a run and a hyperlink to the paragraph.
            Run formatRun;
            for (int i = 0; i < links.Length && baseText.IndexOf("{", StringComparison.Ordinal) != -1; i++)
            {
                // A null entry is skipped without consuming a placeholder, so the next link fills
                // that slot instead.
                if (links[i] != null)
                {
                    formatRun = GetFormatRun(baseText.Substring(0, baseText.IndexOf("{", StringComparison.Ordinal)), size);
                    blockParagraph.Inlines.Add(formatRun);
                    blockParagraph.Inlines.Add(GetFormatLink(links[i], size));
                    // Drops everything through the first closing brace, so the next pass starts
                    // after the placeholder just filled.
                    baseText = baseText.Substring(baseText.IndexOf("}", StringComparison.Ordinal) + 1);
                }
            }
            // Whatever text remains after the last filled placeholder is always added, even when
            // it is empty.
            formatRun = GetFormatRun(baseText, size);
            blockParagraph.Inlines.Add(formatRun);
            return blockParagraph;
        }

        private static Run GetFormatRun(String text, double size)
        {
            return new Run { FontSize = size, Text = text }; ;
        }

        /// <summary>
        /// Returns null for a null link. Otherwise it restyles the passed link in place, applying
        /// the normal phone font size and the theme accent colour.
        /// </summary>
        private static Hyperlink GetFormatLink(Hyperlink link, double size)
        {
            if (link == null)
            {
                return null;
            }
            link.FontSize = size;
            SolidColorBrush appAccentBrushColor = new SolidColorBrush { Color = (Color)Application.Current.Resources["PhoneAccentColor"] };
            link.Foreground = appAccentBrushColor;
            // Hover uses the same accent colour at half opacity.
            link.MouseOverForeground = new SolidColorBrush { Color = appAccentBrushColor.Color, Opacity = 0.5 };
            return link;
        }
    }
}
