/*
 * Shows a title and body text received through the navigation query string, saves each in the page
 * State dictionary so a later visit without them can restore the saved values, then starts a
 * fade-in. The OK button hands back-navigation to BaseRadioApplication.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;

namespace Mirovia.Radio.Pages
{
    public partial class TextPage : PhoneApplicationPage
    {
        public TextPage()
        {

            InitializeComponent();
            
        }

        public const string TITLE_KEY = "TITLE";
        public const string CONTENT_KEY = "CONTENT";

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // When NavigateHome returns true, the page stops here: no text is filled and the fade
            // never starts.
            if (BaseRadioApplication.NavigateHome())
                return;

            string title = "";
            if(NavigationContext.QueryString.TryGetValue("title", out title))
            {
                TextPageTitle.Text = title;

                State[TITLE_KEY] = title;
            }

            // Runs even after a query-string title was stored, so State is the single source; with
            // no title parameter, a previously saved title is shown.
            title = BaseRadioApplication.TryGetValue<string>(State, TITLE_KEY, null);
            if (title != null)
            {
                TextPageTitle.Text = title;
            }

            string content = "";
            // A query-string value wins over any saved content; State is read only when the
            // parameter is absent.
            if (NavigationContext.QueryString.TryGetValue("content", out content))
            {
                TextPageContents.Text = content;
                State[CONTENT_KEY] = content;

            }
            else
            {
                content = BaseRadioApplication.TryGetValue<string>(State, CONTENT_KEY, null);
                if (content != null)
                {
                    TextPageContents.Text = content;
                }
            }

                FadeIn.Begin();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            BaseRadioApplication.NavigateBack();
        }
    }
}
