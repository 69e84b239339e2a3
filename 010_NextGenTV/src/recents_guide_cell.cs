/*
 * Row data for a recents list: a thumbnail, type, title and subtitle, plus a progress value and a
 * percent label. Each optional part has a Visibility property, so bindings can hide it directly.
 */
using System.Windows;

using dorledex;


namespace NextGenTV
{
    public class recents_guide_cell : ElranexTableCellData
    {
        //specific to this own cell
        public string recents_guide_cell_thumb { get; set; }
        public string recents_guide_cell_type { get; set; }
        public Visibility recents_guide_cell_type_visibility { get; set; }
        public string recents_guide_cell_title { get; set; }        
        public string recents_guide_cell_subtitle { get; set; }
        public Visibility recents_guide_cell_subtitle_visibility { get; set; }
        /// <summary>
        /// Bound as the progress bar value; the percent label is a separate string, so the two are
        /// kept in step by whoever fills the row.
        /// </summary>
        public double recents_guide_cell_progressbar { get; set; }
        public string recents_guide_cell_progress_percent { get; set; }
        public Visibility recents_guide_cell_progress_visibility { get; set; }

    }
}
