/*
 * A member settings row holding a name, a phone number and an asset id. Name and PhoneNumber raise
 * PropertyChanged when set, while Id changes silently. The constructor writes the name and phone
 * fields directly.
 */
using System;
using System.ComponentModel;

namespace DALVERO
{
    public class SettingViewModel : CyvoTro.ILLComparableModel, INotifyPropertyChanged
    {
        private String name;
        private String phoneNumber;
        private long assetId;

        /// <summary>
        /// Backed by assetId, so the Id passed to the constructor is the asset id.
        /// </summary>
        public long Id
        {
            get { return assetId; }
            set { assetId= value; }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public SettingViewModel(String name, String phoneNumber, long id)
        {
            this.name = name;
            this.phoneNumber = phoneNumber;
            this.Id = id;
        }

        public String PhoneNumber
        {
            get
            {
                return this.phoneNumber;
            }
            set
            {
                this.phoneNumber = value;
              
                NotifyPropertyChanged("PhoneNumber");
            }
        }
        public String Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
                
                NotifyPropertyChanged("Name");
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
        /// Returns the name field, which is null when the row was built with a null name.
        /// </summary>
        public string getComparableProperty()
        {
            return name;
        }
    }
}
