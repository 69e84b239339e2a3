/*
 * Search page code-behind: it focuses the search box once the page has loaded, moves focus off the
 * box when Enter is released, and puts a fallback image into any result thumbnail that fails to
 * load.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;


namespace NextGenTV
{
    public partial class Search : PhoneApplicationPage
    {
        public bool IsIndeterminate { get; set; }
        public string Progress_Indicator_Text { get; set; }

        public Search()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(Search_Loaded);
        }

        void Search_Loaded(object sender, RoutedEventArgs e)
        {
            search_text.Focus();
        }


        private void SearchBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Moving focus to the page takes it from the text box, which closes the on-screen
                // keyboard.
                this.Focus();
            }
        }

        /// <summary>
        /// Shows the television image for results with a visible date and time, and the
        /// genre-folder image for the rest; the sender must be an Image bound to a
        /// search_guide_cell.
        /// </summary>
        private void search_guide_cell_thumb_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            if (((sender as Image).DataContext as search_guide_cell).search_guide_cell_date_time_visibility == Visibility.Visible)
            {
                (sender as Image).Source = new BitmapImage(new Uri("/skins/television_99x99.png", UriKind.Relative));
            }
            else
            {
                (sender as Image).Source = new BitmapImage(new Uri("/skins/folder_genre_99x99.png", UriKind.Relative));
            }
        }
    }
}
