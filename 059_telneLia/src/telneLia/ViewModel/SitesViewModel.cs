using Microsoft.Phone.Data.Linq;
using telneLia.Model;
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Linq.SqlClient;
using System.Linq;

using System.Collections.ObjectModel;
using telneLia.Controller;

namespace telneLia.ViewModel
{
    /// <summary>
    /// Holds the site lists loaded from the sites database. Each setter raises PropertyChanged, so
    /// bindings pick up a replaced collection.
    /// </summary>
    public class SitesViewModel : INotifyPropertyChanged
    {
        private SitesDataContext sitesDB;

        private ObservableCollection<SiteToLaunchBrowser> _allSitesToLaunchBrowser;
        public ObservableCollection<SiteToLaunchBrowser> AllSitesToLaunchBrowser
        {
            get { return _allSitesToLaunchBrowser; }

            set
            {
                _allSitesToLaunchBrowser = value;
                NotifyPropertyChanged("AllSitesToLaunchBrowser");
            }
        }


        private ObservableCollection<SiteThatNeedLaunchButton> _allSitesThatNeedLaunchButton;
        public ObservableCollection<SiteThatNeedLaunchButton> AllSitesThatNeedLaunchButton
        {
            get { return _allSitesThatNeedLaunchButton; }

            set
            {
                _allSitesThatNeedLaunchButton = value;
                NotifyPropertyChanged("AllSitesThatNeedLaunchButton");
            }
        }

        /// <summary>
        /// Only the data context is created here; both collections stay null until
        /// LoadCollectionsFromDatabase runs.
        /// </summary>
        public SitesViewModel(string sitesDBConnectionString)
        {
            // Connect to the database and instantiate sitesDB
            sitesDB = new SitesDataContext(sitesDBConnectionString);
        }

        public void SaveChangesToDB()
        {
            // Pending inserts, updates and deletes tracked by the context are written only here.
            sitesDB.SubmitChanges();
        }

        // INotifyPropertyChanged interface, which informs the UI of changes that may have occured in the data
        public event PropertyChangedEventHandler PropertyChanged;

        // Fire the PropertyChanged event to tell the UI that a collection has been altered
        private void NotifyPropertyChanged(String propertyName)
        {
            // With no subscribers the event is null, so the raise is skipped.
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        public void LoadCollectionsFromDatabase()
        {
            LoadAllSitesToLaunchBrowser();
            LoadAllSitesThatNeedLaunchButton();
        }


        // 1. sitesToLaunchBrowser ViewModel methods

        // Query database and load the AllSitesToLaunchBrowser collections ObservableCollection
        // Called in function LoadCollectionsFromDatabase()
        public void LoadAllSitesToLaunchBrowser()
        {
            // Ordering by SiteId keeps the collection order the same across reloads.
            var sitesInDB = (from site in sitesDB.SitesToLaunchBrowser
                             orderby site.SiteId
                             select site).Cast<SiteToLaunchBrowser>();

            // Convert the query results to an ObservableCollection
            AllSitesToLaunchBrowser = new ObservableCollection<SiteToLaunchBrowser>(sitesInDB);
        }

        // 2. siteThatNeedLaunchButton ViewModel methods

        // Query database and load the AllSitesThatNeedLaunchButton collections ObservableCollection
        // Called in function LoadCollectionsFromDatabase()
        public void LoadAllSitesThatNeedLaunchButton()
        {
            var sitesInDB = from site in sitesDB.SitesThatNeedLaunchButton
                            orderby site.SiteId
                            select site;

            // Convert the query results to an ObservableCollection
            AllSitesThatNeedLaunchButton = new ObservableCollection<SiteThatNeedLaunchButton>(sitesInDB);
        }


        // Query cached database to see if the URL is currently stored in the record of sitesThatNeedLaunchButton
        public ObservableCollection<SiteThatNeedLaunchButton> FindSiteThatNeedButtonByURL(String URLStr)
        {
            // LIKE with a trailing % is a prefix match: URLStr "abc" matches stored "abc" and
            // "abc/def". Any % or _ inside URLStr also acts as a wildcard. An empty URLStr matches
            // every row with a non-null SiteURL.
            var siteInDB = from site in sitesDB.SitesThatNeedLaunchButton
                           where SqlMethods.Like(site.SiteURL, URLStr + "%")
                           select site;
            // The query runs when the collection is built. No match gives an empty collection, not
            // null.
            return new ObservableCollection<SiteThatNeedLaunchButton>(siteInDB);
        }

        // Query cached database to see if the URL is currently stored in the record of sitesToLaunchBrowser
        public ObservableCollection<SiteToLaunchBrowser> FindSiteThatNeedLaunchByURL(String URLStr)
        {
            // Same prefix match as FindSiteThatNeedButtonByURL, but against SitesToLaunchBrowser.
            var siteInDB = from site in sitesDB.SitesToLaunchBrowser
                           where SqlMethods.Like(site.SiteURL, URLStr + "%")
                           select site;
            return new ObservableCollection<SiteToLaunchBrowser>(siteInDB);
        }


    }
}
