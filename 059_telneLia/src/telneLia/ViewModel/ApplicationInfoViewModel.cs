using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;

using System.Linq;
using System.IO.IsolatedStorage;
using telneLia.Model;

namespace telneLia.ViewModel
{
    /// <summary>
    /// View model over the application info table. AllAPIItems is a snapshot that each write method
    /// rebuilds from the database in AppInfoId order.
    /// </summary>
    public class ApplicationInfoViewModel : INotifyPropertyChanged
    {
        // LINQ to SQL data context for the application info database.
        ApplicationInfoDataContext apiDB;

        // Constructor
        public ApplicationInfoViewModel(string apiDBConnectionString)
        {
            // Connect to the application info database and specify the connection string.
            apiDB = new ApplicationInfoDataContext(apiDBConnectionString);
        }


        // Save database changes
        public void SaveChangesToDB()
        {
            // Submits every change the context is tracking, including edits made directly to items
            // in AllAPIItems.
            apiDB.SubmitChanges();
        }

        // All application info collection
        private ObservableCollection<ApplicationInfoItem> _allAPIItems;
        public ObservableCollection<ApplicationInfoItem> AllAPIItems
        {
            get
            {
                return _allAPIItems;
            }

            set
            {
                _allAPIItems = value;
                // This always notifies, even for the same instance. Each reload replaces the
                // collection, so bindings must pick up the new instance.
                NotifyPropertyChanged("AllAPIItems");
            }
        }

        // INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        // Used to notify Silverlight that a property has changed.
        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        // Load data from the database.
        public void LoadCollectionsFromDatabase()
        {
            // Specify the query for the application info collection
            LoadAllAPIItems();
        }


        // Specify the query for all API in the DB.
        public void LoadAllAPIItems()
        {
            // Query the database and load all API 
            var APIItemsInDB = from ApplicationInfoItem api in apiDB.AppInfoItems
                               orderby api.AppInfoId
                               select api;
            // Add the articles to the observable collection.
            AllAPIItems = new ObservableCollection<ApplicationInfoItem>(APIItemsInDB);
        }


        // Query for an api based on a ID which is based on its place on the list and in the KeyValuePair  
        public ObservableCollection<ApplicationInfoItem> FindAPIByID(int apiId)
        {
            // The result is empty when no row has that id.
            var APIItemByIDInDB = from ApplicationInfoItem api in apiDB.AppInfoItems
                                  where api.AppInfoId == apiId
                                  select api;

            return new ObservableCollection<ApplicationInfoItem>(APIItemByIDInDB);
        }

        /// <summary>
        /// Add API  Populated with information from shell apps API
        /// </summary>
        /// <param name="newAPI"></param>
        public void AddAPI(ApplicationInfoItem newAPI)
        {
            apiDB.AppInfoItems.InsertOnSubmit(newAPI);

            // Save changes to the database.
            apiDB.SubmitChanges();

            // The reload picks up the inserted row in AppInfoId order.
            LoadAllAPIItems();
        }

        // Delete an item from the database.
        public void DeleteAPI(ApplicationInfoItem apiForDelete)
        {
            // The item is removed from the bound collection first so the UI drops it at once. The
            // reload below rebuilds the list anyway.
            AllAPIItems.Remove(apiForDelete);
            apiDB.AppInfoItems.DeleteOnSubmit(apiForDelete);

            // Save changes to the database.
            apiDB.SubmitChanges();

            LoadAllAPIItems();
        }

        /// <summary>
        /// Delete All API rows from the collection
        /// Used by the shell app clear the collection and populate again 
        /// </summary>
        public void DeleteAllAPI()
        {
            AllAPIItems.Clear();
            var itemsForDelete = from ApplicationInfoItem api in apiDB.AppInfoItems
                                 select api;

            // ToList runs the query once, which fixes the set of rows marked for deletion at this
            // point.
            apiDB.AppInfoItems.DeleteAllOnSubmit(itemsForDelete.ToList());
            apiDB.SubmitChanges();
            LoadAllAPIItems();
        }

        public void UpdateAPII(ApplicationInfoItem apiToUpdate)
        {
            var API = from ApplicationInfoItem api in apiDB.AppInfoItems
                      where api.AppInfoId == apiToUpdate.AppInfoId
                      select api;

            // apiToUpdate must match an existing row's AppInfoId. Otherwise this is null.
            ApplicationInfoItem apiUpdate = API.FirstOrDefault();

            // Only these three fields are copied. Other properties of apiToUpdate are not saved.
            apiUpdate.EulaShown = apiToUpdate.EulaShown;
            apiUpdate.CoachingMarkersShown = apiToUpdate.CoachingMarkersShown;
            apiUpdate.SoftBlockReminder = apiToUpdate.SoftBlockReminder;
            try
            {
                // A failed submit is written to the console and not rethrown. The reload below
                // still runs.
                apiDB.SubmitChanges();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            LoadAllAPIItems();

        }

    }
}
