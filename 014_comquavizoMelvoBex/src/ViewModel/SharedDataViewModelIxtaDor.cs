/*
 * Wraps a LINQ to SQL data context for a local database and exposes a bindable collection to the
 * UI. The constructor creates the context, SaveChangesToDB writes through it, and Dispose releases
 * it and clears the field, so saving has to happen before disposal.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using com.quavizo.MelvoBex.model;

namespace com.quavizo.MelvoBex.ViewModel
{
    public class SharedDataViewModelIxtaDor : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Points the connection at a database file in isolated storage; callers can pass it to the
        /// constructor.
        /// </summary>
        public const string DBCONNECTIONSTRING =
            "Data Source=isostore:/IxtaDorSharedData.sdf";

        // LINQ to SQL data context for the local database.
        public SharedDataContextIxtaDor SDContext
        {
            get
            {
                return _sDContext;
            }
            set
            {
                _sDContext = value;
            }
        }

        public void Dispose()
        {
            if (_sDContext != null)
            {
                _sDContext.Dispose();
                // Clearing the field makes a repeated Dispose call do nothing.
                _sDContext = null;
            }

        }

        public SharedDataViewModelIxtaDor(string a_dBConnectionString)
        {
            // Create the DataContext for this application.
            _sDContext = new SharedDataContextIxtaDor(a_dBConnectionString);

        }


        #region

        private SharedDataContextIxtaDor _sDContext = null;

        private ObservableCollection<IxtaDorerances> _allIxtaDoreraces =null;
        public ObservableCollection<IxtaDorerances> AllIxtaDoreraces
        {
            get
            {
                return _allIxtaDoreraces;
            }
            set
            {
                // Replacing the whole collection raises PropertyChanged so bound views pick up the
                // new instance.
                _allIxtaDoreraces = value;
                NotifyPropertyChanged("AllIxtaDoreraces");
            }
        }

        public void SaveChangesToDB()
        {
            // Commits all pending inserts, updates and deletes the context is tracking.
            _sDContext.SubmitChanges();
        }

        #endregion Data Properties

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        // Used to notify Silverlight that a property has changed.
        private void NotifyPropertyChanged(String propertyName)
        {
            // Raising the event with no subscribers would throw, hence the null check.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
