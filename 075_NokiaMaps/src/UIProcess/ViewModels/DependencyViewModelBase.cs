/*
 * A base for view models that are dependency objects and also raise property-change notifications,
 * with a helper that takes the property name from the caller.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Nokia.Maps.UIProcess.ViewModels
{
    public class DependencyViewModelBase : DependencyObject, INotifyPropertyChanged
    {
        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot leave it null.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            // No event is raised when no one is subscribed or the name is null or empty.
            if ((null != handler) && !String.IsNullOrEmpty(propertyName))
            {
                try
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// The compiler fills in the caller's name, so a call from a property setter named Zoom
        /// reports "Zoom".
        /// </summary>
        protected void OnCurrentPropertyChanged([CallerMemberName] string caller = "")
        {
            this.OnPropertyChanged(caller);
        }
        #endregion
    }
}
