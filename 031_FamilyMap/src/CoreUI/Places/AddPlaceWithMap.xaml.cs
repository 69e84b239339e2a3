/*
 * Lets the user name a place at the centre of the map and saves it as a landmark. The constructor
 * shows an intro popover, and two seconds after Loaded a one-shot timer closes it, shows the
 * application bar and centres the map on an asset or a stored coordinate. Saving runs as a chain
 * of callbacks on shared manager singletons: reverse geocode of the map centre, forward geocode of
 * that address, an optional choice among several results, then LandmarkManager.AddLandmark. Each
 * stage subscribes its handlers just before starting its request and removes them when its result
 * arrives. UI work inside these handlers is posted through Dispatcher.BeginInvoke.
 */
using FamilyMap.UI;
using RenraVel;
using LLDataManager;
using DALVERO;
using CyvoTro;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Maps.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Threading;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Windows.Devices.Geolocation;
using System.Windows.Media;

namespace FamilyMap.UI
{
    public partial class AddPlaceWithMap : PhoneApplicationPage
    {
        /// <summary>
        /// Query-string key whose value, parsed by GetAssetId, selects the asset the map is first
        /// centred on.
        /// </summary>
        public const string ASSET_ID_KEY = "AddPlaceAssetId";
        /// <summary>
        /// Kept in a field so the one-shot timer started in TimerStart stays referenced until it
        /// fires.
        /// </summary>
        Timer timer;
        /// <summary>
        /// The intro popover from CreatePopOver; DismissCustomMessage closes it.
        /// AddPlaceCustomPopup uses its own local box of the same name, not this field.
        /// </summary>
        private CustomMessageBox messageBox;
        /// <summary>
        /// Starts as the map's initial centre. SetMapPosition may replace it with a coordinate from
        /// application state, and StartCreatingPlace overwrites it with the map centre when saving.
        /// </summary>
        private GeoCoordinate createPlacePositionCoordinates;
        /// <summary>
        /// Name typed by the user, kept until the chosen geocode result reaches AddLandmark several
        /// callbacks later.
        /// </summary>
        string placeName;

        public AddPlaceWithMap()
        {
            InitializeComponent();

            // Reads the map centre before any view change, so the field has a value even if no
            // asset or stored coordinate is found later.
            createPlacePositionCoordinates = mapPageControl.map.Center;
            // The popover opens at once; the timer started in the Loaded handler closes it after
            // two seconds.
            CreatePopOver();

            this.Loaded += new RoutedEventHandler(AddPlaceWithMap_Loaded);
        }

        /// <summary>
        /// Returns the "zoomlevel" query value as a number, or -1 when it is absent or not numeric.
        /// Callers set the view only for values above zero. For example, "15" gives 15.0 and "abc"
        /// gives -1.
        /// </summary>
        private Double GetZoomLevel()
        {
            String zoomlevelstr = null;
            Double zoomlevel = -1;

            this.NavigationContext.QueryString.TryGetValue("zoomlevel", out zoomlevelstr);

            if (zoomlevelstr != null)
            {
                try
                {
                    zoomlevel = Double.Parse(zoomlevelstr);
                }
                catch (FormatException e)
                {
                    System.Diagnostics.Debug.WriteLine("zoomlevelstr=" + zoomlevelstr + "   exception detail:" + e.Message);
                }
            }

            return zoomlevel;
        }

        /// <summary>
        /// Runs once the intro popover closes. An asset id above zero takes priority over a
        /// coordinate left in application state. If neither source applies, or the zoom level is
        /// not positive, the map keeps its current view.
        /// </summary>
        private void SetMapPosition()
        {
            Int64 assetId = GetAssetId();
            if (assetId > 0)
            {
                // Falls back to the pre-located result only when no located result exists for the
                // asset.
                TLocateJobSuccess result = AssetsLocatingManager.Instance.GetSuccessLocatedResultById(assetId);
                if (result == null)
                {

                    // try prelocated asset to avoid a network call
                    result = AssetsLocatingManager.Instance.GetSuccessPreLocatedResultById(assetId);
                }
                if (result != null)
                {
                    try
                    {
                        // The stored latitude and longitude are converted by
                        // MapUtils.GetDoubleFromLatAndLog. The accuracy's major radius becomes the
                        // coordinate's horizontal accuracy; altitude and the other fields are
                        // zero.
                        GeoCoordinate geocoordinate = new GeoCoordinate(MapUtils.GetDoubleFromLatAndLog(result.result.longLat.latitude),
                                                                        MapUtils.GetDoubleFromLatAndLog(result.result.longLat.longitude),
                                                                        0.0, result.result.accuracy.majorRadius, 0.0, 0.0, 0.0
                                                                        );
                        // Any exception while building the coordinate or setting the view is
                        // swallowed, leaving the map where it was.
                        Double zoomLevel = GetZoomLevel();
                        if (zoomLevel > 0.0)
                        {
                            this.mapPageControl.map.SetView(geocoordinate, zoomLevel);
                        }
                    }
                    catch (Exception e)
                    {
                    }
                }

            }
            else if (PhoneApplicationService.Current.State.ContainsKey("createPlacePositionCoordinates")) // handle case when user revist the page from places list,center the map around the place selected.
            {
                // The stored value is read once and then cleared and removed, so a later visit
                // without a fresh value falls through to the default view.
                createPlacePositionCoordinates = (GeoCoordinate)PhoneApplicationService.Current.State["createPlacePositionCoordinates"];
                PhoneApplicationService.Current.State["createPlacePositionCoordinates"] = null;
                PhoneApplicationService.Current.State.Remove("createPlacePositionCoordinates");

                Double zoomLevel = GetZoomLevel();
                if (zoomLevel > 0.0)
                {
                    this.mapPageControl.map.SetView(createPlacePositionCoordinates, zoomLevel);
                }
            }
        }

        /// <summary>
        /// Returns the asset id from the query string, or -1 when the key is missing or its value
        /// is not numeric. SetMapPosition treats anything at or below zero as "no asset".
        /// </summary>
        private Int64 GetAssetId()
        {
            String assetIdStr = null;
            Int64 assetId = -1;

            this.NavigationContext.QueryString.TryGetValue(ASSET_ID_KEY, out assetIdStr);

            if (assetIdStr != null)
            {
                try
                {
                    assetId = Int64.Parse(assetIdStr);
                }
                catch (FormatException e)
                {
                    System.Diagnostics.Debug.WriteLine("asset id is not valid=" + assetIdStr + "   exception detail:" + e.Message);
                }
            }

            return assetId;

        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
        }



        /// <summary>
        /// Fits the view to a circle around the coordinate whose radius is its HorizontalAccuracy.
        /// MapUtils turns the circle into a bounding rectangle for SetView.
        /// </summary>
        private void ShowMapCenter(GeoCoordinate geoCoordinate)
        {
            GeoCoordinateCollection circle = MapUtils.CreateCircle(geoCoordinate, geoCoordinate.HorizontalAccuracy);

            LocationRectangle locationRect = MapUtils.GetLocationsRect(circle);

            mapPageControl.map.SetView(locationRect);

        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
        }

        /// <summary>
        /// Shows the intro message as a small, non-fullscreen box with a blank title. It stays
        /// until DismissCustomMessage closes it.
        /// </summary>
        private void CreatePopOver()
        {
            messageBox = new CustomMessageBox();
            messageBox.Style = (Style)Application.Current.Resources["CustomMessageBoxStyle2"];
            messageBox.Title = " ";
            messageBox.Message = R.GetResourceString("add_place_map_msg");
            messageBox.IsFullScreen = false;
            messageBox.Height = 150;
            messageBox.Show();
        }

        private void pin_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {

        }




        /// <summary>
        /// Once the pin animation ends, the pin is hidden and the naming popup opens.
        /// </summary>
        private void Dec_Animation_Completed(object sender, EventArgs e)
        {
            add_icon_pin.Visibility = Visibility.Collapsed;
            AddPlaceCustomPopup();
        }

        /// <summary>
        /// Builds a naming dialog around a watermark text box limited to 14 characters. Done and
        /// Cancel are the left and right buttons, and MessageBoxDismissed handles both.
        /// </summary>
        private void AddPlaceCustomPopup()
        {
            WatermarkTextBox txtBox = new WatermarkTextBox();
            Style watermarkTextBoxStyle = (Style)Application.Current.Resources["WatermarkPlainTextStyle1"];
            txtBox.Style = watermarkTextBoxStyle;
            txtBox.MaxLength = 14;
            txtBox.VerticalAlignment = VerticalAlignment.Center;
            txtBox.WatermarkText = R.GetResourceString("add_place_watermark");
            txtBox.Background = new SolidColorBrush(Colors.White);
            txtBox.Foreground = new SolidColorBrush(Colors.White);
            txtBox.BorderBrush = new SolidColorBrush(Colors.White);
            txtBox.BorderThickness = new Thickness(2);

            CustomMessageBox messageBox = new CustomMessageBox();
            messageBox.Style = (Style)Application.Current.Resources["CustomMessageBoxStyle1"];
            messageBox.Caption = R.GetResourceString("EditPlace");
            messageBox.Content = txtBox;
            messageBox.LeftButtonContent = R.GetResourceString("setting_popup_done_text");
            messageBox.RightButtonContent = R.GetResourceString("cancel_txt");
            messageBox.IsFullScreen = false;
            messageBox.Dismissed += new EventHandler<DismissedEventArgs>(MessageBoxDismissed);

            messageBox.Show();
        }

        /// <summary>
        /// Only the left (Done) button with text that is non-blank after Util.TrimString starts
        /// saving; every other outcome closes the dialog with no effect.
        /// </summary>
        void MessageBoxDismissed(object sender, DismissedEventArgs e)
        {
            CustomMessageBoxResult result = e.Result;
            switch (result)
            {
                case CustomMessageBoxResult.LeftButton:
                    CustomMessageBox message = sender as CustomMessageBox;
                    // The cast gives null if the content is not a TextBox, and then nothing is
                    // saved.
                    TextBox textBox = message.Content as TextBox;
                    if (textBox != null && Util.TrimString(textBox.Text).Length > 0)
                    {
                        ShowProgress();
                        // Keeps the text as typed, untrimmed; the trim above only decides whether
                        // it is blank.
                        placeName = textBox.Text;
                        StartCreatingPlace();
                    }
                    break;
                case CustomMessageBoxResult.RightButton:
                    break;
                case CustomMessageBoxResult.None:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Undoes ShowProgress. Every path that ends the save without leaving the page calls this,
        /// so the map accepts input again.
        /// </summary>
        private void StopProgress()
        {
            progress_grid.Visibility = System.Windows.Visibility.Collapsed;
            mapPageControl.IsEnabled = true;
            progressBar.IsIndeterminate = false;
        }

        private void ShowProgress()
        {
            progress_grid.Visibility = System.Windows.Visibility.Visible;
            progressBar.IsIndeterminate = true;
            // Disables the map control while requests run, so the map cannot be moved during the
            // save.
            mapPageControl.IsEnabled = false;
        }

        /// <summary>
        /// Starts the save by reverse-geocoding the point under the centre of the map's rendered
        /// area. On an area 480 by 800 that point is (240, 400).
        /// </summary>
        private void StartCreatingPlace()
        {
            createPlacePositionCoordinates = mapPageControl.map.ConvertViewportPointToGeoCoordinate(new System.Windows.Point((mapPageControl.map).RenderSize.Width / 2, (mapPageControl.map).RenderSize.Height / 2));

            TLongLat longLat = new TLongLat();
            // TLongLat holds whole-number values, so each degree value is converted through
            // MapUtils.GetLongFromDouble.
            longLat.latitude = MapUtils.GetLongFromDouble(createPlacePositionCoordinates.Latitude);
            longLat.longitude = MapUtils.GetLongFromDouble(createPlacePositionCoordinates.Longitude);

            // Handlers are attached just before the request so that only this request's callbacks
            // reach the page. Each removal later uses a new delegate for the same instance method,
            // and C# delegate equality treats it as the same handler.
            GeocodeManager.Instance.successCallback += new GeocodeReqSuccessNotifier(AddressRequestSuccess);
            GeocodeManager.Instance.failedCallback += new GeocodeReqFailWithException(AddressRequestFailed);
            GeocodeManager.Instance.completedCallback += new GeocodeReqCompleteCallback(AddressRequestCompletded);
            GeocodeManager.Instance.ReverseGeocode(longLat);
        }

        /// <summary>
        /// Runs when the reverse-geocode request finishes, whatever its outcome.
        /// </summary>
        void AddressRequestCompletded()
        {
            // Removes the success, fail and completed handlers.
            RemoveAddressRequestDelegates();
        }

        /// <summary>
        /// The error popup and StopProgress are posted to the dispatcher because they touch UI
        /// elements.
        /// </summary>
        void AddressRequestFailed(Exception ex)
        {
            Dispatcher.BeginInvoke(new ShowErrorPopup(IXNOTIAUtils.ShowErrorPopup), ex);
            Dispatcher.BeginInvoke(new Action(StopProgress));
            RemoveAddressRequestDelegates();
        }

        /// <summary>
        /// Handlers are removed first, because GetGeocode attaches new ones to the same success and
        /// failure events of the shared GeocodeManager. A reverse-geocode handler still attached
        /// would also receive the forward-geocode result.
        /// </summary>
        void AddressRequestSuccess(Object result)
        {
            RemoveAddressRequestDelegates();
            TAddress address = (TAddress)result;
            if (address != null)
            {
                GetGeocode(address);
            }
            else
            {
                // With no address, a warning is shown. Only its left button closes it and ends the
                // progress overlay.
                Dispatcher.BeginInvoke(() =>
                {
                    CustomMessageBox messageBox = IXNOTIAUtils.ShowWarningMessage(R.GetResourceString("places_page_title_Text"), R.GetResourceString("no_address_txt"));
                    messageBox.Dismissed += (s1, e1) =>
                    {
                        switch (e1.Result)
                        {
                            case CustomMessageBoxResult.LeftButton:
                                messageBox.Dismiss();
                                StopProgress();
                                break;
                            case CustomMessageBoxResult.RightButton:
                                break;
                            case CustomMessageBoxResult.None:
                                break;
                            default:
                                break;
                        }

                    };
                });
            }

        }

        void RemoveAddressRequestDelegates()
        {
            GeocodeManager.Instance.successCallback -= new GeocodeReqSuccessNotifier(AddressRequestSuccess);
            GeocodeManager.Instance.failedCallback -= new GeocodeReqFailWithException(AddressRequestFailed);
            GeocodeManager.Instance.completedCallback -= new GeocodeReqCompleteCallback(AddressRequestCompletded);
        }

        /// <summary>
        /// Second stage: forward-geocodes the address, which yields coordinate and address pairs
        /// for AddLandmark.
        /// </summary>
        private void GetGeocode(TAddress address)
        {
            GeocodeManager.Instance.successCallback += new GeocodeReqSuccessNotifier(GeocodeGetSuccessCallback);
            GeocodeManager.Instance.failedCallback += new GeocodeReqFailWithException(GeocodeGetFailCallback);
            GeocodeManager.Instance.Geocode(address);
        }

        /// <summary>
        /// Zero results show the warning, one result is saved directly, and two or more open a
        /// choice dialog.
        /// </summary>
        private void GeocodeGetSuccessCallback(Object geocodeResults)
        {
            ReomoveGeocodeGetLandmarkDelegates();

            List<GeocodeResult> list = geocodeResults as List<GeocodeResult>;
            Dispatcher.BeginInvoke(() =>
            {
                if (list != null)
                {
                    if (list.Count > 0)
                    {
                        if (list.Count > 1)
                        {
                            CreateAddressSuggestionBox(list);
                        }
                        else
                        {
                            AddLandmark(list[0]);
                        }
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(() =>
                        {
                            CustomMessageBox messageBox = IXNOTIAUtils.ShowWarningMessage(R.GetResourceString("places_page_title_Text"), R.GetResourceString("no_address_txt"));
                            messageBox.Dismissed += (s1, e1) =>
                            {
                                switch (e1.Result)
                                {
                                    case CustomMessageBoxResult.LeftButton:
                                        messageBox.Dismiss();
                                        StopProgress();
                                        break;
                                    case CustomMessageBoxResult.RightButton:
                                        break;
                                    case CustomMessageBoxResult.None:
                                        break;
                                    default:
                                        break;
                                }

                            };
                        });
                    }
                }
            });

        }

        /// <summary>
        /// Lists each result as a radio button whose index matches its position in the list, so a
        /// checked button at index i saves list[i]. The top margin grows with the index: 14 for the
        /// first, 28 for the second, 42 for the third.
        /// </summary>
        private void CreateAddressSuggestionBox(List<GeocodeResult> list)
        {
            RadioButton radioButton = null;
            StackPanel sp = new StackPanel();
            CustomMessageBox messageBox;

            for (int i = 0; i < list.Count; i++)
            {
                radioButton = new RadioButton();
                radioButton.Content = CreatePlaceFormat(list[i]);
                radioButton.Margin = new Thickness(0, i * 14 + 14, 0, -2);
                sp.Children.Add(radioButton);
            }

            TiltEffect.SetIsTiltEnabled(radioButton, true);
            messageBox = new CustomMessageBox();
            messageBox.Style = (Style)Application.Current.Resources["CustomMessageBoxStyle1"];
            messageBox.Caption = R.GetResourceString("map_suggested_txt");
            messageBox.Content = sp;
            messageBox.LeftButtonContent = R.GetResourceString("positive_btn_txt");
            messageBox.RightButtonContent = R.GetResourceString("setting_popup_cancel_text");
            // The buttons share one parent panel, so at most one can be checked. Done with nothing
            // checked, Cancel, or a dismiss without a button all end the progress overlay without
            // saving.
            messageBox.Dismissed += (s1, e1) =>
            {
                switch (e1.Result)
                {
                    case CustomMessageBoxResult.LeftButton:
                        //Logic to check selection and pass the result accordingly
                        StackPanel stackPanel = (StackPanel)messageBox.Content;
                        UIElementCollection container = stackPanel.Children;
                        bool selected = false;
                        for (int i = 0; i < container.Count; i++)
                        {
                            RadioButton rb = (RadioButton)container[i];
                            bool? result = rb.IsChecked;
                            if (result == true)
                            {
                                // If no button is checked, nothing is saved and the progress
                                // overlay is closed.
                                selected = true;
                                AddLandmark(list[i]);
                            }
                        }
                        if (!selected)
                        {
                            StopProgress();
                        }
                        break;
                    case CustomMessageBoxResult.RightButton:
                    case CustomMessageBoxResult.None:
                        StopProgress();
                        break;
                    default:
                        break;
                }
            };

            messageBox.Show();
        }

        /// <summary>
        /// Joins street, city and state with bare commas, as "streetaddr,city,state", for use as
        /// radio button text.
        /// </summary>
        private Object CreatePlaceFormat(GeocodeResult geocodeResult)
        {
            string sCityStateZip = null;
            sCityStateZip = geocodeResult.address.streetaddr + "," + geocodeResult.address.city + "," + geocodeResult.address.state;
            return sCityStateZip;
        }

        /// <summary>
        /// Detaches the geocode handlers, then shows the error and ends the progress overlay on the
        /// UI thread.
        /// </summary>
        private void GeocodeGetFailCallback(Exception e)
        {
            ReomoveGeocodeGetLandmarkDelegates();
            Dispatcher.BeginInvoke(() =>
            {
                StopProgress();
                IXNOTIAUtils.ShowErrorPopup(e);
            });
        }

        /// <summary>
        /// Removes the forward-geocode handlers attached by GetGeocode.
        /// </summary>
        private void ReomoveGeocodeGetLandmarkDelegates()
        {
            Dispatcher.BeginInvoke(() =>
            {
            });
            GeocodeManager.Instance.successCallback -= new GeocodeReqSuccessNotifier(GeocodeGetSuccessCallback);
            GeocodeManager.Instance.failedCallback -= new GeocodeReqFailWithException(GeocodeGetFailCallback);
        }

        /// <summary>
        /// Final stage: records a tracking event, then asks LandmarkManager to store the coordinate
        /// and address under the name the user typed.
        /// </summary>
        private void AddLandmark(GeocodeResult geocodeResult)
        {
            RenraVelEngine.Instance.Track(RenraVel.ATTFM_WP8_GAEvents.EVENT_ADD_PLACE.ToString(),
                        R.GetResourceString(""), RenraVel.ATTFM_WP8_GAEvents.EVENT_ADD_PLACE_ADD.ToString(), null);

            LandmarkManager.Instance.successWithLandmarkCallback += new LandmarksReqSuccessWithLandmarkNotifier(LandmarkAddSuccessCallback);
            LandmarkManager.Instance.failedCallback += new LandmarksFailWithException(LandmarkAddFailCallback);
            LandmarkManager.Instance.completedCallback += new LandmarksReqCompleteNotifier(LandmarkCompletedFailCallback);
            LandmarkManager.Instance.AddLandmark(geocodeResult.coord, geocodeResult.address, placeName);
        }

        /// <summary>
        /// On completion all handlers from both managers are detached; removing a handler that is
        /// not attached does nothing.
        /// </summary>
        private void LandmarkCompletedFailCallback()
        {
            RemoveAddLandmarkDelegates();
        }

        /// <summary>
        /// On the UI thread, wraps the new landmark in a view model, appends it to the shared Lvm
        /// list and returns to the previous page. The Place page redraws from that list when it is
        /// reached by going back.
        /// </summary>
        private void LandmarkAddSuccessCallback(TLandmark landmark)
        {


            Dispatcher.BeginInvoke(() =>
            {
                if (landmark != null)
                {
                    LandmarkItemViewModel item = new LandmarkItemViewModel();
                    item.Name = landmark.name;
                    item.ID = landmark.id;
                    // The new landmark's id is also left in application state under "landmarkId".
                    PhoneApplicationService.Current.State["landmarkId"] = item.ID;
                    item.Longlat = landmark.location;
                    item.Address = landmark.address;
                    // A fresh GUID in "N" format (32 hex digits, no hyphens) identifies the item.
                    // Place passes it to PlacesMapView as uniqueId.
                    item.UniqueId = Guid.NewGuid().ToString("N");

                    LandmarkManager.Instance.Lvm.Items.Add(item);
                }
                // The page is left even when the landmark is null.
                if (NavigationService.CanGoBack)
                {
                    NavigationService.GoBack();
                }
            });
        }

        /// <summary>
        /// The progress overlay ends so the user can retry from the same map position.
        /// </summary>
        private void LandmarkAddFailCallback(Exception e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                StopProgress();
                IXNOTIAUtils.ShowErrorPopup(e);
            });
        }

        /// <summary>
        /// Detaches the forward-geocode handlers and the three landmark handlers.
        /// </summary>
        void RemoveAddLandmarkDelegates()
        {
            Dispatcher.BeginInvoke(() =>
            {
            });
            GeocodeManager.Instance.successCallback -= new GeocodeReqSuccessNotifier(GeocodeGetSuccessCallback);
            GeocodeManager.Instance.failedCallback -= new GeocodeReqFailWithException(GeocodeGetFailCallback);

            LandmarkManager.Instance.successWithLandmarkCallback -= new LandmarksReqSuccessWithLandmarkNotifier(LandmarkAddSuccessCallback);
            LandmarkManager.Instance.failedCallback -= new LandmarksFailWithException(LandmarkAddFailCallback);
            LandmarkManager.Instance.completedCallback -= new LandmarksReqCompleteNotifier(LandmarkCompletedFailCallback);
        }

        #region UI Events Hnadling

        /// <summary>
        /// Draws the saved places, makes the exact-address button 100 units wider than the map with
        /// a white background at alpha 150 of 255, and starts the popover timer.
        /// </summary>
        private void AddPlaceWithMap_Loaded(object sender, RoutedEventArgs e)
        {
            mapPageControl.DrawAllPlacesOnMap();
            exactAddrButton.Width = (mapPageControl.map).RenderSize.Width + 100;
            exactAddrButton.Background = new SolidColorBrush(Color.FromArgb(150, 255, 255, 255));
            TimerStart();
        }

        public void TimerStart()
        {
            // System.Threading.Timer calls back on a worker thread, so the work is posted to the
            // UI dispatcher. A due time of 2000 ms with a period of -1 fires it exactly once.
            timer = new Timer(delegate(object state)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    DismissCustomMessage();
                });
            }, null, 2000, -1);
        }

        /// <summary>
        /// Closes the intro popover, shows the application bar and positions the map. It runs only
        /// from the timer.
        /// </summary>
        private void DismissCustomMessage()
        {
            this.messageBox.Dismiss();
            base.ApplicationBar.IsVisible = true;
            SetMapPosition();
        }

        /// <summary>
        /// Leaves the map flow for the page that adds a place by entering an address.
        /// </summary>
        private void exactAddrButton_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/CoreUI/Places/AddPlacePage.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Opens the naming dialog directly, without the pin animation.
        /// </summary>
        private void AddPlaceEvent(object sender, EventArgs e)
        {
            AddPlaceCustomPopup();
        }

        private void DismissPage(object sender, EventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }
        #endregion

        private void LayoutRoot_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
        }


    }
}
