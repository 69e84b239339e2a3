using System.ComponentModel;

namespace Nokia.Beamer.NextGeneration.ViewModels
{
    /// <summary>
    /// Base of the view models: tells the pages bound to them which property changed.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
