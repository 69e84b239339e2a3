/*
 * A LINQ to SQL entity for one row in a table of sites, made up of a database-generated integer
 * key and a URL string. Each setter raises PropertyChanging before it writes the field and
 * PropertyChanged after, and only when the value actually changes. A row-version column is also
 * mapped, which LINQ to SQL can use when it checks updates for conflicts.
 */
using System;

using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.ComponentModel;


namespace telneLia.Model
{
    [Table]
    public class SiteThatNeedLaunchButton : INotifyPropertyChanged, INotifyPropertyChanging
    {

        // Define ID: private field, public property and database column.
        private int _siteId;

        /// <summary>
        /// The database assigns the identity value on insert, and AutoSync.OnInsert copies it back
        /// into SiteId once changes are submitted, so a new object reads 0 until then.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL Identity", CanBeNull = false, AutoSync = AutoSync.OnInsert)]
        public int SiteId
        {
            get
            {
                return _siteId;
            }
            set
            {
                if (_siteId != value)
                {
                    // PropertyChanging has to fire while the old value is still in place, so a
                    // change tracker listening to it can record that value before it is
                    // overwritten.
                    NotifyPropertyChanging("SiteId");
                    _siteId = value;
                    NotifyPropertyChanged("SiteId");
                }
            }
        }

        // Define URL of Site: private field, public property and database column.
        private string _siteURL;

        [Column]
        public string SiteURL
        {
            get
            {
                return _siteURL;
            }
            set
            {
                if (_siteURL != value)
                {
                    NotifyPropertyChanging("SiteURL");
                    _siteURL = value;
                    NotifyPropertyChanged("SiteURL");
                }
            }
        }


        // Version column aids update performance.
        [Column(IsVersion = true)]
        private Binary _version;

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            // The handler is copied to a local so that an unsubscribe after the null check cannot
            // leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        private void NotifyPropertyChanging(String propertyName)
        {
            PropertyChangingEventHandler handler = PropertyChanging;
            if (null != handler)
            {
                handler(this, new PropertyChangingEventArgs(propertyName));
            }
        }
    }
}
