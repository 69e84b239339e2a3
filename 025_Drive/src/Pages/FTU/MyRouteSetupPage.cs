/*
 * Exposes the first-run setup page to its presenter through IMyRouteSetupPage. The two click
 * events are forwarded to the page's buttons, and two write-only properties set the title and
 * cloud information text.
 */
using System.Windows;
using System.Windows.Controls;
using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces.FTU;

namespace Drive.Pages.FTU
{
    /// <summary>
    ///   Implementation of IMyRouteSetupPage interface. See that interface for API contract documentation.
    /// </summary>
    public partial class MyRouteSetupPage : ApplicationPage, IMyRouteSetupPage
    {
        /// <summary>
        /// Handlers are attached to and detached from the button's Click directly, so they see the
        /// button as sender.
        /// </summary>
        public event RoutedEventHandler SetupFirstCommuteButtonClick
        {
            add { SetupFirstCommuteButton.Click += value; }
            remove { SetupFirstCommuteButton.Click -= value; }
        }

        public event RoutedEventHandler FinishButtonClick
        {
            add { FinishButton.Click += value; }
            remove { FinishButton.Click -= value; }
        }

        public string PageTitle
        {
            set
            {
                pageTitle.Text = value;
            }
        }

        public string CloudInfoText
        {
            set
            {
                CloudInfo.Text = value;
            }
        }

        /// <summary>
        ///   Initializes an instance of the MyRouteSetupPage class.
        /// </summary>
        public MyRouteSetupPage()
        {
            InitializeComponent();
        }
    }
}
