/*
 * Code-behind for the open source software page. Callers append prepared TextBlocks to the content
 * container, which shows them in call order.
 */
using System.Windows.Controls;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;

namespace Drive.Pages
{
    public partial class OpenSourceSoftwarePage : ApplicationPage, IOpenSourceSoftwarePage
    {
        #region Constructor

        public OpenSourceSoftwarePage()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        public void AddTextBlock(TextBlock textBlock)
        {
            ContentContainer.Items.Add(textBlock);
        }

        #endregion
    }
}
