/*
 * A passive settings view: each click event forwards its handlers to the Click event of one named
 * control, and the Set methods push subtitles, icons, visibility and enabled state into those
 * controls. A caller subscribes through the events and drives all display state through the
 * setters. The page keeps no state of its own beyond its controls. Go-online prompts are handed to
 * a shared dialog helper with the page passed along.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Drive.Pages.Interfaces;
using Drive.Controls;
using Drive.FrameworkExtensions;
using Drive.Utils;

namespace Drive.Pages
{
    public partial class SettingsPage : ApplicationPage, ISettingsPage
    {
        /// <summary>
        /// The add and remove accessors attach handlers straight to the control's Click, so a
        /// handler receives the item control as sender, not the page.
        /// </summary>
        public event RoutedEventHandler SpeedLimitItemClick
        {
            add { SpeedLimitItem.Click += value; }
            remove { SpeedLimitItem.Click -= value; }
        }

        public event RoutedEventHandler VoiceItemClick
        {
            add { VoiceItem.Click += value; }
            remove { VoiceItem.Click -= value; }
        }

        public event RoutedEventHandler UnitsItemClick
        {
            add { UnitsItem.Click += value; }
            remove { UnitsItem.Click -= value; }
        }

        public event RoutedEventHandler RouteSettingsItemClick
        {
            add { RouteSettingsItem.Click += value; }
            remove { RouteSettingsItem.Click -= value; }
        }

        public event RoutedEventHandler MapOptionsItemClick
        {
            add { MapOptionsItem.Click += value; }
            remove { MapOptionsItem.Click -= value; }
        }

        public event RoutedEventHandler ClearHistoryItemClick
        {
            add { ClearHistoryItem.Click += value; }
            remove { ClearHistoryItem.Click -= value; }
        }

        public event RoutedEventHandler GPSPowerSavingItemClick
        {
            add { GPSPowerSavingItem.Click += value; }
            remove { GPSPowerSavingItem.Click -= value; }
        }

        public event RoutedEventHandler MyRouteItemClick
        {
            add { MyRouteItem.Click += value; }
            remove { MyRouteItem.Click -= value; }
        }

        public event RoutedEventHandler NavigationLicenseItemClick
        {
            add { NavigationLicenseItem.Click += value; }
            remove { NavigationLicenseItem.Click -= value; }
        }

        /// <summary>
        /// This event is backed by OnlineCheckBox, so its handlers fire on clicks of that check
        /// box.
        /// </summary>
        public event RoutedEventHandler OnlineItemClick
        {
            add { OnlineCheckBox.Click += value; }
            remove { OnlineCheckBox.Click -= value; }
        }

        public event RoutedEventHandler LocationItemClick
        {
            add { LocationItem.Click += value; }
            remove { LocationItem.Click -= value; }
        }

        /// <summary>
        /// Lets a caller reach the page's scroll container, for example to set its orientation or
        /// save and load its scroll state, as the presenters in this document do for their pages.
        /// </summary>
        public ScrollableContainer PageScrollableContainer
        {
            get {
                return this.ScrollableContainer;
            }
        }

        public SettingsPage()
        {
            // Creates the named controls; every event accessor and setter dereferences them and
            // relies on this having run.
            InitializeComponent();
        }

        public void SetSpeedLimitItem(string subtitle)
        {
            SpeedLimitItem.SubTitle = subtitle;
        }

        public void SetVoiceItem(string subtitle)
        {
            VoiceItem.SubTitle = subtitle;
        }

        /// <summary>
        /// Requires UnitsItem.ImageSource to already be a BitmapImage: the 'as' cast yields null
        /// for any other image type and the UriSource assignment then throws.
        /// </summary>
        public void SetUnitItem(string subtitle, Uri iconSource)
        {
            UnitsItem.SubTitle = subtitle;
            (UnitsItem.ImageSource as System.Windows.Media.Imaging.BitmapImage).UriSource = iconSource;
        }

        public void SetRouteSettingsItem(string subtitle)
        {
            RouteSettingsItem.SubTitle = subtitle;
        }

        public void SetLocationItem(string subtitle)
        {
            LocationItem.SubTitle = subtitle;
        }

        public void SetGPSPowerSavingItem(string subtitle)
        {
            GPSPowerSavingItem.SubTitle = subtitle;
        }

        public void SetMyRouteItem(string subtitle)
        {
            MyRouteItem.SubTitle = subtitle;
        }

        /// <summary>
        /// Visibility hides or shows the item, while SetMyRouteItemEnabled leaves it visible and
        /// only controls whether it responds to input.
        /// </summary>
        public void SetMyRouteItemVisibility(Visibility visibility)
        {
            MyRouteItem.Visibility = visibility;
        }

        public void SetMyRouteItemEnabled(Boolean isEnabled)
        {
            MyRouteItem.IsEnabled = isEnabled;
        }

        public void SetNavigationLicenseItem(string subtitle)
        {
            NavigationLicenseItem.SubTitle = subtitle;
        }

        /// <summary>
        /// Same precondition as SetUnitItem: OnlineCheckBox.ImageSource must be a BitmapImage for
        /// the icon change to succeed.
        /// </summary>
        public void SetOnlineItem(string subtitle, Uri iconSource)
        {
            OnlineCheckBox.SubTitle = subtitle;
            (OnlineCheckBox.ImageSource as System.Windows.Media.Imaging.BitmapImage).UriSource = iconSource;
        }

        public void SetOnlineCheckBoxVisibility(Visibility visibility)
        {
            OnlineCheckBox.Visibility = visibility;
        }

        public void SetSpeedLimitItemVisibility(Visibility visibility)
        {
            SpeedLimitItem.Visibility = visibility;
        }

        public void SetRouteSettingsItemVisbility(Visibility visibility)
        {
            RouteSettingsItem.Visibility = visibility;
        }

        /// <summary>
        /// Passes the page itself along with the message and the action to the shared helper.
        /// </summary>
        public void ShowGoOnlineDialog(string message, Action action)
        {
            CommonDialogHelper.ShowGoOnlineDialog(message, action, this);
        }
    }
}
