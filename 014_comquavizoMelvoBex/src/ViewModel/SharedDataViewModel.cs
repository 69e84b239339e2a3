using System;
using System.Collections.ObjectModel;
using com.quavizo.MelvoBex.model;
using System.ComponentModel;

namespace com.quavizo.MelvoBex.ViewModel
{
    public class SharedDataViewModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The isostore: prefix places the database file in the app's isolated storage.
        /// </summary>
        public const string DBCONNECTIONSTRING = "Data Source=isostore:/MiviTor.sdf";

        private SharedDataContext _sDContext;
        public SharedDataContext SDContext
        {
            get { return _sDContext; }
            set { _sDContext = value; }
        }
        /// <summary>
        /// The field is nulled, so a second Dispose does nothing. After Dispose, SaveChangesToDB
        /// throws NullReferenceException because no context remains.
        /// </summary>
        public void Dispose()
        {
            if (_sDContext != null)
            {
                _sDContext.Dispose();
                _sDContext = null;
            }
        }

        /// <summary>
        /// Each view model opens its own context on the given connection string and releases it in
        /// Dispose.
        /// </summary>
        public SharedDataViewModel(string a_dBConnectionString)
        {
            _sDContext = new SharedDataContext(a_dBConnectionString);
        }

        // Define an observable collection property that controls can bind to.
        // this is used to represent all the configuration details using in app.
        private ObservableCollection<RetrySettings> _allRetrySettings;
        /// <summary>
        /// Replacing the collection raises PropertyChanged. Adding or removing items is reported by
        /// the collection itself. The value is null until it is first assigned.
        /// </summary>
        public ObservableCollection<RetrySettings> AllRetrySettings
        {
            get
            {
                return _allRetrySettings;
            }
            set
            {
                _allRetrySettings = value;
                NotifyPropertyChanged("AllRetrySettings");
            }
        }


        // Define an observable collection property that controls can bind to.
        // this is used to represent all the configuration details using in app.
        private ObservableCollection<DebugSettings> _allDebugSettings;
        public ObservableCollection<DebugSettings> AllDebugSettings
        {
            get
            {
                return _allDebugSettings;
            }
            set
            {
                // Bound screens rebind to the new collection. They lose nothing held in the
                // context, which tracks the entities on its own.
                _allDebugSettings = value;
                NotifyPropertyChanged("AllDebugSettings");
            }
        }
        // Define an observable collection property that controls can bind to.
        // this is used to represent all the configuration details using in app.
        private ObservableCollection<AdditionalPims> _allAdditionalPims;
        public ObservableCollection<AdditionalPims> AllAdditionalPims
        {
            get
            {
                return _allAdditionalPims;
            }
            set
            {
                _allAdditionalPims = value;
                NotifyPropertyChanged("AllAdditionalPims");
            }
        }


        /*
         * @function - Call to update the changes to Db.
         * @purpose - to reflect any new updated data.
         */
        public void SaveChangesToDB()
        {
            // Save changes to the database.
            _sDContext.SubmitChanges();
        }


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        // Used to notify that a property was changed
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged Members
    }
}
