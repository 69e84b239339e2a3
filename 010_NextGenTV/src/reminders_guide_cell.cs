/*
 * Row data for a reminders list: a channel id and a time held as 64-bit numbers, plus thumbnail,
 * title, time and channel-name strings for display.
 */
using System;
using System.Windows;

using dorledex;


namespace NextGenTV
{
    public class reminders_guide_cell : ElranexTableCellData
    {
        //specific to this own cell
        public Int64 channel_id { get; set; }
        public Int64 time { get; set; }
        public string reminders_guide_cell_thumb { get; set; }
        public string reminders_guide_cell_title { get; set; }
        public string reminders_guide_cell_subtitle_time { get; set; }
        public string reminders_guide_cell_subtitle_channel_name { get; set; }
    }
}
