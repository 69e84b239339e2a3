/*
 * Row data for a my media list entry, with display strings, a numeric progress value and
 * Visibility switches for the type, subtitle and progress rows.
 */
using dorledex;
using System.Windows;

namespace NextGenTV
{
    public class mymedia_guide_cell : ElranexTableCellData
    {
        public string mymedia_guide_cell_thumb { get; set; }
        public string mymedia_guide_cell_type { get; set; }
        public string mymedia_guide_cell_title { get; set; }
        public string mymedia_guide_cell_subtitle { get; set; }
        /// <summary>
        /// The double and the percent string are set independently, so callers must update both to
        /// keep the bar and its label in step.
        /// </summary>
        public double mymedia_guide_cell_progressbar { get; set; }
        public string mymedia_guide_cell_progress_percent { get; set; }

        public Visibility mymedia_guide_cell_type_visibility { get; set; }
        public Visibility mymedia_guide_cell_subtitle_visibility { get; set; }
        public Visibility mymedia_guide_cell_progress_visibility { get; set; }
    }
}
