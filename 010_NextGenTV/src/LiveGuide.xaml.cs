/*
 * Code-behind for the live guide page. It loads its layout and sends the user to the
 * today's-programs page on a click. It also swaps any thumbnail that fails to load for a bundled
 * television image.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Media.Imaging;
using dorledex.CustomControls;

namespace NextGenTV
{
    public partial class LiveGuide : PhoneApplicationPage
    {

        public bool IsIndeterminate { get; set; }
        public string Progress_Indicator_Text { get; set; }


        public LiveGuide()
        {
            InitializeComponent();


        }

        /// <summary>
        /// Navigates through the application's root frame instead of this page's own
        /// NavigationService; the relative URI must match the page's path in the package.
        /// </summary>
        private void OnTodaysProgramsClick(object sender, RoutedEventArgs e)
        {
            (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new System.Uri("/TodaysPrograms.xaml", UriKind.Relative));
        }


        /// <summary>
        /// Runs when a cell thumbnail can't load; the sender is the failing Image, and its source
        /// is replaced in place so the cell still shows a picture.
        /// </summary>
        private void live_guide_cell_thumb_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            (sender as Image).Source = new BitmapImage(new Uri("/skins/television_99x99.png", UriKind.Relative));
        }



    }
}
