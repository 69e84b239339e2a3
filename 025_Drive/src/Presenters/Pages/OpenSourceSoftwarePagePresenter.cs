using System;
using System.Windows;
using System.Windows.Controls;
using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;

namespace Drive.Presenters.Pages
{
    /// <summary>
    /// Lists the notices of the open-source software in the app: the notices' text from the app's
    /// strings, a text block for each of its paragraphs.
    /// </summary>
    public class OpenSourceSoftwarePagePresenter : ApplicationPagePresenter
    {
        public override void Setup(IPage page)
        {
            var openSourceSoftwarePage = (IOpenSourceSoftwarePage)page;
            foreach (string paragraph in StringResources.wplegal_open_source_software_notices.Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                openSourceSoftwarePage.AddTextBlock(new TextBlock { Text = paragraph.Trim(), TextWrapping = TextWrapping.Wrap });
            }
        }
    }
}
