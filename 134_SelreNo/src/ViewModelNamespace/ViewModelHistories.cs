/*
 * Holds the search-term and location histories, loads each from storage the first time it is
 * requested, and adds entries that are then saved through BeginSaveToFile.
 */
using System;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using System.Threading;
using SelreNo.Model;

namespace SelreNo.ViewModelNamespace
{
    public class ViewModelHistories
    {
        public SelreNo.Model.SearchTermHistoryCollection searchTermHistory;
        public SelreNo.Model.LocationHistoryCollection searchLocationHistory;

        public ViewModelHistories()
        {
        }

        /// <summary>
        /// Loads only while the field is null, so repeated calls keep the collection already in
        /// memory.
        /// </summary>
        public void GetSearchTermHistory(WaitCallback signalCompleted)
        {
            if (this.searchTermHistory == null)
            {
                this.searchTermHistory = SearchTermHistoryCollection.LoadFromFile();
            }
        }

        public void GetLocationHistory(WaitCallback signalCompleted)
        {
            if (this.searchLocationHistory == null)
            {
                this.searchLocationHistory = LocationHistoryCollection.LoadFromFile();
            }
        }

        public void SaveSearchTermHistory(string strCurrentSearchTerm)
        {
            // Empty strings are skipped. GetSearchTermHistory must have run first, because the
            // collection is used directly here.
            if (!strCurrentSearchTerm.Equals(""))
            {
                this.searchTermHistory.AddNewItem(strCurrentSearchTerm);
                // Passes null for both arguments of BeginSaveToFile.
                this.searchTermHistory.BeginSaveToFile(null, null);
            }
        }

        public void SaveLocationHistory(string strLocation)
        {
            // Same rule as for search terms: empty text is skipped, and GetLocationHistory must
            // have loaded the collection first.
            if (!strLocation.Equals(""))
            {
                this.searchLocationHistory.AddNewItem(strLocation,1);
                this.searchLocationHistory.BeginSaveToFile(null, null);
            }
        }
    }
}
