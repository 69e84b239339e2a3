/*
 * Keeps one asset's schedules as ScheduleItemModel rows and groups them under four labels.
 * AddSchedule works by schedule id: it reuses the row with that id or makes a new one, and
 * refreshes every field from the check. It appends only new rows, so repeated calls for one id
 * update a single row in place. GroupedSchedule rebuilds the groups from Items on each read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using static CyvoTro.Constants;

namespace DALVERO
{
    public class ScheduleViewModel : INotifyPropertyChanged
    {
        public ObservableCollection<ScheduleItemModel> Items { get; private set; }
        public event PropertyChangedEventHandler PropertyChanged;

        private ScheduleViewModel()
        {
            // Group labels in the order paired with GetScheduleCategoryIndex values.
            groupList = new List<string>() { "EVERYDAY", "WEEKENDS", "WEEKDAYS", "OTHERS" };
            Items = new ObservableCollection<ScheduleItemModel>();
        }

        List<string> groupList;
        public long assetID;
        public ScheduleViewModel(long assetId)
        {
            groupList = new List<string>() { "EVERYDAY", "WEEKENDS", "WEEKDAYS", "OTHERS" };
            Items = new ObservableCollection<ScheduleItemModel>();
            assetID = assetId;
        }

        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void AddSchedule(TScheduleCheck sCheck, Func<long, string> placeSelector)
        {
            // Returns either the existing row or a new object. ScheduleItemModel does not override
            // Equals, so Contains compares references and is true only for a row already in Items.
            ScheduleItemModel item = GetScheduleItemModel(sCheck.id);
            bool isNew = !Items.Contains(item);
            item.Id = sCheck.id;
            item.AssetID = sCheck.assetId;
            item.ScheduleTime = DTOUtil.GetScheduleTime(sCheck);
            item.ScheduleCategory = DTOUtil.GetScheduleCategory(sCheck.daysToFire);
            // For OTHERS, the day string is concatenated directly onto the time text with no
            // separator.
            if (item.ScheduleCategory == TScheduleCategory.OTHERS)
            {
                item.ScheduleDays = DTOUtil.GetScheduleString(sCheck.daysToFire);
                item.ScheduleTime = item.ScheduleTime + item.ScheduleDays;
            }
            // The caller maps the landmark id to a display name.
            item.PlaceName = placeSelector(sCheck.landmarkId);
            // An existing row was already updated through its setters, which notify the view, so
            // only a new row needs adding.
            if (isNew)
            {
                Items.Add(item);
            }
        }

        /// <summary>
        /// Linear scan that returns the first row with a matching Id. Otherwise it returns a new
        /// row with Id 0 that is not yet in Items.
        /// </summary>
        private ScheduleItemModel GetScheduleItemModel(long sID)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                ScheduleItemModel itemModel = Items[i];
                if (itemModel.Id == sID)
                {
                    return itemModel;
                }
            }
            return new ScheduleItemModel();
        }

        public List<AlphaKeyGroup<ScheduleItemModel>> GroupedSchedule
        {
            get
            {
                return AlphaKeyGroup<ScheduleItemModel>.CreateGroups
                    (Items, s => s.GetScheduleCategoryIndex(), groupList);
            }
        }
    }
}
