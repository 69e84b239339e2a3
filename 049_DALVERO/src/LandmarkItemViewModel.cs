/*
 * Carries one landmark's name, numeric ID, string UniqueId, coordinates and address for binding,
 * raising PropertyChanged with the property's name on every set. LandmarkViewModel.setItems fills
 * these from parallel lists and gives each item a fresh GUID string as UniqueId.
 */
using System;
using System.ComponentModel;

namespace DALVERO
{
    public class LandmarkItemViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        #region "Getters and Setters"
        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                NotifyPropertyChanged("Name");
            }
        }
        /// <summary>
        /// ID is a number supplied by the caller and is separate from the UniqueId string below.
        /// </summary>
        private long id;
        public long ID
        {
            get { return id; }
            set
            {
                id = value;
                NotifyPropertyChanged("ID");
            }
        }
        /// <summary>
        /// Stored as text. LandmarkViewModel.setItems fills it with a 32-digit GUID in "N" format,
        /// without hyphens.
        /// </summary>
        private String uniqueId;
        public String UniqueId
        {
            get { return uniqueId; }
            set
            {
                uniqueId = value;
                NotifyPropertyChanged("UniqueId");
            }
        }

        private TLongLat longlat;
        public TLongLat Longlat
        {
            get { return longlat; }
            set {
                longlat = value;
                NotifyPropertyChanged("Longlat");
            }
        }

        private TAddress address;
        public TAddress Address
        {
            get { return address; }
            set {
                address = value;
                NotifyPropertyChanged("Address");
            }
        }
        #endregion
        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

        }

        /// <summary>
        /// Leaves all fields at their defaults: null references and an ID of 0.
        /// </summary>
        public LandmarkItemViewModel()
        {

        }
    }
}
