/*
 * Data for one search result row: display strings for thumbnail, title, date and subtitle, the
 * program's details kept as strings, and Visibility properties for the date, badges and play
 * button.
 */
using System;
using System.Windows;

using dorledex;

namespace NextGenTV
{
    public class search_guide_cell : ElranexTableCellData
    {
        //specific to this own cell
        public Int64 result_index { get; set; }
        /// <summary>
        /// Bound as the thumbnail source; when it fails to load, the Search page chooses a fallback
        /// image.
        /// </summary>
        public string search_guide_cell_thumb { get; set; }
        public string search_guide_cell_title { get; set; }
        public string search_guide_cell_date_time { get; set; }
        public string search_guide_cell_subtitle { get; set; }
        /// <summary>
        /// The media type, start time, duration and rating are plain strings, with no parsing or
        /// checks here.
        /// </summary>
        public string media_type { get; set; }
        public string program_start_time { get; set; }
        public string program_duration { get; set; }
        public string description { get; set; }
        public string program_rating { get; set; }
        public string package_groups { get; set; }
        public string program_id { get; set; }
        public string path { get; set; }
        /// <summary>
        /// Besides hiding the date line, this decides which fallback thumbnail the Search page
        /// uses: Visible gives the television image.
        /// </summary>
        public Visibility search_guide_cell_date_time_visibility { get; set; }
        public Visibility search_guide_cell_premium_badge_visibility { get; set; }
        public Visibility search_guide_cell_trial_badge_visibility { get; set; }
        public Visibility search_guide_cell_play_visibility { get; set; }
    }
}
