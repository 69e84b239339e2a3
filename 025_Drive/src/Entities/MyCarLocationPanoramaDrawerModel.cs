using System.ComponentModel;
using System.Windows;

namespace Drive.Entities
{
    /// <summary>
    /// What the car location page's drawer shows: the car's address and distance, the pin command and the chevron.
    /// </summary>
    public class MyCarLocationPanoramaDrawerModel : INotifyPropertyChanged
    {
        private string address, distance, pinToStartTitle, pinToStartSubTitle, chevronPath = "/Assets/Images/Dashboard/chevron.png";
        private bool enabled = true;
        private Visibility reverseGeocoding = Visibility.Collapsed;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Address { get { return address; } set { address = value; Changed("Address"); } }
        public string Distance { get { return distance; } set { distance = value; Changed("Distance"); } }
        public string PinToStartTitle { get { return pinToStartTitle; } set { pinToStartTitle = value; Changed("PinToStartTitle"); } }
        public string PinToStartSubTitle { get { return pinToStartSubTitle; } set { pinToStartSubTitle = value; Changed("PinToStartSubTitle"); } }
        public string ChevronPath { get { return chevronPath; } set { chevronPath = value; Changed("ChevronPath"); } }
        public bool Enabled { get { return enabled; } set { enabled = value; Changed("Enabled"); } }
        public Visibility ReverseGeocoding { get { return reverseGeocoding; } set { reverseGeocoding = value; Changed("ReverseGeocoding"); } }

        private void Changed(string name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
