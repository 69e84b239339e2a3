/*
 * Exposes the manage-maps page to its presenter. The download and update click events are
 * forwarded to the page's buttons, and the title is written to the scrollable container. The
 * navigation handlers save the container's state into the page State on every navigation away and
 * read it back only after tombstoning. Orientation changes are passed on to the container.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Drive.FrameworkExtensions;
using Drive.Pages.MapOptions.Interfaces;
using Microsoft.Phone.Controls;

namespace Drive.Pages.MapOptions
{
    /// <summary>
    ///   Implementation of IManageMapsPage interface. See that interface for API contract documentation.
    /// </summary>
    public partial class ManageMapsPage : ApplicationPage, IManageMapsPage
    {
        #region Events

        public event RoutedEventHandler DownloadMapsButtonClick
        {
            add { DownloadMapsButton.Click += value; }
            remove { DownloadMapsButton.Click -= value; }
        }

        public event RoutedEventHandler UpdateMapsButtonClick
        {
            add { UpdateMapsButton.Click += value; }
            remove { UpdateMapsButton.Click -= value; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Title of this page (often showcased elsewhere, like on the top frame decorator)
        /// </summary>
        public string PageTitle { set { ScrollableContainer.Title = value; } }

        #endregion

        #region Constructor

        public ManageMapsPage()
        {
            InitializeComponent();
        }

        #endregion

        #region Event handlers

        void OnNavigatedTo(object sender, NavigationEventArgs e)
        {
            // Saved state is read back only when ComingBackFromTombstoning is set; otherwise the
            // container keeps what it currently holds.
            if (ComingBackFromTombstoning)
                ScrollableContainer.LoadStateFrom(State);
        }

        void OnNavigatedFrom(object sender, NavigationEventArgs e)
        {
            // Saving on each navigation away means a later restore gets the most recent container
            // state.
            ScrollableContainer.SaveStateTo(State);
        }

        void OnOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            ScrollableContainer.Orientation = e.Orientation;
        }

        #endregion
    }
}
