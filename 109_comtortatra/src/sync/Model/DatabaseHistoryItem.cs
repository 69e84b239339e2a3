/*
 * Maps one history row in a LINQ to SQL table under a key the database generates. The row holds a
 * long SyncId, a database name and integer id, the SyncMode and Status codes, an int named First,
 * and twelve integer counters. The counters count items added, updated and deleted on the client
 * and on the server, and each has a matching Total. The class only stores these values and derives
 * no field from another, so the code that fills a row must set each counter and its Total itself.
 * Setters report real changes through PropertyChanging and PropertyChanged so a DataContext can
 * track edits.
 */
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System;

namespace com.tortatra.sync.Model
{
    /// <summary>
    /// With no Name given, the table takes the class name, so renaming the class points the mapping
    /// at a different table.
    /// </summary>
    [Table]
    public class DatabaseHistoryItem : INotifyPropertyChanged, INotifyPropertyChanging
    {
        // Version column aids update performance.
        [Column(IsVersion = true)]
        private Binary _version;

        // Define ID: private field, public property and database column.
        private int _id;

        /// <summary>
        /// The database assigns this IDENTITY key on insert, and IsDbGenerated makes LINQ to SQL
        /// copy the generated value back into Id.
        /// </summary>
        [Column(DbType = "INT NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id
        {
            get
            {
                return _id;
            }
            // This setter has no equality check, so assigning the same Id still raises both
            // events.
            set
            {
                NotifyPropertyChanging("Id");
                _id = value;
                NotifyPropertyChanged("Id");
            }
        }

        /// <summary>
        /// This is the only column held as a long, so it can carry values beyond the int range that
        /// limits every other numeric column here.
        /// </summary>
        private long _syncId;

        [Column]
        public long SyncId
        {
            get
            {
                return _syncId;
            }
            set
            {
                if (_syncId != value)
                {
                    NotifyPropertyChanging("SyncId");
                    _syncId = value;
                    NotifyPropertyChanged("SyncId");
                }
            }
        }

        private string _database;

        [Column]
        public string Database
        {
            get
            {
                return _database;
            }
            set
            {
                // String != compares contents rather than references, so assigning an equal string
                // built elsewhere raises no events, and null replacing null also counts as
                // unchanged.
                if (_database != value)
                {
                    NotifyPropertyChanging("Database");
                    _database = value;
                    NotifyPropertyChanged("Database");
                }
            }
        }


        /// <summary>
        /// DatabaseId and Database are set independently, and nothing here keeps the name in step
        /// with the id.
        /// </summary>
        private int _databaseId;

        [Column]
        public int DatabaseId
        {
            get
            {
                return _databaseId;
            }
            set
            {
                if (_databaseId != value)
                {
                    NotifyPropertyChanging("DatabaseId");
                    _databaseId = value;
                    NotifyPropertyChanged("DatabaseId");
                }
            }
        }

        private int _syncMode;

        [Column]
        public int SyncMode
        {
            get
            {
                return _syncMode;
            }
            set
            {
                if (_syncMode != value)
                {
                    NotifyPropertyChanging("SyncMode");
                    _syncMode = value;
                    NotifyPropertyChanged("SyncMode");
                }
            }
        }

        private int _status;

        [Column]
        public int Status
        {
            get
            {
                return _status;
            }
            set
            {
                if (_status != value)
                {
                    NotifyPropertyChanging("Status");
                    _status = value;
                    NotifyPropertyChanged("Status");
                }
            }
        }


        /// <summary>
        /// First is held as an int, not a bool, and the setter accepts any int; it only checks
        /// whether the value differs.
        /// </summary>
        private int _first;

        [Column]
        public int First
        {
            get
            {
                return _first;
            }
            set
            {
                if (_first != value)
                {
                    NotifyPropertyChanging("First");
                    _first = value;
                    NotifyPropertyChanged("First");
                }
            }
        }

        /// <summary>
        /// Worked case: with ClientAdded at 0, assigning 3 raises PropertyChanging("ClientAdded")
        /// while the field still reads 0. The field then becomes 3, and PropertyChanged follows.
        /// Assigning 3 again raises nothing, so listeners see no change.
        /// </summary>
        private int _clientAdded;

        [Column]
        public int ClientAdded
        {
            get
            {
                return _clientAdded;
            }
            set
            {
                if (_clientAdded != value)
                {
                    NotifyPropertyChanging("ClientAdded");
                    _clientAdded = value;
                    NotifyPropertyChanged("ClientAdded");
                }
            }
        }

        private int _clientUpdated;

        [Column]
        public int ClientUpdated
        {
            get
            {
                return _clientUpdated;
            }
            set
            {
                if (_clientUpdated != value)
                {
                    NotifyPropertyChanging("ClientUpdated");
                    _clientUpdated = value;
                    NotifyPropertyChanged("ClientUpdated");
                }
            }
        }


        private int _clientDeleted;

        [Column]
        public int ClientDeleted
        {
            get
            {
                return _clientDeleted;
            }
            set
            {
                if (_clientDeleted != value)
                {
                    NotifyPropertyChanging("ClientDeleted");
                    _clientDeleted = value;
                    NotifyPropertyChanged("ClientDeleted");
                }
            }
        }
        

        /// <summary>
        /// Each event carries the property name as a literal string. Renaming a property without
        /// changing its two strings leaves listeners reacting to a name that no longer exists.
        /// </summary>
        private int _serverAdded;

        [Column]
        public int ServerAdded
        {
            get
            {
                return _serverAdded;
            }
            set
            {
                if (_serverAdded != value)
                {
                    NotifyPropertyChanging("ServerAdded");
                    _serverAdded = value;
                    NotifyPropertyChanged("ServerAdded");
                }
            }
        }

        private int _serverUpdated;

        [Column]
        public int ServerUpdated
        {
            get
            {
                return _serverUpdated;
            }
            set
            {
                if (_serverUpdated != value)
                {
                    NotifyPropertyChanging("ServerUpdated");
                    _serverUpdated = value;
                    NotifyPropertyChanged("ServerUpdated");
                }
            }
        }


        private int _serverDeleted;

        [Column]
        public int ServerDeleted
        {
            get
            {
                return _serverDeleted;
            }
            set
            {
                if (_serverDeleted != value)
                {
                    NotifyPropertyChanging("ServerDeleted");
                    _serverDeleted = value;
                    NotifyPropertyChanged("ServerDeleted");
                }
            }
        }

        /// <summary>
        /// The Total columns are separate stored fields, not sums computed from ClientAdded and the
        /// rest. A row with ClientAdded 3 keeps whatever ClientAddedTotal the caller assigned, even
        /// 0.
        /// </summary>
        private int _clientAddedTotal;

        [Column]
        public int ClientAddedTotal
        {
            get
            {
                return _clientAddedTotal;
            }
            set
            {
                if (_clientAddedTotal != value)
                {
                    NotifyPropertyChanging("ClientAddedTotal");
                    _clientAddedTotal = value;
                    NotifyPropertyChanged("ClientAddedTotal");
                }
            }
        }

        private int _clientUpdatedTotal;

        [Column]
        public int ClientUpdatedTotal
        {
            get
            {
                return _clientUpdatedTotal;
            }
            set
            {
                if (_clientUpdatedTotal != value)
                {
                    NotifyPropertyChanging("ClientUpdatedTotal");
                    _clientUpdatedTotal = value;
                    NotifyPropertyChanged("ClientUpdatedTotal");
                }
            }
        }


        private int _clientDeletedTotal;

        [Column]
        public int ClientDeletedTotal
        {
            get
            {
                return _clientDeletedTotal;
            }
            set
            {
                if (_clientDeletedTotal != value)
                {
                    NotifyPropertyChanging("ClientDeletedTotal");
                    _clientDeletedTotal = value;
                    NotifyPropertyChanged("ClientDeletedTotal");
                }
            }
        }

        private int _serverAddedTotal;

        [Column]
        public int ServerAddedTotal
        {
            get
            {
                return _serverAddedTotal;
            }
            set
            {
                if (_serverAddedTotal != value)
                {
                    NotifyPropertyChanging("ServerAddedTotal");
                    _serverAddedTotal = value;
                    NotifyPropertyChanged("ServerAddedTotal");
                }
            }
        }

        private int _serverUpdatedTotal;

        [Column]
        public int ServerUpdatedTotal
        {
            get
            {
                return _serverUpdatedTotal;
            }
            set
            {
                if (_serverUpdatedTotal != value)
                {
                    NotifyPropertyChanging("ServerUpdatedTotal");
                    _serverUpdatedTotal = value;
                    NotifyPropertyChanged("ServerUpdatedTotal");
                }
            }
        }


        private int _serverDeletedTotal;

        [Column]
        public int ServerDeletedTotal
        {
            get
            {
                return _serverDeletedTotal;
            }
            set
            {
                if (_serverDeletedTotal != value)
                {
                    NotifyPropertyChanging("ServerDeletedTotal");
                    _serverDeletedTotal = value;
                    NotifyPropertyChanged("ServerDeletedTotal");
                }
            }
        }

        /// <summary>
        /// Raised after the field has been written, so handlers read the new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            // Without subscribers the event is null, and this check avoids invoking it.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Raised before the field is written, so a handler such as a change tracker can still read
        /// the old value.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;
        private void NotifyPropertyChanging(string propertyName)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
        }
    }
}
