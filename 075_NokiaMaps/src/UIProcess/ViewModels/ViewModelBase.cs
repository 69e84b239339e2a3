using System.ComponentModel;
using System.Threading;

namespace Nokia.Maps.UIProcess.ViewModels
{
    /// <summary>
    /// View model base class, responsible for the basic infrastructure for the view models (e.g., property changed notifications).
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        private PropertyChangedEventHandler propertyChanged;
        /// <summary>
        ///  Raise if property of the view model is changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler = propertyChanged;
                PropertyChangedEventHandler assumed;

                do
                {
                    assumed = handler;

                    PropertyChangedEventHandler combined =
                        (PropertyChangedEventHandler)System.Delegate.Combine(assumed, value);

                    // Stores the new list only if no other thread changed the field since it was
                    // read. Otherwise it retries with the returned current value, so concurrent
                    // adds are not lost.
                    handler = Interlocked.CompareExchange(
                        ref propertyChanged,
                        combined,
                        assumed);
                }
                while (handler != assumed);
            }

            remove
            {
                PropertyChangedEventHandler handler = propertyChanged;
                PropertyChangedEventHandler assumed;

                do
                {
                    assumed = handler;

                    PropertyChangedEventHandler removed =
                        (PropertyChangedEventHandler)System.Delegate.Remove(assumed, value);

                    // Uses the same retry as add. Removing the last handler leaves the field null,
                    // and removing an absent handler leaves the list unchanged.
                    handler = Interlocked.CompareExchange(
                        ref propertyChanged,
                        removed,
                        assumed);
                }
                while (handler != assumed);
            }
        }

        /// <summary>
        /// Used for notifying that one of the properties of this view model is changed
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            // A null or empty property name raises no notice.
            if (propertyChanged != null && !string.IsNullOrEmpty(propertyName))
            {
                propertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
