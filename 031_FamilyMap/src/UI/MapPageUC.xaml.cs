/*
 * Draws and manages a Windows Phone map: a colored accuracy ring per asset, landmark icons and a
 * strip of arrow images that point toward located assets outside the visible area. Each asset ring
 * is two transparent-filled polygons, a wide white ring under a narrower colored one, and both are
 * tracked by asset id in two dictionaries so they can be replaced, recolored, resized, zoomed to
 * or removed later. Landmark icons are PlaceIconViewUC overlays, each in its own MapLayer, found
 * again by scanning every layer and reading the icon's Tag and placeId or text. Taps go back to
 * the host through circleTapped and selectedPlaceChangeDelegate. The static requireTouchOnMap flag
 * lets code that zooms the map stop the next map tap from hiding the place popups.
 */
using LLDataManager;
using DALVERO;
using LLFinderAPI;
using CyvoTro;
using static CyvoTro.Constants;
using Microsoft.Phone.Maps.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace FamilyMap.UI
{
    public partial class MapPageUC : UserControl
    {
        //WidthThick, WidthThin
        const double WIDTH_THICK = 8, WIDTH_THIN = 4,WIDTH_THICK_OVERLAY=16,WIDTH_THIN_OVERLAY=8;
        /// <summary>
        /// Called with the landmark name when a place icon is tapped; when it is null the tap is
        /// not passed on.
        /// </summary>
        public NotifySelectedPlaceChangeDelegate selectedPlaceChangeDelegate; //HomeMapPage delegate
        //Dictionary containing List of all Polygon circle along with AssetId
        private Dictionary<long, MapPolygon> polyCircleDict;
        /// <summary>
        /// White under-rings keyed by asset id. AddCirclePath creates this dictionary before
        /// polyCircleDict, so whenever polyCircleDict exists this one does too, which RemoveCircle
        /// relies on when it skips the null check.
        /// </summary>
        private Dictionary<long, MapPolygon> polyOverlayCircleDict;
        /// <summary>
        /// Invoked by Map_Tapped with the geo coordinate under the tap point; when it is null the
        /// coordinate is not computed.
        /// </summary>
        public CircleTap circleTapped;
        /// <summary>
        /// Read from local storage for the current user name on Loaded, and stored again each time
        /// ChangeMapType runs.
        /// </summary>
        public MapViewType mapType;
        /// <summary>
        /// Set by AddCirclePath to the center of the most recent ring.
        /// </summary>
        public GeoCoordinate testLatLong;
        private bool isShowCirclePin = false;
        /// <summary>
        /// Static, so it is shared by every instance. Map_Tapped reads it and then sets it back to
        /// true, so setting it to false suppresses popup hiding for one tap only.
        /// </summary>
        public static bool requireTouchOnMap = true; //Set to false by any method doing programamtic zoom so that PlaceViewUIC will not get closed

        public bool IsShowCirclePin
        {
            get
            {
                return isShowCirclePin;
            }
            set
            {
                isShowCirclePin = value;
                // Only a value of true attaches map_MouseMove, so the arrows follow the mouse;
                // assigning false detaches nothing.
                if (isShowCirclePin)
                {
                    map.MouseMove += new MouseEventHandler(map_MouseMove);
                }
            }
        }

        public MapPageUC() // C_Tor  
        {
            InitializeComponent();
            // Restoring the map type waits for Loaded, while the default location is queued on the
            // dispatcher and runs after the constructor returns.
            Loaded += MapPageUC_Loaded;
            SetDefaultMapLocation();
        }
        /// <summary>
        /// Map center changed Event listener
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void map_CenterChanged(object sender, MapCenterChangedEventArgs e)
        {
            // A new center moves every asset to a different viewport position, so the arrows are
            // recomputed.
            AdjustOffScreenPins();
        }
        /// <summary>
        /// Mouse moved listener for Desktop view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void map_MouseMove(object sender, MouseEventArgs e)
        {
            AdjustOffScreenPins();
        }
        /// <summary>
        /// Pagg loaded listener
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MapPageUC_Loaded(object sender, RoutedEventArgs e)
        {
            // ChangeMapType saves this same value again under the same user name and applies it to
            // the map.
            mapType = LocalStorageManager.GetLocalStorage().GetMapType(AccountManager.Instance.UserName);
            ChangeMapType(mapType);
        }

        /// <summary>
        /// Set default map location 
        /// </summary>
        /// Hard coded since sometimes emulators does not have location set
        public void SetDefaultMapLocation()
        {
            // Queued to the UI thread; the map null check further down covers the case where the
            // map is not there when this runs.
            Dispatcher.BeginInvoke(() =>
                {
                    GeoCoordinate geoCoordinate = new GeoCoordinate();
                    double lat;
                    double lng;
                    // Fallback order for lat and lng: last located position from storage, then the
                    // account's default coordinate, then a fixed coordinate. These values are used
                    // only when there is no live position.
                    TLongLat longLat = LocalStorageManager.GetLocalStorage().GetLastLocatedLatandLong();
                    if (longLat != null)
                    {
                        // MapUtils converts the stored latitude and longitude representation to a
                        // double before it is assigned.
                        lng = MapUtils.GetDoubleFromLatAndLog(longLat.longitude);
                        lat = MapUtils.GetDoubleFromLatAndLog(longLat.latitude);
                    }
                    else
                    {
                        if (AccountManager.Instance.DefaultCoord != null)
                        {
                            lng = MapUtils.GetDoubleFromLatAndLog(AccountManager.Instance.DefaultCoord.longitude);
                            lat = MapUtils.GetDoubleFromLatAndLog(AccountManager.Instance.DefaultCoord.latitude);
                        }
                        else
                        {
                            lat = 37.83466;
                            lng = -122.29194;
                        }
                    }
                    try
                    {
                        // A live position takes priority over every stored fallback.
                        if (GeocodeManager.Instance.CurrentPosition != null)
                        {
                            geoCoordinate.Latitude = GeocodeManager.Instance.CurrentPosition.Coordinate.Latitude;
                            geoCoordinate.Longitude = GeocodeManager.Instance.CurrentPosition.Coordinate.Longitude;
                        }
                        else
                        {
                            geoCoordinate.Latitude = lat;
                            geoCoordinate.Longitude = lng;
                        }
                    }
                    catch (Exception)
                    {
                        // If reading the live position throws, the fixed coordinate is used
                        // directly and the computed lat and lng are ignored.
                        geoCoordinate.Latitude = 37.83466;
                        geoCoordinate.Longitude = -122.29194;
                    }
                    if (map != null)
                    {
                        // Zoom 14 with no animation, so the first view appears without a
                        // transition.
                        map.SetView(geoCoordinate, 14, MapAnimationKind.None);
                    }
                });
        }

        /// <summary>
        /// Used to Notify HomeMapPage that an empty map space has been touched
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Map_Tapped(object sender, GestureEventArgs e)
        {
            if (circleTapped != null)
            {
                // The tap point is in map viewport pixels and is converted to a geo coordinate
                // before the callback receives it.
                Point p = e.GetPosition(map);
                GeoCoordinate locationTouched = map.ConvertViewportPointToGeoCoordinate(p);
                circleTapped(locationTouched);
            }
            // When a programmatic zoom has set the flag to false, only this hide is skipped; the
            // reset below turns it back on for later taps.
            if (MapPageUC.requireTouchOnMap)
            {
                HideAllPlaceInfoPopups();
            }
            MapPageUC.requireTouchOnMap = true;
        }
        /// <summary>
        /// Changes map type
        /// </summary>
        /// <param name="mapMode"></param>
        public void ChangeMapType(MapViewType mapMode)
        {
            mapType = mapMode;
            // Saved before it is applied, keyed by the current user name, so the choice is
            // restored on the next Loaded.
            LocalStorageManager.GetLocalStorage().SetMapType(mapType, AccountManager.Instance.UserName);
            // IXNOTIAUtils maps the stored view type onto the map control's CartographicMode.
            map.CartographicMode = IXNOTIAUtils.GetWP8MapType(mapType);
        }

        /// <summary>
        /// Removes the circle with given assetId
        /// </summary>
        /// <param name="assetID"></param>
        public void RemoveCircle(long assetID)
        {
            // The white ring is removed only when a colored ring is tracked for the id; by then
            // polyOverlayCircleDict is known to exist. An unknown id, or a call before any tracked
            // ring, does nothing.
            if (polyCircleDict != null && polyCircleDict.ContainsKey(assetID))
            {
                MapPolygon polyCircle = polyCircleDict[assetID];
                map.MapElements.Remove(polyCircle);
                polyCircleDict.Remove(assetID);
                if (polyOverlayCircleDict.ContainsKey(assetID))
                {
                    MapPolygon polyOverlayCircle = polyOverlayCircleDict[assetID];
                    map.MapElements.Remove(polyOverlayCircle);
                    polyOverlayCircleDict.Remove(assetID);
                }
            }
        }
        /// <summary>
        /// Highlightes the circle with given assetId
        /// </summary>
        /// <param name="assetID"></param>
        public void HighlightCircle(long assetId)
        {
            // A zero margin lets the ring's bounding rectangle fill the whole map area.
            ChangeSelectedCircleView(assetId, new Thickness(0, 0, 0, 0));
        }
        /// <summary>
        /// Adds the given Circle 
        /// </summary>
        /// <param name="geoCoordinate"></param>
        /// <param name="stroke"></param>
        /// <param name="strokeThickness"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public GeoCoordinateCollection AddCirclePath(GeoCoordinate geoCoordinate, Color stroke, HaloWidth haloWidth, long id = -1)
        {
            testLatLong = geoCoordinate;
            // Any id other than -1 replaces that asset's existing rings. With -1 the rings are
            // drawn but not tracked, so only ClearCirclesOnMap removes them.
            if (id != -1)
            {
                RemoveCircle(id);
            }
            double strokeThicknessToBeUsed = 0;
            double overlayStrokeThicknessToBeUsed = 0;
            // Thick gives a colored stroke of 8 over a white stroke of 16; any other HaloWidth
            // gives 4 over 8.
            if (haloWidth == HaloWidth.Thick)
            {
                strokeThicknessToBeUsed = WIDTH_THICK;
                overlayStrokeThicknessToBeUsed = WIDTH_THICK_OVERLAY;
            }
            else
            {
                strokeThicknessToBeUsed = WIDTH_THIN; 
                overlayStrokeThicknessToBeUsed = WIDTH_THIN_OVERLAY;
            }
            //Adding overlay white line
            MapPolygon polyCircleOverlay = new MapPolygon();
            // Alpha 0 makes the fill fully transparent, so only the ring outline shows and the
            // area inside stays visible.
            polyCircleOverlay.FillColor = Color.FromArgb(0x00, 0x00, 0x00, 0x00);
            polyCircleOverlay.StrokeColor = Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF);
            polyCircleOverlay.StrokeThickness = overlayStrokeThicknessToBeUsed;
            polyCircleOverlay.StrokeDashed = false;
            // The coordinate's HorizontalAccuracy is passed as the radius, so the ring size
            // follows the location's accuracy.
            polyCircleOverlay.Path = MapUtils.CreateCircle(geoCoordinate, geoCoordinate.HorizontalAccuracy);
            // Added before the colored ring, so it sits earlier in MapElements and is drawn
            // underneath.
            map.MapElements.Add(polyCircleOverlay);
            if (id != -1)
            {
                if (polyOverlayCircleDict == null)
                {
                    polyOverlayCircleDict = new Dictionary<long, MapPolygon>();
                }
                else if (polyOverlayCircleDict.ContainsKey(id))
                {
                    MapPolygon polyOverlayCircle = polyOverlayCircleDict[id];
                    map.MapElements.Remove(polyOverlayCircle);
                    polyOverlayCircleDict.Remove(id);
                }
                polyOverlayCircleDict[id] = polyCircleOverlay;
            }
            //Adding dynamic circle line
            MapPolygon polyCircle = new MapPolygon();
            polyCircle.FillColor = Color.FromArgb(0x00, 0x00, 0x00, 0x00);
            polyCircle.StrokeColor = stroke;
            polyCircle.StrokeThickness = strokeThicknessToBeUsed;
            polyCircle.StrokeDashed = false;
            polyCircle.Path = MapUtils.CreateCircle(geoCoordinate, geoCoordinate.HorizontalAccuracy);
            // Added after the white ring, so the colored line is drawn on top of it.
            map.MapElements.Add(polyCircle);
            if (id != -1)
            {
                if (polyCircleDict == null)
                {
                    polyCircleDict = new Dictionary<long, MapPolygon>();
                }
                else if (polyCircleDict.ContainsKey(id))
                {
                    MapPolygon polyCircleToRemove = polyCircleDict[id];
                    map.MapElements.Remove(polyCircleToRemove);
                    polyCircleDict.Remove(id);
                }
                polyCircleDict[id] = polyCircle;
            }
            // AddCircle fits the view to this path; it has the same center and radius as the white
            // ring's path.
            return polyCircle.Path;
        }

        /// <summary>
        /// Adds circle to a map along with a given margin
        /// </summary>
        /// <param name="geoCoordinate"></param>
        /// <param name="margin"></param>
        /// <param name="stroke"></param>
        /// <param name="strokeThickness"></param>
        /// <param name="assetId"></param>
        public void AddCircle(GeoCoordinate geoCoordinate, Thickness margin, Color stroke, HaloWidth strokeThickness, long assetId)
        {
            // The ring is drawn first, then the map is fitted to the ring's bounding rectangle
            // inside the given margin.
            GeoCoordinateCollection geoCoordinateCollection = AddCirclePath(geoCoordinate, stroke, strokeThickness, assetId);
            LocationRectangle locationRect = MapUtils.GetLocationsRect(geoCoordinateCollection);
            SetView(locationRect, margin);
        }
        /// <summary>
        /// Position map to given bounding rect
        /// </summary>
        /// <param name="boundingRect"></param>
        /// <param name="margin"></param>
        public void SetView(LocationRectangle boundingRect, Thickness margin)
        {
            map.SetView(boundingRect, margin);
        }

        /// <summary>
        /// Clear all circle on the map
        /// </summary>
        public void ClearCirclesOnMap()
        {
            // Removes every map element, including untracked rings drawn with id -1. Landmark
            // icons live in map.Layers and are not affected.
            map.MapElements.Clear();
            if (polyCircleDict != null)
            {
                polyCircleDict.Clear();
            }
            if (polyOverlayCircleDict != null)
            {
                polyOverlayCircleDict.Clear();
            }
        }
        /// <summary>
        /// Change the views to any given centre
        /// </summary>
        /// <param name="center"></param>
        /// <param name="zoomLevel"></param>
        /// <param name="animationKind"></param>
        public void SetView(GeoCoordinate center, double zoomLevel, MapAnimationKind animationKind)
        {
            map.SetView(center, zoomLevel, animationKind);
        }
        /// <summary>
        /// Used to set margin
        /// </summary>
        /// <param name="margin"></param>
        public void SetMargin(Thickness margin)
        {
            map.Margin = margin;
        }
        /// <summary>
        /// Adding place Icon to map
        /// </summary>
        /// <param name="geoCoordinate"></param>
        /// <param name="placeName"></param>
        /// <param name="landmarkId"></param>
        public void AddPlacesIcon(GeoCoordinate geoCoordinate, string placeName, long landmarkId)
        {
            // Each icon gets its own layer, and its Tag marks it as a Landmark so the popup and
            // rename scans find it.
            MapLayer ml = new MapLayer();
            MapOverlay mpOverlay = new MapOverlay();
            PlaceIconViewUC placeIconView = new PlaceIconViewUC();
            placeIconView.placeId = landmarkId;
            placeIconView.iconTappedDelegate += PlacesIconTapped;
            placeIconView.SetPlacetext(placeName);
            mpOverlay.Content = placeIconView;
            placeIconView.Tag = PlacesOverlayType.Landmark;
            mpOverlay.GeoCoordinate = geoCoordinate;
            ml.Add(mpOverlay);
            map.Layers.Add(ml);
            // The map centers on the new icon at zoom 15 with a linear animation.
            map.SetView(geoCoordinate, 15, MapAnimationKind.Linear);

        }

        /// <summary>
        /// Notifies HomeMapPage when any place icon is tapped
        /// </summary>
        /// <param name="landmarkName"></param>
        private void PlacesIconTapped(string landmarkName)
        {
            HideAllPlaceInfoPopups();//Hide other popups
            NotifyPlaceMapPage(landmarkName);//Open popup for tapped place
        }
        /// <summary>
        /// Notifies HomeMapPage
        /// </summary>
        /// <param name="name"></param>
        private void NotifyPlaceMapPage(string name)
        {
            if (selectedPlaceChangeDelegate != null)
            {
                selectedPlaceChangeDelegate(name);
            }
        }
        /// <summary>
        /// Changes circle thikness
        /// </summary>
        /// <param name="assetId"></param>
        /// <param name="haloWidth"></param>
        public void ChangeCircleThikness(long assetId, HaloWidth haloWidth)
        {
            // The white ring is handled first, so when Thick moves both rings to the top, the
            // colored ring is added last and stays above its white ring.
            if (polyOverlayCircleDict != null && polyOverlayCircleDict.ContainsKey(assetId))
            {
                MapPolygon polyCircle = polyOverlayCircleDict[assetId];
                ChangeCircleThikness(polyCircle, haloWidth, true);
            }
            if (polyCircleDict != null && polyCircleDict.ContainsKey(assetId))
            {
                MapPolygon polyCircle = polyCircleDict[assetId];
                ChangeCircleThikness(polyCircle, haloWidth, false);
            }
        }
        /// <summary>
        /// Changes Circle thikness
        /// </summary>
        /// <param name="polyCircle"></param>
        /// <param name="haloWidth"></param>
        private void ChangeCircleThikness(MapPolygon polyCircle, HaloWidth haloWidth, bool isOverlay)
        {
            double haloWidthDouble = 0;
            if (haloWidth == HaloWidth.Thick)
            {
                haloWidthDouble = isOverlay ? WIDTH_THICK_OVERLAY:WIDTH_THICK;
                polyCircle.StrokeThickness = haloWidthDouble;
                //To draw circle on top ie behind are circle
                map.MapElements.Remove(polyCircle);
                map.MapElements.Add(polyCircle);
            }
            else
            {
                haloWidthDouble = isOverlay ? WIDTH_THIN_OVERLAY: WIDTH_THIN;
                polyCircle.StrokeThickness = haloWidthDouble;
            }
        }
        /// <summary>
        /// Load all places on to the map
        /// </summary>
        public void DrawAllPlacesOnMap()
        {
            MapLayer ml = null;
            MapOverlay mpOverlay = null;
            PlaceIconViewUC placeIconView = null;
            // Adds one layer per landmark and does not move the map; calling it again adds a
            // second set of icons.
            foreach (TLandmark landmark in LandmarkManager.Instance.Landmarks)
            {
                ml = new MapLayer();
                mpOverlay = new MapOverlay();
                placeIconView = new PlaceIconViewUC();
                placeIconView.placeId = landmark.id;
                placeIconView.iconTappedDelegate += PlacesIconTapped;
                placeIconView.SetPlacetext(landmark.name);
                mpOverlay.Content = placeIconView;
                placeIconView.Tag = PlacesOverlayType.Landmark;
                GeoCoordinate geoCoordinate = new GeoCoordinate(MapUtils.GetDoubleFromLatAndLog(landmark.location.latitude), MapUtils.GetDoubleFromLatAndLog(landmark.location.longitude));
                mpOverlay.GeoCoordinate = geoCoordinate;
                ml.Add(mpOverlay);
                map.Layers.Add(ml);
            }
            // After the landmarks are added, any Blank overlays already on the map are cleared.
            RemoveAllUnwantedPopups();
        }
        /// <summary>
        /// Removes all unwanted popups from the map
        /// </summary>
        public void RemoveAllUnwantedPopups()
        {
            PlaceIconViewUC placeIconView;
            foreach (MapLayer mapLayer in map.Layers)
            {
                if (mapLayer.Count > 0)
                {
                    foreach (MapOverlay mapOverlay in mapLayer)
                    {
                        // Every overlay on every layer is cast to PlaceIconViewUC and its Tag to
                        // PlacesOverlayType, so the layers may hold only such icons with that tag
                        // set.
                        placeIconView = (PlaceIconViewUC)mapOverlay.Content;
                        if ((PlacesOverlayType)(placeIconView).Tag == PlacesOverlayType.Blank)
                        {
                            mapLayer.Remove(mapOverlay);
                            // The break ends this layer's scan right after the removal, so each
                            // call removes at most one Blank overlay per layer.
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Shows popup for place with given placeId
        /// </summary>
        /// <param name="placeId"></param>
        public void ShowPopupForPlace(long placeId)
        {
            PlaceIconViewUC placeIconView;
            foreach (MapLayer mapLayer in map.Layers)
            {
                if (mapLayer.Count > 0)
                {
                    foreach (MapOverlay mapOverlay in mapLayer)
                    {
                        placeIconView = (PlaceIconViewUC)mapOverlay.Content;
                        // Matched by id and Landmark tag; the break stops only the inner loop, so
                        // every layer is still scanned.
                        if ((PlacesOverlayType)(placeIconView).Tag == PlacesOverlayType.Landmark && placeId == placeIconView.placeId)
                        {
                            placeIconView.ShowPopup();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Changes circle color
        /// </summary>
        /// <param name="id"></param>
        /// <param name="color"></param>
        public void ChangeCircleColor(long id, Color color)
        {
            if (polyCircleDict != null && polyCircleDict.ContainsKey(id))
            {
                MapPolygon polyCircle = polyCircleDict[id];
                // Only the colored ring changes color; the white ring under it stays white.
                polyCircle.StrokeColor = color;
            }
        }
        /// <summary>
        /// Hides popup when not required ie when we tap on map
        /// </summary>
        public void HideAllPlaceInfoPopups()
        {
            // Blank overlays are removed first, then each landmark icon is reset to its icon-only
            // state.
            RemoveAllUnwantedPopups();
            PlaceIconViewUC placeIconView;
            foreach (MapLayer mapLayer in map.Layers)
            {
                if (mapLayer.Count > 0)
                {
                    foreach (MapOverlay mapOverlay in mapLayer)
                    {
                        placeIconView = (PlaceIconViewUC)mapOverlay.Content;
                        if ((PlacesOverlayType)placeIconView.Tag == PlacesOverlayType.Landmark)
                        {
                            placeIconView.ShowOnlyHomeIcon(true, false);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Used update any changes in Place name when Place is edited
        /// </summary>
        /// <param name="oldPlaceName"></param>
        /// <param name="updatePlaceName"></param>
        public void UpdatePlaceNameOnIcon(string oldPlaceName, string updatePlaceName)
        {
            PlaceIconViewUC placeIconView;
            foreach (MapLayer mapLayer in map.Layers)
            {
                if (mapLayer.Count > 0)
                {
                    foreach (MapOverlay mapOverlay in mapLayer)
                    {
                        placeIconView = (PlaceIconViewUC)mapOverlay.Content;
                        // Matched by the text shown on the icon, not by id, so each layer that
                        // shows oldPlaceName is renamed.
                        if ((PlacesOverlayType)(placeIconView).Tag == PlacesOverlayType.Landmark && placeIconView.tb_msg.Text == oldPlaceName)
                        {
                            placeIconView.SetPlacetext(updatePlaceName);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the selected time period on the map
        /// </summary>
        /// <param name="assetId"></param>
        /// <param name="margin"></param>
        public void ChangeSelectedCircleView(long assetId, Thickness margin)
        {
            // Ids drawn with -1 or already removed are not in the dictionary, so the view stays
            // where it is.
            if (polyCircleDict != null && polyCircleDict.ContainsKey(assetId))
            {
                MapPolygon polyCircle = polyCircleDict[assetId];
                LocationRectangle locationRect = MapUtils.GetLocationsRect(polyCircle.Path);
                SetView(locationRect, margin);
            }
        }
        /// <summary>
        /// Get current LocationRectangle ie map with of currently visible map
        /// Computed by converting viewport point(0,0)GeoCoordinate and another viewport point GeoCoordinate which will convert total map width to GeoCoordinate
        /// </summary>
        /// <returns></returns>
        public LocationRectangle ViewPortLocationRectangle()
        {
            // Viewport points (0,0) and (width,height) are opposite corners.
            // CreateBoundingRectangle builds the rectangle from both points, so the corner names
            // do not decide its orientation.
            System.Device.Location.GeoCoordinate bottomLeft = map.ConvertViewportPointToGeoCoordinate(new Point(0, 0));
            System.Device.Location.GeoCoordinate topRight = map.ConvertViewportPointToGeoCoordinate(new Point(map.RenderSize.Width, map.RenderSize.Height));
            // If either corner has no geo coordinate the method returns null, and
            // AdjustOffScreenPins then hides the arrow.
            if (bottomLeft == null || topRight == null)
            {
                return null;
            }
            return LocationRectangle.CreateBoundingRectangle(new GeoCoordinate[] { bottomLeft, topRight });
        }

        /// <summary>
        /// To remove existing directional off screen pin
        /// </summary>
        /// <param name="assetId"></param>
        private void RemoveOffScrrenPinsForID(int assetId)
        {
            // The count is read once; the break right after the removal stops the loop before the
            // changed list is indexed again.
            int count = stack_pins.Children.Count;
            Image image = null;
            for (int i = 0; i < count; i++)
            {                
                image = stack_pins.Children[i] as Image;
                // Each child of stack_pins is taken as an Image whose Tag unboxes to int.
                int tag = (int)image.Tag;
                if (assetId == tag)
                {
                    stack_pins.Children.Remove(image);
                    break;
                }
            }
        }
        /// <summary>
        /// returns true if given geo coordinate is within visbile part of the map(ie map without margin)
        /// </summary>
        /// <param name="geoCoordinate"></param>
        /// <returns></returns>
        public bool GeoCoordinateContain(GeoCoordinate geoCoordinate)
        {
            // The point is compared with this control's RenderSize, not the map's.
            Point targetGeoPoint = map.ConvertGeoCoordinateToViewportPoint(geoCoordinate);
            // With a 480 by 800 control, viewport point (500, 100) returns false and (240, 400)
            // returns true.
            if (targetGeoPoint.X < 0 || targetGeoPoint.Y < 0 || targetGeoPoint.X > this.RenderSize.Width || targetGeoPoint.Y > this.RenderSize.Height)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Add directional arrows towards currently located assets if them are off the visible(without margin) part of the map
        /// </summary>
        public void AdjustOffScreenPins()
        {
            // i indexes stack_pins, and arrows are paired with jobs by position, not by asset id.
            // Example: three successful jobs and one existing arrow. Job 0 is off screen and
            // reuses arrow 0 (i becomes 1). Job 1 is on screen and has no arrow left, so it is
            // skipped. Job 2 is off screen and gets a new arrow (i becomes 2). The final loop then
            // has nothing to hide.
            int i = 0;
            for (int j = 0; j < AssetsLocatingManager.Instance.LocatingList.Count; j++)
            {
                TLocatedJob locatingCopy = AssetsLocatingManager.Instance.LocatingList[j];
                // Jobs that are not a TLocateJobSuccess are skipped and do not take an arrow.
                TLocateJobSuccess tLocateJobSuccess = locatingCopy.locateJob as TLocateJobSuccess;
                if (tLocateJobSuccess != null)
                {
                    GeoCoordinate coord = null;
                    try
                    {
                        // The accuracy's majorRadius becomes the coordinate's horizontal accuracy.
                        // A latitude or longitude out of range makes the GeoCoordinate constructor
                        // throw, and that job is skipped.
                        coord = new GeoCoordinate(MapUtils.GetDoubleFromLatAndLog(tLocateJobSuccess.result.longLat.latitude),
                                                               MapUtils.GetDoubleFromLatAndLog(tLocateJobSuccess.result.longLat.longitude),
                                                               0,
                                                               tLocateJobSuccess.result.accuracy.majorRadius,
                                                               0,
                                                               0,
                                                               0);
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                    Image offscreen_pin = null;
                    // The next unused arrow is taken whether or not the asset is on screen, so
                    // arrows keep their order across calls.
                    if (stack_pins.Children.Count > i)
                    {
                        offscreen_pin = stack_pins.Children[i] as Image;
                        i++;
                    }
                    if (GeoCoordinateContain(coord))
                    {
                        if (offscreen_pin != null)
                        {
                            offscreen_pin.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        // A new arrow is created only when the asset is off screen and no unused
                        // arrow is left; i also advances for it, so the final loop does not hide
                        // it.
                        if (offscreen_pin == null)
                        {
                            offscreen_pin = new Image();
                            offscreen_pin.Stretch = Stretch.None;
                            offscreen_pin.Tap += OffScreenImageTapped;
                            stack_pins.Children.Add(offscreen_pin);
                            i++;

                        }
                        else
                        {
                            offscreen_pin.Visibility = Visibility.Visible;
                        }
                        // The Tag is set again on every pass because a reused arrow may have
                        // belonged to another asset before.
                        offscreen_pin.Tag = locatingCopy.assetId;
                        string imagePath = "../../Assets/Pins/";
                        // The arrow image is chosen by the asset's color type and reloaded on
                        // every call.
                        imagePath += ImageSelector.MapImageNameForColorType(AssetsManager.Instance.GetColorTypeForAssetID(tLocateJobSuccess.assetId));
                        offscreen_pin.Source = new BitmapImage(new Uri(imagePath, UriKind.Relative));
                        LocationRectangle viewRect = ViewPortLocationRectangle();
                        if (viewRect == null)
                        {
                            offscreen_pin.Visibility = Visibility.Collapsed;
                            continue;
                        }
                        double angle = MapUtils.AngleBetweenMidpointAndCoordinate(viewRect.Center, coord);
                        RotateTransform transform = new RotateTransform();
                        // The angle from MapUtils, measured from the viewport center toward the
                        // asset, is applied with a 90 degree offset. The rotation is centered on
                        // the image's current actual size.
                        transform.Angle = angle - 90;
                        transform.CenterX = offscreen_pin.ActualWidth / 2.0;
                        transform.CenterY = offscreen_pin.ActualHeight / 2.0;
                        offscreen_pin.RenderTransform = transform;
                    }
                }
            }
            // Arrows after those used in this pass are collapsed, not removed, so later passes can
            // reuse them.
            for (int j = i; j < stack_pins.Children.Count; j++)
            {
                Image image = stack_pins.Children[j] as Image;
                image.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// If a directional arrow is tapped find the assetid and notify HomeMapPage
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OffScreenImageTapped(object sender, GestureEventArgs e)
        {
            // The sender is an arrow from stack_pins whose Tag is set to an asset id by
            // AdjustOffScreenPins.
            Image image = sender as Image;
            if (image != null)
            {
                long assetId = (long)image.Tag;
            }
        }
    }
}
