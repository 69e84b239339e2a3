/*
 * Code-behind for the car location page that keeps a drawer model bound as the panorama drawer's
 * ItemsSource, raises the drawer's item clicks again as public events, and keeps the map's visible
 * viewport in step with the drawer. The constructor reads the page size for the current
 * orientation, creates the model and waits for the map's first layout with a non-empty viewport to
 * raise MapViewportReady. Slide animations, size changes and orientation changes all end in
 * UpdateMapViewport, which takes the drawer's visible height off the page height unless the drawer
 * is slid out. Setters such as Address and IsPinnedToStart write into the model, so
 * SetupPanoramaDrawer has to run before them.
 */
using System;
using System.Device.Location;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.Controls.Interfaces;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Model;
using Drive.Pages.Interfaces;
using Drive.Presenters;
using Drive.Presenters.CommonActions;
using Drive.Services;
using Drive.Utils;

namespace Drive.Pages
{
    public partial class MyCarLocationPage : ApplicationPage, IMyCarLocationPage
    {
        #region Variables

        /// <summary>
        /// Full size handed to the map; starts as the virtual page size for the orientation and is
        /// replaced by each SizeChanged.
        /// </summary>
        private Size pageSize;
        /// <summary>
        /// True while the drawer is slid out, as set by ExecuteSlideAnimation; it makes
        /// UpdateMapViewport ignore the drawer's height and is forwarded to SetViewport.
        /// </summary>
        private bool isPanning;

        #endregion

        #region Properties

        /// <summary>
        /// Bound to the drawer in SetupPanoramaDrawer and replaced whenever the drawer reports a
        /// changed item.
        /// </summary>
        public MyCarLocationPanoramaDrawerModel MyCarLocationData { get; private set; }

        public string Address
        {
            set { this.MyCarLocationData.Address = value; }
        }

        public Panel RootPanel
        {
            get { return this.LayoutRoot; }
        }

        public bool IsPinnedToStart
        {
            set
            {
                // True selects the unpin title and subtitle, false the pin ones, so both lines
                // always change together.
                this.MyCarLocationData.PinToStartTitle = value
                                                             ? StringResources.wp_drive_myCarLocation_unpinFromStart_e0b
                                                             : StringResources.wp7_drive_PinToStart;
                this.MyCarLocationData.PinToStartSubTitle = value
                                                                ? StringResources.wp_drive_myCarLocation_unpinFromStartSubLine_e0a
                                                                : StringResources.wp_drive_myCarLocation_pinToStartSubLine_e0c;
            }
        }

        public IRichMap Map
        {
            get { return this.MapControl; }
        }

        public PanoramaDrawer PanoramaDrawer
        {
            get { return this.MyCarLocationPanoramaDrawer; }
        }

        #endregion

        #region Events

        public event RoutedEventHandler GetDirectionsItemClick;

        public event RoutedEventHandler PointMeThereItemClick;

        public event RoutedEventHandler DetailsItemClick;

        public event RoutedEventHandler ShareItemClick;

        public event RoutedEventHandler PinToStartItemClick;

        /// <summary>
        /// Raised at most once per page instance, on the first layout pass where the map viewport
        /// has positive width and height.
        /// </summary>
        public event EventHandler MapViewportReady;

        #endregion

        #region Constructors

        public MyCarLocationPage()
        {
            this.InitializeComponent();

            this.pageSize = ScreenResolutionHelper.GetVirtualPageSize(this.Orientation);
            this.SetupPanoramaDrawer();

            // LayoutUpdated fires on every layout pass; OnMapLayoutUpdated detaches itself once
            // the viewport has a real size.
            this.Map.RawMapControl.LayoutUpdated += this.OnMapLayoutUpdated;
        }

        #endregion

        #region Event Handlers

        private void OnMapLayoutUpdated(object sender, EventArgs e)
        {
            if (this.Map.Viewport.Width > 0 && this.Map.Viewport.Height > 0)
            {
                // Detaching first means later layout passes can't raise MapViewportReady again.
                this.Map.RawMapControl.LayoutUpdated -= this.OnMapLayoutUpdated;

                if (this.MapViewportReady != null)
                {
                    this.MapViewportReady(this, new EventArgs());
                }
            }
        }

        #endregion

        #region Methods

        public void ShowDisabledUI()
        {
            // Both this and ShowNormalUI also hide the progress indicator, so a pending save
            // indicator is cleared either way.
            this.MyCarLocationData.Enabled = false;
            this.HideProgressBar();
        }

        public void ShowNormalUI()
        {
            this.MyCarLocationData.Enabled = true;
            this.HideProgressBar();
        }

        public void ShowSavingCarLocationUI()
        {
            this.ShowProgressBar();
        }

        public void SetDistanceToMyCarLocation(double meters)
        {
            var convertedMeasure = DistanceHelper.GetReadableDistanceMeasure(meters);
            // The converted value and unit are joined with a single space.
            this.MyCarLocationData.Distance = string.Format("{0} {1}", convertedMeasure.Value, convertedMeasure.Unit);
        }

        private void SetupPanoramaDrawer()
        {
            this.MyCarLocationData = new MyCarLocationPanoramaDrawerModel();
            this.MyCarLocationPanoramaDrawer.ItemsSource = this.MyCarLocationData;
            // Opening and closing the drawer only swap the chevron image path in the model.
            this.MyCarLocationPanoramaDrawer.Opened += this.OnDrawerOpened;
            this.MyCarLocationPanoramaDrawer.Closed += this.OnDrawerClosed;
        }

        private void OnDrawerClosed(object sender, EventArgs e)
        {
            this.MyCarLocationData.ChevronPath = "/Assets/Images/Dashboard/chevron.png";
        }

        private void OnDrawerOpened(object sender, EventArgs e)
        {
            this.MyCarLocationData.ChevronPath = "/Assets/Images/Dashboard/chevron_down.png";
        }

        public void ShowProgressBar()
        {
            // The model's ReverseGeocoding visibility serves as the progress indicator for both
            // the saving and the normal states.
            this.MyCarLocationData.ReverseGeocoding = Visibility.Visible;
        }

        public void HideProgressBar()
        {
            this.MyCarLocationData.ReverseGeocoding = Visibility.Collapsed;
        }

        public void SlideInPanoramaDrawer()
        {
            // False shows the drawer and leaves panning mode; SlideOutPanoramaDrawer passes true
            // to hide it.
            this.ExecuteSlideAnimation(false);
        }

        public void SlideOutPanoramaDrawer()
        {
            this.ExecuteSlideAnimation(true);
        }

        public void UpdateMapViewport(double animationDuration = 0)
        {
            var mapSize = this.pageSize;
            var rect = mapSize;
            var isLandscape = this.Orientation.IsLandscape();

            // Example: page height 800 with drawer visible height 153 gives a visible rect 647
            // high at the top; while panning the full 800 is used.
            var visibleHeight = this.isPanning ? 0 : this.PanoramaDrawer.VisibleHeight;
            var diff = rect.Height - visibleHeight;
            if (diff > 0)
            {
                rect.Height = diff;
            }
            else
            {
                // A drawer taller than the page, or exactly as tall, leaves a zero-height visible
                // area instead of a negative one.
                rect.Height = 0; // Panorama height cannot be beyond map page height
            }

            var visibleViewport = new Rect(new Point(0, 0), rect);

            // The map gets both the visible rect and the full page size, plus the panning flag and
            // animation duration.
            this.Map.SetViewport(visibleViewport, mapSize, this.isPanning, animationDuration);
        }

        private void OnMyCarLocationPanoramaDrawerItemChanged(object sender, object e)
        {
            // The cast gives null for an item that isn't a MyCarLocationPanoramaDrawerModel.
            this.MyCarLocationData = e as MyCarLocationPanoramaDrawerModel;
        }

        private void OnPointMeThereItemClicked(object sender, RoutedEventArgs e)
        {
            // Each click handler raises its event again with the original sender and args, and
            // does nothing when there are no subscribers.
            if (this.PointMeThereItemClick != null)
            {
                this.PointMeThereItemClick(sender, e);
            }
        }

        private void OnGetDirectionsItemClicked(object sender, RoutedEventArgs e)
        {
            if (this.GetDirectionsItemClick != null)
            {
                this.GetDirectionsItemClick(sender, e);
            }
        }

        private void OnDetailsItemClicked(object sender, RoutedEventArgs e)
        {
            if (this.DetailsItemClick != null)
            {
                this.DetailsItemClick(sender, e);
            }
        }

        private void OnShareItemClicked(object sender, RoutedEventArgs e)
        {
            if (this.ShareItemClick != null)
            {
                this.ShareItemClick(sender, e);
            }
        }

        private void OnPinToStartItemClicked(object sender, RoutedEventArgs e)
        {
            if (this.PinToStartItemClick != null)
            {
                this.PinToStartItemClick(sender, e);
            }
        }

        private void ExecuteSlideAnimation(bool hide)
        {
            // Set before the viewport update below so the map size matches the drawer's new state.
            this.isPanning = hide;
            double from;
            double to;
            if (hide)
            {
                from = 0;
                // Hiding moves the drawer from offset 0 down by its visible height; showing runs
                // the same range in reverse.
                to = this.MyCarLocationPanoramaDrawer.VisibleHeight;
            }
            else
            {
                from = this.MyCarLocationPanoramaDrawer.VisibleHeight;
                to = 0;
            }

            // Stopping first lets a running slide restart cleanly with the new From and To values.
            this.SlideStoryboard.Stop();
            // The duration comes in milliseconds from the shared UI_Animation_Duration resource.
            this.SlideYAnimation.Duration = TimeSpan.FromMilliseconds(AppResources.Get<double>("UI_Animation_Duration"));
            this.SlideYAnimation.From = from;
            this.SlideYAnimation.To = to;
            this.SlideStoryboard.Begin();

            // The viewport is set right away with no animation rather than when the slide ends.
            this.UpdateMapViewport(0);
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The actual new size replaces the virtual size read in the constructor.
            this.pageSize = e.NewSize;
            this.UpdateMapViewport(0);
        }

        private void OnOrientationChanged(object sender, Microsoft.Phone.Controls.OrientationChangedEventArgs e)
        {
            // Any orientation with the Portrait flag bit set gets 153 and all others get 100, and
            // then the viewport is recomputed from the drawer's current visible height.
            if ((e.Orientation & Microsoft.Phone.Controls.PageOrientation.Portrait) == Microsoft.Phone.Controls.PageOrientation.Portrait)
            {
                this.PanoramaDrawer.VisibleItemHeight = 153;
            }
            else
            {
                this.PanoramaDrawer.VisibleItemHeight = 100;
            }

            this.UpdateMapViewport(0);
        }

        #endregion
    }
}
