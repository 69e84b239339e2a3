/*
 * Keeps short most-recent-first histories of input-assist entries and stores them as XML files in
 * isolated storage through IsolatedStorage<T>. The base class moves a re-added entry instead of
 * duplicating it and trims the oldest entries beyond a cap. The search-term and location
 * subclasses differ only in file name, cap and how a first load is seeded.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;

namespace SelreNo.Model
{
    public class HistoryCollectionBase<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Cap enforced by AddNewItem; the location history raises it to 11 after loading.
        /// </summary>
        protected int m_nMaxItemsSaved = 10;
        private static object saveLock = new object();

        /// <summary>
        /// Removes an equal entry (as judged by Equals through IndexOf) before inserting at nIndex,
        /// then drops entries from the end until the cap holds, and returns true when the entry was
        /// already present. Example: with 10 items, adding a new one at index 0 gives 11 and the
        /// last is removed; re-adding the item at index 4 moves it to the front, returns true and
        /// trims nothing.
        /// </summary>
        internal bool AddNewItem(T data, int nIndex = 0)
        {
            int nCol = this.IndexOf(data);
            if (nCol >= 0)
            {
                this.RemoveAt(nCol);
            }

            this.Insert(nIndex, data);

            while (this.Count > m_nMaxItemsSaved)
            {
                this.RemoveAt(this.Count - 1);
            }

            return nCol >= 0;
        }
    }

    public class SearchTermHistoryCollection : HistoryCollectionBase<InputAssistItem>
    {
        private const string searchTermHistoryFileName = "YPSearchTermHistory.xml";
        internal bool AddNewItem(string strCurrentTerm)
        {
            return AddNewItem(new InputAssistItem { Name = strCurrentTerm });
        }
        internal static void BeginLoadFromFile(WaitCallback completed, Action<Exception> handleException)
        {
            IsolatedStorage<SearchTermHistoryCollection> iso = new IsolatedStorage<SearchTermHistoryCollection>();
            iso.BeginLoad(searchTermHistoryFileName, completed, handleException);
        }
        internal void BeginSaveToFile(Action completed, Action<Exception> handleException)
        {
            IsolatedStorage<SearchTermHistoryCollection> iso = new IsolatedStorage<SearchTermHistoryCollection>();
            iso.BeginSave(searchTermHistoryFileName, this, completed, handleException);
        }
        internal static SearchTermHistoryCollection LoadFromFile()
        {
            IsolatedStorage<SearchTermHistoryCollection> iso = new IsolatedStorage<SearchTermHistoryCollection>();
            return iso.LoadFromFile(searchTermHistoryFileName) ?? new SearchTermHistoryCollection();
        }
    }

    public class LocationHistoryCollection : HistoryCollectionBase<InputAssistItem>
    {
        private const string locationHistoryFileName = "YPLocationHistory.xml";
        internal void setMaxItems()        
        {
            m_nMaxItemsSaved = 11;
        }
        internal bool AddNewItem(string strCurrentTerm, int nIndex = 0)
        {
            return AddNewItem(new InputAssistItem { Name = strCurrentTerm }, nIndex);
        }
        internal void BeginLoadFromFile(WaitCallback completed, Action<Exception> handleException)
        {
            IsolatedStorage<LocationHistoryCollection> iso = new IsolatedStorage<LocationHistoryCollection>();
            iso.BeginLoad(locationHistoryFileName, completed, handleException);
        }
        internal void BeginSaveToFile(Action completed, Action<Exception> handleException)
        {
            IsolatedStorage<LocationHistoryCollection> iso = new IsolatedStorage<LocationHistoryCollection>();
            iso.BeginSave(locationHistoryFileName, this, completed, handleException);
        }
        internal static LocationHistoryCollection LoadFromFile()
        {
            IsolatedStorage<LocationHistoryCollection> iso = new IsolatedStorage<LocationHistoryCollection>();

            // If nothing was saved yet, start a new history that holds the "Current Location" entry.
            LocationHistoryCollection locColl = iso.LoadFromFile(locationHistoryFileName);

            // A missing file yields a new history seeded with the Current Location entry at the
            // front; the raised cap is applied to loaded and new histories alike.
            if (locColl == null)
            {
                locColl = new LocationHistoryCollection();
                locColl.AddNewItem("Current Location",0);
            }
            
            locColl.setMaxItems();
            return locColl;
        }
    }
}
