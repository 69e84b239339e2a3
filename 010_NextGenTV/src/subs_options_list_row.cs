/*
 * Row data for a subscription-options list: a title and a price, both held as text.
 */
using System.Windows;

using dorledex;


namespace NextGenTV
{
    public class subs_options_list_row : ElranexTableCellData
    {
        //specific to this own cell
        public string subs_options_list_row_text_title { get; set; }
        public string subs_options_list_row_text_price { get; set; }
    }
}
