/*
 * Shows a program description page whose body is built from one localized resource paragraph.
 * RichTextItem.BuildParagraph turns each paragraph into a RichTextBox block, using the brace
 * pattern and the Items dictionary of link items. On every navigation to the page the items are
 * reset with Initialize and the blocks are rebuilt, and then a PageOpened analytics entry is
 * logged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Documents;
using Microsoft.Phone.Controls;
using System.Windows.Resources;
using System.Windows.Controls;
using Microsoft.Phone.Info;

namespace Regulatory
{
    public partial class NokiaImprovementProgramPage : PhoneApplicationPage
    {
        /// <summary>
        /// Matches a brace-delimited token such as {0}: an opening brace, one or more characters
        /// other than '}', then a closing brace.
        /// </summary>
        private String pattern;
        private List<string> Paragraphs;

        /// <summary>
        /// Keys are the tokens exactly as they appear in the text, so the key "{0}" pairs with a
        /// {0} in the resource paragraph.
        /// </summary>
        Dictionary<string, RichTextItem> Items;

        // Constructor
        public NokiaImprovementProgramPage()
        {
            InitializeComponent();

            //ADAPT
            pattern = "[{][^}]+[}]";
            Items = new Dictionary<string, RichTextItem>()
            {
                {
                    "{0}", new RichTextItem()
                    {
                        LinkName = "MoreInfoOnline",
                        Text = Regulatory.Resources.AppResources.NwwpFUEBetterTogetherFindOutMoreInfoLinkText.Trim(),
                        UriString = "http://www.vendor.example/mmo-privacypolicy"
                    }
                }
            };

            Paragraphs = new List<string>() 
            { 
                Regulatory.Resources.AppResources.NwwpFUEBetterTogetherText
            };

            object resolution;

            //ADAPT
            if ((DeviceExtendedProperties.TryGetValue("PhysicalScreenResolution", out resolution))
                && ((System.Windows.Size)resolution).Equals(new System.Windows.Size(1080, 1920)))
            {
                // Same 1080 by 1920 check as the main page; only the rich text font is scaled, by
                // 0.8.
                RichTextContent.FontSize = RichTextContent.FontSize * 0.8;
            }
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            App.CurrentScreen = "NokiaImprovementProgramPage";

            //ADAPT
            // Reset the items to their original state/
            foreach (RichTextItem item in Items.Values)
            {
                // The same item objects are reused across visits, so each one is reinitialized
                // before the paragraphs are rebuilt.
                item.Initialize();
            }

            // Clearing first keeps repeated visits from adding duplicate paragraphs.
            RichTextContent.Blocks.Clear();

            foreach (string paragraph in Paragraphs)
            {
                RichTextContent.Blocks.Add(RichTextItem.BuildParagraph(paragraph, pattern, Items));
            }

            // Logged through App only after the content has been rebuilt.
            App.AnalyticsUserLog("PageOpened");
        }
    }
}
