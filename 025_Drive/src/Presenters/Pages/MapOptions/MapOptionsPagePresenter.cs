/*
 * Drives the map options list page. Each time the page is shown, it reads the map, guidance and
 * traffic settings and pushes subtitles, icons, checkbox states and visibility into the page.
 * Checkbox items (landmarks, favorites on map, auto zoom) write the new value straight to the map
 * settings and reload only their own item, while the other items navigate to a detail page. Setup
 * must run first, because it stores the page and the three settings services that every other
 * method uses. State is reloaded on NavigatedTo rather than in Setup, so changes made on a detail
 * page appear when this page is shown again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Drive.Controls.Toolkit;
using Drive.FrameworkExtensions;
using Drive.Pages.MapOptions.Interfaces;
using Drive.Services.Interfaces;
using Drive.Utils;
using StringResources = Drive.Common.Assets.i18n.StringResources;

namespace Drive.Presenters.Pages.MapOptions
{
    public class MapOptionsPagePresenter : ApplicationPagePresenter
    {
        /// <summary>
        /// Folder prefix joined with a file name to build an icon path, e.g. "/ListIcons/" +
        /// "3d.png" gives "/ListIcons/3d.png".
        /// </summary>
        private const string IMAGE_PATH = "/ListIcons/";

        private IMapOptionsPage mapOptionsPage;
        private IMapSettingsService mapSettings;
        private IGuidanceSettingsService guidanceSettings;
        private ITrafficSettingsService trafficSettings;

        /// <summary>
        /// Stores the page and settings services, then wires the click handlers; item state is not
        /// loaded here but in OnNavigatedTo.
        /// </summary>
        public override void Setup(IPage page)
        {
            mapOptionsPage = (IMapOptionsPage)page;
            mapSettings = ApplicationContext.Services.MapSettings;
            guidanceSettings = ApplicationContext.Services.GuidanceSettings;
            trafficSettings = ApplicationContext.Services.TrafficSettings;

            mapOptionsPage.TrafficFlowsClick += OnTrafficFlowsClick;
            mapOptionsPage.LandmarksClick += OnLandmarksClicked;
            mapOptionsPage.MapColorsClick += OnMapColorsClicked;
            mapOptionsPage.MapOrientationClick += OnMapOrientationClicked;
            mapOptionsPage.ManageMapsClick += OnManageMapsClicked;
            mapOptionsPage.FavoritesOnMapClick += OnFavoritesOnMapClicked;
            mapOptionsPage.AutoZoomClick += this.OnAutoZoomClicked;
            mapOptionsPage.PoiCategoriesClick += this.OnPoiCategoriesClicked;

            page.NavigatedTo += OnNavigatedTo;
        }

        /// <summary>
        /// Refreshes the seven items that show setting state; the manage maps item has none and is
        /// not touched.
        /// </summary>
        private void LoadListItemsState()
        {
            LoadLandmarksState();
            LoadMapColorsState();
            LoadMapOrientationState();
            LoadFavoritesOnMapState();
            LoadAutoZoomState();
            LoadPoiCategoriesState();
            LoadTrafficFlowState();
        }

        /// <summary>
        /// The traffic item only shows an on/off subtitle; the value itself is changed on the
        /// separate traffic flows page.
        /// </summary>
        private void LoadTrafficFlowState()
        {
            var trafficEnabled = trafficSettings.TrafficEnabled;
            var subTitle = trafficEnabled ?
                StringResources.wp_drive_mapSettings_trafficFlowsStatusOn_a11 :
                StringResources.wp_drive_mapSettings_trafficFlowsStatusOff_a12;
            mapOptionsPage.SetTrafficFlowsItemSubtitle(subTitle);
        }

        private void LoadLandmarksState()
        {
            // When the Landmarks feature is off, the checkbox value and subtitle are left as they
            // are and only the visibility is set; visibility is set in both cases.
            var landmarkControlVisible = FeatureSwitcher.IsEnabled(FeatureSwitcher.Feature.Landmarks);
            if (landmarkControlVisible)
            {
                var landmarksShown = mapSettings.Landmarks;
                var subtitle = landmarksShown ?
                    StringResources.WP_Drive_Settings_Landmarks_Shown :
                    StringResources.WP_Drive_Settings_Landmarks_Hidden;
                mapOptionsPage.SetLandmarksCheckBox(landmarksShown, subtitle);
            }

            mapOptionsPage.SetLandmarksCheckBoxVisible(landmarkControlVisible);
        }

        /// <summary>
        /// Maps the day/night mode to a subtitle and an icon; an unrecognized mode leaves both the
        /// subtitle and the icon path empty.
        /// </summary>
        private void LoadMapColorsState()
        {
            string subText;
            string icon = "";
            switch (mapSettings.DayNightMode)
            {
                case DayNightModes.Day:
                    subText = StringResources.wp7_drive_day_subitem;
                    icon = IMAGE_PATH + "daymode.png";
                    break;
                case DayNightModes.Night:
                    subText = StringResources.wp7_drive_night_subitem;
                    icon = IMAGE_PATH + "nightmode.png";
                    break;
                case DayNightModes.Auto:
                    subText = StringResources.wp7_drive_auto_subitem;
                    icon = IMAGE_PATH + "automatic.png";
                    break;
                default:
                    subText = "";
                    break;
            }
            BitmapImage bitmapImage = FwUtils.GetBitmapImage(icon);
            mapOptionsPage.SetMapColorsItem(subText, bitmapImage);
        }

        private void LoadMapOrientationState()
        {
            string subText;
            string icon = "";

            // North-up takes precedence: with NorthUpTracking true the item shows north up
            // whatever Perspective3D holds, and only otherwise does Perspective3D choose between
            // 3D and 2D track-up. MapOrientationsPagePresenter derives its selection the same way.
            if (guidanceSettings.NorthUpTracking)
            {
                subText = StringResources.WP8_Drive_Settings_Map_options_Radio_North_up;
                icon = IMAGE_PATH + "north_up.png";
            }
            else
            {
                if (mapSettings.Perspective3D)
                {
                    subText = StringResources.wp7_drive_3d_tgl;
                    icon = IMAGE_PATH + "3d.png";
                }
                else
                {
                    subText = StringResources.wp_drive_compass_2DTrack;
                    icon = IMAGE_PATH + "2d.png";
                }
            }

            BitmapImage bitmapImage = FwUtils.GetBitmapImage(icon);
            mapOptionsPage.SetMapOrientationItem(subText, bitmapImage);
        }

        private void LoadFavoritesOnMapState()
        {
            var favOnMap = mapSettings.ShowFavoritesOnMap;
            var subtitle = favOnMap ? StringResources.WP_Drive_Settings_Fav_Shown : StringResources.WP_Drive_Settings_Fav_Hidden;
            mapOptionsPage.SetFavoritesOnMapCheckBox(favOnMap, subtitle);
        }

        private void LoadAutoZoomState()
        {
            var autoZoom = mapSettings.AutoZoom;
            var subtitle = autoZoom ? StringResources.WP_Drive_Settings_AutoZoom_TurnedOn : StringResources.WP_Drive_Settings_AutoZoom_TurnedOff;
            mapOptionsPage.SetAutoZoomCheckBox(autoZoom, subtitle);
        }

        private void LoadPoiCategoriesState()
        {
            // Same visibility rule as landmarks: the subtitle is built only when the PoiCategories
            // feature is on, and the item is hidden otherwise.
            var isVisible = FeatureSwitcher.IsEnabled(FeatureSwitcher.Feature.PoiCategories);
            if (isVisible)
            {
                var poiSubTitle = "";
                var poiCategoryTitles = new List<string>();
                foreach (PoiCategoryBundle poiCategoryBundle in mapSettings.PoiCategories)
                {
                    poiCategoryTitles.Add(PoiCategoryHelper.GetPoiCategoryBundleTitle(poiCategoryBundle));
                }
                // Aggregate without a seed throws on an empty sequence, hence the count check;
                // with no categories the subtitle stays empty. Example: titles Parking and Fuel
                // are sorted and joined to "Fuel, Parking".
                if (poiCategoryTitles.Count > 0)
                {
                    poiSubTitle = poiCategoryTitles.OrderBy(x => x).Aggregate((a, b) => a + ", " + b);
                }
                mapOptionsPage.SetPoiCategoriesItem(poiSubTitle);
            }
            mapOptionsPage.SetPoiCategoryItemVisible(isVisible);
        }

        private void OnTrafficFlowsClick(object sender, RoutedEventArgs e)
        {
            NavigationHelper.Navigate("/Pages/MapOptions/TrafficFlowsSettingsPage.xaml");
        }

        /// <summary>
        /// Expects the sender to be the landmarks CheckBox with a non-null IsChecked. The value is
        /// saved first and the item is then reloaded, so the subtitle reflects what the settings
        /// report afterwards.
        /// </summary>
        private void OnLandmarksClicked(object sender, RoutedEventArgs e)
        {
            var checkbox = sender as CheckBox;
            var showLandmarks = checkbox.IsChecked.Value;
            mapSettings.Landmarks = showLandmarks;
            LoadLandmarksState();
        }

        private void OnMapColorsClicked(object sender, RoutedEventArgs e)
        {
            NavigationHelper.Navigate("/Pages/MapOptions/MapColorsSettingsPage.xaml");
        }

        private void OnMapOrientationClicked(object sender, RoutedEventArgs e)
        {
            NavigationHelper.Navigate("/Pages/MapOptions/MapOrientationsPage.xaml");
        }

        private void OnManageMapsClicked(object sender, RoutedEventArgs e)
        {
            NavigationHelper.Navigate("/Pages/MapOptions/ManageMapsPage.xaml");
        }

        /// <summary>
        /// Same pattern as the landmarks handler: save the checkbox value, then rebuild the item
        /// from the stored setting.
        /// </summary>
        private void OnFavoritesOnMapClicked(object sender, RoutedEventArgs e)
        {
            var checkbox = sender as CheckBox;
            var checkboxState = checkbox.IsChecked.Value;
            mapSettings.ShowFavoritesOnMap = checkboxState;
            LoadFavoritesOnMapState();
        }

        /// <summary>
        /// Saves the auto zoom value and redraws its item the same way.
        /// </summary>
        private void OnAutoZoomClicked(object sender, RoutedEventArgs e)
        {
            var checkbox = sender as CheckBox;
            var checkboxState = checkbox.IsChecked.Value;
            mapSettings.AutoZoom = checkboxState;
            LoadAutoZoomState();
        }

        private void OnPoiCategoriesClicked(object sender, RoutedEventArgs e)
        {
            NavigationHelper.Navigate("/Pages/MapOptions/PoiCategoryPage.xaml");
        }

        /// <summary>
        /// Runs on every arrival at the page, including returns from the detail pages opened by the
        /// navigation handlers, so their changes are shown.
        /// </summary>
        private void OnNavigatedTo(object sender, NavigationEventArgs e)
        {
            LoadListItemsState();
        }
    }
}
