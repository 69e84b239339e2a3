using Microsoft.Phone.Controls;
using ScreenSizeSupport;
using System;
using System.Windows;
using System.Windows.Controls;
using VoiceActivationUI.Resources;
using VoiceActivationRuntime;
using Windows.Phone.Speech.VoiceCommands;
using System.Text.RegularExpressions;
using System.Windows.Documents;


namespace VoiceActivationUI
{
    public partial class LearnMorePage : PhoneApplicationPage
    {
        public LearnMorePage()
        {
            InitializeComponent();

            // Scale according to resolution
            double scaleFactor = DisplayInformationEx.Default.AbsoluteScaleFactorBeforeNormalizing;
            // Zoom only enlarges, so screens at scale 1 or below keep their natural size. The null
            // check covers a page whose ZoomBox was not created.
            if ((scaleFactor > 1) && (this.ZoomFactor != null))
            {
                this.ZoomFactor.ZoomFactor = scaleFactor;
            }


            // Parse and split the localized string for a hyperlink within it
            string beforeLinkText = string.Empty;
            string afterLinkText = string.Empty;

            // Clearing first ensures the paragraph holds only the three inlines added below.
            this.DescriptionParagraph.Inlines.Clear();
            // Passing the literal "{4}" as argument 4 keeps that placeholder in the formatted text
            // as a marker for where the link goes, while {0} and {3} collapse to nothing.
            string localizedString = string.Format(AppResources.NLCortanaVoiceActivationInfoText, /*{0}*/string.Empty, /*{1}*/AppResources.NLCortanaVoiceActivationVar1Text, /*{2}*/AppResources.NLCortanaVoiceActivationVar2Text,  /*{3}*/string.Empty,  /*{4}*/"{4}");
            // The brace is escaped, so the pattern matches the literal "{4}". If the marker is
            // missing, the whole text becomes beforeLinkText and the link is appended at the end.
            // Any text after a second marker is dropped.
            string[] substring = System.Text.RegularExpressions.Regex.Split(localizedString, @"\{4}");
            if (substring.Length > 0)
            {
                beforeLinkText = substring[0];
            }
            if (substring.Length > 1)
            {
                afterLinkText = substring[1];
            }

            Run beforeLink = new Run();
            beforeLink.Text = beforeLinkText;

            Run afterLink = new Run();
            afterLink.Text = afterLinkText;

            // Create a new hyperlink for the Cortana Settings App shortcut
            string localizedLinkString = string.Format(AppResources.NLCortanaVoiceActivationCortanaSettingsLinkText, string.Empty, AppResources.NLCortanaVoiceActivationVar1Text);
            // convert regular spaces to non-breakspaves to hold parts of the hyperlink together.
            localizedLinkString = localizedLinkString.Replace(' ', '\u00A0');  
            Hyperlink hyperlinkText = new Hyperlink();
            hyperlinkText.Inlines.Add(localizedLinkString);

            // Add event to listen for click of hyperlink
            hyperlinkText.Click += CortanaSettingsClicked;
            // Add all pieces to the paragraph to create the entire localized string with the embedded hyperlink
            this.DescriptionParagraph.Inlines.Add(beforeLink);
            // The order before, link, after rebuilds the sentence with the link at the marker's
            // position.
            this.DescriptionParagraph.Inlines.Add(hyperlinkText);
            this.DescriptionParagraph.Inlines.Add(afterLink);
        }

        // User has clicked on the Cortana Settings Hyperlink. Launch the settings application
        private void CortanaSettingsClicked(object sender, RoutedEventArgs e)
        {
            VoiceActivationRuntime.ModelController.Instance.LaunchCortanaSetting();
        }
    }
}
