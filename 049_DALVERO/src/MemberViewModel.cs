/*
 * A bindable member row. Name and IconPath raise PropertyChanged when set, while IsAdded and the
 * untyped Data payload change silently. The constructor writes the fields directly, so building a
 * row raises no notifications.
 */
using System;
using System.ComponentModel;

namespace DALVERO
{
    public class MemberViewModel : INotifyPropertyChanged
    {
        private string name;
        private string iconPath;

        public event PropertyChangedEventHandler PropertyChanged;

        Object data;
        /// <summary>
        /// Carries whatever object the caller passes in; setting it notifies nothing.
        /// </summary>
        public Object Data
        {
            get { return data; }
            set { data = value; }
        }

        public MemberViewModel(string name, string iconPath, bool isAdded, Object data)
        {
            this.name = name;
            this.iconPath = iconPath;
            this.isAdded = isAdded;
            this.data = data;
        }

        public string IconPath
        {
            get
            {
                return this.iconPath;
            }
            set
            {
                this.iconPath = value;
                NotifyPropertyChanged("IconPath");
            }
        }

        public string Name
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

        bool isAdded;

        /// <summary>
        /// The setter raises no PropertyChanged, so a bound view does not see later changes to this
        /// flag.
        /// </summary>
        public bool IsAdded
        {
            get { return isAdded; }
            set { isAdded = value; }
        }

        // Used to notify Silverlight that a property has changed.
        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
