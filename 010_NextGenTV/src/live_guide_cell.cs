/*
 * Per-row data for the live guide list. It holds title, subtitle, time, description and image
 * strings, plus Visibility flags that hide the badges, play icon, subtitle, time and description
 * row by row. The setters raise no change notice.
 */
using dorledex;
using System.Windows;
using dorledex.CustomControls;

namespace NextGenTV
{
    public class live_guide_cell : ElranexTableCellData
    {

        public string live_guide_cell_subtitle { get; set; }

        public string live_guide_cell_title { get; set; }
        public string live_guide_cell_thumb { get; set; }

        public string live_guide_cell_premium_badge { get; set; }
        public string live_guide_cell_trial_badge { get; set; }
        public string live_guide_cell_play { get; set; }
        public string live_guide_cell_time { get; set; }
        public string live_guide_cell_description { get; set; }

        /// <summary>
        /// Visibility has only Visible and Collapsed here, so each flag either shows its element or
        /// removes it and the space it takes.
        /// </summary>
        public Visibility live_guide_cell_premium_badge_visibility { get; set; }
        public Visibility live_guide_cell_trial_badge_visibility { get; set; }

        public Visibility live_guide_cell_play_visibility { get; set; }
        public Visibility live_guide_cell_subtitle_visibility { get; set; }

        public Visibility live_guide_cell_time_visibility { get; set; }
        public Visibility live_guide_cell_description_visibility { get; set; }

    }
}
