/*
 * Gives data-bound models a base that raises PropertyChanged only when a property's value really
 * changes: setters call SetProperty, which compares, stores, then notifies via OnPropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace FenreVo.Common
{
    /// <summary>
    /// Implementation of <see cref="INotifyPropertyChanged"/> to simplify models.
    /// </summary>
    [DataContract(IsReference = true)]
    [Windows.Foundation.Metadata.WebHostHidden]
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged = null;
        

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] String propertyName = null)
        {
            // object.Equals treats two nulls as equal, so this returns false and raises nothing.
            if (object.Equals(storage, value)) return false;            
            storage = value;
            // Raised after storing, so handlers read the new value.
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] String propertyName = null)
        {
            // The local copy keeps the null check and the call on the same delegate.
            var eventHandler = this.PropertyChanged;
            if (eventHandler != null)
            {
                eventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
