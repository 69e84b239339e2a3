/*
 * When the page loads, it removes every back-stack entry, so this page becomes the bottom of
 * navigation. Pressing Back here then leaves the app.
 */
using System.Windows;
using Microsoft.Phone.Controls;
using com.elb.mobibaseapp.core;
using dorledex.CustomControls;
using com.quanezo.tdata.iface;

namespace GalraZo_jalnoTra
{
    public partial class HomePage : PhoneApplicationPage
    {
        public bool IsIndeterminate { get; set; }
        public string Progress_Indicator_Text { get; set; }

        public HomePage()
        {
            InitializeComponent();
            Loaded += ClearNavigationStack;
        }

        private void ClearNavigationStack(object sender, RoutedEventArgs e)
        {
            // Repeats until CanGoBack is false, removing one entry per pass.
            while (NavigationService.CanGoBack)
            {
                NavigationService.RemoveBackEntry();
            }
        }
    }
}
