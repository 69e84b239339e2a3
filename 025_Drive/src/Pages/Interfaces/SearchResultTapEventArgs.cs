/*
 * Event data telling which search result was tapped and how.
 */
using System;

namespace Drive.Pages.Interfaces {
    public class SearchResultTapEventArgs : EventArgs {
        public int TappedResultIndex { get; set; }
        public PlaceListItemTapType TapType { get; set; }
    }
}
