using System.ComponentModel;
using System.Runtime.Serialization;

namespace Valraria.Model.DataContracts
{
    /// <summary>
    /// One featured channel of featured.json. The description and the badge come later, from the
    /// channel's own information, and are announced when they change.
    /// </summary>
    [DataContract]
    public class FeaturedItem : INotifyPropertyChanged
    {
        private string description;
        private string badgeThumbnail;

        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "title")]
        public string Title { get; set; }

        [DataMember(Name = "description")]
        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }

        public string BadgeThumbnail
        {
            get { return badgeThumbnail; }
            set
            {
                badgeThumbnail = value;
                OnPropertyChanged("BadgeThumbnail");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
