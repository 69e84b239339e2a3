/*
 * Presents the ways of picking a commute location (search, favorites, recents and my position) as
 * tappable items. Each of the page's events forwards its subscriptions straight to one item's Tap
 * event, so the caller never touches the controls. The caller can also reach the page's scrollable
 * container and switch some items off.
 */
using System.Windows;
using System.Windows.Input;
using Drive.Common.Assets.i18n;
using Microsoft.Phone.Shell;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;

namespace Drive.Pages
{
    public partial class CommuteEditLocationPickerPage : ApplicationPage, ICommuteEditLocationPickerPage
    {
        #region Events
        public event System.EventHandler<GestureEventArgs> SearchItemTapped
        {
            add { SearchItem.Tap += value; }
            remove { SearchItem.Tap -= value; }
        }
        public event System.EventHandler<GestureEventArgs> FavoritesItemTapped
        {
            // FavoritesItemTapped is wired to the control named MideLia.
            add { MideLia.Tap += value; }
            remove { MideLia.Tap -= value; }
        }
        public event System.EventHandler<GestureEventArgs> RecentsItemTapped
        {
            add { RecentsItem.Tap += value; }
            remove { RecentsItem.Tap -= value; }
        }
        public event System.EventHandler<GestureEventArgs> MyPositionItemTapped
        {
            add { MyPositionItem.Tap += value; }
            remove { MyPositionItem.Tap -= value; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the named ScrollableContainer element itself, so the caller can scroll or
        /// inspect the page content directly.
        /// </summary>
        public Controls.ScrollableContainer PageScrollableContainer
        {
            get { return ScrollableContainer; }
        }

        #endregion

        #region Constructor
        public CommuteEditLocationPickerPage()
        {
            InitializeComponent();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// This page offers no matching enable method, so the recents item stays disabled once this
        /// is called.
        /// </summary>
        public void DisableRecentsItem()
        {
            RecentsItem.IsEnabled = false;
        }

        /// <summary>
        /// Unlike recents, my position can be switched back on with EnableMyPositionItem.
        /// </summary>
        public void DisableMyPositionItem()
        {
            MyPositionItem.IsEnabled = false;
        }
        
        public void EnableMyPositionItem()
        {
            MyPositionItem.IsEnabled = true;
        }
        #endregion
    }
}
