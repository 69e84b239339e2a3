/*
 * Code-behind for the route settings page. It exposes its check box and list controls through
 * IRouteSettingsPage getters so other code can read and set them. It also keeps its own
 * tombstoning state. On every navigation away it writes the scroll container state and the
 * save-as-defaults check box's visibility and checked state into the page State. It reads them
 * back only when the page returns after tombstoning. Orientation changes are passed on to the
 * scroll container.
 */
using System.Collections.Generic;
using System.Windows;
using Drive.Controls;
using Drive.FrameworkExtensions;
using Microsoft.Phone.Controls;

namespace Drive.Pages
{
    public partial class RouteSettingsPage : ApplicationPage, Interfaces.IRouteSettingsPage
    {
        #region ctors

        public RouteSettingsPage()
        {
            InitializeComponent();

            // The page subscribes to its own navigation and orientation events, so state handling
            // lives here rather than in a presenter.
            this.NavigatedTo += OnNavigatedTo;
            this.NavigatedFrom += OnNavigatedFrom;
            this.OrientationChanged += OnOrientationChanged;
        }

        #endregion

        #region IRouteSettingsPage members

        /// <summary>
        /// Each getter returns the named XAML control itself, so callers change the live control
        /// and not a copy of its values.
        /// </summary>
        public CheckBoxListItem MotorwaysControl
        {
            get { return MotorwaysCheckBox; }
        }

        public CheckBoxListItem TollRoadsControl
        {
            get { return TollRoadsCheckBox; }
        }

        public CheckBoxListItem FerriesControl
        {
            get { return FerriesCheckBox; }
        }

        public CheckBoxListItem TunnelsControl
        {
            get { return TunnelsCheckBox; }
        }

        public CheckBoxListItem RailFerriesControl
        {
            get { return RailFerriesCheckBox; }
        }

        public CheckBoxListItem UnpavedRoadsControl
        {
            get { return UnpavedRoadsCheckBox; }
        }

        public ListItem OptimizationControl
        {
            get { return OptimizationListItem; }
        }

        public System.Windows.Controls.CheckBox SaveAsDefaultsControl
        {
            get { return SaveAsDefaultsCheckBox; }
        }

        #endregion

        #region event handlers

        private void OnNavigatedTo(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // After an ordinary back navigation the controls still hold their values, so State is
            // read only when the page was rebuilt after tombstoning.
            if (ComingBackFromTombstoning)
            {
                ScrollableContainer.LoadStateFrom(this.State);
                LoadStateFrom(this.State);
            }
        }

        private void OnNavigatedFrom(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // This runs on every navigation away, so the keys LoadStateFrom reads are written
            // before any tombstoning can happen.
            ScrollableContainer.SaveStateTo(this.State);
            SaveStateTo(this.State);
        }

        private void OnOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            // Keeps the container's Orientation in step with the page after each rotation.
            ScrollableContainer.Orientation = e.Orientation;
        }

        #endregion

        #region methods

        private void LoadStateFrom(IDictionary<string, object> State)
        {
            // These key names and casts must match what SaveStateTo writes.
            SaveAsDefaultsCheckBox.Visibility = (Visibility)State["SaveAsDefaultsVisibility"];
            SaveAsDefaultsCheckBox.IsChecked = (bool)State["SaveAsDefaultsIsChecked"];
        }

        private void SaveStateTo(IDictionary<string, object> State)
        {
            State["SaveAsDefaultsVisibility"] = SaveAsDefaultsCheckBox.Visibility;
            // IsChecked is a nullable bool, and it is stored boxed under this key.
            State["SaveAsDefaultsIsChecked"] = SaveAsDefaultsCheckBox.IsChecked;
        }

        #endregion
    }
}
