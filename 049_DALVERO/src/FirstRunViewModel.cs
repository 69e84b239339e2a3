/*
 * Holds one person's name, phone number, picture and colour for binding, and raises
 * PropertyChanged when any of these four is set through its property. Id and ImageData are plain
 * auto-properties and raise nothing.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DALVERO
{
    public class FirstRunViewModel : INotifyPropertyChanged
    {
        private string name;
        private BitmapImage image;
        private String phoneNumber;
        /// <summary>
        /// Backs ChildColor. The field name differs from the property, so the notification string
        /// must stay "ChildColor" for bindings to refresh.
        /// </summary>
        private SolidColorBrush chidlColor;
        public event PropertyChangedEventHandler PropertyChanged;
        public long Id { get; set; }
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                NotifyPropertyChanged("Name");
            }
        }
        public BitmapImage Image
        {
            get { return image; }
            set
            {
                image = value;
                NotifyPropertyChanged("Image");
            }
        }
        public String PhoneNumber
        {
            get { return phoneNumber; }
            set 
            {
                phoneNumber = value;
                NotifyPropertyChanged("PhoneNumber");
            }
        }
        public SolidColorBrush ChildColor
        {
            get { return chidlColor; }
            set 
            {
                chidlColor = value;
                NotifyPropertyChanged("ChildColor");  
            }
        }
        public byte[] ImageData { get; set; }
        /// <summary>
        /// Writes the backing fields, not the properties, so construction raises no
        /// PropertyChanged. ImageData stays null until it is set.
        /// </summary>
        public FirstRunViewModel(long id, string name, string phoneNumber, BitmapImage image, SolidColorBrush childColor )
        {
            this.Id = id;
            this.name = name;
            this.phoneNumber = phoneNumber;
            this.image = image;
            this.chidlColor = childColor;
        }
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached. With no handler, a setter just
        /// stores the value.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
