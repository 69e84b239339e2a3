/*
 * Shows every saved landmark on a map page, centres on one chosen landmark, and lets the user
 * rename it, delete it, add a new place by holding on the map, or switch the map type. The chosen
 * landmark comes from the uniqueId query value, or from the last icon tapped, which the map
 * control reports through PlacesIconTapped. Edit and Delete open CustomMessageBox dialogs, and
 * their Dismissed handlers call LandmarkManager. Each request subscribes to the manager's shared
 * success and fail callbacks just before it is sent, and those callbacks unsubscribe again. The
 * callbacks pass list and map changes through Dispatcher.BeginInvoke. selectedLandmark is the
 * state that the focus, edit and delete steps all read, and a successful edit replaces it.
 */
namespace FamilyMap.UI
{
    using System;
    using System.ComponentModel;
    using System.Device.Location;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Navigation;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Maps.Controls;
    using Microsoft.Phone.Shell;
    using RenraVel;
    using LLDataManager;
    using DALVERO;
    using LLFinderAPI.Helper;
    using GestureEventArgs = System.Windows.Input.GestureEventArgs;

    public partial class PlacesMapView : PhoneApplicationPage
    {
        /// <summary>
        /// Set on load from the query string or by icon taps; focus, edit and delete all act on
        /// this item.
        /// </summary>
        LandmarkItemViewModel selectedLandmark;
        /// <summary>
        /// Built by the edit dialog and kept as a field so the success callback can still read it
        /// after the asynchronous update finishes.
        /// </summary>
        TLandmark updatedLandmark;
        /// <summary>
        /// Map position of the last hold gesture, handed to the add-place page through application
        /// state.
        /// </summary>
        GeoCoordinate createPlacePositionCoordinates;
        /// <summary>
        /// Map-options dialog, kept so mapOptionsButton_Checked can dismiss it once a type is
        /// chosen.
        /// </summary>
        CustomMessageBox messageBox;

        public PlacesMapView()
        {
            this.InitializeComponent();
            this.mapPageControl.SetMargin(new Thickness(0, 0, 0, 0));
            this.Loaded += PlacesMapViewLoaded;
            // Icon taps inside the map control update selectedLandmark; OnNavigatedFrom removes
            // this handler and OnNavigatedTo adds it back.
            this.mapPageControl.selectedPlaceChangeDelegate += new NotifySelectedPlaceChangeDelegate(PlacesIconTapped);
        }

        private void Hold_Event(object sender, GestureEventArgs e)
        {
            // Other popups are cleared first so only the new add-place marker shows; the touch
            // point, taken relative to the map, is then turned into a latitude/longitude.
            this.mapPageControl.RemoveAllUnwantedPopups();
            GeoCoordinate pin = this.mapPageControl.map.ConvertViewportPointToGeoCoordinate(e.GetPosition(this.mapPageControl.map));
            this.createPlacePositionCoordinates = pin;
            AddPopupForAddPlace();
        }

        public void AddPopupForAddPlace()
        {
            // Each hold adds a new MapLayer with one overlay, shown expanded with the text "Add
            // place here". PlaceIconViewUC checks for that exact text on tap and calls
            // addPlaceCallDelegate instead of its normal icon behaviour.
            MapLayer overlaysLayer = new MapLayer();
            MapOverlay overlay = new MapOverlay();
            PlaceIconViewUC customMarkerIcon = new PlaceIconViewUC();
            customMarkerIcon.SetPlacetext("Add place here");
            customMarkerIcon.ShowOnlyHomeIcon(false, true);
            customMarkerIcon.addPlaceCallDelegate += new AddPlacecallDelegate(AddPlaceOnHoldPosition);
            customMarkerIcon.Tag = CyvoTro.Constants.PlacesOverlayType.None;
            overlay.Content = customMarkerIcon;
            overlay.GeoCoordinate = this.createPlacePositionCoordinates;
            overlaysLayer.Add(overlay);
            this.mapPageControl.map.Layers.Add(overlaysLayer);
        }

        private void AddPlaceOnHoldPosition()
        {
            // The coordinates travel through PhoneApplicationService state, and the current zoom
            // level goes in the URI; at zoom 12 the target becomes
            // "/CoreUI/Places/AddPlaceWithMap.xaml?zoomlevel=12".
            PhoneApplicationService.Current.State["createPlacePositionCoordinates"] = createPlacePositionCoordinates;
            this.NavigationService.Navigate(new Uri("/CoreUI/Places/AddPlaceWithMap.xaml?zoomlevel=" + mapPageControl.map.ZoomLevel, UriKind.Relative));
        }

        private void PlacesIconTapped(string landmarkName)
        {
            // The control reports only the name, so the item is found by name first, then by the
            // resulting id.
            long landmarkId = LandmarkManager.Instance.GetLandmarkIdByName(landmarkName);
            this.selectedLandmark = LandmarkManager.Instance.getLandmarkItemById(landmarkId);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // Removing with a new delegate instance still works, because delegate removal matches
            // on target and method, not on instance identity.
            this.mapPageControl.selectedPlaceChangeDelegate -= new NotifySelectedPlaceChangeDelegate(PlacesIconTapped);
        }

        private void PlacesMapViewLoaded(object sender, RoutedEventArgs e)
        {
            string locationUniqueId = null;
            // TryGetValue leaves locationUniqueId null when the key is absent; selectedLandmark
            // then keeps whatever an earlier icon tap set.
            this.NavigationContext.QueryString.TryGetValue("uniqueId", out locationUniqueId);
            if (locationUniqueId != null)
            {
                this.selectedLandmark = LandmarkManager.Instance.GetlandmarkItemByUniqueId(locationUniqueId); 
            }  
            // Icons must be drawn before FocusForItem searches the map layers for them and before
            // ShowPopupForPlace looks up the place.
            HandleUI(selectedLandmark);
            this.mapPageControl.ShowPopupForPlace(this.selectedLandmark.ID);
        }

        private void DrawPlacesAfresh()
        {
            this.mapPageControl.DrawAllPlacesOnMap();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Removing before adding keeps a single subscription across repeated navigations to
            // this page; removing a handler that isn't attached does nothing.
            this.mapPageControl.selectedPlaceChangeDelegate -= new NotifySelectedPlaceChangeDelegate(PlacesIconTapped);
            this.mapPageControl.selectedPlaceChangeDelegate += new NotifySelectedPlaceChangeDelegate(PlacesIconTapped);
        }

        private void HandleUI(LandmarkItemViewModel livm)
        {
            // Null entries in the manager's list are skipped; each other item gets an icon, and
            // focusing happens only after all are drawn.
            foreach (LandmarkItemViewModel lm in LandmarkManager.Instance.Lvm.Items)
            {
                if (lm != null)
                {
                    this.DrawPlaceIconOnMap(lm);
                }
            }
            FocusForItem(this.selectedLandmark);
        }

        private void FocusForItem(LandmarkItemViewModel selectedLandmark)
        {
            // Matches on the text shown by each icon, so the first overlay whose label equals the
            // landmark name wins and the map moves there at zoom 15. If no label matches, the view
            // is left unchanged. Every overlay in the map's layers must hold a PlaceIconViewUC, or
            // the cast throws.
            foreach (MapLayer overlaysLayer in this.mapPageControl.map.Layers)
            {
                if (overlaysLayer.Count > 0)
                {
                    foreach (MapOverlay overlay in overlaysLayer)
                    {
                        PlaceIconViewUC icon = (PlaceIconViewUC)overlay.Content;
                        if (icon.tb_msg.Text == selectedLandmark.Name)
                        {
                            this.mapPageControl.map.SetView(overlay.GeoCoordinate, 15);
                            return;
                        }
                    }
                }
            }
        }

        private void DrawPlaceIconOnMap(LandmarkItemViewModel livm)
        {
            try
            {
                // Altitude is fixed at 0. A failure while converting or adding one place is shown
                // as an error popup through the dispatcher, and HandleUI's loop goes on to draw
                // the rest.
                System.Device.Location.GeoCoordinate geoPoint = new GeoCoordinate(CyvoTro.MapUtils.GetDoubleFromLatAndLog(livm.Longlat.latitude), CyvoTro.MapUtils.GetDoubleFromLatAndLog(livm.Longlat.longitude), 0);
                this.mapPageControl.AddPlacesIcon(geoPoint, livm.Name, livm.ID);
            }
            catch (Exception ee)
            {
                this.Dispatcher.BeginInvoke(new ShowErrorPopup(IXNOTIAUtils.ShowErrorPopup), ee);
            }
        }

        /// <summary>
        /// Leaves e.Cancel false, so the Back key still navigates back as usual.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
        }
        
        private void ApplicationBarIconButton_Click(object sender, System.EventArgs e)
        {
            ApplicationBarIconButton selectedButton = (ApplicationBarIconButton)sender;

            // Buttons are told apart only by their Text, so the labels must be exactly "Edit" or
            // "Delete"; any other button does nothing.
            if (selectedButton.Text == "Edit")
            {
                EditPlace();
                return;
            }
            if (selectedButton.Text == "Delete")
            {
                DeletePlace();
                return;
            }
        }

        private void DeletePlace()
        {
            // The left button confirms the delete and the right one cancels; dismissal is routed
            // to DeleteMessageBoxDismissed.
            TextBlock msg = new TextBlock();
            msg.Margin = new Thickness(10, 30, 0, 0);
            msg.TextWrapping = TextWrapping.Wrap;
            msg.HorizontalAlignment = HorizontalAlignment.Left;
            msg.Text = R.GetResourceString("DeletePlace_message");
            CustomMessageBox messageBox = new CustomMessageBox()
            {
                Caption = R.GetResourceString("DeletePlace"),
                Content = msg,
                LeftButtonContent = R.GetResourceString("negative_btn_delete_txt"),
                RightButtonContent = R.GetResourceString("cancel_txt"),
                IsFullScreen = false
            };
            messageBox.Dismissed += DeleteMessageBoxDismissed;
            messageBox.Show();
        }

        private void DeleteMessageBoxDismissed(object sender, DismissedEventArgs e)
        {
            // Only the left (delete) button acts; cancel or any other dismissal result falls to
            // default and does nothing.
            switch (e.Result)
            {
                case CustomMessageBoxResult.LeftButton:
                    CustomMessageBox messageBox = sender as CustomMessageBox;
                    if (messageBox != null)
                    {
                        this.DeleteLandmark(this.selectedLandmark);
                    }
                    break;
                default:
                    break;
            }
        }

        private void EditPlace()
        {
            //Texbox code
            TextBox nameTextBox = new TextBox();
            nameTextBox.Height = 80;
            nameTextBox.Width = 460;
            nameTextBox.Style = (Style)Application.Current.Resources["NormalPopupTextBoxStyle"];
            // Names are capped at 14 characters. The TextBox starts with the current name and is
            // the dialog's content, which MessageBoxDismissed reads back through
            // messageBox.Content.
            nameTextBox.MaxLength = 14;
            nameTextBox.HorizontalAlignment = HorizontalAlignment.Center;
            nameTextBox.Text = selectedLandmark.Name;

            //Messagebox
            CustomMessageBox nameMessageBox = new CustomMessageBox()
            {
                Caption = R.GetResourceString("EditPlace"),
                Content = nameTextBox,
                LeftButtonContent = R.GetResourceString("positive_btn_txt"),
                RightButtonContent = R.GetResourceString("cancel_txt"),
                IsFullScreen = false
            };
            nameMessageBox.Dismissed += MessageBoxDismissed;
            nameMessageBox.Show();
        }

        private void MessageBoxDismissed(object sender, DismissedEventArgs e)
        {
            switch (e.Result)
            {
                case CustomMessageBoxResult.LeftButton:
                    CustomMessageBox messageBox = sender as CustomMessageBox;
                    if (messageBox != null)
                    {
                        TextBox nameTextBox = messageBox.Content as TextBox;
                        // A name that is empty after trimming is ignored, but the untrimmed text
                        // is what gets saved.
                        if (nameTextBox != null && CyvoTro.Util.TrimString(nameTextBox.Text).Length > 0)
                        {
                            // Copies the stored record so only the name changes; renaming "Home"
                            // to "House" sends the same id, address, location and class_ with name
                            // "House".
                            updatedLandmark = new TLandmark();
                            TLandmark tmp = LandmarkManager.Instance.getLandmarkById(selectedLandmark.ID);
                            updatedLandmark.name = tmp.name;
                            updatedLandmark.address = tmp.address;
                            ((DTO)updatedLandmark).class_ = ((DTO)tmp).class_;
                            updatedLandmark.id = tmp.id;
                            updatedLandmark.location = tmp.location;
                            if (updatedLandmark != null)
                            {
                                updatedLandmark.name = nameTextBox.Text;
                                UpdatePlace(updatedLandmark);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        private void UpdatePlace(TLandmark updatedLandmark)
        {
            UpdateLandmark(updatedLandmark);
        }

        private void UpdateLandmark(TLandmark updatedLandmark)
        {
            RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.LandmarkScreen.ToString()
                , R.GetResourceString("")
                , ATTFM_WP8_GAEvents.EditLandmark.ToString()
                , null);
            LandmarkManager lm = LandmarkManager.Instance;
            // Subscribes just before the request. Both callbacks call RemoveAddLandmarkDelegates,
            // so each edit is handled once and later requests don't reach these handlers.
            lm.successCallback += new LandmarksReqSuccessNotifier(LandmarkUpdateSuccessCallback);
            lm.failedCallback += new LandmarksFailWithException(LandmarkUpdateFailCallback);
            lm.UpdateLandmark(updatedLandmark);
        }

        private void LandmarkUpdateSuccessCallback()
        {
            RemoveAddLandmarkDelegates();
            this.Dispatcher.BeginInvoke(() =>
                {
                    // The stored record is replaced first, then a new view-model replaces the item
                    // in the observable list. The icon is renamed from selectedLandmark.Name,
                    // which still holds the old name here, so selectedLandmark must be reassigned
                    // last.
                    LandmarkManager.Instance.ReplaceLandmarkWithId(updatedLandmark);
                    LandmarkItemViewModel newLandmarkItem = new LandmarkItemViewModel();
                    newLandmarkItem.Address = updatedLandmark.address;
                    newLandmarkItem.ID = updatedLandmark.id;
                    newLandmarkItem.Longlat = updatedLandmark.location;
                    // The UniqueId is kept from the selected item, so the edited item keeps the
                    // identity the page was opened with.
                    newLandmarkItem.UniqueId = selectedLandmark.UniqueId;
                    newLandmarkItem.Name = updatedLandmark.name;
                    LandmarkManager.Instance.ReplaceLandmarkWithIdInObservableList(newLandmarkItem);
                    mapPageControl.UpdatePlaceNameOnIcon(selectedLandmark.Name, updatedLandmark.name);
                    selectedLandmark = newLandmarkItem;
                });
        }

        private void LandmarkUpdateFailCallback(Exception e)
        {
            RemoveAddLandmarkDelegates();
            this.Dispatcher.BeginInvoke(() =>
                {
                    // A duplicate name is detected by an exact match on the exception message and
                    // gets a specific popup; any other failure is shown from the exception itself.
                    if (e.Message == "OperationException$DuplicateName")
                    {
                        string errorTitle = R.GetErrorTitle("DefaultTitle");
                        string errorMessage = R.GetErrorContent("Duplicate_Place");
                        IXNOTIAUtils.ShowErrorPopup(errorTitle, errorMessage);
                    }
                    else
                    {
                        IXNOTIAUtils.ShowErrorPopup(e);
                    }
                });
        }

        private void RemoveAddLandmarkDelegates()
        {
            this.Dispatcher.BeginInvoke(() =>
                {
                });
            // Removal uses new delegate instances, matched by target and method like the
            // subscriptions in UpdateLandmark.
            LandmarkManager lm = LandmarkManager.Instance;
            lm.successCallback -= new LandmarksReqSuccessNotifier(LandmarkUpdateSuccessCallback);
            lm.failedCallback -= new LandmarksFailWithException(LandmarkUpdateFailCallback);
        }

        private void DeleteLandmark(LandmarkItemViewModel livm)
        {
            if (livm != null)
            {
                RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.LandmarkScreen.ToString()
                    , R.GetResourceString("")
                    , ATTFM_WP8_GAEvents.DeleteLandmark.ToString()
                    , null);
                // Subscribes just before the request; each of the two handlers removes both
                // subscriptions, so a later request doesn't reach them.
                LandmarkManager.Instance.successCallbackWithObject += LandmarkDeleteSuccess;
                LandmarkManager.Instance.failedCallback += LandmarkDeleteFailed;
                LandmarkManager.Instance.DeleteLandmark(livm.ID);
            }
        }

        private void LandmarkDeleteFailed(Exception ee)
        {
            // On failure only the subscriptions are removed; the list and the page are left as
            // they were.
            LandmarkManager.Instance.successCallbackWithObject -= LandmarkDeleteSuccess;
            LandmarkManager.Instance.failedCallback -= LandmarkDeleteFailed;
        }

        private void LandmarkDeleteSuccess(object landmark)
        {
            this.Dispatcher.BeginInvoke(() =>
                {
                    LandmarkManager.Instance.successCallbackWithObject -= LandmarkDeleteSuccess;
                    LandmarkManager.Instance.failedCallback -= LandmarkDeleteFailed;
                    // The item is removed from the observable list only when that list exists and
                    // isn't empty. The page then goes back if there is a previous page, and
                    // otherwise stays open.
                    if (LandmarkManager.Instance.Lvm != null && LandmarkManager.Instance.Lvm.Items.Count > 0)
                    {
                        LandmarkManager.Instance.RemoveLandmarkWithIdFromObservableList(this.selectedLandmark.ID);
                        if (this.NavigationService.CanGoBack)
                        {
                            this.NavigationService.GoBack();
                        }
                    }
                });
        }

        private void MapTypeChangeTap(object sender, EventArgs e)
        {
            // Each radio button's GroupName equals its own label, so the buttons don't share a
            // group; mapOptionsButton_Checked reads GroupName as the key for the chosen type.
            StackPanel stackPanel = new StackPanel();
            
            RadioButton roadView = new RadioButton
            {
                GroupName = R.GetResourceString(Constant.ROAD_VIEW),
                Content = R.GetResourceString(Constant.ROAD_VIEW)
            };
            
            RadioButton aerialView = new RadioButton
            {
                GroupName = R.GetResourceString(Constant.AERIAL_VIEW),
                Content = R.GetResourceString(Constant.AERIAL_VIEW)
            };

            RadioButton hybirdView = new RadioButton
            {
                GroupName = R.GetResourceString(Constant.HYBIRD_VIEW),
                Content = R.GetResourceString(Constant.HYBIRD_VIEW)
            };

            RadioButton terrainView = new RadioButton
            {
                GroupName = R.GetResourceString(Constant.TERRIAN_VIEW),
                Content = R.GetResourceString(Constant.TERRIAN_VIEW)
            };

            // Pre-checks the button for the current map type; for any other value, none is
            // checked.
            if (this.mapPageControl.mapType == CyvoTro.Constants.MapViewType.Road)
            {
                roadView.IsChecked = true;
            }
            else if (this.mapPageControl.mapType == CyvoTro.Constants.MapViewType.Hybrid)
            {
                hybirdView.IsChecked = true;
            }

            else if (this.mapPageControl.mapType == CyvoTro.Constants.MapViewType.Aerial)
            {
                aerialView.IsChecked = true;
            }
            else if (this.mapPageControl.mapType == CyvoTro.Constants.MapViewType.Terrain)
            {
                terrainView.IsChecked = true;
            }

            // Checked handlers are attached after IsChecked is set, so the pre-check doesn't
            // change the map type or call Dismiss before this.messageBox exists.
            roadView.Checked += new RoutedEventHandler(mapOptionsButton_Checked);
            aerialView.Checked += new RoutedEventHandler(mapOptionsButton_Checked);
            hybirdView.Checked += new RoutedEventHandler(mapOptionsButton_Checked);
            terrainView.Checked += new RoutedEventHandler(mapOptionsButton_Checked);
            stackPanel.Children.Add(roadView);
            stackPanel.Children.Add(aerialView);
            stackPanel.Children.Add(hybirdView);
            stackPanel.Children.Add(terrainView);
            this.messageBox = new CustomMessageBox
            {
                Title = "map options",
                Content = stackPanel,
                IsFullScreen=false
            };
            
            this.messageBox.Show();
        }

        private void mapOptionsButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;
            // Compares against the same resource strings used to build the buttons; choosing the
            // aerial label calls ChangeMapType(Aerial).
            if (radioButton.GroupName == R.GetResourceString(Constant.AERIAL_VIEW))
            {
                this.mapPageControl.ChangeMapType(CyvoTro.Constants.MapViewType.Aerial);
            }
            else if (radioButton.GroupName == R.GetResourceString(Constant.HYBIRD_VIEW))
            {
                this.mapPageControl.ChangeMapType(CyvoTro.Constants.MapViewType.Hybrid);
            }
            else if (radioButton.GroupName == R.GetResourceString(Constant.ROAD_VIEW))
            {
                this.mapPageControl.ChangeMapType(CyvoTro.Constants.MapViewType.Road);
            }
            else if (radioButton.GroupName == R.GetResourceString(Constant.TERRIAN_VIEW))
            {
                this.mapPageControl.ChangeMapType(CyvoTro.Constants.MapViewType.Terrain);
            }

            // The dialog is rebuilt on every tap of the map-type button, so closing it after one
            // choice drops the old buttons.
            this.messageBox.Dismiss();
        }
    }
}
