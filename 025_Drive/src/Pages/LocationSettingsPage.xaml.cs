using System;
using System.Windows;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Microsoft.Phone.Controls;

namespace Drive.Pages
{
    public partial class LocationSettingsPage : ApplicationPage, ILocationSettingsPage
    {
        /// <summary>
        /// The switch's click is handed on as is, so the presenter receives the ToggleSwitch as
        /// sender and reads its checked state.
        /// </summary>
        public event EventHandler<RoutedEventArgs> LocationItemClick
        {
            add { LocationItem.Click += value; }
            remove { LocationItem.Click -= value; }
        }

        public event EventHandler<System.Windows.Input.GestureEventArgs> PrivacyPolicyTap
        {
            add { PrivacyPolicyLink.Tap += value; }
            remove { PrivacyPolicyLink.Tap -= value; }
        }

        public bool IsLocationOn
        {
            get { return LocationItem.IsChecked == true; }
            set { LocationItem.IsChecked = value; }
        }

        public LocationSettingsPage()
        {
            InitializeComponent();
        }

        protected override void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            base.OnOrientationChanged(e);
            ScrollableContainer.Orientation = e.Orientation;
        }
    }
}
