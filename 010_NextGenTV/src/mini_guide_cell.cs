/*
 * Row data for the mini guide, holding channel, title, time, description and image strings and
 * Visibility switches for the badges, time and selection mark. The properties are plain
 * auto-properties, so the code that fills a cell decides every value.
 */
using dorledex;
using dorledex.CustomControls;
using System.Windows;

namespace NextGenTV
{
    public class mini_guide_cell : ElranexTableCellData
    {

        public string mini_guide_cell_subtitle { get; set; }

        public string mini_guide_cell_title { get; set; }
        public string mini_guide_cell_thumb { get; set; }

        public string mini_guide_cell_premium_badge { get; set; }
        public string mini_guide_cell_trial_badge { get; set; }
        public string mini_guide_cell_time { get; set; }
        public string mini_guide_cell_channel_title { get; set; }
        public string mini_guide_cell_description { get; set; }

        public Visibility mini_guide_cell_premium_badge_visibility { get; set; }
        public Visibility mini_guide_cell_trial_badge_visibility { get; set; }

        /// <summary>
        /// The single-line and multi-line text block flags are set independently; the code filling
        /// the cell must collapse one of them, because nothing here enforces it.
        /// </summary>
        public Visibility mini_guide_cell_text_block_single_visibility { get; set; }
        public Visibility mini_guide_cell_text_block_multi_visibility { get; set; }

        public Visibility mini_guide_cell_time_visibility { get; set; }
        /// <summary>
        /// Marks the highlighted row; more than one cell can have it Visible unless the caller
        /// clears the others.
        /// </summary>
        public Visibility mini_guide_cell_selected_visibility { get; set; }

    }
}
