/*
 * Maps one LINQ to SQL row holding integer DbId, Cmd, OperatorType and RetCmdCode, string Info,
 * LocalID and RemoteID, and two DateTime columns, StorageDate and SyncDate. The key is generated
 * by the database. The class holds no logic beyond storage and writes values as given. Each setter
 * raises PropertyChanging before a real change and PropertyChanged after it, which is how a
 * DataContext notices the edits it must submit.
 */
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System;

namespace com.tortatra.sync.Model
{
    /// <summary>
    /// Without a Name, the mapped table is named after the class.
    /// </summary>
    [Table]
    public class SyncLastOperationItem : INotifyPropertyChanged, INotifyPropertyChanging
    {
        // Version column aids update performance.
        [Column(IsVersion = true)]
        private Binary _version;

        // Define ID: private field, public property and database column.
        private int _id;

        /// <summary>
        /// The database generates this IDENTITY key on insert, and LINQ to SQL writes it back into
        /// Id.
        /// </summary>
        [Column(DbType = "INT NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id
        {
            get
            {
                return _id;
            }
            // This setter has no equality check, so it notifies even when the value is unchanged.
            set
            {
                NotifyPropertyChanging("Id");
                _id = value;
                NotifyPropertyChanged("Id");
            }
        }

        private int _dbId;

        [Column]
        public int DbId
        {
            get
            {
                return _dbId;
            }
            set
            {
                if (_dbId != value)
                {
                    NotifyPropertyChanging("DbId");
                    _dbId = value;
                    NotifyPropertyChanged("DbId");
                }
            }
        }

        /// <summary>
        /// Cmd, OperatorType and RetCmdCode are plain ints; the class accepts any value and
        /// attaches no meaning to any of them.
        /// </summary>
        private int _cmd;

        [Column]
        public int Cmd
        {
            get
            {
                return _cmd;
            }
            set
            {
                if (_cmd != value)
                {
                    NotifyPropertyChanging("Cmd");
                    _cmd = value;
                    NotifyPropertyChanged("Cmd");
                }
            }
        }

        private string _info;

        [Column]
        public string Info
        {
            get
            {
                return _info;
            }
            set
            {
                if (_info != value)
                {
                    NotifyPropertyChanging("Info");
                    _info = value;
                    NotifyPropertyChanged("Info");
                }
            }
        }

        /// <summary>
        /// LocalID and RemoteID are strings, so they are compared as text, and "7" and "07" count
        /// as different values.
        /// </summary>
        private string _localID;

        [Column]
        public string LocalID
        {
            get
            {
                return _localID;
            }
            set
            {
                if (_localID != value)
                {
                    NotifyPropertyChanging("LocalID");
                    _localID = value;
                    NotifyPropertyChanged("LocalID");
                }
            }
        }

        private int _operatorType;

        [Column]
        public int OperatorType
        {
            get
            {
                return _operatorType;
            }
            set
            {
                if (_operatorType != value)
                {
                    NotifyPropertyChanging("OperatorType");
                    _operatorType = value;
                    NotifyPropertyChanged("OperatorType");
                }
            }
        }


        private string _remoteID;

        [Column]
        public string RemoteID
        {
            get
            {
                return _remoteID;
            }
            set
            {
                if (_remoteID != value)
                {
                    NotifyPropertyChanging("RemoteID");
                    _remoteID = value;
                    NotifyPropertyChanged("RemoteID");
                }
            }
        }

        private int _retCmdCode;

        [Column]
        public int RetCmdCode
        {
            get
            {
                return _retCmdCode;
            }
            set
            {
                if (_retCmdCode != value)
                {
                    NotifyPropertyChanging("RetCmdCode");
                    _retCmdCode = value;
                    NotifyPropertyChanged("RetCmdCode");
                }
            }
        }

        /// <summary>
        /// A DateTime field reads as DateTime.MinValue until a value is assigned.
        /// </summary>
        private DateTime _storageDate;

        [Column]
        public DateTime StorageDate
        {
            get
            {
                return _storageDate;
            }
            set
            {
                // DateTime != compares ticks only, so assigning the same ticks with a different
                // Kind, local versus UTC, raises no events and leaves the old Kind in place.
                if (_storageDate != value)
                {
                    NotifyPropertyChanging("StorageDate");
                    _storageDate = value;
                    NotifyPropertyChanged("StorageDate");
                }
            }
        }


        /// <summary>
        /// SyncDate is set independently of StorageDate, and nothing here enforces any order
        /// between the two dates.
        /// </summary>
        private DateTime _syncDate;

        [Column]
        public DateTime SyncDate
        {
            get
            {
                return _syncDate;
            }
            set
            {
                if (_syncDate != value)
                {
                    NotifyPropertyChanging("SyncDate");
                    _syncDate = value;
                    NotifyPropertyChanged("SyncDate");
                }
            }
        }

        /// <summary>
        /// Raised after the new value is stored, so handlers see the updated property.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            // The event is null when nothing has subscribed, so the check avoids invoking a null
            // delegate.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Raised before the field changes, so a listener such as a change tracker can capture the
        /// old value first.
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
