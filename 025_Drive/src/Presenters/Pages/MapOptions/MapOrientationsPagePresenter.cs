/*
 * Lets the user pick one of three map orientations, which are stored across two settings:
 * NorthUpTracking in the guidance settings and Perspective3D in the map settings. On each
 * NavigatedTo the current pair is turned into a MapOrientation and selected on the page. A click
 * writes the chosen pair back and then leaves the settings pages.
 */
using System.Windows.Navigation;
using Drive.FrameworkExtensions;
using Drive.Pages.MapOptions.Interfaces;
using Drive.Services.Interfaces;

namespace Drive.Presenters.Pages.MapOptions
{
    public class MapOrientationsPagePresenter : ApplicationPagePresenter
    {
        private IMapOrientationsPage mapOrientationsPage;
        private IMapSettingsService mapSettings;
        private IGuidanceSettingsService guidanceSettings;

        public override void Setup(IPage page)
        {
            mapOrientationsPage = (IMapOrientationsPage)page;
            mapSettings = ApplicationContext.Services.MapSettings;
            guidanceSettings = ApplicationContext.Services.GuidanceSettings;

            mapOrientationsPage.ItemClick += OnItemClicked;
            page.NavigatedTo += OnNavigatedTo;
        }

        private void LoadItemStates()
        {
            MapOrientation mapOrientation;
            // North-up wins regardless of the 3D flag, matching how the map options list labels
            // this item.
            if (guidanceSettings.NorthUpTracking)
            {
                mapOrientation = MapOrientation.NorthUp2D;
            }
            else
            {
                if (mapSettings.Perspective3D)
                {
                    mapOrientation = MapOrientation.TrackUp3D;
                }
                else
                {
                    mapOrientation = MapOrientation.TrackUp2D;
                }
            }
            mapOrientationsPage.SetMapOrientation(mapOrientation);
        }

        private void OnItemClicked(object sender, EventArgs<MapOrientation> e)
        {
            bool perspective3D;
            bool northUpTracking;

            // Example: TrackUp2D writes Perspective3D false and NorthUpTracking false; NorthUp2D
            // and any unknown value write false and true.
            switch (e.Value)
            {
                case MapOrientation.TrackUp3D:
                    perspective3D = true;
                    northUpTracking = false;
                    break;
                case MapOrientation.TrackUp2D:
                    perspective3D = false;
                    northUpTracking = false;
                    break;
                case MapOrientation.NorthUp2D:
                default:
                    perspective3D = false;
                    northUpTracking = true;
                    break;
            }

            mapSettings.Perspective3D = perspective3D;
            guidanceSettings.NorthUpTracking = northUpTracking;

            // The app returns to the first page only when both services report the values just
            // written; otherwise the selection is redrawn from what the services actually hold.
            if (mapSettings.Perspective3D == perspective3D && guidanceSettings.NorthUpTracking == northUpTracking)
            {
                NavigationHelper.PopToFirstPage();
                return;
            }
            LoadItemStates();
        }

        private void OnNavigatedTo(object sender, NavigationEventArgs e)
        {
            LoadItemStates();
        }
    }
}
