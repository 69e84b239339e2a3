/*
 * One program row of the guide: its time, title and description as display strings, with no
 * formatting or checks.
 */
using dorledex;

namespace NextGenTV
{
    public class live_program_guide_cell : ElranexTableCellData
    {
        public string live_program_guide_cell_pgm_time { get; set; }
        public string live_program_guide_cell_title { get; set; }
        public string live_program_guide_cell_desc { get; set; }
    }
}
