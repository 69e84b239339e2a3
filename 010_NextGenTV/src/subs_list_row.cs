/*
 * Row data for a subscriptions list: title and status text, with Visibility properties that hide
 * the subscribed badge and the status line.
 */
using System.Windows;

using dorledex;


namespace NextGenTV
{
    public class subs_list_row : ElranexTableCellData
    {
        //specific to this own cell
        public string subs_list_row_text_title { get; set; }
        public string subs_list_row_text_status { get; set; }
        public Visibility subs_list_row_subscribed_badge_visibility { get; set; }
        public Visibility subs_list_row_text_status_visibility { get; set; }

        
    }
}
