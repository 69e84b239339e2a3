/*
 * Data for one marketing cell: an image path, badge and button strings, and Visibility values that
 * decide which badges and buttons appear. These are plain auto-properties that raise no change
 * notice, so setting one after binding doesn't by itself refresh the view.
 */
using dorledex;
using dorledex.CustomControls;
using System.Windows;

namespace NextGenTV
{
    public class home_mkt_cell : ElranexTableCellData
    {

        public string home_mkt_cell_thumb { get; set; }

        public string home_mkt_cell_badge { get; set; }
        public string home_mkt_cell_trial_badge { get; set; }

        public string home_mkt_single_btn { get; set; }
        public string home_mkt_btn_info { get; set; }
        public string home_mkt_btn_left { get; set; }

        public Visibility home_mkt_cell_badge_visibility { get; set; }
        public Visibility home_mkt_cell_trial_badge_visibility { get; set; }

        /// <summary>
        /// The single button and the info and left buttons have separate switches, and nothing here
        /// keeps them consistent.
        /// </summary>
        public Visibility home_mkt_single_btn_visibility { get; set; }
        public Visibility home_mkt_btn_info_visibility { get; set; }
        public Visibility home_mkt_btn_left_visibility { get; set; }
   

    }
}
