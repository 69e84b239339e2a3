/*
 * Search page code-behind: tapping the box clears the watermark while it still shows the default
 * prompt. Enter scrolls the results to the top and runs the shared search view model's
 * KeyPressCommand.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Valraria.Controls;
using Valraria.Resources.Localization;
using Valraria.ViewModel;

namespace Valraria.View.Search
{
    public partial class SearchView : PhoneApplicationPage
    {
        public SearchView()
        {
            InitializeComponent();
        }

        private void searchTextBox_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Only the default resource prompt is cleared; any other watermark text stays.
            if (string.Equals(AppResources.SEARCH_TEXTBLOCK_CONTENT, searchTextBox.WatermarkText))
                searchTextBox.WatermarkText = "";
        }

        private void searchTextBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            //Fire KEY ENTER ONLY.
            if (e.Key == Key.Enter)
            {
                // If the list doesn't exist, the command isn't run either.
                if (VideosLB != null)
                {
                    // Scrolls to the first result before the new search, only when results exist.
                    if (VideosLB.Items.Count > 0)
                        VideosLB.ScrollIntoView(VideosLB.Items[0]);

                    ViewModelLocator.SearchStatic.KeyPressCommand.Execute(null);
                }
            } 
        }
    }
}
