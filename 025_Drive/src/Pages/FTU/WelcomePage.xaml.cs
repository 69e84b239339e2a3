using System;
using System.Windows;
using System.Windows.Documents;
using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces.FTU;

namespace Drive.Pages.FTU
{
    /// <summary>
    /// The first page of the first run: the notices and terms, and the start button that accepts
    /// them.
    /// </summary>
    public partial class WelcomePage : ApplicationPage, IWelcomePage
    {
        public event EventHandler StartButtonClick;

        public WelcomePage()
        {
            InitializeComponent();
            StartButton.Content = StringResources.wp_drive_ftu_next;
        }

        public void ClearTexts()
        {
            LegalText.Blocks.Clear();
        }

        public void AddTexts(Paragraph paragraph)
        {
            LegalText.Blocks.Add(paragraph);
        }

        private void OnStartButtonClicked(object sender, RoutedEventArgs e)
        {
            if (StartButtonClick != null)
                StartButtonClick(this, EventArgs.Empty);
        }
    }
}
