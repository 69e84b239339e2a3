/*
 * Error page that offers no way back: both the back key and the Done button terminate the
 * application. The constructor points the link at the MaxRegErrorURI text resource, and the
 * learn-more tap opens LearnMore with FromMaxErrors as its initiated value.
 */
using IXNOTIAAppResources;
using com.tortatra.app;
using Microsoft.Phone.Controls;
using Phonebackup;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.ComponentModel;

namespace TALLERIA.Sources.Pages
{
    public partial class MaxErrors : PhoneApplicationPage
    {
        public const string INITIATED_MAXERRORS = "FromMaxErrors";
            
        public MaxErrors()
        {
            InitializeComponent();
            SetMaxErrorUri();
        }

        /// <summary>
        /// Quits the application on pressing back key. Prevents navigation back to previous page.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            Application.Current.Terminate();
            
        }

        private void SetMaxErrorUri()
        {
            // UriKind.Absolute makes the Uri constructor throw if the resource text is not an
            // absolute URI, and because this runs from the constructor, creating the page would
            // then fail.
            MaxErrorsURL.NavigateUri = new Uri(TextResources.MaxRegErrorURI, UriKind.Absolute);
            
        }

        private void MaxRecErrorButtonDone_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Terminate();
        }

        private void MaxRegErrorLeanMore_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Queued on the dispatcher so navigation happens after the tap handler returns.
            Dispatcher.BeginInvoke(() => { NavigationService.Navigate(new Uri("/Sources/Pages/LearnMore.xaml" + "?initiated=" + INITIATED_MAXERRORS, UriKind.Relative)); });
        }
    }
}
