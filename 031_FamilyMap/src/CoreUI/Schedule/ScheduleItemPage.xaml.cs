/*
 * Lets the user create, edit or delete a schedule that ties an asset to a landmark, a set of
 * weekdays, a time of day and notification choices. OnNavigatedTo picks the mode from the query
 * string. An ID value loads the stored schedule into the controls through SetControlValues, and an
 * AssetId value fills defaults through DefaultValueSetting; scheduleID stays -1 for a new
 * schedule, and the save button uses that to choose its path. Saving, updating and deleting call
 * SchedulerManager, then attach handlers to its shared successCallback and failedCallback. Each
 * handler detaches them again and queues its UI work on the dispatcher, and ShowProgress keeps the
 * page locked until StopProgress runs from there.
 */
using FamilyMap.Resources;
using LLDataManager;
using DALVERO;
using CyvoTro;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Phone.Net.NetworkInformation;
using System.Windows.Media;
using RenraVel;

namespace FamilyMap.UI
{
    public partial class ScheduleItemPage : PhoneApplicationPage
    {
        // Constructor
        public ScheduleItemPage()
        {
            InitializeComponent();
            // -1 marks a new schedule; Ok_BarbuttonClick tests for it to choose between
            // CreateSchedule and UpdateSchedule.
            scheduleID = -1;
        }

        /// <summary>
        /// Id of the schedule being edited, or -1 while creating; every GetScheduleById call on
        /// this page reads it.
        /// </summary>
        private long scheduleID;
        /// <summary>
        /// Text box shown inside the CC popup, kept in a field so the popup's Dismissed handler can
        /// read what was typed.
        /// </summary>
        private TextBox ccTxtBox;
        /// <summary>
        /// Notification option shown when the page was filled, compared with the current picker
        /// item to detect edits.
        /// </summary>
        private string notificationPickerString;
        /// <summary>
        /// Asset the schedule belongs to, taken either from the stored schedule or from the AssetId
        /// query value.
        /// </summary>
        private long assetID;
        /// <summary>
        /// Time picker's ValueString captured right after SetControlValues sets the time; a
        /// different string later counts as a change. It is set only in edit mode.
        /// </summary>
        private string initTimePickerVal;
        
        /// <summary>
        /// Name of the selected landmark, kept current by listPicker_SelectionChanged. When it
        /// equals the add_a_place_txt string no landmark exists yet, and CreateSchedule then opens
        /// the add-place page instead of saving.
        /// </summary>
        private string schedule_Place_Name;

        /// <summary>
        /// Fills the controls for a new schedule: current time, Monday to Friday, the first
        /// landmark, both parent notifications on, the first notification option and no CC address.
        /// It also runs on a back navigation while landmarkId is in the application state, so it
        /// overwrites anything the user had already changed.
        /// </summary>
        private void DefaultValueSetting() {
            timePicker.Value = DateTime.Now;

            // The picker days default to the five weekday strings; CreateSchedule later uppercases
            // them to build daysToFire.
            pickDays.SelectedItems = new List<string>(new string[] { R.GetResourceString("Monday_txt"), R.GetResourceString("Tuesday_txt"),
                                                               R.GetResourceString("Wednesday_txt"), R.GetResourceString("Thursday_txt"),
                                                               R.GetResourceString("Friday_txt")});

            string landmarkName = LandmarkManager.Instance.GetFirstLandmarkName();
            List<string> landmarkList = null;
            // A null first landmark name means there are no landmarks, so a one-item list holding
            // the add_a_place_txt string stands in for the place list, and that string becomes the
            // selected name.
            if (landmarkName == null)
            {
                landmarkName = R.GetResourceString("add_a_place_txt");
                landmarkList = new List<string>(new string[] { R.GetResourceString("add_a_place_txt") });
            }
            else
            {
                landmarkList = LandmarkManager.Instance.GetLandmarksListAsString();
            }
            

            TAsset asset = AssetsManager.Instance.GetAssetById(assetID);
            string fromWhom = "";
            if (asset != null)
            {
                // The header names the asset by its name, falling back to its formatted contact
                // phone when the name is null or empty; with no asset the name part is empty.
                if (asset.name != null && asset.name.Length > 0)
                    fromWhom = asset.name;
                else
                    fromWhom = Util.FormatPhoneNumber(asset.contactPhone, true);
                
            }
            RegionList.Header = string.Format("Where should {0} be?", fromWhom);
            schedule_Place_Name = landmarkName;

            // With no landmarks the region picker is hidden and a tappable create-place panel
            // shows the same question. Otherwise the picker gets the full list and selects the
            // first landmark by its index in that list.
            if (landmarkList != null && landmarkName == R.GetResourceString("add_a_place_txt"))
            {
                create_place_stack.Visibility = System.Windows.Visibility.Visible;
                RegionList.Visibility = System.Windows.Visibility.Collapsed;
                create_Place_Outer_txt.Text = string.Format("Where should {0} be?", fromWhom);
                create_place_txt.Text = R.GetResourceString("add_a_place_txt");
            }
            else
            {
                create_place_stack.Visibility = System.Windows.Visibility.Collapsed;
                RegionList.Visibility = System.Windows.Visibility.Visible;
                RegionList.ItemsSource = landmarkList;

                int selectedIndex = landmarkList.IndexOf(landmarkName);
                RegionList.SelectedIndex = selectedIndex;
            }

            email_Txt.Text = AccountManager.Instance.GetEmail();
            email_CheckBox.IsChecked = true;

            text_Me_txt.Text = AccountManager.Instance.AccountData.contactPhone;
            textMe_CheckBox.IsChecked = true;


            // The picker holds exactly two options; index 0 (always_notify_me_txt) is the default
            // and is mirrored into notificationPickerString for change detection.
            notificationListPicker.ItemsSource = new string[] {R.GetResourceString("always_notify_me_txt"),R.GetResourceString("only_if_family_member_txt")};
            notificationListPicker.SelectedIndex = 0;
            notificationPickerString = R.GetResourceString("always_notify_me_txt");

            // The none_txt string stands for "no CC address"; CreateSchedule, UpdateSchedule and
            // StackPanel_Tap all compare the label text with it.
            emmail_cc_txt.Text = R.GetResourceString("none_txt");
        }

        /// <summary>
        /// Tap handler for the create-place panel that DefaultValueSetting shows when no landmark
        /// exists.
        /// </summary>
        private void create_Place_Tap(object sender, System.Windows.Input.GestureEventArgs e) {
            CreatePlace();
        }

        /// <summary>
        /// Warns that no day is picked. The left button reopens the day picker so the user can fix
        /// the selection; the right button just closes the box.
        /// </summary>
        private void ShowEmptyDaysMessage()
        {
            CustomMessageBox messageBox = new CustomMessageBox()
            {
                Title = "pick days",
                Style = (Style)Application.Current.Resources["CustomMessageBoxStyle1"],
                Caption = "Please select at least one day.",
                LeftButtonContent = R.GetResourceString("positive_btn_txt"),
                RightButtonContent = R.GetResourceString("cancel_txt"),

                IsFullScreen = false
            };
            messageBox.Dismissing += (s1, e1) =>
            {
            };
            messageBox.Dismissed += (s2, e2) =>
            {
                switch (e2.Result)
                {
                    case CustomMessageBoxResult.LeftButton:
                        pickDays.Open();
                        break;
                    case CustomMessageBoxResult.RightButton:
                        break;
                    default:
                        break;
                }
            };
            messageBox.Show();
        }



        /// <summary>
        /// Checks the day selection and reports whether any edited field differs from the stored
        /// schedule; UpdateSchedule sends nothing when this returns false. An empty day selection
        /// shows the empty-days warning and also returns false.
        /// </summary>
        private bool IsAnyChangeInSchedule() {

            TScheduleCheck schedule = SchedulerManager.Instance.GetScheduleById(scheduleID);
            List<string> daysToFire = new List<string>();
            foreach (string s in pickDays.SelectedItems)
            {
                // Days are uppercased, e.g. "Monday" becomes "MONDAY", before they are compared
                // with the stored daysToFire.
                daysToFire.Add(s.ToUpper());
            }
            if (daysToFire.Count == 0)
            { //no day must be selelected
                ShowEmptyDaysMessage();
                return false;
            }

            // The stored landmark id is resolved to a name so it can be compared with
            // schedule_Place_Name, the name currently picked.
            string placeName = LandmarkManager.Instance.GetLandmarkNameById(schedule.landmarkId);
            string notificationstring = (string)notificationListPicker.SelectedItem;
            // No change is reported only when every check matches: same time string,
            // IsMatchWithDays false (same days), same place, both checkbox states equal to the
            // stored flags, same notification option, and the CC label equal to the stored
            // third-party address. Comparing a nullable IsChecked with a bool treats null as
            // different.
            if (timePicker.ValueString.Equals(initTimePickerVal) && !IsMatchWithDays(daysToFire) && string.Equals(placeName, schedule_Place_Name)
                && email_CheckBox.IsChecked ==  schedule.notifyParentViaEmail && textMe_CheckBox.IsChecked == schedule.notifyParentViaSMS
                && notificationstring.Equals(notificationPickerString) && emmail_cc_txt.Text.Equals(schedule.thirdPartyEmail)) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true when the picked days differ from the stored ones and false when they match.
        /// For stored [MONDAY, TUESDAY], picking [MONDAY] differs by count and picking [MONDAY,
        /// FRIDAY] fails the lookup on FRIDAY, so both give true; [TUESDAY, MONDAY] gives false
        /// because order is ignored.
        /// </summary>
        private bool IsMatchWithDays(List<string> daysToFire)
        {
            TScheduleCheck schedule = SchedulerManager.Instance.GetScheduleById(scheduleID);
            bool result = false;
            // A count difference alone is enough; the loop below only looks for a picked day that
            // is missing from the stored list.
            if (daysToFire.Count != schedule.daysToFire.Count)
            {
                result = true;
            }
            
            foreach (string s in daysToFire)
            {
                if (schedule.daysToFire.IndexOf(s) == -1)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Loads the stored schedule for scheduleID into every control. It records the initial time
        /// string, place name and notification option that IsAnyChangeInSchedule later compares
        /// against.
        /// </summary>
        private void SetControlValues() 
        {
            TScheduleCheck schedule = SchedulerManager.Instance.GetScheduleById(scheduleID);

            // Time Picker
            DateTime date1 = DateTime.Now;
            // timeToFire is seconds since midnight. For example, 27000 seconds becomes a TimeSpan
            // of 7:30:00, placed on today's date so the picker shows that time.
            TimeSpan timeOfDayToFire = new TimeSpan(0, 0, schedule.timeToFire);
            timePicker.Value = new DateTime(date1.Year, date1.Month, date1.Day, timeOfDayToFire.Hours, timeOfDayToFire.Minutes, timeOfDayToFire.Seconds);
            // The snapshot is taken after the value is set, so a comparison made before any edit
            // sees an unchanged time.
            initTimePickerVal = timePicker.ValueString;

            TAsset asset = AssetsManager.Instance.GetAssetById(assetID);
            string fromWhom = "";
            if (asset != null)
            {
                if (asset.name != null && asset.name.Length > 0)
                    fromWhom = asset.name;
                else
                    fromWhom = Util.FormatPhoneNumber(asset.contactPhone, true);

            }
            RegionList.Header = string.Format("Where should {0} be?", fromWhom);

            // Days PickList
            pickDays.SelectedItems = CreateDaysList(schedule.daysToFire);

            // Place PickList
            string landmarkName = LandmarkManager.Instance.GetLandmarkNameById(schedule.landmarkId);
            List<string> landmarkList = null;
            // Same fallback as for a new schedule: if the stored landmark id has no name, the
            // add_a_place_txt string is used as both the list and the selection.
            if (landmarkName == null)
            {
                landmarkName = R.GetResourceString("add_a_place_txt");
                landmarkList = new List<string>(new string[] { R.GetResourceString("add_a_place_txt") });
            }
            else
            {
                landmarkList = LandmarkManager.Instance.GetLandmarksListAsString();
            }
            schedule_Place_Name = landmarkName;
            
            if(landmarkList != null)
            {
                RegionList.ItemsSource = landmarkList;
                int selectedIndex = landmarkList.IndexOf(landmarkName);
                RegionList.SelectedIndex = selectedIndex;
            }

            // Email PickList
            email_Txt.Text = AccountManager.Instance.GetEmail();
            email_CheckBox.IsChecked = schedule.notifyParentViaEmail;

            // Text me PickList
            text_Me_txt.Text = Util.FormatPhoneNumber(AccountManager.Instance.AccountData.contactPhone, true);
            textMe_CheckBox.IsChecked = schedule.notifyParentViaSMS;

            // Notification PickList
            notificationListPicker.ItemsSource = new string[] { R.GetResourceString("always_notify_me_txt"), R.GetResourceString("only_if_family_member_txt") };
            // A stored direction equal to the OUTSIDE_txt string maps to the second option
            // (only_if_family_member_txt); any other direction maps to the first. CreateSchedule
            // and UpdateSchedule apply the reverse mapping and write INSIDE_OUTSIDE_txt for the
            // first option.
            if (schedule.direction.Equals(R.GetResourceString("OUTSIDE_txt")))
            {
                notificationPickerString = R.GetResourceString("only_if_family_member_txt");
                notificationListPicker.SelectedIndex = 1;
            }
            else
            {
                notificationPickerString = R.GetResourceString("always_notify_me_txt");
                notificationListPicker.SelectedIndex = 0;
            }

            // Email TextBox
            if (schedule.notifyThirdPartyViaEmail)
            {
                emmail_cc_txt.Text = schedule.thirdPartyEmail;
            }
            else
            {
                emmail_cc_txt.Text = R.GetResourceString("none_txt");
            }
        }

        /// <summary>
        /// Turns stored day names into the picker's day strings, matching English weekday names
        /// without regard to case. For example, ["monday","FRIDAY"] gives the Monday_txt and
        /// Friday_txt strings in that order; unrecognised names are dropped.
        /// </summary>
        private List<string> CreateDaysList(List<string> daysToFire) 
        {
            List<string> list = new List<string>();
            foreach (string day in daysToFire)
            {
                switch (day.ToUpper()) 
                {
                    case "SUNDAY":
                        list.Add(R.GetResourceString("Sunday_txt"));
                        break;
                    case "SATURDAY":
                        list.Add(R.GetResourceString("Saturday_txt"));
                        break;
                    case "MONDAY":
                        list.Add(R.GetResourceString("Monday_txt"));
                        break;
                    case "TUESDAY":
                        list.Add(R.GetResourceString("Tuesday_txt"));
                        break;
                    case "WEDNESDAY":
                        list.Add(R.GetResourceString("Wednesday_txt"));
                        break;
                    case "THURSDAY":
                        list.Add(R.GetResourceString("Thursday_txt"));
                        break;

                    case "FRIDAY":
                        list.Add(R.GetResourceString("Friday_txt"));
                        break;
                }
            }
            return list;
        }

        /// <summary>
        /// Decides what to show on arrival. A back navigation with a landmarkId entry in the
        /// application state clears that entry and resets the form to defaults; any other back
        /// navigation returns early so the controls keep their values. A forward navigation with ID
        /// opens edit mode, and one with AssetId opens create mode.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back) { 
                if(PhoneApplicationService.Current.State.ContainsKey("landmarkId"))
                {
                    // The entry is set to null and then removed; only its presence is checked
                    // here.
                    PhoneApplicationService.Current.State["landmarkId"] = null;
                    PhoneApplicationService.Current.State.Remove("landmarkId");
                    DefaultValueSetting();
                    return;
                }
            }

            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
            {
                return;
            }

            string queryString;
            if (NavigationContext.QueryString.TryGetValue("ID", out queryString))
            {
                // long.Parse throws on a non-numeric ID value.
                scheduleID = long.Parse(queryString);

                // The asset id is read from the stored schedule, so GetScheduleById must return a
                // schedule for this id here and in every later lookup on the page.
                assetID = SchedulerManager.Instance.GetScheduleById(scheduleID).assetId;

                TAsset asset = AssetsManager.Instance.GetAssetById(assetID);
                if (asset != null)
                {
                    schedule_Title.Text = string.Format(R.GetResourceString("schedule_tilte_format"), AssetsManager.Instance.FormatName(asset.name, asset.id)).ToUpper();
                }
                
                SetControlValues();
                CreateApplicationBar(false);
            }
            else if (NavigationContext.QueryString.TryGetValue("AssetId", out queryString))
            {
                // Marks create mode so Ok_BarbuttonClick takes the CreateSchedule path.
                scheduleID = -1;
                assetID = long.Parse(queryString);

                TAsset asset = AssetsManager.Instance.GetAssetById(assetID);
                if (asset != null)
                {
                    schedule_Title.Text = string.Format(R.GetResourceString("schedule_tilte_format"), AssetsManager.Instance.FormatName(asset.name, asset.id)).ToUpper();
                }

                DefaultValueSetting();


                CreateApplicationBar(true);
            }

            // The asset's view model becomes the binding source in both modes. When neither query
            // key is present, assetID keeps its current value.
            DataContext = AssetsManager.Instance.GetItemViewModelByID(assetID);
        }



        /// <summary>
        /// Builds a new application bar on each call. The delete button is added only for an
        /// existing schedule, so a new schedule shows just save and cancel. The opacity cast
        /// requires the AppBarOpacity resource to be a double.
        /// </summary>
        private void CreateApplicationBar(bool isNewSchedule)
        {
            this.ApplicationBar = new ApplicationBar();
            this.ApplicationBar.Mode = ApplicationBarMode.Default;
            this.ApplicationBar.Opacity = (double)Application.Current.Resources["AppBarOpacity"];
            this.ApplicationBar.IsVisible = true;
            this.ApplicationBar.IsMenuEnabled = false;
            this.ApplicationBar.BackgroundColor = Color.FromArgb((byte)255, (byte)220, (byte)220, (byte)220);
            this.ApplicationBar.ForegroundColor = Color.FromArgb((byte)255, (byte)0, (byte)0, (byte)0);

            if (!isNewSchedule)
            {
                ApplicationBarIconButton appBarButton = new ApplicationBarIconButton();
                appBarButton.IconUri = new Uri("/Assets/Places/icon_ab_delete.png", UriKind.Relative);
                appBarButton.Text = R.GetResourceString("delete_txt");
                appBarButton.Click += new EventHandler(Delete_BarbuttonClick);
                this.ApplicationBar.Buttons.Add(appBarButton);
            }

            ApplicationBarIconButton okButton = new ApplicationBarIconButton();
            okButton.IconUri = new Uri("/Assets/ApplicationBarIcons/icon_ok.png", UriKind.Relative);
            okButton.Text = R.GetResourceString("save_txt");
            okButton.Click += new EventHandler(Ok_BarbuttonClick);
            this.ApplicationBar.Buttons.Add(okButton);

            ApplicationBarIconButton cancelButton = new ApplicationBarIconButton();
            cancelButton.IconUri = new Uri("/Assets/Places/icon_ab_close.png", UriKind.Relative);
            cancelButton.Text = R.GetResourceString("cancel_txt");
            cancelButton.Click += new EventHandler(Cancel_BarbuttonClick); 
            this.ApplicationBar.Buttons.Add(cancelButton);  

        }

        /// <summary>
        /// Leaves the page. The success handlers also call it with null arguments to close the page
        /// after a save or delete.
        /// </summary>
        private void Cancel_BarbuttonClick(object sender, EventArgs e)
        {
            NavigationService.GoBack();
        }

        /// <summary>
        /// scheduleID -1 means there is no stored schedule, so the form creates one; any other
        /// value updates the loaded schedule.
        /// </summary>
        private void Ok_BarbuttonClick(object sender, EventArgs e) {
            if (scheduleID != -1) {
                UpdateSchedule();
            }
            else {
                CreateSchedule();
            }
            
            
        }



        /// <summary>
        /// Asks for confirmation before deleting. The caption shows the current time string and
        /// place name, and the message uses the asset's name, which is empty when the asset is not
        /// found. Only the left button goes on to DeleteScheduleMessage.
        /// </summary>
        private void Delete_BarbuttonClick(object sender, EventArgs e)
        {
            string firstName = "";
            TAsset asset = AssetsManager.Instance.GetAssetById(assetID);
            if (asset != null)
            {
                firstName = asset.name;
            }

            CustomMessageBox messageBox = new CustomMessageBox()
            {
                Title = R.GetResourceString("remove_txt"),
                Caption = string.Format(R.GetResourceString("delete_schedule_title_format"), timePicker.ValueString, schedule_Place_Name),
                Message = string.Format(R.GetResourceString("delete_schedule_content_format"), firstName),
                LeftButtonContent = R.GetResourceString("yes_txt"),
                RightButtonContent = R.GetResourceString("cancel_txt"),

                IsFullScreen = false
            };
            messageBox.Dismissed += (s2, e2) =>
            {
                switch (e2.Result)
                {
                    case CustomMessageBoxResult.LeftButton:
                        //  User chose OK
                        DeleteScheduleMessage();
                        break;
                    case CustomMessageBoxResult.RightButton:
                        //  User chose Cancel
                        break;
                    default:
                        break;
                }
            };
            messageBox.Show();
        }

        /// <summary>
        /// Starts the delete with progress shown, then attaches the delete handlers to the
        /// manager's shared callbacks. Each handler detaches both of them again through
        /// RemoveDeleteScheduleDelegate.
        /// </summary>
        private void DeleteScheduleMessage()
        {
            ShowProgress("deleting schedule ...");
            SchedulerManager.Instance.DeleteSchedule(scheduleID);
            SchedulerManager.Instance.successCallback += DeleteScheduleSuccessFul;
            SchedulerManager.Instance.failedCallback += DeleteScheduleFailed;
            RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.Schedules.ToString(), R.GetResourceString(""), ATTFM_WP8_GAEvents.DeleteScheduleYes.ToString());
        }

        /// <summary>
        /// Runs when the manager reports success. After detaching the handlers, it queues a
        /// dispatcher callback that closes the page and shows a local toast with the asset's name.
        /// </summary>
        private void DeleteScheduleSuccessFul()
        {
            RemoveDeleteScheduleDelegate();


            TAsset asset = AssetsManager.Instance.GetAssetById(assetID);
            string firstName = "";
            if (asset != null)
            {
                firstName = asset.name;
            }

            Dispatcher.BeginInvoke(() =>
            {
                Cancel_BarbuttonClick(null, null);
                IXNOTIAUtils.ShowLocalToast(firstName, "schedule deleted");
            });
        }
        /// <summary>
        /// Detaches the handlers and queues IXNOTIAUtils.ShowErrorPopup with the exception on the
        /// dispatcher.
        /// </summary>
        private void DeleteScheduleFailed(Exception ee)
        {
            RemoveDeleteScheduleDelegate();
            Dispatcher.BeginInvoke(new ShowErrorPopup(IXNOTIAUtils.ShowErrorPopup), ee);

        }

        /// <summary>
        /// Removes both delete handlers so later results from the same shared manager do not reach
        /// them, and queues StopProgress to unlock the page.
        /// </summary>
        private void RemoveDeleteScheduleDelegate()
        {
            SchedulerManager.Instance.successCallback -= DeleteScheduleSuccessFul;
            SchedulerManager.Instance.failedCallback -= DeleteScheduleFailed;
            Dispatcher.BeginInvoke(StopProgress);
        }

        /// <summary>
        /// Opens the add-place page. When the user comes back, OnNavigatedTo resets the form if
        /// landmarkId is present in the application state.
        /// </summary>
        private void CreatePlace() 
        {
            NavigationService.Navigate(new Uri("/CoreUI/Places/AddPlacePage.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Builds a new schedule from the controls and sends it to SchedulerManager. If no landmark
        /// exists the user is sent to create one first, and an empty day selection shows the
        /// warning; in both cases the method returns without saving.
        /// </summary>
        private void CreateSchedule() 
        {
            if(schedule_Place_Name == R.GetResourceString("add_a_place_txt")){
                CreatePlace();
                return;
            }

            List<string> daysToFire = new List<string>();
            foreach (string s in pickDays.SelectedItems) {
                daysToFire.Add(s.ToUpper());
            }
            if(daysToFire.Count == 0){ //no day must be selelected
                ShowEmptyDaysMessage();
                return;
            }

            long assetID1 = assetID;

            string direction = "";
            string notificationstring = (string)notificationListPicker.SelectedItem;

            // The first notification option maps to the INSIDE_OUTSIDE_txt direction; any other
            // selection, including none, maps to OUTSIDE_txt.
            if (R.GetResourceString("always_notify_me_txt").Equals(notificationstring))
            {
                direction = R.GetResourceString("INSIDE_OUTSIDE_txt");
            }
            else
            {
                direction = R.GetResourceString("OUTSIDE_txt");
            }
            
            // The landmark id is looked up by the selected name.
            long landmarkID = LandmarkManager.Instance.GetLandmarkIdByName(schedule_Place_Name);
            
            // An indeterminate (null) checkbox state counts as off.
            bool notifyParentViaEmail = email_CheckBox.IsChecked ?? false;
            bool notifyParentViaSMS = textMe_CheckBox.IsChecked ?? false;
            bool notifyThirdPartyViaEmail = false;
            string thirdPartyEmail = "";
            // A CC label equal to the none_txt string means no third-party email; any other label
            // text is sent as the address.
            if(!emmail_cc_txt.Text.Equals(R.GetResourceString("none_txt"))){
                notifyThirdPartyViaEmail = true;
                thirdPartyEmail = emmail_cc_txt.Text;
                
            }
            // Only the time of day is kept: 18:05:30 becomes 18*3600 + 5*60 + 30 = 65130 seconds,
            // the same unit SetControlValues reads back. A null picker value falls back to the
            // current time.
            DateTime tempTimePickerVal = timePicker.Value ?? DateTime.Now;
            TimeSpan timeSpan = new TimeSpan(tempTimePickerVal.Hour, tempTimePickerVal.Minute, tempTimePickerVal.Second);
            int timeToFire = (int)timeSpan.TotalSeconds;

            // ShowProgress disables the content and the app bar until a handler runs StopProgress.
            ShowProgress("creating schedule ...");
            SchedulerManager.Instance.CreateSchedule(assetID1, landmarkID, daysToFire, timeToFire, notifyParentViaEmail, notifyParentViaSMS, notifyThirdPartyViaEmail, thirdPartyEmail, direction);
            SchedulerManager.Instance.successCallback += CreateScheduleSuccess;
            SchedulerManager.Instance.failedCallback += CreateScheduleFailure;
            RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.Schedules.ToString(), R.GetResourceString(""), ATTFM_WP8_GAEvents.CreateSchedule.ToString());
        }

        /// <summary>
        /// Follows the same pattern as deletion: detach the handlers, then look up the asset, show
        /// a toast and close the page inside one dispatcher callback.
        /// </summary>
        private void CreateScheduleSuccess() {
            RemoveCreateScheduleDelegate();

            Dispatcher.BeginInvoke(() =>
            {
                TAsset asset = AssetsManager.Instance.GetAssetById(assetID);
                string firstName = "";
                if (asset != null)
                {
                    firstName = asset.name;
                }

                IXNOTIAUtils.ShowLocalToast(firstName, "schedule created");
                Cancel_BarbuttonClick(null, null);
            });
        }
        /// <summary>
        /// Detaches the handlers and queues the error popup with the exception on the dispatcher.
        /// </summary>
        private void CreateScheduleFailure(Exception ee)
        {
            RemoveCreateScheduleDelegate();
            Dispatcher.BeginInvoke(new ShowErrorPopup(IXNOTIAUtils.ShowErrorPopup), ee);

        }
        /// <summary>
        /// Detaches both create handlers and queues StopProgress.
        /// </summary>
        private void RemoveCreateScheduleDelegate()
        {
            SchedulerManager.Instance.successCallback -= CreateScheduleSuccess;
            SchedulerManager.Instance.failedCallback -= CreateScheduleFailure;
            Dispatcher.BeginInvoke(StopProgress);
        }

        /// <summary>
        /// Sends an edited schedule only when IsAnyChangeInSchedule reports a change; otherwise
        /// nothing happens and the page stays open.
        /// </summary>
        private void UpdateSchedule() 
        {
            if (IsAnyChangeInSchedule()) {
                TScheduleCheck schedule = SchedulerManager.Instance.GetScheduleById(scheduleID);
                // MargeScheduleCheck is given the stored schedule and updateSchedule1, and each
                // editable field of updateSchedule1 is overwritten below. Fields not set here keep
                // whatever that call gave them.
                TScheduleCheck updateSchedule1 = new TScheduleCheck();
                TScheduleCheck.MargeScheduleCheck(schedule, updateSchedule1);

                List<string> daysToFire = new List<string>();
                foreach (string s in pickDays.SelectedItems)
                {
                    daysToFire.Add(s.ToUpper());
                }
                DateTime tempTimePickerVal = timePicker.Value ?? DateTime.Now;
                TimeSpan timeSpan = new TimeSpan(tempTimePickerVal.Hour, tempTimePickerVal.Minute, tempTimePickerVal.Second);
                updateSchedule1.timeToFire = (int)timeSpan.TotalSeconds;
                updateSchedule1.daysToFire = daysToFire;
                updateSchedule1.landmarkId = LandmarkManager.Instance.GetLandmarkIdByName(schedule_Place_Name);
                // A null checkbox state keeps the stored flag, whereas CreateSchedule treats null
                // as off.
                updateSchedule1.notifyParentViaEmail = email_CheckBox.IsChecked ?? schedule.notifyParentViaEmail;
                updateSchedule1.notifyParentViaSMS = textMe_CheckBox.IsChecked ?? schedule.notifyParentViaSMS;
                 
                string notificationstring = (string)notificationListPicker.SelectedItem;

                if (R.GetResourceString("always_notify_me_txt").Equals(notificationstring))
                {
                    updateSchedule1.direction = R.GetResourceString("INSIDE_OUTSIDE_txt");
                }
                else
                {
                    updateSchedule1.direction = R.GetResourceString("OUTSIDE_txt");
                }

                // Uses the same CC rule as creation, but when there is no CC it writes an empty
                // address and a false flag so any earlier CC is cleared.
                if (!emmail_cc_txt.Text.Equals(R.GetResourceString("none_txt")))
                {
                    updateSchedule1.notifyThirdPartyViaEmail = true;
                    updateSchedule1.thirdPartyEmail = emmail_cc_txt.Text;
                }
                else
                {
                    updateSchedule1.notifyThirdPartyViaEmail = false;
                    updateSchedule1.thirdPartyEmail = "";
                }

                ShowProgress("updating schedule ...");
                SchedulerManager.Instance.UpdateSchedule(updateSchedule1);
                SchedulerManager.Instance.successCallback += UpdateScheduleSuccessFull;
                SchedulerManager.Instance.failedCallback += UpdateScheduleFailed;
                RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.Schedules.ToString(), R.GetResourceString(""), ATTFM_WP8_GAEvents.UpdateSchedule.ToString());
            }
        }

        /// <summary>
        /// Detaches the update handlers, then shows a toast and closes the page on the dispatcher.
        /// </summary>
        private void UpdateScheduleSuccessFull()
        {
            RemoveUpdateScheduleDelegate();

            Dispatcher.BeginInvoke(() =>
            {
                TAsset asset = AssetsManager.Instance.GetAssetById(assetID);
                string firstName = "";
                if (asset != null)
                {
                    firstName = asset.name;
                }

                IXNOTIAUtils.ShowLocalToast(firstName, "schedule updated");
                Cancel_BarbuttonClick(null, null);
            });
        }
        /// <summary>
        /// Detaches the handlers and queues the error popup with the exception on the dispatcher.
        /// </summary>
        private void UpdateScheduleFailed(Exception ee)
        {
            RemoveUpdateScheduleDelegate();
            Dispatcher.BeginInvoke(new ShowErrorPopup(IXNOTIAUtils.ShowErrorPopup), ee);

        }
        /// <summary>
        /// Detaches both update handlers and queues StopProgress.
        /// </summary>
        private void RemoveUpdateScheduleDelegate()
        {
            SchedulerManager.Instance.successCallback -= UpdateScheduleSuccessFull;
            SchedulerManager.Instance.failedCallback -= UpdateScheduleFailed;
            Dispatcher.BeginInvoke(StopProgress);
        }



        /// <summary>
        /// Keeps schedule_Place_Name in step with the region picker. Only the first newly added
        /// item is used, and a change with no added items leaves the name as it was.
        /// </summary>
        private void listPicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IList selectedPlaceList = e.AddedItems;
            if (selectedPlaceList.Count > 0)
            {
                schedule_Place_Name = selectedPlaceList[0] as string;
            }
        }

        /// <summary>
        /// Opens a popup to edit the CC address, pre-filled with the current address unless the
        /// label shows the none_txt string. The text box accepts at most 30 characters.
        /// </summary>
        private void StackPanel_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            TScheduleCheck schedule = SchedulerManager.Instance.GetScheduleById(scheduleID);

            ccTxtBox = new TextBox 
            {
                Style = (Style)Application.Current.Resources["NormalPopupTextBoxStyle"],
                MaxLength = 30,
                VerticalAlignment = System.Windows.VerticalAlignment.Top
            };
            if (!emmail_cc_txt.Text.Equals(R.GetResourceString("none_txt")))
            {
                ccTxtBox.Text = emmail_cc_txt.Text;
            }


            CustomMessageBox messageBox = new CustomMessageBox()
            {
                Caption = R.GetResourceString("email_address_to_cc"),
                Style = (Style)Application.Current.Resources["CustomMessageBoxStyle1"],
                Content = ccTxtBox,
                LeftButtonContent = R.GetResourceString("positive_btn_txt"),
                RightButtonContent = R.GetResourceString("cancel_txt"),

                IsFullScreen = false
            };
            messageBox.Dismissing += (s1, e1) =>
            {
            };
            messageBox.Dismissed += (s2, e2) =>
            {
                switch (e2.Result)
                {
                    case CustomMessageBoxResult.LeftButton:
                        // On confirm, empty text clears the CC, text that Util.isEmail accepts
                        // becomes the new address, and anything else clears the CC and shows an
                        // error popup.
                        if (ccTxtBox != null)
                        {
                            if (ccTxtBox.Text != null && ccTxtBox.Text.Length == 0)
                            {
                                emmail_cc_txt.Text = R.GetResourceString("none_txt");
                            }
                            else if (Util.isEmail(ccTxtBox.Text))
                            {
                                emmail_cc_txt.Text = ccTxtBox.Text;
                            }
                            else
                            {
                                emmail_cc_txt.Text = R.GetResourceString("none_txt");
                                IXNOTIAUtils.ShowErrorPopup("Email address to CC:", "invalid email id.");
                            }
                        }
                        break;
                    case CustomMessageBoxResult.RightButton:
                        break;
                    default:
                        break;
                }
            };
            messageBox.Show();
        }

        /// <summary>
        /// Undoes ShowProgress: hides the system tray, re-enables taps on the content and passes
        /// the app bar to ApplicationBarHelpers.Enable. Each Remove...Delegate method queues it
        /// through the dispatcher.
        /// </summary>
        private void StopProgress()
        {
            SystemTray.SetIsVisible(this, false);
            ContentPanel.IsHitTestVisible = true;
            ApplicationBarHelpers.Enable(ApplicationBar);

        }
        /// <summary>
        /// Shows an indeterminate progress indicator with the given text, blocks taps on the
        /// content and passes the app bar to ApplicationBarHelpers.Disable while a manager call is
        /// pending.
        /// </summary>
        private void ShowProgress(string displayString)
        {
            ShowProgressBar(displayString);
            ContentPanel.IsHitTestVisible = false;
            ApplicationBarHelpers.Disable(ApplicationBar);

        }
        /// <summary>
        /// A new ProgressIndicator is attached on each call, and the tray is made visible and fully
        /// opaque so its text shows.
        /// </summary>
        private void ShowProgressBar(string progStr)
        {
            SystemTray.SetIsVisible(this, true);
            SystemTray.SetOpacity(this, 1.0);
            ProgressIndicator prog = new ProgressIndicator();
            prog.IsVisible = true;
            prog.IsIndeterminate = true;
            prog.Text = progStr;
            SystemTray.SetProgressIndicator(this, prog);
        }



        private void days_Txt_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {

        }
    }
}
