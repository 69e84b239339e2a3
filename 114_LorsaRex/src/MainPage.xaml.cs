/*
 * Serves as a menu page whose button handlers navigate to other pages in the CyreLia component.
 * The field gCurrentAction, either "data" or "rtn", decides where the edit and view buttons lead.
 * OnNavigatedTo resets that mode from the query string each time the page is shown. The Rtn
 * buttons set the mode to "rtn" and then call the shared edit or view handler.
 */
using System;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Windows;

namespace LorsaRex
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Only "data" and "rtn" lead anywhere in BtnEdit_Click and BtnView_Click; any other value
        /// makes both do nothing.
        /// </summary>
        string gCurrentAction = "data";

        // Constructor
        public MainPage()
        {
            InitializeComponent();
        }

        private void BtnEdit_Click(object sender, RoutedEventArgs e)
        {            
            String route = "";

            // The two checks are separate ifs, but the mode holds a single value, so at most one
            // navigation runs.
            if (gCurrentAction.Equals("data"))
            {
                route = "/CyreLia;component/Views/UserAuthenticationPage.xaml?action=EditPage";
                NavigationService.Navigate(new Uri(route, UriKind.RelativeOrAbsolute));
            }

            if (gCurrentAction.Equals("rtn"))
            {
                route = "/CyreLia;component/Views/UserAuthenticationPage.xaml?action=rtn";
                NavigationService.Navigate(new Uri(route, UriKind.RelativeOrAbsolute));
            }
        }

        private void BtnView_Click(object sender, RoutedEventArgs e)
        {            
            String route = "/CyreLia;component/Views/ReadPage.xaml?group=data&editable=false";

            if (gCurrentAction.Equals("data"))
            {
                route = "/CyreLia;component/Views/ReadPage.xaml?group=data&editable=false";
                NavigationService.Navigate(new Uri(route, UriKind.RelativeOrAbsolute));
            }

            if (gCurrentAction.Equals("rtn"))
            {
                route = App.RTN_VIEW_URI;
                NavigationService.Navigate(new Uri(route, UriKind.RelativeOrAbsolute));
            }
                 
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            string action = "";

            gCurrentAction = "data";
            // The mode becomes "rtn" only when the query has exactly action=rtn, and BtnEdit is
            // then relabelled "Reset". A missing or different action leaves the mode at "data".
            if ((NavigationContext.QueryString.TryGetValue("action", out action) && action != null) && action.Equals("rtn"))
            {
                gCurrentAction = "rtn";
                BtnEdit.Content = "Reset";
            }

            // Dropping the latest back-stack entry means the back key from this page skips the
            // page that navigated here.
            if (NavigationService.CanGoBack)
            {
                NavigationService.RemoveBackEntry();
            }     
        }

        private void BtnMeid_Click(object sender, RoutedEventArgs e)
        {            
            String route = App.MEID_URI;            
            NavigationService.Navigate(new Uri(route, UriKind.RelativeOrAbsolute));            
        }

        private void BtnRtnView_Click(object sender, RoutedEventArgs e)
        {
            // The mode stays "rtn" until OnNavigatedTo runs again, so BtnView_Click takes its
            // App.RTN_VIEW_URI branch.
            gCurrentAction = "rtn";
            this.BtnView_Click(sender, e);
        }

        private void BtnUpdate_Click(object sender, RoutedEventArgs e)
        {
            String route = "/CyreLia;component/Views/UpdatePage.xaml";
            NavigationService.Navigate(new Uri(route, UriKind.RelativeOrAbsolute));
        }

        private void BtnDiag_Click(object sender, RoutedEventArgs e)
        {
            String route = "/CyreLia;component/Views/DiagPage.xaml";
            NavigationService.Navigate(new Uri(route, UriKind.RelativeOrAbsolute));
        }

        private void BtnSCRTN_Click(object sender, RoutedEventArgs e)
        {
            String route = "/CyreLia;component/Views/ScrtnPage.xaml";
            NavigationService.Navigate(new Uri(route, UriKind.RelativeOrAbsolute));
        }

        private void BtnRtnEdit_Click(object sender, RoutedEventArgs e)
        {
            // Setting "rtn" first makes BtnEdit_Click pick the UserAuthenticationPage route with
            // action=rtn.
            gCurrentAction = "rtn";
            this.BtnEdit_Click(sender, e);
        }
        

    }
}
