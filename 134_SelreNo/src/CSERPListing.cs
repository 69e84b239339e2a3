/*
 * A search-result row bound to the results list; selecting a row uses its ListingID to open the
 * detail view.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace SelreNo
{
    public class CSERPListing
    {
        public string ListingID { get; set; }
        public string Name { get; set; }
        public string StreetAddress { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public double Distance { get; set; }
        public double Rating { get; set; }
        public CSERPListing()
        {

        }
    }
}
