/*
 * Maps three tables of a local database through LINQ to SQL. SharedDataContext exposes one
 * Table<T> per entity class, and RetrySettings, DebugSettings and AdditionalPims each describe one
 * row. SharedDataViewModel builds the context from a connection string, and its SaveChangesToDB
 * writes pending edits by calling SubmitChanges on it. Every mapped setter raises PropertyChanging
 * before it stores a new value and PropertyChanged after, so the context's change tracker can
 * record a row's original state before it is modified. Each entity also carries a private version
 * column, which LINQ to SQL checks to detect conflicting updates when changes are submitted.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.ComponentModel;
using Logging;

namespace com.quavizo.MelvoBex.model
{
    /*
     * @Register SharedDataContext as the data context for the shared database.
     */
    public class SharedDataContext : DataContext
    {
        /// <summary>
        /// The base DataContext constructor fills these public Table&lt;T&gt; fields, so they can
        /// be used as soon as the constructor returns. InsertOnSubmit and DeleteOnSubmit on them
        /// only queue work, and nothing reaches the database until SubmitChanges runs.
        /// </summary>
        public Table<RetrySettings> RetrySettings;
        public Table<DebugSettings> DebugSettings;
        public Table<AdditionalPims> AdditionalPims;

        /// <summary>
        /// Passes the connection string straight to DataContext. SharedDataViewModel supplies it
        /// and owns the instance, and the view model's Dispose releases the context and its
        /// connection.
        /// </summary>
        public SharedDataContext(string connectionString)
            : base(connectionString)
        { }

    }
    /*
 * @Define the Configurations model class.
 * @purpose - A instance of this class is used to save each of the configuration of application.
 */
    [Table]
    public class RetrySettings : INotifyPropertyChanged, INotifyPropertyChanging
    {
        /// <summary>
        /// Identity primary key that the database assigns on insert. A new row keeps the default 0
        /// until SubmitChanges, and then LINQ to SQL writes the generated number back into this
        /// mapped member.
        /// </summary>
        [Column(IsDbGenerated = true, IsPrimaryKey = true, DbType = "INT NOT NULL IDENTITY")]
        public int ID
        {
            get
            {
                return _id;
            }
            set
            {
                // Compares through the ID getter, which returns _id. Writing the current value
                // therefore raises no events and does not mark the row as modified.
                if (ID != value)
                {
                    // PropertyChanging has to fire while _id still holds the old value, because
                    // the change tracker takes its copy of the original row at that moment.
                    // Raising it after the assignment would let the original value be lost.
                    NotifyPropertyChanging("ID");
                    _id = value;
                    NotifyPropertyChanged("ID");
                }
            }
        }


        [Column(CanBeNull = true)]
        public long RetryTime1
        {
            get
            {
                return _retryTime1;
            }
            set
            {
                // Like every setter in these classes: if _retryTime1 is already 5, assigning 5
                // raises nothing. Assigning 6 raises PropertyChanging("RetryTime1"), stores 6,
                // then raises PropertyChanged("RetryTime1").
                if (_retryTime1 != value)
                {
                    NotifyPropertyChanging("RetryTime1");
                    _retryTime1 = value;
                    NotifyPropertyChanged("RetryTime1");
                }
            }
        }

        [Column(CanBeNull = true)]
        public long RetryTime2
        {
            get
            {
                return _retryTime2;
            }
            set
            {
                if (_retryTime2 != value)
                {
                    NotifyPropertyChanging("RetryTime2");
                    _retryTime2 = value;
                    NotifyPropertyChanged("RetryTime2");
                }

            }
        }

        [Column(CanBeNull = true)]
        public long RetryTime3
        {
            get
            {
                return _retryTime3;
            }
            set
            {
                if (_retryTime3 != value)
                {
                    NotifyPropertyChanging("RetryTime3");
                    _retryTime3 = value;
                    NotifyPropertyChanged("RetryTime3");
                }

            }
        }
        [Column(CanBeNull = true)]
        public int CurrentCheck
        {
            get
            {
                return _currentCheck;
            }
            set
            {
                // The same guard applies here. Each event passes the property's name as a literal
                // string, so renaming the property means updating the three strings in its setter
                // as well.
                if (_currentCheck != value)
                {
                    NotifyPropertyChanging("CurrentCheck");
                    _currentCheck = value;
                    NotifyPropertyChanged("CurrentCheck");
                }
            }
        }

        [Column(CanBeNull = true)]
        public int MaxErrorCount
        {
            get
            {
                return _maxErrorCount;
            }
            set
            {
                if (_maxErrorCount != value)
                {
                    NotifyPropertyChanging("MaxErrorCount");
                    _maxErrorCount = value;
                    NotifyPropertyChanged("MaxErrorCount");
                }
            }
        }
        /// <summary>
        /// Row-version column mapped on a private field, which LINQ to SQL reads and refreshes
        /// itself. It is included in the WHERE clause of each UPDATE or DELETE. If the stored
        /// version no longer matches, the row changed after it was loaded, and SubmitChanges throws
        /// ChangeConflictException.
        /// </summary>
        [Column(IsVersion = true)]
        private Binary _version;

        /// <summary>
        /// Backing fields for the mapped properties. The Column attributes sit on the properties,
        /// so rows are loaded and saved through the property accessors, and loading a row therefore
        /// runs these setters.
        /// </summary>
        private int _id;
        private long _retryTime1;
        private long _retryTime2;
        private long _retryTime3;
        private int _currentCheck;
        private int _maxErrorCount;

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised after a mapped value changes, so controls bound to an item of the view model's
        /// collections can refresh that item.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        // Used to notify that a property was changed
        private void NotifyPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so this check avoids a
            // NullReferenceException. An entity created with new and not yet attached to a context
            // usually has no handlers and raises nothing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged Members
        #region INotifyPropertyChanging Members

        /// <summary>
        /// The DataContext subscribes to this event when it starts tracking an entity. Without
        /// INotifyPropertyChanging it would keep a full copy of every loaded row in order to find
        /// the changes.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;
        // Used to notify that a property is about to change
        private void NotifyPropertyChanging(string propertyName)
        {

            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }

        }

        #endregion INotifyPropertyChanging Members
    }

    /*
     * @Define the Configurations model class.
     * @purpose - A instance of this class is used to save each of the configuration of application.
     */
    [Table]
    public class DebugSettings : INotifyPropertyChanged, INotifyPropertyChanging
    {
        /// <summary>
        /// Identity key, as in RetrySettings: it stays 0 on a new row until SubmitChanges brings
        /// back the database-assigned value.
        /// </summary>
        [Column(IsDbGenerated = true, IsPrimaryKey = true, DbType = "INT NOT NULL IDENTITY")]
        public int ID
        {
            get
            {
                return _id;
            }
            set
            {
                if (ID != value)
                {
                    NotifyPropertyChanging("ID");
                    _id = value;
                    NotifyPropertyChanged("ID");
                }
            }
        }

        #region IotSection
        /*
       * @column IotUrl is used to store url.
       */

        [Column(CanBeNull = true)]
        public string IotUrl
        {
            get
            {
                return _iotUrl;
            }
            set
            {
                // The string != operator compares contents, so assigning a different string
                // instance with the same characters raises no events. Changing between null and
                // text does raise them, and the column accepts null.
                if (_iotUrl != value)
                {
                    NotifyPropertyChanging("IotUrl");
                    _iotUrl = value;
                    NotifyPropertyChanged("IotUrl");
                }

            }
        }
        #endregion
        #region QASection

        /*
         * @column QaUrl is used to store QA url.
         */
        [Column(CanBeNull = true)]
        public string QaUrl
        {
            get
            {
                return _qaUrl;
            }
            set
            {
                if (_qaUrl != value)
                {
                    NotifyPropertyChanging("QaUrl");
                    _qaUrl = value;
                    NotifyPropertyChanged("QaUrl");
                }
            }
        }
        #endregion
        #region PreProdSection
        /*
         * @column PreProdUrl is used to store PreProduction url.
         */
        [Column(CanBeNull = true)]
        public string PreProdUrl
        {
            get
            {
                return _preprodUrl;
            }
            set
            {
                if (_preprodUrl != value)
                {
                    NotifyPropertyChanging("PreProdUrl");
                    _preprodUrl = value;
                    NotifyPropertyChanged("PreProdUrl");
                }

            }
        }
        #endregion
        #region ProdSection
        /*
          * @column ProdUrl is used to store Production url.
          */
        [Column(CanBeNull = true)]
        public string ProdUrl
        {
            get
            {
                return _prodUrl;
            }
            set
            {
                if (_prodUrl != value)
                {
                    NotifyPropertyChanging("ProdUrl");
                    _prodUrl = value;
                    NotifyPropertyChanged("ProdUrl");
                }
            }
        }
        #endregion

        #region TempSection

        /*
         * @column TempUrl is the Temporary URl that was being used.
         */

        [Column(CanBeNull = true)]
        public string TempUrl
        {
            get
            {
                return _tempUrl;
            }
            set
            {
                // Same pattern as the other URL columns: the setter does no validation, so any
                // text, including an empty string, is stored as given.
                if (_tempUrl != value)
                {
                    NotifyPropertyChanging("TempUrl");
                    _tempUrl = value;
                    NotifyPropertyChanged("TempUrl");
                }
            }
        }
        #endregion

        #region IotWifiSection
        /*
     * @column IotUrlWifi is used to store Wifi url.
     */

        [Column(CanBeNull = true)]
        public string IotUrlWifi
        {
            get
            {
                return _iotUrlWifi;
            }
            set
            {
                if (_iotUrlWifi != value)
                {
                    NotifyPropertyChanging("IotUrlWifi");
                    _iotUrlWifi = value;
                    NotifyPropertyChanged("IotUrlWifi");
                }

            }
        }
        #endregion
        #region QAWifiSection

        /*
         * @column QaUrlWifi is used to store QA Wifi url.
         */
        [Column(CanBeNull = true)]
        public string QaUrlWifi
        {
            get
            {
                return _qaUrlWifi;
            }
            set
            {
                if (_qaUrlWifi != value)
                {
                    NotifyPropertyChanging("QaUrlWifi");
                    _qaUrlWifi = value;
                    NotifyPropertyChanged("QaUrlWifi");
                }
            }
        }
        #endregion
        #region PreProdWifiSection
        /*
         * @column PreProdUrlWifi is used to store PreProduction url.
         */
        [Column(CanBeNull = true)]
        public string PreProdUrlWifi
        {
            get
            {
                return _preprodUrlWifi;
            }
            set
            {
                if (_preprodUrlWifi != value)
                {
                    NotifyPropertyChanging("PreProdUrlWifi");
                    _preprodUrlWifi = value;
                    NotifyPropertyChanged("PreProdUrlWifi");
                }
            }
        }
        #endregion
        #region ProdWifiSection
        /*
          * @column ProdUrlWifi is used to store Production Wifi url.
          */
        [Column(CanBeNull = true)]
        public string ProdUrlWifi
        {
            get
            {
                return _prodUrlWifi;
            }
            set
            {
                if (_prodUrlWifi != value)
                {
                    NotifyPropertyChanging("ProdUrlWifi");
                    _prodUrlWifi = value;
                    NotifyPropertyChanged("ProdUrlWifi");
                }
            }
        }
        #endregion

        #region TempSection

        /*
         * @column TempUrlWifi is the Temporary URl that has been being used.
         */

        [Column(CanBeNull = true)]
        public string TempUrlWifi
        {
            get
            {
                return _tempUrlWifi;
            }
            set
            {
                // The Wifi variants are separate columns with their own backing fields, so
                // changing TempUrl leaves TempUrlWifi untouched, and the reverse also holds.
                if (_tempUrlWifi != value)
                {
                    NotifyPropertyChanging("TempUrlWifi");
                    _tempUrlWifi = value;
                    NotifyPropertyChanged("TempUrlWifi");
                }
            }
        }
        #endregion
        #region Config Settings
        [Column(CanBeNull = true)]
        public string CurrSyncConfiguration
        {
            get
            {
                return _currSyncConfiguration;
            }
            set
            {
                // CurrSyncConfiguration is an ordinary nullable string column, stored and compared
                // like the URL columns.
                if (_currSyncConfiguration != value)
                {
                    NotifyPropertyChanging("CurrSyncConfiguration");
                    _currSyncConfiguration = value;
                    NotifyPropertyChanged("CurrSyncConfiguration");
                }
            }
        }
        #endregion

        #region Soap UrlS
        [Column(CanBeNull = true)]
        public string QASoapUrl
        {
            get
            {
                return _QASoapUrl;
            }
            set
            {
                // The five SOAP URL columns are independent nullable strings with the same
                // compare-then-notify setter, and the class does not check their format.
                if (_QASoapUrl != value)
                {
                    NotifyPropertyChanging("QASoapUrl");
                    _QASoapUrl = value;
                    NotifyPropertyChanged("QASoapUrl");
                }
            }
        }

        [Column(CanBeNull = true)]
        public string ProdSoapUrl
        {
            get
            {
                return _ProdSoapUrl;
            }
            set
            {
                if (_ProdSoapUrl != value)
                {
                    NotifyPropertyChanging("ProdSoapUrl");
                    _ProdSoapUrl = value;
                    NotifyPropertyChanged("ProdSoapUrl");
                }
            }
        }

        [Column(CanBeNull = true)]
        public string PreProdSoapUrl
        {
            get
            {
                return _PreProdSoapUrl;
            }
            set
            {
                if (_PreProdSoapUrl != value)
                {
                    NotifyPropertyChanging("PreProdSoapUrl");
                    _PreProdSoapUrl = value;
                    NotifyPropertyChanged("PreProdSoapUrl");
                }
            }
        }

        [Column(CanBeNull = true)]
        public string IOTSoapUrl
        {
            get
            {
                return _IOTSoapUrl;
            }
            set
            {
                if (_IOTSoapUrl != value)
                {
                    NotifyPropertyChanging("IOTSoapUrl");
                    _IOTSoapUrl = value;
                    NotifyPropertyChanged("IOTSoapUrl");
                }
            }
        }

        [Column(CanBeNull = true)]
        public string ManualSoapUrl
        {
            get
            {
                return _ManualSoapUrl;
            }
            set
            {
                if (_ManualSoapUrl != value)
                {
                    NotifyPropertyChanging("ManualSoapUrl");
                    _ManualSoapUrl = value;
                    NotifyPropertyChanged("ManualSoapUrl");
                }
            }
        }
        #endregion


        /// <summary>
        /// Version column, as in RetrySettings. If this row was changed after it was loaded,
        /// SubmitChanges fails with ChangeConflictException instead of overwriting it.
        /// </summary>
        [Column(IsVersion = true)]
        private Binary _version;

        /// <summary>
        /// Backing fields. The field names differ in case style from one another, but only the
        /// property names appear in the event arguments and the mapping.
        /// </summary>
        private int _id;
        private string _iotUrl;
        private string _qaUrl;
        private string _preprodUrl;
        private string _prodUrl;
        private string _tempUrl;

        private string _iotUrlWifi;
        private string _qaUrlWifi;
        private string _preprodUrlWifi;
        private string _prodUrlWifi;
        private string _tempUrlWifi;

        private string _currSyncConfiguration;

        private string _QASoapUrl;
        private string _ProdSoapUrl;
        private string _PreProdSoapUrl;
        private string _IOTSoapUrl;
        private string _ManualSoapUrl;

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised after a value changes, and only when the new value differs from the stored one.
        /// </summary>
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
        #region INotifyPropertyChanging Members

        /// <summary>
        /// The context's change tracker relies on this event firing before each assignment.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;
        // Used to notify that a property is about to change
        private void NotifyPropertyChanging(string propertyName)
        {

            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }

        }

        #endregion INotifyPropertyChanging Members
    }

    /*
     * @Define the Configurations model class.
     * @purpose - A instance of this class is used to save each of the configuration of application.
     */
    [Table]
    public class AdditionalPims : INotifyPropertyChanged, INotifyPropertyChanging
    {
        /// <summary>
        /// Identity primary key of this table, assigned by the database on insert. Unlike the other
        /// two classes, the property named ID below is not the key.
        /// </summary>
        [Column(IsDbGenerated = true, IsPrimaryKey = true, DbType = "INT NOT NULL IDENTITY")]
        public int ColumnId
        {
            get
            {
                return _columnId;
            }
            set
            {
                if (_columnId != value)
                {
                    NotifyPropertyChanging("ColumnId");
                    _columnId = value;
                    NotifyPropertyChanged("ColumnId");
                }
            }
        }

        /// <summary>
        /// ID is an ordinary string column that the mapping declares non-null. The setter itself
        /// still accepts null and raises the usual events.
        /// </summary>
        [Column(CanBeNull = false)]
        public string ID
        {
            get
            {
                return _id;
            }
            set
            {
                // String comparison by contents: re-assigning an equal ID string leaves the row
                // unmodified.
                if (_id != value)
                {
                    NotifyPropertyChanging("ID");
                    _id = value;
                    NotifyPropertyChanged("ID");
                }
            }
        }

        /// <summary>
        /// UID, ContactType and ProductType are nullable string columns with the same setter
        /// pattern.
        /// </summary>
        [Column(CanBeNull = true)]
        public string UID
        {
            get
            {
                return _uid;
            }
            set
            {
                if (_uid != value)
                {
                    NotifyPropertyChanging("UID");
                    _uid = value;
                    NotifyPropertyChanged("UID");
                }
            }
        }

        [Column(CanBeNull = true)]
        public string ContactType
        {
            get
            {
                return _contactType;
            }
            set
            {
                if (_contactType != value)
                {
                    NotifyPropertyChanging("ContactType");
                    _contactType = value;
                    NotifyPropertyChanged("ContactType");
                }
            }
        }

        [Column(CanBeNull = true)]
        public string ProductType
        {
            get
            {
                return _productType;
            }
            set
            {
                if (_productType != value)
                {
                    NotifyPropertyChanging("ProductType");
                    _productType = value;
                    NotifyPropertyChanged("ProductType");
                }
            }
        }

        /// <summary>
        /// Version column used for conflict detection at SubmitChanges, as in the other entity
        /// classes.
        /// </summary>
        [Column(IsVersion = true)]
        private Binary _version;
        private int _columnId;
        private string _id;
        private string _uid;
        private string _contactType;
        private string _productType;

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised after a mapped value changes.
        /// </summary>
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
        #region INotifyPropertyChanging Members

        /// <summary>
        /// Lets the DataContext capture original values before each change.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;
        // Used to notify that a property is about to change
        private void NotifyPropertyChanging(string propertyName)
        {

            // Raised before the assignment, so subscribers still see the old value on the object.
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }

        }

        #endregion INotifyPropertyChanging Members
    }
}
