using System.ComponentModel;
using System.Runtime.Serialization;

namespace Valraria.Model.DataContracts.Groups
{
    /// <summary>
    /// One group of a group list. Like a channel, only the data members come from the reply;
    /// SelectedPortraitUrl and IsSelected are set by the app.
    /// </summary>
    [DataContract]
    public class GroupItem : INotifyPropertyChanged
    {
        private bool isSelected;

        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "creator")]
        public OwnerItem Creator { get; set; }

        public string SelectedPortraitUrl { get; set; }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (value != isSelected)
                {
                    isSelected = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("IsSelected"));
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
