using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.Controls.Toolkit;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Drive.Entities;
using ContextMenu = Drive.Controls.Toolkit.ContextMenu;
using GestureEventArgs = System.Windows.Input.GestureEventArgs;

namespace Drive.Pages {
    /// <summary>
    /// Description for FavoritesPage.
    /// </summary>
    public partial class FavoritesPage : ApplicationPage, IFavoritesPage
    {
        private ContextMenu openMenu;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public FavoritesPage()
        {
            InitializeComponent();

            // Both handlers are attached once in the constructor and never detached here.
            OrientationChanged += OnOrientationChanged;
            NavigatedFrom += OnNavigatedFrom;
        }

        #region Events

        /// <summary>
        /// Event raised when user presses SyncButton
        /// </summary>
        public event EventHandler SyncButtonClicked;

        /// <summary>
        /// Event raised when user taps on the favorite icon
        /// </summary>
        public event EventHandler<GestureEventArgs> FavoriteIconTap;

        /// <summary>
        /// Event raised when user taps on the favorite description
        /// </summary>
        public event EventHandler<GestureEventArgs> FavoriteDescriptionTap;

        /// <summary>
        /// Event raised when user presses Rename button
        /// </summary>
        public event EventHandler<RoutedEventArgs> RenameClicked;

        /// <summary>
        /// Event raised when user presses Delete button
        /// </summary>
        public event EventHandler<RoutedEventArgs> DeleteClicked;

        /// <summary>
        /// Event raised when user presses Pin-to-start button
        /// </summary>
        public event EventHandler<RoutedEventArgs> PinToStartClicked;

        /// <summary>
        /// Event raised when user opens the context menu
        /// </summary>
        public event EventHandler<RoutedEventArgs> MenuOpened;

        #endregion

        /// <summary>
        /// List of favorites
        /// </summary>
        public IEnumerable<Destination> ItemsSource
        {
            set
            {
                FavoritesItemsListBox.ItemsSource = value;
                // Buttons are refreshed after every new source, because the list height depends on
                // its items.
                this.UpdateScrollButtons();
            }
        }

        /// <summary>
        /// Updates scroll buttons per the controls height changes (e.g. sync message shown, removed)
        /// </summary>
        public void UpdateScrollButtons()
        {
            // The first call connects the buttons to the list; later calls only recompute offsets
            // for the new content height.
            if (this.FavoritesItemsScrollButtons.IsConnected)
            {
                this.FavoritesItemsScrollButtons.UpdateOffsets();
            }
            else
            {
                this.FavoritesItemsScrollButtons.ConnectTo(this.FavoritesItemsListBox);
            }
        }

        /// <summary>
        /// Stores the state of the UI
        /// </summary>
        /// <param name="state">Dictionary with the state information</param>
        public void SaveStateTo(IDictionary<String, Object> state)
        {
            // Scroll position is saved and restored by the scroll buttons, so the list comes back
            // where the user left it.
            this.FavoritesItemsScrollButtons.SaveStateTo(state);
        }

        /// <summary>
        /// Loads the state of the UI
        /// </summary>
        /// <param name="state">Dictionary with the state information</param>
        public void LoadStateFrom(IDictionary<String, Object> state)
        {
            this.FavoritesItemsScrollButtons.LoadStateFrom(state);
        }

        /// <summary>
        /// Sets UI state for the Favorites Page
        /// </summary>
        /// <param name="uiState">UI state</param>
        /// <param name="favoritesCount">Count of favorites in the list. Has to be specified for Sync mode.</param>
        public void SetUIState(FavoritesPageUIState uiState, int favoritesCount = 0)
        {
            // All changes are queued on the dispatcher, so this may be called from a background
            // thread; they take effect after the call returns, not during it.
            Dispatcher.BeginInvoke(() =>
            {
                #region Stop Sync Button Rotation

                // The rotation is stopped on every call and only the Sync state starts it again,
                // so no other state leaves the sync button spinning.
                this.RotationStoryboard.Stop();

                #endregion

                #region Set UI appearance state

                // Any state not listed changes nothing apart from stopping the rotation.
                switch (uiState)
                {
                    // loading about to appear
                    case FavoritesPageUIState.LoadingService:
                        this.LoadingPanel.Visibility = Visibility.Visible;
                        this.SyncProgressBar.Visibility = Visibility.Collapsed;
                        this.SyncronizingText.Visibility = Visibility.Collapsed;
                        this.NoFavoritesText.Visibility = Visibility.Collapsed;
                        break;

                    case FavoritesPageUIState.FavoritesShown:
                        this.LoadingPanel.Visibility = Visibility.Collapsed;
                        this.NoFavoritesText.Visibility = Visibility.Collapsed;
                        this.FavoritesItemsListBox.Visibility = Visibility.Visible;
                        // Offsets are recomputed because the list may just have become visible and
                        // changed height.
                        this.FavoritesItemsScrollButtons.UpdateOffsets();
                        this.SyncProgressBar.Visibility = Visibility.Collapsed;
                        this.SyncronizingText.Visibility = Visibility.Collapsed;
                        break;

                    case FavoritesPageUIState.NoFavorites:
                        this.LoadingPanel.Visibility = Visibility.Collapsed;
                        this.NoFavoritesText.Visibility = Visibility.Visible;
                        this.SyncProgressBar.Visibility = Visibility.Collapsed;
                        this.SyncronizingText.Visibility = Visibility.Collapsed;
                        this.FavoritesItemsListBox.Visibility = Visibility.Collapsed;
                        // The scroll buttons are hidden here but never made visible again in this
                        // method.
                        this.FavoritesItemsScrollButtons.Visibility = Visibility.Collapsed;
                        break;

                    case FavoritesPageUIState.Sync:
                        this.LoadingPanel.Visibility = Visibility.Collapsed;
                        this.NoFavoritesText.Visibility = Visibility.Collapsed;

                        // Start sync button rotation
                        this.RotationStoryboard.Begin();

                        // favoritesCount defaults to 0, so a Sync call without a count takes the
                        // empty branch, hides the list and shows the synchronizing text.
                        if (favoritesCount == 0)
                        {
                            this.FavoritesItemsListBox.Visibility = Visibility.Collapsed;
                            this.FavoritesItemsScrollButtons.Visibility = Visibility.Collapsed;
                            this.SyncProgressBar.Visibility = Visibility.Visible;
                            this.SyncProgressBar.VerticalAlignment = VerticalAlignment.Top;
                            this.SyncronizingText.Visibility = Visibility.Visible;
                            this.SyncronizingText.Text = StringResources.wp_drive_fav_2;
                        }
                        else
                        {
                            // With favourites present the list stays visible during sync and only
                            // the progress bar is added on top.
                            this.FavoritesItemsListBox.Visibility = Visibility.Visible;
                            this.FavoritesItemsScrollButtons.UpdateOffsets();
                            this.SyncronizingText.Visibility = Visibility.Collapsed;
                            this.SyncProgressBar.Visibility = Visibility.Visible;
                            this.SyncProgressBar.VerticalAlignment = VerticalAlignment.Top;
                        }
                        break;

                    // SyncEmpty shows the same elements as NoFavorites.
                    case FavoritesPageUIState.SyncEmpty:
                        this.LoadingPanel.Visibility = Visibility.Collapsed;
                        this.FavoritesItemsListBox.Visibility = Visibility.Collapsed;
                        this.FavoritesItemsScrollButtons.Visibility = Visibility.Collapsed;
                        this.SyncProgressBar.Visibility = Visibility.Collapsed;
                        this.SyncronizingText.Visibility = Visibility.Collapsed;
                        this.NoFavoritesText.Visibility = Visibility.Visible;
                        break;
                }

                #endregion
            });
        }

        /// <summary>
        /// Handles navigation from event 
        /// </summary>
        private void OnNavigatedFrom(object sender, NavigationEventArgs e)
        {
            // Close context menu
            if (openMenu != null && openMenu.IsOpen)
            {
                // An open context menu is closed on leaving the page so it does not stay open over
                // it on return.
                openMenu.IsOpen = false;
            }
        }

        /// <summary>
        /// Handles click event for SyncButton
        /// </summary>
        private void OnSyncButtonClicked(object sender, RoutedEventArgs e)
        {
            if (this.SyncButtonClicked != null)
            {
                // Null is passed as event args; handlers must not rely on them.
                this.SyncButtonClicked(this, null);
            }
        }

        /// <summary>
        /// Handles rename event for context menu item [Rename]
        /// </summary>
        private void OnRenameClicked(object sender, RoutedEventArgs e)
        {
            if (this.RenameClicked != null)
            {
                // The menu item's sender and args pass through unchanged, so handlers can find
                // which favourite was chosen.
                this.RenameClicked(sender, e);
            }
        }

        /// <summary>
        /// Handles delete event for context menu item [Delete]
        /// </summary>
        private void OnDeleteClicked(object sender, RoutedEventArgs e)
        {
            if (this.DeleteClicked != null)
            {
                this.DeleteClicked(sender, e);
            }
        }

        /// <summary>
        /// Handles pin-to-start event for context menu item [Pin to start]
        /// </summary>
        private void OnPinToStartClicked(object sender, RoutedEventArgs e)
        {
            if (this.PinToStartClicked != null)
            {
                this.PinToStartClicked(sender, e);
            }
        }

        /// <summary>
        /// Handles tap event on the context menu
        /// </summary>
        private void OnMenuOpened(object sender, RoutedEventArgs e)
        {
            // The menu that opened is kept so it can be closed on navigation; it stays null if the
            // sender is not this ContextMenu type.
            this.openMenu = sender as ContextMenu;

            if (this.MenuOpened != null)
            {
                this.MenuOpened(sender, e);
            }
        }

        /// <summary>
        /// Handles tap event on the favorite icon button
        /// </summary>
        private void OnFavoriteIconTap(object sender, GestureEventArgs e)
        {
            if (this.FavoriteIconTap != null)
            {
                this.FavoriteIconTap(sender, e);
            }
        }

        /// <summary>
        /// Handles tap event on the favorite description button
        /// </summary>
        private void OnFavoriteDescriptionTap(object sender, GestureEventArgs e)
        {
            if (this.FavoriteDescriptionTap != null)
            {
                this.FavoriteDescriptionTap(sender, e);
            }
        }

        /// <summary>
        /// Changes the layout of the list depending of the orientation
        /// </summary>
        private void OnOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            // In landscape the buttons sit in column 1 beside the list, which spans two rows; in
            // portrait they sit in row 2 below it, and both span two columns.
            if (e.Orientation.IsLandscape())
            {
                Grid.SetColumn(this.FavoritesItemsScrollButtons, 1);
                Grid.SetRow(this.FavoritesItemsScrollButtons, 1);
                Grid.SetColumnSpan(this.FavoritesItemsListBox, 1);
                Grid.SetColumnSpan(this.FavoritesItemsScrollButtons, 1);
                Grid.SetRowSpan(this.FavoritesItemsListBox, 2);
                Grid.SetRowSpan(this.FavoritesItemsScrollButtons, 2);
            }
            else
            {
                Grid.SetColumn(this.FavoritesItemsScrollButtons, 0);
                Grid.SetRow(this.FavoritesItemsScrollButtons, 2);
                Grid.SetColumnSpan(this.FavoritesItemsListBox, 2);
                Grid.SetColumnSpan(this.FavoritesItemsScrollButtons, 2);
                Grid.SetRowSpan(this.FavoritesItemsListBox, 1);
                Grid.SetRowSpan(this.FavoritesItemsScrollButtons, 1);
            }

            // Update the orientation also on the scroll buttons, so they can correctly map directions
            this.FavoritesItemsScrollButtons.Orientation = e.Orientation;
        }

        #region IPage Members

        /// <summary>
        /// Shows dialog
        /// </summary>
        /// <param name="dialog">Dialog to be shown</param>
        /// <param name="autoCloseTimeMS">Time in milliseconds after which the dialog closes</param>
        public void ShowDialog(Dialog dialog, Int32 autoCloseTimeMS = 0)
        {
            // The dialog is shown deferred so it appears after current work on the page has
            // finished; autoCloseTimeMS of 0 is passed on unchanged.
            Deferred.Execute(() =>
			{
				dialog.Show(this, autoCloseTimeMS);
			});
        }
        #endregion
    }
} // End namespace
