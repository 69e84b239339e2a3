/*
 * Maps one row of a LINQ to SQL table that holds two integers, DbId and SyncMode, under a key the
 * database generates. Each setter raises PropertyChanging before it writes its field and
 * PropertyChanged after. A DataContext or a bound view uses these events to learn that the row has
 * changed and must be saved or redrawn.
 */
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System;

namespace com.tortatra.sync.Model
{
    /// <summary>
    /// The attribute gives no Name, so the table is named after the class, and renaming the class
    /// changes which table is read.
    /// </summary>
    [Table]
    public class CurrentSyncInfItem : INotifyPropertyChanged, INotifyPropertyChanging
    {
        // Version column aids update performance.
        [Column(IsVersion = true)]
        private Binary _version;

        // Define ID: private field, public property and database column.
        private int _id;

        /// <summary>
        /// IDENTITY together with IsDbGenerated means the database picks this key on insert, and
        /// the generated value is read back into Id.
        /// </summary>
        [Column(DbType = "INT NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id
        {
            get
            {
                return _id;
            }
            // Unlike the other setters, this one raises both events even when the new value equals
            // the old one.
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

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            // A null event means no listener is attached, so this check avoids invoking a null
            // delegate.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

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
