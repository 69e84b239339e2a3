/*
 * Collects one asset's location history into an observable list and exposes it grouped into seven
 * day buckets. AddHistoryLocate turns a locate event into an item only when its coordinates build
 * a GeoCoordinate. It then fills the description, color and day offset, lets the caller adjust the
 * item for time zone, and appends it. CreateGroupList fills the seven group labels once.
 * GroupedHistory rebuilds the groups from Items on each read, keyed by GetHistoryCategoryIndex.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Windows.System;
using System.ComponentModel;
using CyvoTro;
using System.Windows;

namespace DALVERO
{
    public class HistoryViewModelCommon
    {
        /// <summary>
        /// Static, so it is shared by every instance and incremented once per added item, giving
        /// each item a UniqueID not reused by other instances in the process.
        /// </summary>
        private static long uniqueId;

        public ObservableCollection<HistoryItemViewModel> Items { get; private set; }
        public event PropertyChangedEventHandler PropertyChanged;

        public long assetID;
        List<string> groupList = new List<string>();

        private HistoryViewModelCommon()
        {
            Items = new ObservableCollection<HistoryItemViewModel>();
        }

        public HistoryViewModelCommon(long assetId)
        {
            Items = new ObservableCollection<HistoryItemViewModel>();
            assetID = assetId;
        }

        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void AddHistoryLocate(TLocationEventSuccess locEvent, LLColorBrush llcolor, string description, Func<HistoryItemViewModel, int> timeZoneSelector)
        {
            TLongLat longlat = null;
            if (locEvent.result != null)
                longlat = locEvent.result.longLat;



            bool isValidLocation = false;
            // The GeoCoordinate is built only as a check and then discarded. Any exception marks
            // the event invalid and it is skipped. That includes a null longlat when result is
            // null, and a latitude or longitude that GeoCoordinate rejects as out of range.
            try
            {
                var geoCoordinate = new System.Device.Location.GeoCoordinate(MapUtils.GetDoubleFromLatAndLog(longlat.latitude),
                        MapUtils.GetDoubleFromLatAndLog(longlat.longitude), 0);
                isValidLocation =  true;
            }
            catch (System.Exception)
            {
                isValidLocation =  false;
            }
            

          
            if (isValidLocation)
            {
                HistoryItemViewModel item = new HistoryItemViewModel() { Id = locEvent.assetId, Name = locEvent.assetName, DateRecorded = locEvent.DateRecorded, Location = locEvent.result.longLat, Accuracy = locEvent.result.accuracy, UniqueID = uniqueId++ };
                if (description == null)
                {
                    item.Description = DTOUtil.formatTwoLineAddress(locEvent.result.reverseGeocodedAddress);
                }
                else
                {
                    item.Description = description;

                }
                item.HistoryDay = locEvent.DateRecorded.DayOfWeek;

                // The brush is assigned later on the UI thread, so the item is already in Items
                // before LLColor is set.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    item.LLColor = llcolor;

                });
                // Days between today and the recording date, taken from day-of-year numbers. A
                // recording from the previous year wraps by adding 365: today day 2 and recorded
                // day 364 gives 2 - 364 = -362, then 3.
                int diff = System.DateTime.Now.DayOfYear - locEvent.DateRecorded.DayOfYear;

                if (diff < 0)
                    diff += 365;
                // The day offset is stored as a DayOfWeek value, so 0 means today and 1 yesterday.
                item.HistoryCategory = (DayOfWeek)diff; ;


                // Called only for its side effects on the item; the returned int is ignored. It
                // runs before Add so the adjusted item is what gets added.
                timeZoneSelector(item);
                Items.Add(item);
            }

            // Runs even when the event was rejected, so the group labels exist before the first
            // valid item.
            CreateGroupList();

        }

        /// <summary>
        /// Adds labels from Util.GetHistoryDay(0) through (6). The Count check keeps later calls
        /// from appending duplicates.
        /// </summary>
        public void CreateGroupList()
        {
            if (groupList.Count == 7)
                return;
            for (int i = 0; i < 7; i++)
            {
                groupList.Add(Util.GetHistoryDay(i));
            }
        }

        /// <summary>
        /// Linear scan that returns the first item whose Id matches. When nothing matches, it
        /// returns a new empty item that is not in Items.
        /// </summary>
        private HistoryItemViewModel GetHistoryItemModel(long sID)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                HistoryItemViewModel itemModel = Items[i];
                if (itemModel.Id == sID)
                {
                    return itemModel;
                }
            }
            return new HistoryItemViewModel();
        }

        /// <summary>
        /// Builds a new list on every read and raises no change notice, so a view sees added items
        /// only by reading this again.
        /// </summary>
        public List<AlphaKeyGroup<HistoryItemViewModel>> GroupedHistory
        {
            get
            {
                return AlphaKeyGroup<HistoryItemViewModel>.CreateGroups
                    (Items, s => s.GetHistoryCategoryIndex(), groupList);
            }
        }
    }
}
