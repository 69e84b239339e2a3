/*
 * Featured page with an empty code-behind, plus the data class for its list rows.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using dorledex;

namespace NextGenTV
{
    public partial class FeaturedScreen : PhoneApplicationPage
    {
        public FeaturedScreen()
        {
            InitializeComponent();
        }
    }
    /// <summary>
    /// One featured row: thumbnail, title, network, type and description strings, and Visibility
    /// values for play, premium and trial. None raise change notification, so set them before the
    /// cell reaches a list.
    /// </summary>
    public class featured_list_cell : ElranexTableCellData
    {        
        public string featured_list_cell_thumb { get; set; }
        public string featured_list_cell_title { get; set; }
        public string featured_list_cell_network { get; set; }
        public string featured_list_cell_type { get; set; }
        public string featured_list_cell_description { get; set; }
        public Visibility featured_list_cell_play_visibility { get; set; }
        public Visibility featured_list_cell_premium_visibility { get; set; }
        public Visibility featured_list_cell_trial_visibility { get; set; }
        public featured_list_cell() { }
    }
}
