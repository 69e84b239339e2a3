/*
 * Shows an enlarged map for one family member, chosen by the asset id in the query string, with a
 * located circle for each asset that has a success result. The selected member, held in
 * itemViewModel, gets a bold halo. Tapping another asset's circle or calling ShowChild moves the
 * selection and rebinds the address and time text. OnNavigatedTo subscribes AssetsSuccessLocate to
 * the locating manager and OnNavigatedFrom unsubscribes it, so each new success redraws that
 * asset's circle while the page is shown. Holding on the map drops an "Add place here" popup;
 * tapping it reverse-geocodes the held point and, on success, passes the address through
 * application state to AddPlacePage. App bar handlers message, call or relocate the selected
 * member and switch the map type through a dialog kept in messageBox.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Device.Location;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Maps.Controls;
using Microsoft.Phone.Shell;
using LLDataManager;
using DALVERO;
using CyvoTro;
using RenraVel;

namespace FamilyMap.UI
{
    /// <summary>
    /// Enlarged map page for main screen map
    /// </summary>
    public partial class MainLargeMapPage : PhoneApplicationPage
    {
        /// <summary>
        /// Query-string key OnNavigatedTo reads; its value is parsed as the long id of the member
        /// to select.
        /// </summary>
        public const string ASSET_ID_KEY = "assetId";
             
        // item view model
        private ItemViewModel itemViewModel;
        /// <summary>
        /// Map point of the last hold gesture; set by Hold_Event and read by AddPopupForAddPlace
        /// and AddPlaceOnHoldPosition, so it must be set before either runs.
        /// </summary>
        private GeoCoordinate createPlacePositionCoordinates;

        #region Constructor, Intialise, Init Circle

        /// <summary>
        /// Drawing is done in the Loaded handler because it needs both mapPageControl and
        /// itemViewModel, which OnNavigatedTo sets from the query string.
        /// </summary>
        public MainLargeMapPage()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(MainLargeMapPageLoaded);
        }
        private void Hold_Event(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Clears earlier popups through the map control before the new add-place popup is
            // created.
            mapPageControl.RemoveAllUnwantedPopups();
            // Converts the touch position, taken relative to the map control, from viewport pixels
            // to a latitude and longitude.
            GeoCoordinate geo = mapPageControl.map.ConvertViewportPointToGeoCoordinate(e.GetPosition(mapPageControl.map));            
            createPlacePositionCoordinates = geo;
            AddPopupForAddPlace();
        }

        /// <summary>
        /// Places a PlaceIconViewUC at createPlacePositionCoordinates on a new MapLayer of its own.
        /// Tapping its add button calls AddPlaceOnHoldPosition, which geocodes that same field.
        /// </summary>
        public void AddPopupForAddPlace()
        {
            // Create a MapLayer to contain the PushPin  
            MapLayer mylocationLayer = new MapLayer();
            // Create a MapOverlay and define its content  
            MapOverlay myLocationOverlay = new MapOverlay();

            PlaceIconViewUC placeIconView = new PlaceIconViewUC();
            placeIconView.SetPlacetext("Add place here");
            // Both flags go to the icon view, which is set up here as the "Add place here" popup
            // rather than as a saved place.
            placeIconView.ShowOnlyHomeIcon(false,true);
            placeIconView.addPlaceCallDelegate += AddPlaceOnHoldPosition;
            placeIconView.Tag = Constants.PlacesOverlayType.NormalPlace;

            myLocationOverlay.Content = placeIconView;
            myLocationOverlay.GeoCoordinate = createPlacePositionCoordinates;

            mylocationLayer.Add(myLocationOverlay);
            mapPageControl.map.Layers.Add(mylocationLayer);
        }

        /// <summary>
        /// Looks up the address of createPlacePositionCoordinates; AddressRequestSuccess then opens
        /// AddPlacePage with it.
        /// </summary>
        private void AddPlaceOnHoldPosition()
        {
            TLongLat longLat = new TLongLat();
            // MapUtils converts the double degrees into the long form that TLongLat and the
            // geocoder use.
            longLat.latitude = MapUtils.GetLongFromDouble(createPlacePositionCoordinates.Latitude);
            longLat.longitude = MapUtils.GetLongFromDouble(createPlacePositionCoordinates.Longitude);
            // GeocodeManager is a shared singleton, so the handlers are attached only for this
            // request. Both result handlers call RemoveAddLandmarkDelegates, which keeps repeated
            // holds from piling up handlers that would each fire on the next reply.
            GeocodeManager.Instance.successCallback += AddressRequestSuccess;
            GeocodeManager.Instance.failedCallback += AddressRequestFailed;
            GeocodeManager.Instance.ReverseGeocode(longLat);
        }

        #endregion // Constructor, Intialise, Init Circle

        #region Geocode Manager Callbacks
        /// <summary>
        /// Only detaches the geocode handlers.
        /// </summary>
        private void AddressRequestCompletded()
        {
            RemoveAddLandmarkDelegates();
        }

        private void AddressRequestFailed(Exception ex)
        {
            // Shows the error popup on the UI thread through the Dispatcher, then detaches the
            // handlers.
            Dispatcher.BeginInvoke(new ShowErrorPopup(IXNOTIAUtils.ShowErrorPopup),ex);
            RemoveAddLandmarkDelegates();
        }

        private void AddressRequestSuccess(Object result)
        {
            // Detaches first, so later replies to other pages' requests no longer reach this
            // handler.
            RemoveAddLandmarkDelegates();
            TAddress address = (TAddress)result;
            Dispatcher.BeginInvoke(() =>
                {
                    // A null address means the point could not be resolved. In that case a warning
                    // is shown and the page stays where it is.
                    if (address != null)
                    {
                        // AddPlacePage gets the resolved address through application state under
                        // "PlaceAddressFromMap", not through the query string.
                        PhoneApplicationService.Current.State["PlaceAddressFromMap"] = address;
                        NavigationService.Navigate(new Uri("/CoreUI/Places/AddPlacePage.xaml", UriKind.Relative));
                    }
                    else
                    {
                        CustomMessageBox messageBox = IXNOTIAUtils.ShowWarningMessage(R.GetResourceString("places_page_title_Text"), R.GetResourceString("no_address_txt"));
                        // The left button closes the warning; any other result leaves the message
                        // box as it is.
                        messageBox.Dismissed += (s1, e1) =>
                        {
                            switch (e1.Result)
                            {
                                case CustomMessageBoxResult.LeftButton:
                                    messageBox.Dismiss();
                                    break;
                            }
                        };
                    }
                });
        }

        /// <summary>
        /// Undoes the subscriptions made in AddPlaceOnHoldPosition.
        /// </summary>
        private void RemoveAddLandmarkDelegates()
        {
            GeocodeManager.Instance.successCallback -= AddressRequestSuccess;
            GeocodeManager.Instance.failedCallback -= AddressRequestFailed;
        }


        // Called when a detail view circle has been tapped on the map
        private void CircleTapped(GeoCoordinate coord)
        {
            // Asks the locating manager which asset's circle contains the tapped point, passing
            // the current id; -1 means no circle was hit.
            long circleOwner = AssetsLocatingManager.Instance.GetAssetIdContainingCoordinate(coord, itemViewModel.Id);

            ItemViewModel s = AssetsManager.Instance.GetItemViewModelByID(circleOwner);

            // Switches only when a different known asset was hit. The new circle is made bold and
            // the old one normal, then itemViewModel, DataContext, the address text and the
            // refresh button follow the new selection.
            if (circleOwner != -1 && circleOwner != itemViewModel.Id && s != null)
            {
                mapPageControl.ChangeCircleThikness(circleOwner, Constants.HaloWidth.bold);
                mapPageControl.ChangeCircleThikness(itemViewModel.Id, Constants.HaloWidth.normal);

                mapPageControl.ChangeSelectedCircleView(circleOwner, new Thickness(0, 0, 0, 0));

                itemViewModel = s;

                DataContext = itemViewModel;
                SetLocateText();
                ChangeRefreshBarButtonState();
            }
        }

        //Called to update Refresh bar button in view
        public void ChangeRefreshBarButtonState()
        {
            // The refresh button is the third app bar button, so the check guards against a bar
            // with fewer buttons. Failed or Success enables it; Pending, InProgress or Received
            // disables it; any other status leaves it as it was.
            if (ApplicationBar.Buttons.Count > 2)
            {
                ApplicationBarIconButton refreshButton = (ApplicationBarIconButton)ApplicationBar.Buttons[2];
                if (AssetsLocatingManager.Instance.GetLocatingJobStatus(itemViewModel.Id) == TLocatedStatus.Failed || AssetsLocatingManager.Instance.GetLocatingJobStatus(itemViewModel.Id) == TLocatedStatus.Success)
                {
                    // enabling it again
                    refreshButton.IsEnabled = true;
                }
                else if (AssetsLocatingManager.Instance.GetLocatingJobStatus(itemViewModel.Id) == TLocatedStatus.Pending || AssetsLocatingManager.Instance.GetLocatingJobStatus(itemViewModel.Id) == TLocatedStatus.InProgress)
                {
                    // disable it in progress state
                    refreshButton.IsEnabled = false;
                }
                else if (AssetsLocatingManager.Instance.GetLocatingJobStatus(itemViewModel.Id) == TLocatedStatus.Received)
                {
                    //disable it in received state
                    refreshButton.IsEnabled = false;
                }
            }
        }


        // Called when a circle is added in after the map is loaded
        public void AssetsSuccessLocate(long assetId)
        {
            // Marshals to the UI thread, then redraws the located asset's circle. If that asset is
            // the selected one, its text and circle view are refreshed; otherwise a success toast
            // is raised for it instead.
            Dispatcher.BeginInvoke(() =>
            {
                ChangeRefreshBarButtonState();
                CreateCircle(assetId);
                if (itemViewModel.Id == assetId)
                {
                    SetLocateText();
                    mapPageControl.ChangeSelectedCircleView(itemViewModel.Id, new Thickness(0, 0, 0, 0));
                }
                else
                {
                    NotificationManager.Instance.SuccessToastNotificationForId(assetId);
                }
            });
        }

        /// <summary>
        /// Selects the asset with this id on the UI thread: the old circle is set to normal and the
        /// new one to bold. Unlike CircleTapped, it does not check that the id differs from the
        /// current one, and it does not refresh the address text.
        /// </summary>
        public void ShowChild(long id)
        {
            Dispatcher.BeginInvoke(() =>
            {
                ItemViewModel s = AssetsManager.Instance.GetItemViewModelByID(id);
                if (s != null)
                {
                    mapPageControl.ChangeCircleThikness(itemViewModel.Id, Constants.HaloWidth.normal);
                    itemViewModel = s;
                    DataContext = itemViewModel;

                    mapPageControl.ChangeCircleThikness(itemViewModel.Id, Constants.HaloWidth.bold);
                    mapPageControl.ChangeSelectedCircleView(id, new Thickness(0, 0, 0, 0));
                }

            });
        }

        private void LocateAssetFailed(System.Exception ee, long assetId)
        {
        }

        /// <summary>
        /// Takes the current success result and falls back to the previous success result. With
        /// neither, no circle is drawn.
        /// </summary>
        private void CreateCircle(long assetId)
        {
            ItemViewModel s = AssetsManager.Instance.GetItemViewModelByID(assetId);
            TLocateJobSuccess result = AssetsLocatingManager.Instance.GetSuccessLocatedResultById(assetId);
            if (result == null)
            {
                result = AssetsLocatingManager.Instance.GetSuccessPreLocatedResultById(assetId);
            }

            if (result != null)
            {
                try
                {
                    // The result's majorRadius becomes the HorizontalAccuracy of the coordinate,
                    // which the map control receives with it. Altitude, vertical accuracy, speed
                    // and course are all zero.
                    GeoCoordinate geo = new GeoCoordinate(MapUtils.GetDoubleFromLatAndLog(result.result.longLat.latitude), MapUtils.GetDoubleFromLatAndLog(result.result.longLat.longitude), 0, result.result.accuracy.majorRadius, 0, 0, 0);
                    // The selected asset is drawn with a bold halo in its own colour; other assets
                    // are drawn normal in the colour of their view model.
                    if (result.assetId == itemViewModel.Id)
                    {
                        mapPageControl.AddCirclePath(geo, itemViewModel.LLColor.Color.Color, Constants.HaloWidth.bold, result.assetId);
                    }
                    else
                    {
                        mapPageControl.AddCirclePath(geo, s.LLColor.Color.Color, Constants.HaloWidth.normal, result.assetId);
                    }
                }
                catch (Exception exp)
                {
                }
            }
        }

        #endregion // Geocode Manager Callbacks

        #region Page Navigation Events

        // Register locating delegates 
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Subscribed on every arrival, including back navigation. OnNavigatedFrom removes the
            // handler each time, so at most one subscription is live per visit.
            AssetsLocatingManager.Instance.successCallback += AssetsSuccessLocate;
            // Only a fresh navigation reads the asset id, logs the tracking event and draws the
            // places. A return from the back stack keeps the earlier selection.
            if (e.NavigationMode != NavigationMode.Back)
            {
                base.OnNavigatedTo(e);

                string assetIdString = null;
                NavigationContext.QueryString.TryGetValue(ASSET_ID_KEY, out assetIdString);
                if (assetIdString != null)
                {
                    try
                    {
                        // If the id is not numeric, the FormatException is ignored and
                        // itemViewModel is left as it was.
                        long assetId = long.Parse(assetIdString);
                        itemViewModel = AssetsManager.Instance.GetItemViewModelByID(assetId);
                    }
                    catch (FormatException) { }
                }
                RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.MainLargeMapPage.ToString(), R.GetResourceString(""), ATTFM_WP8_GAEvents.OnNavigatedTo.ToString()); 
                DrawPlacesAfresh();
            }

    
            // A page returned to with "landmarkId" in state handles that place once. The key is
            // cleared and removed, places are redrawn, and the popup for that place is opened.
            if (e.NavigationMode == NavigationMode.Back && PhoneApplicationService.Current.State.ContainsKey("landmarkId"))
            {
                long id = (long)PhoneApplicationService.Current.State["landmarkId"];
                PhoneApplicationService.Current.State["landmarkId"] = null;
                PhoneApplicationService.Current.State.Remove("landmarkId");
                DrawPlacesAfresh();
                mapPageControl.ShowPopupForPlace(id);
            }
        }

        // Clear locating delegates
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // Pairs with the subscription in OnNavigatedTo, so success callbacks stop while this
            // page is not shown.
            AssetsLocatingManager.Instance.successCallback -= AssetsSuccessLocate;

        }

        private void DrawPlacesAfresh()
        {
            //draw places
            mapPageControl.DrawAllPlacesOnMap();
        }

        #endregion 

        #region CallBacks

        /// <summary>
        /// Draws one circle per locating job, using the current success result or else the previous
        /// successful one. Jobs with neither, or whose asset has no view model, are skipped. All
        /// circles are drawn normal, and only afterwards is the selected member's circle made bold.
        /// </summary>
        public void DrawCircles()
        {
               
                foreach(TLocatedJob job in AssetsLocatingManager.Instance.LocatingList)
                {
                    TLocateJobSuccess locatedjob = job.locateJob as TLocateJobSuccess;
                    if (locatedjob == null)
                    {
                        locatedjob = job.previousSuccessLocateJob;
                    }
                    if (locatedjob != null)
                    {
                        try
                        {
                            TLongLat longLat = locatedjob.result.longLat;
                            TAccuracy accuracy = locatedjob.result.accuracy;
                            GeoCoordinate geo = null;

                            geo = new GeoCoordinate(MapUtils.GetDoubleFromLatAndLog(longLat.latitude), MapUtils.GetDoubleFromLatAndLog(longLat.longitude), 0, accuracy.majorRadius, 0, 0, 0);
                            ItemViewModel s = AssetsManager.Instance.GetItemViewModelByID(locatedjob.assetId);

                            if (s != null)
                            {
                                mapPageControl.AddCirclePath(geo, s.LLColor.Color.Color, Constants.HaloWidth.normal, locatedjob.assetId);
                            }
                        }
                        catch (Exception exp)
                        {
                        }
                    }
                }
                mapPageControl.ChangeCircleThikness(itemViewModel.Id, Constants.HaloWidth.bold);
        }

        /// <summary>
        /// Wires circle taps and hides the circle pin before drawing, then binds the selected
        /// member. SetLocateText and the selected-circle view both depend on itemViewModel having
        /// been set by OnNavigatedTo.
        /// </summary>
        private void MainLargeMapPageLoaded(object sender, RoutedEventArgs e)
        {
            mapPageControl.circleTapped += CircleTapped;        
            //Draw Circles
            mapPageControl.IsShowCirclePin = false;
            DrawCircles();
       
            DataContext = itemViewModel;
            SetLocateText();
            mapPageControl.ChangeSelectedCircleView(itemViewModel.Id, new Thickness(0, 0, 0, 0));
        }
        #endregion  


        #region Update View

        /// <summary>
        /// Sets the text by status: InProgress or Pending shows "Locating phone..." with the time
        /// hidden. Success shows a nearby landmark name with the age, or else "Near" plus the
        /// formatted address with the age and radius. Any other status leaves the text unchanged.
        /// </summary>
        private void SetLocateText()
        {
            if (AssetsLocatingManager.Instance.GetLocatingJobStatus(itemViewModel.Id) == TLocatedStatus.InProgress || AssetsLocatingManager.Instance.GetLocatingJobStatus(itemViewModel.Id) == TLocatedStatus.Pending)
            {
                txt_address.Visibility = Visibility.Visible;
                txt_time.Visibility = Visibility.Collapsed;
                txt_address.Text = "Locating phone...";
            }
            else if (AssetsLocatingManager.Instance.GetLocatingJobStatus(itemViewModel.Id) == TLocatedStatus.Success)
            {
                txt_address.Visibility = Visibility.Visible;
                txt_time.Visibility = Visibility.Visible;

                TLocateJobSuccess result = AssetsLocatingManager.Instance.GetSuccessLocatedResultById(itemViewModel.Id);
                if (result == null)
                {
                    result = AssetsLocatingManager.Instance.GetSuccessPreLocatedResultById(itemViewModel.Id);
                }

                    // The radius is pluralised by count: majorRadius 1 gives "(WITHIN 1 YARD)" and
                    // 25 gives "(WITHIN 25 YARDS)".
                    int accuracy = result.result.accuracy.majorRadius;
                    string radius = "(WITHIN " + accuracy + " YARD" + ((accuracy == 1) ? "" : "S") + ")";

                    string address = HistoryManager.Instance.HasLandmarkNearBy(result.result);
                    // Both times go through App.ConvertTime, so the age is computed from values
                    // converted the same way.
                    DateTime locatedTime = ((App)App.Current).ConvertTime(result.result.ObservedTime);
                    DateTime currentTime = ((App)App.Current).ConvertTime(DateTime.Now);

                    String locatedTimeString = Util.GetHistoryLocateTime(locatedTime, currentTime, false);

                    if (address != null)
                    {
                        txt_address.Text = address;
                        txt_time.Text = locatedTimeString;
                    }
                    else
                    {
                        txt_address.Text = "Near " + HistoryManager.Instance.FormatAddress(result.result);
                        txt_time.Text = locatedTimeString + " " + radius;
                    } 
            }
        }
        #endregion

      
        #region Application Action Methods

        //Called to handle App bar button actions
        private void MemberOptionHandler(object sender, EventArgs e)
        {
          
            // Handles every app bar button and tells them apart by their Text: "message", "call"
            // or "refresh".
            TAsset currentMember = AssetsManager.Instance.GetAssetById(itemViewModel.Id);
            string phoneNumber =  currentMember.contactPhone;
            ApplicationBarIconButton button = (ApplicationBarIconButton)sender;
            if (button.Text == "message")
            {
              
                string fphone = Util.FormatPhoneNumber(phoneNumber, true);
                // send a SMS only if the member exists
                if (currentMember != null)
                {
                    // Opens the SMS composer with the formatted number and an empty body.
                    IXNOTIAUtils.LaunchSMSComposer(fphone, "");
                    
                }
            }
            else if (button.Text == "call")
            {
                // An empty name is passed to the dialer when the asset has no name.
                string name = "";
            
                    if (currentMember.name != null && currentMember.name.Length > 0)
                    {
                        name = currentMember.name;
                    }
                    // showing dialer doesnt support the following chars
                    string fphone = Util.FormatPhoneNumber(phoneNumber, true);

                    // showing dialer does support the following characters, a-z, A-Z, /, *, +, -, ., 0-9, ^, ~, 2s, 3s, _, *, #, +
                    IXNOTIAUtils.LaunchPhoneDialer(fphone, name);
                
            }
            else if (button.Text == "refresh" && AssetsLocatingManager.Instance.GetLocatingJobStatus(currentMember.id) != TLocatedStatus.InProgress && AssetsLocatingManager.Instance.GetLocatingJobStatus(currentMember.id) != TLocatedStatus.Pending)
            {
                //call assett service to relocate
                    button.IsEnabled = false;
                    // Runs only when no locate is Pending or InProgress for the member. The button
                    // is disabled at once, then a relocate is requested for the member and the
                    // text is refreshed.
                    AssetsLocatingManager.Instance.RelocateNotifier(currentMember.id);
                    SetLocateText();
            }
        }

        //Toggles between map view
        private void MapTypeChangeTap(object sender, EventArgs e)
        {
            // Builds one radio button per map type. Each GroupName is set to that type's resource
            // string, which mapOptionsButton_Checked then uses to tell the buttons apart.
            StackPanel panel = new StackPanel();

            RadioButton roadview = new RadioButton() { GroupName = R.GetResourceString(Constant.ROAD_VIEW), Content = R.GetResourceString(Constant.ROAD_VIEW) };

            RadioButton aerialview = new RadioButton() { GroupName = R.GetResourceString(Constant.AERIAL_VIEW), Content = R.GetResourceString(Constant.AERIAL_VIEW) };

            RadioButton hybrid = new RadioButton() { GroupName = R.GetResourceString(Constant.HYBIRD_VIEW), Content = R.GetResourceString(Constant.HYBIRD_VIEW) };

            RadioButton terrian = new RadioButton() { GroupName = R.GetResourceString(Constant.TERRIAN_VIEW), Content = R.GetResourceString(Constant.TERRIAN_VIEW) };

            // The current type is pre-checked before the Checked handlers are attached. This means
            // the initial check does not fire a map change or Dismiss.
            if (mapPageControl.mapType == Constants.MapViewType.Road)
            {
                roadview.IsChecked = true;
            }
            else if (mapPageControl.mapType == Constants.MapViewType.Hybrid)
            {
                hybrid.IsChecked = true;
            }
            else if (mapPageControl.mapType == Constants.MapViewType.Aerial)
            {
                aerialview.IsChecked = true;
            }
            else if (mapPageControl.mapType == Constants.MapViewType.Terrain)
            {
                terrian.IsChecked = true;
            }

            roadview.Checked += new RoutedEventHandler(mapOptionsButton_Checked);
            aerialview.Checked += new RoutedEventHandler(mapOptionsButton_Checked);
            hybrid.Checked += new RoutedEventHandler(mapOptionsButton_Checked);
            terrian.Checked += new RoutedEventHandler(mapOptionsButton_Checked);
            
            panel.Children.Add(roadview);
            panel.Children.Add(aerialview);
            panel.Children.Add(hybrid);
            panel.Children.Add(terrian);

            // Kept in the messageBox field so mapOptionsButton_Checked can close the dialog after
            // a choice.
            messageBox = new CustomMessageBox()
            {
                Title = "map options",
                Content = panel,
                IsFullScreen = false
            };
            messageBox.Show();

        }

        // Action to handle map view selection
        private void mapOptionsButton_Checked(object sender, RoutedEventArgs e)
        {
            // Matches the button's GroupName against the four resource strings to pick the map
            // type, then closes the dialog.
            RadioButton btn = sender as RadioButton;
            if (btn.GroupName == R.GetResourceString(Constant.AERIAL_VIEW))
            {
                mapPageControl.ChangeMapType(Constants.MapViewType.Aerial);
            }
            else if (btn.GroupName == R.GetResourceString(Constant.HYBIRD_VIEW))
            {
                mapPageControl.ChangeMapType(Constants.MapViewType.Hybrid);
            }
            else if (btn.GroupName == R.GetResourceString(Constant.ROAD_VIEW))
            {
                mapPageControl.ChangeMapType(Constants.MapViewType.Road);
            }
            else if (btn.GroupName == R.GetResourceString(Constant.TERRIAN_VIEW))
            {
                mapPageControl.ChangeMapType(Constants.MapViewType.Terrain);
            }

            messageBox.Dismiss();
        }

        //Called to create a place at memebers' location
        private void CreatePlace(object sender, EventArgs e)
        {
            // Opens AddPlacePage only when a member is selected. Unlike the hold gesture, nothing
            // is placed in application state first.
            if (itemViewModel != null)
            {
                NavigationService.Navigate(new Uri("/CoreUI/Places/AddPlacePage.xaml", UriKind.Relative));
            }
        }

        /// <summary>
        /// Map-options dialog shared by MapTypeChangeTap and mapOptionsButton_Checked; the
        /// messageBox in AddressRequestSuccess is a separate local.
        /// </summary>
        CustomMessageBox messageBox = null;
        
        #endregion
    }
}
