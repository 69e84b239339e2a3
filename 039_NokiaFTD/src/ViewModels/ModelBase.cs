/*
 * Base class that lets derived view models raise PropertyChanged for a named property to notify
 * subscribers.
 */
using System;
using System.ComponentModel;

namespace Nokia.FTD.ViewModels
{
    public abstract class ModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(String propertyName)
        {
            // The event is null until something subscribes, so the notification is skipped then.
            if (null != this.PropertyChanged)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
