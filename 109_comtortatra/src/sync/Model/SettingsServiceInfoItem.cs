/*
 * Maps a LINQ to SQL row with three free-form string columns, AppStatus, AppStatusWifi and Data1,
 * under an integer key the database generates. The class puts no format on the strings, so any
 * text or null is stored as given. Only a change in value raises the PropertyChanging and
 * PropertyChanged notifications that let a DataContext or a bound view follow edits.
 */
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System;

namespace com.tortatra.sync.Model
{
    /// <summary>
    /// The table name defaults to the class name because the attribute sets none.
    /// </summary>
    [Table]
    public class SettingsServiceInfoItem : INotifyPropertyChanged, INotifyPropertyChanging
    {
        // Version column aids update performance.
        [Column(IsVersion = true)]
        private Binary _version;

        // Define ID: private field, public property and database column.
        private int _id;

        /// <summary>
        /// The key is an IDENTITY column filled by the database on insert and copied back into Id
        /// by LINQ to SQL.
        /// </summary>
        [Column(DbType = "INT NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id
        {
            get
            {
                return _id;
            }
            // This setter raises both events on every assignment, even when the value is the same.
            set
            {
                NotifyPropertyChanging("Id");
                _id = value;
                NotifyPropertyChanged("Id");
            }
        }

        private string _appStatus;

        [Column]
        public string AppStatus
        {
            get
            {
                return _appStatus;
            }
            set
            {
                // String != is an ordinal, case-sensitive comparison, so changing "ON" to "on"
                // counts as a change and raises both events.
                if (_appStatus != value)
                {
                    NotifyPropertyChanging("AppStatus");
                    _appStatus = value;
                    NotifyPropertyChanged("AppStatus");
                }
            }
        }

        private string _appStatusWifi;

        [Column]
        public string AppStatusWifi
        {
            get
            {
                return _appStatusWifi;
            }
            set
            {
                if (_appStatusWifi != value)
                {
                    NotifyPropertyChanging("AppStatusWifi");
                    _appStatusWifi = value;
                    NotifyPropertyChanged("AppStatusWifi");
                }
            }
        }

        private string _data1;

        [Column]
        public string Data1
        {
            get
            {
                return _data1;
            }
            set
            {
                if (_data1 != value)
                {
                    NotifyPropertyChanging("Data1");
                    _data1 = value;
                    NotifyPropertyChanged("Data1");
                }
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            // A null PropertyChanged means no listener is attached, and this check skips the call.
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
