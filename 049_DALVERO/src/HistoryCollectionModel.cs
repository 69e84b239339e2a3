/*
 * Wraps one observable list of HistoryViewModel groups so a view can bind to it and be told when
 * the whole list is replaced.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DALVERO
{
    public class HistoryCollectionModel : INotifyPropertyChanged
    {
        public HistoryCollectionModel() {
            // The field has no initializer, so it is still null here and every new instance starts
            // with an empty list.
            if (historyList == null)
            {

                historyList = new ObservableCollection<HistoryViewModel>();
            }
        }

        private ObservableCollection<HistoryViewModel> historyList;
        public ObservableCollection<HistoryViewModel> HistoryList {
            get {
                return historyList;
            }
            // Replacing the list raises PropertyChanged. Adding or removing groups inside it is
            // reported by the ObservableCollection itself.
            set {
                historyList = value;
                NotifyPropertyChanged("HistoryList");
            }
        }

        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        /// <summary>
        /// Notify that a property has been changed
        /// </summary>
        /// <param name="propertyName">Property name</param>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
