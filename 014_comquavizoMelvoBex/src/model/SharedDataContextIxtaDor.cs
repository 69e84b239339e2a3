/*
 * Maps one more table, IxtaDorerances, through its own LINQ to SQL context,
 * SharedDataContextIxtaDor, which exposes a single Table<IxtaDorerances>. Each row holds two
 * launch flags, last-launch and last-sync dates, and two integer repeat settings. Setters follow
 * the same pattern as the other entity classes: PropertyChanging, then the assignment, then
 * PropertyChanged, and only when the value differs. A private version column guards against
 * conflicting updates.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.ComponentModel;
using Logging;

namespace com.quavizo.MelvoBex.model
{
    /// <summary>
    /// This is a separate context for the IxtaDorerances table. Changes made through
    /// SharedDataContext are not tracked here, and the reverse also holds, so each context needs
    /// its own SubmitChanges.
    /// </summary>
    public class SharedDataContextIxtaDor : DataContext
    {
        /// <summary>
        /// The base DataContext constructor fills this field. Rows are read and queued here, and
        /// they are written only by this context's own SubmitChanges.
        /// </summary>
        public Table<IxtaDorerances> IxtaDorerances;

        /// <summary>
        /// Hands the connection string to DataContext unchanged. Callers create and dispose this
        /// context separately from SharedDataContext.
        /// </summary>
        public SharedDataContextIxtaDor(string connectionString)
            : base(connectionString)
        { }

    }

    /*
     * @Define the Configurations model class.
     * @purpose - A instance of this class is used to save each of the configuration of application.
     */
    [Table]
    public class IxtaDorerances : INotifyPropertyChanged, INotifyPropertyChanging
    {
        /// <summary>
        /// Identity key assigned by the database on insert. It stays 0 on a new row until
        /// SubmitChanges.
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


        [Column(CanBeNull = true)]
        public bool IsApplicationLaunched
        {
            get
            {
                return _isApplicationLaunched;
            }
            set
            {
                if (_isApplicationLaunched != value)
                {
                    NotifyPropertyChanging("IsApplicationLaunched");
                    _isApplicationLaunched = value;
                    NotifyPropertyChanged("IsApplicationLaunched");
                }
            }
        }

        /// <summary>
        /// DateTime is a value type, so an unset column holds DateTime.MinValue. The != operator
        /// compares ticks and ignores Kind, so two values with the same ticks but different Kind
        /// raise no events.
        /// </summary>
        [Column(CanBeNull = true)]
        public DateTime ApplicationLastLaunchDate
        {
            get
            {
                return _applicationLastLaunchDate;
            }
            set
            {
                if (_applicationLastLaunchDate != value)
                {
                    NotifyPropertyChanging("ApplicationLastLaunchDate");
                    _applicationLastLaunchDate = value;
                    NotifyPropertyChanged("ApplicationLastLaunchDate");
                }
            }
        }

        /// <summary>
        /// The same comparison applies here: a value that differs by even one tick counts as a
        /// change and marks the row modified.
        /// </summary>
        [Column(CanBeNull = true)]
        public DateTime LastSyncDate
        {
            get
            {
                return _lastSyncDate;
            }
            set
            {
                if (_lastSyncDate != value)
                {
                    NotifyPropertyChanging("LastSyncDate");
                    _lastSyncDate = value;
                    NotifyPropertyChanged("LastSyncDate");
                }
            }
        }

        /// <summary>
        /// Plain integer column with no range check in the setter. Zero or negative values are
        /// stored as given.
        /// </summary>
        [Column(CanBeNull = true)]
        public int NoSyncRepeatDays
        {
            get
            {
                return _noSyncRepeatDays;
            }
            set
            {
                if (_noSyncRepeatDays != value)
                {
                    NotifyPropertyChanging("NoSyncRepeatDays");
                    _noSyncRepeatDays = value;
                    NotifyPropertyChanged("NoSyncRepeatDays");
                }
            }
        }

        [Column(CanBeNull = true)]
        public int NoSyncRepeatHoursOffset
        {
            get
            {
                return _noSyncRepeatHoursOffset;
            }
            set
            {
                if (_noSyncRepeatHoursOffset != value)
                {
                    NotifyPropertyChanging("NoSyncRepeatHoursOffset");
                    _noSyncRepeatHoursOffset = value;
                    NotifyPropertyChanged("NoSyncRepeatHoursOffset");
                }
            }
        }

        /// <summary>
        /// Boolean column: assigning the current value raises nothing, and flipping it raises both
        /// events once.
        /// </summary>
        [Column(CanBeNull = true)]
        public bool LaunchSyncOnStart
        {
            get
            {
                return _launchSyncOnstart;
            }
            set
            {
                if (_launchSyncOnstart != value)
                {
                    NotifyPropertyChanging("LaunchSyncOnStart");
                    _launchSyncOnstart = value;
                    NotifyPropertyChanged("LaunchSyncOnStart");
                }
            }
        }

        /// <summary>
        /// Version column checked at SubmitChanges. A concurrent change to this row makes the
        /// submit fail with ChangeConflictException.
        /// </summary>
        [Column(IsVersion = true)]
        private Binary _version;
        private int _columnId;
        private bool _isApplicationLaunched;
        private DateTime _applicationLastLaunchDate;
        private DateTime _lastSyncDate;
        private int _noSyncRepeatDays;
        private int _noSyncRepeatHoursOffset;
        private bool _launchSyncOnstart;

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
        #region INotifyPropertyChanging Members

        /// <summary>
        /// Subscribed by the DataContext while it tracks the entity, so it can record original
        /// values before each change.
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
}
