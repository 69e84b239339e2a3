/*
 * Code-behind for the map color page, which offers automatic, day and night items. Click
 * subscriptions pass straight through to the item controls, so subscribers receive the item as
 * sender. SetCurrentValue checks the item matching a DayNightModes value and unchecks the others.
 * Orientation changes are passed on to the scrollable container after the base handling.
 */
using Drive.FrameworkExtensions;
using System.Windows;
using Drive.Pages.MapOptions.Interfaces;
using Drive.Services.Interfaces;
using Microsoft.Phone.Controls;

namespace Drive.Pages.MapOptions
{
    public partial class MapColorsSettingsPage : ApplicationPage, IMapColorsSettingsPage
    {
        #region Events

        public event RoutedEventHandler AutoModeClicked
        {
            add { AutoModeItem.Click += value; }
            remove { AutoModeItem.Click -= value; }
        }

        public event RoutedEventHandler DayModeClicked
        {
            add { DayModeItem.Click += value; }
            remove { DayModeItem.Click -= value; }
        }

        public event RoutedEventHandler NightModeClicked
        {
            add { NightModeItem.Click += value; }
            remove { NightModeItem.Click -= value; }
        }

        #endregion

        #region Constructor

        public MapColorsSettingsPage()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        protected override void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            base.OnOrientationChanged(e);
            // Runs after the base call, so the container lays out for the page's new orientation.
            ScrollableContainer.Orientation = e.Orientation;
        }

        public void SetCurrentValue(DayNightModes dayNightModes)
        {
            // Each item is compared on its own, so a value other than Auto, Day or Night leaves
            // all three unchecked.
            AutoModeItem.IsChecked = dayNightModes == DayNightModes.Auto;
            DayModeItem.IsChecked = dayNightModes == DayNightModes.Day;
            NightModeItem.IsChecked = dayNightModes == DayNightModes.Night;
        }

        #endregion
    }
}
