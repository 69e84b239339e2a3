/*
 * Abstract base that supplies PropertyChanged and a protected NotifyPropertyChanged, which copies
 * the handler before its null check and raises the event with the given name.
 */
using System.ComponentModel;

namespace LorsaRex.ViewModels
{
    public abstract class ModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
