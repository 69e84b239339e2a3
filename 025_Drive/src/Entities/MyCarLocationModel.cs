using System;
using System.ComponentModel;
using System.Device.Location;

namespace Drive.Entities
{
    /// <summary>
    /// Where the car was left: its position, address, the user's note and photo, and when it was saved.
    /// </summary>
    public class MyCarLocationModel : INotifyPropertyChanged
    {
        private GeoCoordinate carLocation;
        private string address;
        private string note;
        private bool hasImage;
        private DateTime? lastUpdate;

        public event PropertyChangedEventHandler PropertyChanged;

        public GeoCoordinate CarLocation { get { return carLocation; } set { carLocation = value; Changed("CarLocation"); } }
        public string Address { get { return address; } set { address = value; Changed("Address"); } }
        public string Note { get { return note; } set { note = value; Changed("Note"); } }
        public bool HasImage { get { return hasImage; } set { hasImage = value; Changed("HasImage"); } }
        public DateTime? LastUpdate { get { return lastUpdate; } set { lastUpdate = value; Changed("LastUpdate"); } }

        private void Changed(string name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
