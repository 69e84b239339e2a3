using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;


namespace DALVERO
{
    public class LandmarkViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Initialize an ObservableCollection of LandmarkItemViewModels to hold landmarks.
        /// </summary>
        public LandmarkViewModel()
        {
            Items = new ObservableCollection<LandmarkItemViewModel>();
        }

        /// <summary>
        /// An observable collection storing the landmark items.
        /// </summary>
        public ObservableCollection<LandmarkItemViewModel> Items { get; private set; }
        
        /// <summary>
        /// Set the items in the model.
        /// </summary>
        public void setItems(List<String> names, List<long> id, List<TLongLat> location, List<TAddress> address)
        {
            // Each call creates a new collection, and no PropertyChanged is raised for Items, so
            // callers must read Items again afterwards.
            Items = new ObservableCollection<LandmarkItemViewModel>();

            // id, location and address must each have at least names.Count entries, or indexing
            // throws ArgumentOutOfRangeException.
            for (int i = 0; i < names.Count; i++)
            {
                LandmarkItemViewModel item = new LandmarkItemViewModel();
                item.Name = names[i];
                item.ID = id[i];
                item.Longlat = location[i];
                item.Address = address[i];
                // The "N" format gives 32 hex digits with no hyphens. A new value is made on every
                // setItems call, so the same landmark gets a different UniqueId after each reload.
                item.UniqueId = System.Guid.NewGuid().ToString("N");
                Items.Add(item);
            }
        }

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
