/*
 * Route settings page that a presenter drives through IMyRouteSettingsPage: setters push labels,
 * descriptions and check states into the user-enabled and auto-sync toggles, and those toggles'
 * Click events are exposed directly. The pin link is the one control whose click passes through a
 * page handler before it is raised again as PinToStartLinkTap.
 */
#region

using System;
using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.Entities;
using Drive.Pages.Interfaces;
using Drive.Services;

#endregion

namespace Drive.Pages
{
    public partial class MyRouteSettingsPage : IMyRouteSettingsPage
    {
        #region Events

        /// <summary>
        /// Raised by OnPinToStartLinkTapped with the link's own sender and RoutedEventArgs.
        /// </summary>
        public event EventHandler PinToStartLinkTap;

        #endregion

        #region Events

        /// <summary>
        /// Add and remove go straight to the toggle, so removing a handler needs the same delegate
        /// that was added.
        /// </summary>
        public event EventHandler<System.Windows.RoutedEventArgs> UserEnabledItemClick
        {
            add { this.UserEnabledItem.Click += value; }
            remove { this.UserEnabledItem.Click -= value; }
        }

        public event EventHandler<System.Windows.RoutedEventArgs> AutoSyncItemClick
        {
            add { this.AutoSyncEnabledItem.Click += value; }
            remove { this.AutoSyncEnabledItem.Click -= value; }
        }

        #endregion

        #region Properties

        public string UserEnabledStateText
        {
            set { this.UserEnabledItem.Content = value; }
        }

        public string UserUserEnabledExplanationText
        {
            set { this.UserEnabledExplanationText.Text = value; }
        }

        public bool? UserEnabledItemValue
        {
            // Nullable because a toggle's IsChecked can be null in its indeterminate state.
            get { return this.UserEnabledItem.IsChecked; }
            set { this.UserEnabledItem.IsChecked = value; }
        }

        public bool IsAutoSyncEnabled
        {
            set
            {
                // Sets the check state and the On or Off label together so they can't disagree.
                this.AutoSyncEnabledItem.IsChecked = value;
                this.AutoSyncEnabledItem.Content = value
                                                       ? StringResources.WP_Drive_MyCommute_Settings_Store_On
                                                       : StringResources.WP_Drive_MyCommute_Settings_Store_Off;
            }
        }

        public bool IsSignedIn
        {
            set
            {
                // The flag only chooses which description text is shown and isn't stored.
                this.AutoSyncDescription.Text = value
                                                    ? StringResources.WP_Drive_MyCommute_Settings_Descr_1
                                                    : StringResources.WP_Drive_MyCommute_Settings_Descr_2;
            }
        }

        public ScrollableContainer PageScrollableContainer
        {
            get { return this.ScrollableContainer; }
        }

        #endregion

        #region Constructors

        public MyRouteSettingsPage()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        public void SetupPinToStartLink(bool isPinnedToStart)
        {
            // A pinned page shows the unpin label and an unpinned page shows the pin label.
            this.PinToStartLink.Content = isPinnedToStart
                                              ? StringResources.WP_Drive_MyCommute_Unpin
                                              : StringResources.WP_Drive_MyCommute_PinToStart;
        }

        private void OnPinToStartLinkTapped(object sender, System.Windows.RoutedEventArgs e)
        {
            // Nothing happens when there are no subscribers.
            if (PinToStartLinkTap != null)
            {
                PinToStartLinkTap(sender, e);
            }
        }

        #endregion
    }
}
