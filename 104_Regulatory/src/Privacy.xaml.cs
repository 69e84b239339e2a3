using System;
using System.Collections.Generic;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Regulatory.Resources;
using Microsoft.Phone.Info;
using System.Windows;

namespace Regulatory
{
    public partial class privacy : PhoneApplicationPage
    {
        /// <summary>
        /// Matches a brace-delimited token with at least one non-brace character inside, such as
        /// "{3}"; matched text is looked up verbatim as a key in Items.
        /// </summary>
        string pattern = "[{][^}]+[}]";
        private List<string> Paragraphs;
        private Dictionary<string, RichTextItem> Items;
        public privacy()
        {
            // The first entry is localized text whose placeholders are resolved against Items. The
            // other entries each hold one placeholder, so each of those links gets its own
            // paragraph.
            Paragraphs = new List<string>()
            {
                AppResources.NwwpAdditionalInfoWeCareDialogText,
                "{2}",
                "{3}",
                "{4}",
                "{5}"
            };
            // Keys must equal the full matched token, braces included. Items without a UriString
            // would render as plain text, and "/nip.xaml" becomes a relative in-app link.
            Items = new Dictionary<string, RichTextItem>()
            {
                {"{0}", new RichTextItem() { LinkName="NokiaTermsOfUse", Text = AppResources.NwwpAdditionalInfoServiceTermsLinkTextblockText.Trim(), UriString = "http://www.vendor.example/mmo-serviceterms" }},
                {"{1}", new RichTextItem() { LinkName="PrivacyPolicy", Text = AppResources.NwwpAdditionalInfoPrivacyPolicyLinkTextblockText.Trim(), UriString = "http://www.vendor.example/mmo-privacypolicy"}},
                {"{2}", new RichTextItem() { LinkName="PrivacyDetails", Text = AppResources.NwwpAdditionalInfoPrivacyDetailsText.Trim(), UriString = "http://mobile.vendor.example/privacy/details" }},
                {"{3}", new RichTextItem() { LinkName="NokiaImprovementProgram", Text = AppResources.NwwpAdditionalInfoNokiaImprovementProgramText.Trim(), UriString = "/nip.xaml" }},
                {"{4}", new RichTextItem() { LinkName="WindowsPhoneSWLicenseTerms", Text = AppResources.NwwpAdditionalInfoWindowsSWLicenceText.Trim(), UriString = "http://link.vendor.example/wpslt" }},
                {"{5}", new RichTextItem() { LinkName="CopyrightNotices", Text = AppResources.NwwpAdditionalInfoCopyrightNoticesText.Trim(), UriString = "http://asset.ent.vendor.example/asset/asw/legalnotices.txt" }}
            };
            InitializeComponent();
            object physicalSizeObject;
            // Only on a 1080x1920 screen is the font shrunk to 80%. If the property is absent, the
            // size stays unchanged.
            if (DeviceExtendedProperties.TryGetValue("PhysicalScreenResolution", out physicalSizeObject) && (Size)physicalSizeObject == new Size(1080, 1920))
            {
                PrivacyInfo.FontSize *= 0.8;
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            App.CurrentScreen = "PoliciesAndAgreemenetsPage";

            // Defaults to "legalnotices.txt" unless the query string supplies another file name.
            string legalNotices = "legalnotices.txt";
            if (NavigationContext.QueryString.ContainsKey("legalnotices"))
                legalNotices = NavigationContext.QueryString["legalnotices"];

            // Replaced on every navigation, so the link target follows the current query string
            // rather than the constructor's default.
            Items["{5}"] = new RichTextItem() { LinkName="CopyrightNotices", Text = AppResources.NwwpAdditionalInfoCopyrightNoticesText.Trim(), UriString = string.Format("http://asset.ent.vendor.example/asset/asw/{0}", legalNotices) };
            // Each item gets a fresh Hyperlink and Uri. BuildParagraph initializes linked items
            // again, so the links placed on the page are the ones created there.
            foreach (var item in Items.Values)
            {
                item.Initialize();
            }

            // Clearing first keeps repeated navigations to this page from appending duplicate
            // paragraphs.
            PrivacyInfo.Blocks.Clear();
            foreach (var Paragraph in Paragraphs)
            {
                PrivacyInfo.Blocks.Add(RichTextItem.BuildParagraph(Paragraph, pattern, Items));
            }

            App.AnalyticsUserLog("PageOpened");
        }
    }
}
