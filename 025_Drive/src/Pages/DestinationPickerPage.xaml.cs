/*
 * Code-behind for a destination picker page that turns taps on its four menu items into public
 * events. Each private handler re-raises its event with the page itself as sender, so subscribers
 * work against the page and never need the XAML items. The handlers are not attached in this code.
 * DisableRecentsItem lets a caller switch off the recents entry.
 */
using Drive.Controls;
using Drive.FrameworkExtensions;
using System;
using System.Windows;
using System.Windows.Input;

namespace Drive.Pages
{
    public partial class DestinationPickerPage : ApplicationPage, Interfaces.IDestinationPickerPage
    {
        #region Properties

        public ScrollableContainer PageScrollableContainer { get { return ScrollableContainer; } }

        #endregion

        #region Events

        public event EventHandler<EventArgs> SearchItemTapped;
        public event EventHandler<EventArgs> FavoritesItemTapped;
        public event EventHandler<EventArgs> RecentsItemTapped;
        public event EventHandler<EventArgs> FromMapItemTapped;

        #endregion

        #region Constructors

        public DestinationPickerPage()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Disables the recents item so it stops responding to input; nothing in this class enables
        /// it again.
        /// </summary>
        public void DisableRecentsItem()
        {
            RecentsItem.IsEnabled = false;
        }

        private void OnSearchItemTapped(object sender, GestureEventArgs e)
        {
            // The null check skips raising when nobody has subscribed. The incoming
            // GestureEventArgs is passed on unchanged as the EventArgs.
            if (SearchItemTapped != null) {
                SearchItemTapped(this, e);
            }
        }

        private void OnFavoritesItemTapped(object sender, GestureEventArgs e)
        {
            if (FavoritesItemTapped != null) {
                FavoritesItemTapped(this, e);
            }
        }

        private void OnRecentsItemTapped(object sender, GestureEventArgs e)
        {
            if (RecentsItemTapped != null) {
                RecentsItemTapped(this, e);
            }
        }

        private void OnFromMapItemTapped(object sender, GestureEventArgs e)
        {
            if (FromMapItemTapped != null) {
                FromMapItemTapped(this, e);
            }
        }

        #endregion
    }
}
