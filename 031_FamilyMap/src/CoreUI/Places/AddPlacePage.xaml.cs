/*
 * Lets the user enter a place name plus street, city and state, geocodes that address through the
 * shared GeocodeManager, and saves the matching coordinate as a landmark through the shared
 * LandmarkManager. On arrival, OnNavigatedTo can prefill the address from a reverse-geocoded value
 * left in app state. Saving subscribes this page's handlers to the singleton managers; those
 * handlers are removed again when a request ends, and their UI work is posted through
 * Dispatcher.BeginInvoke. One geocode result is saved directly, several open a chooser and none
 * shows a warning. The save button is enabled only while all three address fields and the trimmed
 * name are non-empty.
 */
namespace FamilyMap.UI
{
   using FamilyMap.Utils;
   using RenraVel;
   using LLDataManager;
   using DALVERO;
   using CyvoTro;
   using Microsoft.Phone.Controls;
   using Microsoft.Phone.Shell;
   using System;
   using System.Collections.Generic;
   using System.Windows;
   using System.Windows.Controls;
   using System.Windows.Input;
   using System.Windows.Navigation;

   public partial class AddPlacePage : PhoneApplicationPage
   {
      /// <summary>
      /// True when street, city and state are all non-empty; SaveButtonState combines it with the
      /// trimmed name.
      /// </summary>
      bool isEveryFieldCorrect = false;

      public AddPlacePage()
      {
         this.InitializeComponent();
      }

      protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
      {
         if (PhoneApplicationService.Current.State.ContainsKey("PlaceAddressFromMap"))
         {
            TAddress reverGeocodedAddress = (TAddress)PhoneApplicationService.Current.State["PlaceAddressFromMap"];
            // The value is cleared after reading, so a later navigation back to this page finds
            // null, skips the prefill and keeps the user's edits.
            PhoneApplicationService.Current.State["PlaceAddressFromMap"] = null;

            if (reverGeocodedAddress != null)
            {
               this.PopulateFieldsWithData(reverGeocodedAddress);

            }
         }
      }

      private void PopulateFieldsWithData(TAddress reverGeocodedAddress)
      {
         // Only the address fields are filled; the name the user typed stays as it is.
         this.txt_city.Text = reverGeocodedAddress.city;
         this.txt_state.Text = reverGeocodedAddress.state;
         this.txt_street.Text = reverGeocodedAddress.streetaddr;
      }


      private void AddPlaceEvent(object sender, EventArgs e)
      {
         this.GetGeocode();
      }

      private void DismissPage(object sender, EventArgs e)
      {
         if (this.NavigationService.CanGoBack)
         {
            this.NavigationService.GoBack();
         }
      }

      /// <summary>
      /// The handlers are added to the shared singleton here and removed in
      /// ReomoveGeocodeGetLandmarkDelegates on either outcome, so repeated saves don't stack
      /// subscriptions and fire a callback more than once.
      /// </summary>
      private void GetGeocode()
      {
         ShowProgress();
         TAddress searchAddress = new TAddress();
         searchAddress.city = Util.TrimString(txt_city.Text);
         searchAddress.state = Util.TrimString(txt_state.Text);
         searchAddress.streetaddr = Util.TrimString(txt_street.Text);
         GeocodeManager geocodeManager = GeocodeManager.Instance;
         geocodeManager.successCallback += this.GeocodeGetSuccessCallback;
         geocodeManager.failedCallback += this.GeocodeGetFailCallback;
         geocodeManager.Geocode(searchAddress);
      }

      /// <summary>
      /// A result that isn't a List of GeocodeResult only stops the progress display. Two or more
      /// results open the chooser, exactly one is saved straight away and an empty list shows a
      /// warning.
      /// </summary>
      private void GeocodeGetSuccessCallback(object geocodeResults)
      {
         this.ReomoveGeocodeGetLandmarkDelegates();
         List<GeocodeResult> list = geocodeResults as List<GeocodeResult>;
         if (list != null)
         {
            if (list.Count > 0)
            {
               this.Dispatcher.BeginInvoke(() =>
               {
                  if (list.Count > 1)
                  {
                     CreateAddressSuggestionBox(list);
                  }
                  else
                  {
                     this.AddLandmark(list[0]);
                  }
               });
            }
            else
            {
               this.Dispatcher.BeginInvoke(() =>
               {
                  CustomMessageBox messageBox = IXNOTIAUtils.ShowWarningMessage(FamilyMap.R.GetResourceString("places_page_title_Text"), FamilyMap.R.GetResourceString("no_address_txt"));

                  // Only the left button needs an explicit Dismiss; other results leave nothing to
                  // do, and no landmark is added.
                  messageBox.Dismissed += (s1, e1) =>
                  {
                     switch (e1.Result)
                     {
                        case CustomMessageBoxResult.LeftButton:
                           messageBox.Dismiss();
                           break;
                        case CustomMessageBoxResult.RightButton:
                        case CustomMessageBoxResult.None:
                        default:
                           break;
                     }
                  };
               });
            }
         }
      }

      /// <summary>
      /// One RadioButton is created per result, in list order, so child index i in the panel maps
      /// back to list[i] when "done" is pressed. The buttons share a parent and set no GroupName,
      /// so they form one exclusive group.
      /// </summary>
      private void CreateAddressSuggestionBox(List<GeocodeResult> list)
      {
         StackPanel sp = new StackPanel();
         RadioButton pin = null;
         for (int i = 0; i < list.Count; i++)
         {
            RadioButton b = new RadioButton();
            b.Content = this.CreatePlaceFormat(list[i]);
            // The top margin grows by 14 for each index: 14 for i = 0, 28 for i = 1 and 42 for i =
            // 2, with a bottom margin of -2.
            b.Margin = new Thickness(0.0, i * 14 + 14, 0.0, -2.0);
            pin = b;
            sp.Children.Add(pin);
         }

         TiltEffect.SetIsTiltEnabled(pin, true);

         CustomMessageBox messageBox = new CustomMessageBox()
         {
            Caption = "Suggested Places",
            Content = sp,
            LeftButtonContent = "done",
            RightButtonContent = "cancel"
         };
         messageBox.Dismissed += (s1, e1) =>
         {
            switch (e1.Result)
            {
               case CustomMessageBoxResult.LeftButton:
               {
                  // Reads the buttons back from the box's content in the order they were added.
                  // Cancel or an outside dismissal adds nothing, and progress was already stopped
                  // when the geocode result arrived.
                  StackPanel panel = (StackPanel)messageBox.Content;
                  UIElementCollection tempcollection = panel.Children;
                  for (int i = 0; i < tempcollection.Count; i++)
                  {
                     RadioButton r1 = (RadioButton)tempcollection[i];
                     bool? isChecked = r1.IsChecked;
                     Boolean dd = isChecked.Value;
                     if (dd)
                     {
                        this.AddLandmark(list[i]);
                     }
                  }
               }
               break;
               case CustomMessageBoxResult.RightButton:
               case CustomMessageBoxResult.None:
               default:
                  break;
            }
         };
         messageBox.Show();
      }

      private object CreatePlaceFormat(GeocodeResult geocodeResult)
      {
         string result = null;

         // Joins the parts with commas and no spaces, for example "Street,City,State".
         result = geocodeResult.address.streetaddr + "," + geocodeResult.address.city + "," + geocodeResult.address.state;

         return result;
      }

      private void GeocodeGetFailCallback(Exception e)
      {
         // Unsubscribes first so this request's handlers are gone before the error is shown on the
         // UI thread.
         ReomoveGeocodeGetLandmarkDelegates();
         this.Dispatcher.BeginInvoke(() =>
         {
            IXNOTIAUtils.ShowErrorPopup(e);
         });
      }

      /// <summary>
      /// Runs at the start of both geocode callbacks. It hides the progress display on the UI
      /// thread and detaches both geocode handlers from the singleton.
      /// </summary>
      private void ReomoveGeocodeGetLandmarkDelegates()
      {
         this.Dispatcher.BeginInvoke(() =>
         {
            StopProgress();
         });

         GeocodeManager geocodeManager = GeocodeManager.Instance;
         geocodeManager.successCallback -= this.GeocodeGetSuccessCallback;
         geocodeManager.failedCallback -= this.GeocodeGetFailCallback;
      }

      /// <summary>
      /// Shows progress again and records a tracking event. It then subscribes three
      /// LandmarkManager callbacks and sends the coordinate, the address and the name text, which
      /// is passed as typed and not trimmed.
      /// </summary>
      private void AddLandmark(GeocodeResult geocodeResult)
      {
         ShowProgress();
         RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.SAVE_PLACE.ToString(), R.GetResourceString(""), ATTFM_WP8_GAEvents.PLACES.ToString());
         LandmarkManager landmarkManager = LandmarkManager.Instance;
         landmarkManager.landmarkAddSuccessCallback += this.LandmarkAddSuccessCallback;
         landmarkManager.landmarkAddFailCallback += this.LandmarkAddFailCallback;
         landmarkManager.landmarkAddCompleteCallback += this.LandmarkCompletedFailCallback;
         landmarkManager.AddLandmark(geocodeResult.coord, geocodeResult.address, this.txt_name.Text);
      }

      /// <summary>
      /// The only LandmarkManager handler that unsubscribes and stops progress; the success and
      /// fail handlers leave their subscriptions in place.
      /// </summary>
      private void LandmarkCompletedFailCallback()
      {
         RemoveAddLandmarkDelegates();
      }

      /// <summary>
      /// On the UI thread, builds a view model from the saved landmark and adds it to the manager's
      /// shared Lvm list. It then goes back. A null landmark adds nothing, but the page still
      /// navigates back.
      /// </summary>
      private void LandmarkAddSuccessCallback(TLandmark landmark)
      {
         this.Dispatcher.BeginInvoke(() =>
         {
            if (landmark != null)
            {
               LandmarkItemViewModel lmViewModel = new LandmarkItemViewModel();
               lmViewModel.Name = landmark.name;
               lmViewModel.ID = landmark.id;
               // Stores the new id in app state under "landmarkId".
               PhoneApplicationService.Current.State["landmarkId"] = lmViewModel.ID;
               lmViewModel.Longlat = landmark.location;
               lmViewModel.Address = landmark.address;
               // The "N" format gives 32 hex digits with no hyphens.
               lmViewModel.UniqueId = Guid.NewGuid().ToString("N");
               LandmarkManager.Instance.Lvm.Items.Add(lmViewModel);
               
            }
            if (this.NavigationService.CanGoBack)
            {
               this.NavigationService.GoBack();
            }
         });
      }
      private void LandmarkAddFailCallback(Exception e)
      {
         this.Dispatcher.BeginInvoke(() =>
         {
            // The exact message text picks a localized duplicate-place popup; any other exception
            // gets the generic error popup. Either way the page stays open for edits.
            if (e.Message == "OperationException$Duplicate")
            {
               string title = R.GetErrorTitle("DefaultTitle");
               string message = R.GetErrorContent("Duplicate_Place");
               IXNOTIAUtils.ShowErrorPopup(title, message);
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
            StopProgress();
         });
         // Geocode handlers are detached again as well; removing a delegate that isn't subscribed
         // does nothing.
         GeocodeManager geocodeManager = GeocodeManager.Instance;
         geocodeManager.successCallback -= this.GeocodeGetSuccessCallback;
         geocodeManager.failedCallback -= this.GeocodeGetFailCallback;
         LandmarkManager landmarkManager = LandmarkManager.Instance;
         landmarkManager.landmarkAddSuccessCallback -= this.LandmarkAddSuccessCallback;
         landmarkManager.landmarkAddFailCallback -= this.LandmarkAddFailCallback;
         landmarkManager.landmarkAddCompleteCallback -= this.LandmarkCompletedFailCallback;
      }

      /// <summary>
      /// Enter moves focus name, street, city, state in turn. From state it moves focus to the page
      /// itself, off the text boxes.
      /// </summary>
      private void TextBox_KeyDown(object sender, KeyEventArgs e)
      {
         if (e.Key == Key.Enter)
         {
            if (sender == this.txt_name)
            {
               this.txt_street.Focus();
            }
            else if (sender == this.txt_street)
            {
               this.txt_city.Focus();
            }
            else if (sender == this.txt_city)
            {
               this.txt_state.Focus();
            }
            else if (sender == this.txt_state)
            {
               this.Focus();
            }
         }
      }

      private void txtbox_TextChanged(object sender, TextChangedEventArgs e)
      {
         CheckText(sender);
      }

      /// <summary>
      /// The flag reflects all three address fields together; the name field never changes it.
      /// </summary>
      private void CheckText(object sender)
      {
         if (sender == this.txt_street)
         {
            if (string.IsNullOrEmpty(this.txt_street.Text))
            {
               border_street.BorderBrush = Constant.ColorDefault;
               isEveryFieldCorrect = false;
            }
            else
            {
               border_street.BorderBrush = Constant.ColorCorrect;
               isEveryFieldCorrect = true;
            }
         }
         else if (sender == this.txt_city)
         {
            if (string.IsNullOrEmpty(this.txt_city.Text))
            {
               border_city.BorderBrush = Constant.ColorDefault;
               isEveryFieldCorrect = false;
            }
            else
            {
               border_city.BorderBrush = Constant.ColorCorrect;
               isEveryFieldCorrect = true;
            }
         }
         else if (sender == this.txt_state)
         {
            if (string.IsNullOrEmpty(this.txt_state.Text))
            {
               border_state.BorderBrush = Constant.ColorDefault;
               isEveryFieldCorrect = false;
            }
            else
            {
               border_state.BorderBrush = Constant.ColorCorrect;
               isEveryFieldCorrect = true;
            }
         }
         // Whatever the sender, the flag is recomputed from all three address fields, so it
         // reflects the whole form.
         isEveryFieldCorrect = !string.IsNullOrEmpty(this.txt_street.Text) && !string.IsNullOrEmpty(this.txt_city.Text) && !string.IsNullOrEmpty(this.txt_state.Text);
         SaveButtonState();
      }

      private void SaveButtonState()
      {
         // Re-reads the first app bar button into saveButton. ShowProgress and StopProgress toggle
         // that same field.
         saveButton = (ApplicationBarIconButton)this.ApplicationBar.Buttons[0];
         // With street, city and state filled but a name of "  ", the trim gives length 0 and the
         // button stays disabled.
         if (isEveryFieldCorrect && Util.TrimString(txt_name.Text).Length > 0)
         {
            saveButton.IsEnabled = true;
         }
         else
         {
            saveButton.IsEnabled = false;
         }
      }

      /// <summary>
      /// Revalidates on leaving a field as well as on each text change, and hides extraGrid, which
      /// txt_GotFocus shows.
      /// </summary>
      private void TextBoxLostFocus(object sender, RoutedEventArgs e)
      {
         this.CheckText(sender);
         this.extraGrid.Visibility = Visibility.Collapsed;
      }

      private void StopProgress()
      {
         progress_grid.Visibility = Visibility.Collapsed;
         // Re-enables the save button whatever the field contents, until the next text change
         // calls SaveButtonState.
         saveButton.IsEnabled = true;

         pb_signIn.IsIndeterminate = false;
      }

      private void ShowProgress()
      {
         progress_grid.Visibility = Visibility.Visible;
         // Disabling the button while a request runs keeps a second save from starting in
         // parallel.
         saveButton.IsEnabled = false;
         pb_signIn.IsIndeterminate = true;
      }

      private void txt_GotFocus(object sender, RoutedEventArgs e)
      {
         this.extraGrid.Visibility = Visibility.Visible;
      }
   }
}
