/*
 * Shows an upgrade offer whose texts come from AppResources. MainPage binds to a ViewModel whose
 * properties read the resources on each get. On every navigation to the page, it also writes the
 * header, body and button texts directly and picks the flow direction from the thread culture, so
 * a language changed on another page shows on return.
 */
using System;
using Microsoft.Phone.Controls;
using DalreZa.L10n.Resx;
using Microsoft.Phone.Tasks;
using System.Windows;
using System.Threading;
using System.Windows.Input;

namespace DalreZa
{
   public class ViewModel
    {
        public ViewModel()
        {

        }

        public string ServiceHeader
        {
            // Each getter reads AppResources when called, so it reflects whatever
            // AppResources.Culture is at that moment.
            get { return AppResources.NwwpTMISServiceUpgradeHeaderText; }
        }

        public string ServiceBody
        {
            get { return AppResources.NwwpTMISServiceUpgradeInstructions1Text; }
        }

        public string btnUpgrade
        {
            get { return AppResources.NwwpTMISUpgradeButtonText; }
        }

        public string btnLater
        {
            get { return AppResources.NwwpTMISUpgradeLaterText; }
        }
    }

    public partial class MainPage : PhoneApplicationPage
    {

        ViewModel vm;

        // Constructor
        public MainPage()
        {
            InitializeComponent();
            vm = new ViewModel();
            DataContext = vm;
        }

        private void btnUpgrade_Click(object sender, RoutedEventArgs e)
        {
            WebBrowserTask webBrowserTask = new WebBrowserTask();
            // Opens a fixed address in the external browser.
            webBrowserTask.Uri = new Uri("http://offers.example/tethering/upsell.do");
            webBrowserTask.Show();
        }


        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            serviceHeader.Text = AppResources.NwwpTMISServiceUpgradeHeaderText;
            serviceBody.Text = AppResources.NwwpTMISServiceUpgradeInstructions1Text;
            BtnUpgade.Content = AppResources.NwwpTMISUpgradeButtonText;
            
            // An exact name match: only "ar-SA" gets right-to-left layout, so other cultures,
            // including "he-IL" and "fa-IR", stay left-to-right.
            if (Thread.CurrentThread.CurrentCulture.Name == "ar-SA")
            {
                base.FlowDirection = FlowDirection.RightToLeft;

            }
            else
            {
                base.FlowDirection = FlowDirection.LeftToRight;
            }
           
            base.OnNavigatedTo(e);
        }
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            
            base.OnNavigatedFrom(e);
        }

        private void serviceBody_DoubleTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
        }

       
       
    }
}
