/*
 * A bindable schedule row. Each setter stores its value and raises PropertyChanged with the
 * property's name. ScheduleViewModel fills every field from a schedule check, and for the OTHERS
 * category it appends the day string to ScheduleTime. GetScheduleCategoryIndex turns the category
 * into the integer key used to group rows, so the category decides which group label a row falls
 * under.
 */
using System;
using System.ComponentModel;
using static CyvoTro.Constants;

namespace DALVERO
{
    public class ScheduleItemModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private long id;

        public long Id
        {
            get { return id; }
            set { id = value; 
                  NotifyPropertyChanged("Id");
            }
        }
        private String _scheduleTime;
        public String ScheduleTime
        {
            get
            {
                return this._scheduleTime;
            }
            set
            {
                this._scheduleTime = value;
                NotifyPropertyChanged("ScheduleTime");
            }
        }

        private String _placeName;

        public String PlaceName
        {
            get
            {
                return this._placeName;
            }
            set
            {
                this._placeName = value;
                NotifyPropertyChanged("PlaceName");
            }
        }
        private long _assetId;
        public long AssetID
        {
            get
            {
                return this._assetId;
            }
            set
            {
                this._assetId = value;
                NotifyPropertyChanged("AssetID");
            }
        }

        // Used to notify Silverlight that a property has changed.
        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Written by ScheduleViewModel.AddSchedule from the check's daysToFire.
        /// </summary>
        TScheduleCategory _scheduleCategory;

        public TScheduleCategory ScheduleCategory
        {
            get { return _scheduleCategory; }
            set { 
                _scheduleCategory = value;
                NotifyPropertyChanged("ScheduleCategory");
            }
        }

        /// <summary>
        /// Set only for the OTHERS category in ScheduleViewModel.AddSchedule, so on other rows it
        /// stays null.
        /// </summary>
        string _scheduleDays;

        public string ScheduleDays
        {
            get { return _scheduleDays; }
            set { 
                _scheduleDays = value;
                NotifyPropertyChanged("ScheduleDays");
            }
        }

        /// <summary>
        /// Returns the enum's underlying integer. ScheduleViewModel passes this method as the key
        /// selector next to its list of four labels.
        /// </summary>
        public int GetScheduleCategoryIndex()
        {
            return (int)ScheduleCategory;
        }
    }
}
