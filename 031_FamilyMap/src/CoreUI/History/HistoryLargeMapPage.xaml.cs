/*
 * Shows one recorded history entry of an asset on a full-page map, together with the other entries
 * from the same day group, and lets the user move between entries by tapping circles or by using
 * the previous/next app-bar buttons. On load, the "uniqueId" query value picks the entry through
 * HistoryManager. The day's entries are drawn as thin circles, and the selected one is thickened
 * and described in the text blocks. Selection lives in selectedHivm and previousHivm: each move
 * stores the old entry in previousHivm so its circle can be thinned back, and RecreateUI then
 * refreshes the text and thickens the new one. Moving across a day group redraws the map for the
 * new group. A dialog of radio buttons switches the map type.
 */
using System.Device.Location;
using System.Windows.Navigation;
using LLDataManager;
using CyvoTro;
using DALVERO;
using System;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Controls;
using Microsoft.Phone.Maps.Controls;
using System.Collections.Generic;
using FamilyMap.UI;



namespace FamilyMap.CoreUI
{
    public partial class HistoryLargeMapPage : PhoneApplicationPage
    {
        /// <summary>
        /// Entry currently highlighted; its circle is thick and its details fill the text blocks.
        /// </summary>
        HistoryItemViewModel selectedHivm;
        /// <summary>
        /// Entry selected just before the current one, kept so its circle can be set back to thin.
        /// </summary>
        HistoryItemViewModel previousHivm;
        /// <summary>
        /// Entries of the selected entry's day group; these are the circles on the map and the set
        /// that tap lookups search.
        /// </summary>
        List<HistoryItemViewModel> dayList;
        /// <summary>
        /// All history of the selected entry's asset; the order of its Items drives previous/next
        /// navigation across day groups.
        /// </summary>
        HistoryViewModelCommon selectedHvmc;
        /// <summary>
        /// Day group currently drawn, stored as a DayOfWeek cast of GetHistoryCategoryIndex so a
        /// change of group can be detected by comparing the ints.
        /// </summary>
        DayOfWeek historyDayIndex;
        /// <summary>
        /// Held so the radio-button handler can dismiss the dialog it belongs to.
        /// </summary>
        CustomMessageBox messageBox;

        public HistoryLargeMapPage()
        {
            InitializeComponent();
            this.Loaded += PageLoaded;
            map.SetMargin(new Thickness(0.0, 0.0, 0.0, 0.0));
        }

        /// <summary>
        /// Runs on Loaded, when the query string is available. With no uniqueId the map stays
        /// empty; a non-numeric value makes long.Parse throw.
        /// </summary>
        private void PageLoaded(object sender, RoutedEventArgs e)
        {
            string uniqueIdSring=null;
            this.NavigationContext.QueryString.TryGetValue("uniqueId", out uniqueIdSring);

            #region "handle unique Id"
            if (uniqueIdSring != null){
                long uniqueIdentifier = long.Parse(uniqueIdSring);

                //we get history item with unique Identifier which gives as assetId, day and history index.
                HistoryItemViewModel hivm = HistoryManager.Instance.GetHistoryItemModelByUniqueId(uniqueIdentifier);
                
                // An id HistoryManager cannot resolve leaves the page blank.
                if (hivm!=null){   
                    selectedHivm = hivm;
                    dayList = ExtractViewModelForDay(selectedHivm);            
                    // This must be set before HandleUI, because HandleUI reaches
                    // SetPrevNextButtonVisibility, which walks selectedHvmc.Items; while it is
                    // null both buttons end up disabled.
                    selectedHvmc=HistoryManager.Instance.GetHistoryViewModelById(selectedHivm.Id);

                    if (dayList != null){
                        HandleUI(dayList);                
                    }
                }
                
            }
            #endregion


        }

     
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
           this.map.circleTapped+=new CircleTap(CircleTapped);
        }
  
        /// <summary>
        /// HistoryManager returns the unique id of the dayList entry whose circle contains the
        /// tapped point, or -1 when there is none. When a different entry is hit, the old circle
        /// goes thin, the new one thick, and the text is refreshed.
        /// </summary>
        private void CircleTapped(GeoCoordinate coord)
        {
            long newUniqueId=HistoryManager.Instance.GetUniqueIdContainingCoordinate(coord,dayList,selectedHivm.UniqueID);
            
            if (newUniqueId!=-1){
                HistoryItemViewModel hivm=HistoryManager.Instance.GetHistoryItemForId(newUniqueId,dayList);

                // Reference comparison, so a tap on the already selected circle does nothing.
                if (hivm!=selectedHivm){
                    previousHivm=HistoryManager.Instance.GetHistoryItemForId(selectedHivm.UniqueID,dayList);
                    selectedHivm=HistoryManager.Instance.GetHistoryItemForId(newUniqueId,dayList);
                    
                    map.ChangeCircleThikness(selectedHivm.UniqueID,Constants.HaloWidth.THICK);
                    map.ChangeCircleThikness(previousHivm.UniqueID,Constants.HaloWidth.THIN);
                    map.ChangeSelectedCircleView(newUniqueId,new Thickness(0.0,0.0,0.0,0.0));

                    this.DisplayLocateInfo(selectedHivm);
                }
            }
        }
       
        /// <summary>
        /// Clears all circles and rebuilds the map: it sets the data context, reloads and sorts
        /// dayList, records the day group, draws a thin circle for each entry that has a Location,
        /// and then thickens the selected one. Entries without a Location get no circle and so can
        /// never be tapped.
        /// </summary>
        private void HandleUI(List<HistoryItemViewModel>dayOnlylist)
        {
            map.ClearCirclesOnMap();
            this.DataContext = selectedHivm;
            
            dayList=ExtractViewModelForDay(selectedHivm);
            // List.Sort uses the default comparer of HistoryItemViewModel, which sets the order of
            // dayList.
            dayList.Sort();

            // For example, category index 2 is stored as DayOfWeek.Tuesday; the navigation methods
            // cast it back to int to compare.
            historyDayIndex=(DayOfWeek)selectedHivm.GetHistoryCategoryIndex();

            foreach (HistoryItemViewModel hivm in dayOnlylist)
            {
                if (hivm.Location != null){
                    DrawLocateCircle(hivm);
                }
            }

           // The selected circle is thickened only after every circle has been drawn thin, so the
           // highlight wins.
           RecreateUI(Constants.HaloWidth.THICK);

        }
        /// <summary>
        /// Finds the asset history by selectedHivm.Id and takes the group at hivm's category index
        /// from GroupedHistory, writing it to the dayList field as well as returning it. If no
        /// history is found, the previous dayList is returned unchanged.
        /// </summary>
        private List<HistoryItemViewModel> ExtractViewModelForDay(HistoryItemViewModel hivm)
        {
            HistoryViewModelCommon hvmc=HistoryManager.Instance.GetHistoryViewModelById(selectedHivm.Id);

            if (hvmc!=null){
                dayList=hvmc.GroupedHistory[hivm.GetHistoryCategoryIndex()];
            }
            return dayList;
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
           
        }


        //handler items on local app bar
        //Returns true if a next locate exists; when setValue is true that locate also becomes the selected one.
        public bool isNextLocateAvailable(bool setValue)
        {
            // Without the asset's history there is nothing to step through, so the result is
            // false.
            if (selectedHvmc != null)
            {
                // Finds the selected entry by reference in Items, then checks for a successor.
                // Example: with 5 items and the selection at index 4, 5 > 5 fails, so the result
                // is false and Next is disabled.
                for (int i = 0; i < selectedHvmc.Items.Count; i++)
                {
                    if (selectedHivm == selectedHvmc.Items[i])
                    {
                        if (selectedHvmc.Items.Count > i+1)
                        {
                            // With setValue false this only answers the question, which is how
                            // button enabling uses it.
                            if (setValue)
                            {
                                previousHivm = selectedHivm;
                                selectedHivm = selectedHvmc.Items[i+1];

                                //change the category if needed.
                                if (selectedHivm.GetHistoryCategoryIndex()!=(int)historyDayIndex){
                                    historyDayIndex=(DayOfWeek)selectedHivm.GetHistoryCategoryIndex();
                                    dayList = ExtractViewModelForDay(selectedHivm);
                                    HandleUI(dayList);
                                }
                            }
                            // Returning at once matters: selectedHivm now equals Items[i+1], so
                            // continuing the loop would match it again.
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Mirror of isNextLocateAvailable that steps to Items[i-1]; the first item has no
        /// predecessor.
        /// </summary>
        public bool IsPreviousLocateAvailable(bool setValue)
        {
            
            if (selectedHvmc!=null)
            {
                for (int i = 0; i < selectedHvmc.Items.Count; i++)
                {
                    if (selectedHivm == selectedHvmc.Items[i])
                    {
                        // Example: a selection at index 0 gives -1, so the result is false and
                        // Previous is disabled.
                        if ((i - 1) >= 0)
                        {
                            if (setValue)
                            {
                                previousHivm = selectedHivm;
                                selectedHivm = selectedHvmc.Items[i -1];

                                //change the category if needed.
                                if (selectedHivm.GetHistoryCategoryIndex() != (int)historyDayIndex)
                                {
                                    historyDayIndex = (DayOfWeek)selectedHivm.GetHistoryCategoryIndex();
                                    dayList = ExtractViewModelForDay(selectedHivm);
                                    HandleUI(dayList);
                                }
                            }
                            // Returns at once for the same reason as the forward case, since the
                            // new selection sits at i-1 and has already been passed.
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Final step shared by load and navigation: refresh the text and buttons, then highlight
        /// the selected circle with the given halo width.
        /// </summary>
        private void RecreateUI(Constants.HaloWidth haloWidth)
        {
            this.DisplayLocateInfo(selectedHivm);
            map.ChangeCircleThikness(selectedHivm.UniqueID,haloWidth);
            map.ChangeSelectedCircleView(selectedHivm.UniqueID,new Thickness(0.0,0.0,0.0,0.0));
        }

        /// <summary>
        /// The buttons are taken by position, 0 as previous and 1 as next, so the app-bar order
        /// must match. Both checks pass false, so the selection is not changed.
        /// </summary>
        private void SetPrevNextButtonVisibility()
        {

            btn_Previous = (ApplicationBarIconButton)ApplicationBar.Buttons[0];
            btn_Next = (ApplicationBarIconButton)ApplicationBar.Buttons[1];

            if (isNextLocateAvailable(false))
                btn_Next.IsEnabled = true;
            else

                btn_Next.IsEnabled = false;

            if (IsPreviousLocateAvailable(false))
                btn_Previous.IsEnabled = true;
            else
                btn_Previous.IsEnabled = false;
        }

        /// <summary>
        /// The previous circle is thinned only if it is still drawn; after a change of day group
        /// HandleUI has cleared it and drawn only the new group.
        /// </summary>
        private void SetPreviousCirclesWidth()
        {
            if (dayList.Contains(previousHivm))
            {
                map.ChangeCircleThikness(previousHivm.UniqueID, Constants.HaloWidth.THIN);
            }
        }



  
        /// <summary>
        /// Converts the stored latitude and longitude through MapUtils and passes majorRadius as
        /// the horizontal accuracy. The circle takes the selected entry's colour and is keyed by
        /// UniqueID, so later thickness changes can find it. Any exception, such as an out-of-range
        /// coordinate rejected by GeoCoordinate, is shown in an error popup on the dispatcher
        /// instead of stopping the drawing.
        /// </summary>
        public void DrawLocateCircle(HistoryItemViewModel location)
        {
            try
            {
                GeoCoordinate geoCoord = new GeoCoordinate(MapUtils.GetDoubleFromLatAndLog(location.Location.latitude),
                    MapUtils.GetDoubleFromLatAndLog(location.Location.longitude),
                    0,location.Accuracy.majorRadius,0,0,0);
                map.AddCirclePath(geoCoord, selectedHivm.LLColor.Color.Color, Constants.HaloWidth.THIN,location.UniqueID);
            }
            catch (Exception e)
            {
                this.Dispatcher.BeginInvoke(new ShowErrorPopup(IXNOTIAUtils.ShowErrorPopup), new object[] { e });
            }
        }

        /// <summary>
        /// Writes the day, a sentence such as "&lt;formatted name&gt; was near
        /// &lt;description&gt;", and a time relative to now. For the description "unknown address"
        /// the name prefix is left out, giving "was near unknown address". The method ends by
        /// refreshing the buttons, so every selection change updates them.
        /// </summary>
        private void DisplayLocateInfo(HistoryItemViewModel hivm)
        {

            string additionalInfo=null;
            ItemViewModel ivm;

            if (hivm.Description.Equals("unknown address"))
                additionalInfo = "";
            else
            {
                ivm = AssetsManager.Instance.GetItemViewModelByID(hivm.Id);
                additionalInfo =String.Concat(AssetsManager.Instance.FormatName(ivm.Name,ivm.Id)," ");
            }

            tb_day.Text = Util.getStringFromEnum(hivm.HistoryDay);

            additionalInfo = String.Concat(additionalInfo,"was near ",hivm.Description);

            tb_addr_first.Text = additionalInfo;
            DateTime modifiedDate = ((App)Application.Current).ConvertTime(hivm.DateRecorded);

            // Both times go through the same App.ConvertTime, so the relative wording compares
            // values on the same basis.
            DateTime Now = ((App)Application.Current).ConvertTime(System.DateTime.Now);
            tb_date.Text = Util.GetHistoryLocateTime(modifiedDate, Now);
            SetPrevNextButtonVisibility();
        }
 
        /// <summary>
        /// Builds the map-type dialog. Each radio button's GroupName is set to its localized label,
        /// and mapOptionsButton_Checked uses that to tell the buttons apart.
        /// </summary>
        private void MapTypeChangeTap(object sender, EventArgs e)
        {
            StackPanel sp = new StackPanel();

            RadioButton rbRoad = new RadioButton() { GroupName = R.GetResourceString(Constant.ROAD_VIEW), Content = R.GetResourceString(Constant.ROAD_VIEW) };
            RadioButton rbAerial = new RadioButton() { GroupName = R.GetResourceString(Constant.AERIAL_VIEW), Content = R.GetResourceString(Constant.AERIAL_VIEW) };
            RadioButton rbHybrid = new RadioButton() { GroupName = R.GetResourceString(Constant.HYBIRD_VIEW), Content = R.GetResourceString(Constant.HYBIRD_VIEW) };
            RadioButton rbTerrain = new RadioButton() { GroupName = R.GetResourceString(Constant.TERRIAN_VIEW), Content = R.GetResourceString(Constant.TERRIAN_VIEW) };

            if (map.mapType == Constants.MapViewType.ROAD) { rbRoad.IsChecked = true; }
            else if (map.mapType == Constants.MapViewType.HYBIRD) { rbHybrid.IsChecked = true; }
            else if (map.mapType == Constants.MapViewType.AERIAL) { rbAerial.IsChecked = true; }
            else if (map.mapType == Constants.MapViewType.TERRIAN) { rbTerrain.IsChecked = true; }

            // Handlers are attached after the current type has been pre-checked, so opening the
            // dialog does not change the map or dismiss it.
            rbRoad.Checked += mapOptionsButton_Checked;
            rbAerial.Checked += mapOptionsButton_Checked;
            rbHybrid.Checked += mapOptionsButton_Checked;
            rbTerrain.Checked += mapOptionsButton_Checked;

            sp.Children.Add(rbRoad);
            sp.Children.Add(rbAerial);
            sp.Children.Add(rbHybrid);
            sp.Children.Add(rbTerrain);

            this.messageBox = new CustomMessageBox()
            {
                Title = "map options",
                Content = sp,
                IsFullScreen = false,
            };
            messageBox.Show();
        }

        /// <summary>
        /// Matches the checked button's GroupName against the same resource strings used to build
        /// the dialog, applies that map type, and then closes the dialog.
        /// </summary>
        private void mapOptionsButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb1 = sender as RadioButton;

            if (rb1.GroupName == R.GetResourceString(Constant.AERIAL_VIEW))
            {
                this.map.ChangeMapType(Constants.MapViewType.AERIAL);
            }
            else
                if (rb1.GroupName == R.GetResourceString(Constant.HYBIRD_VIEW))
                {
                    this.map.ChangeMapType(Constants.MapViewType.HYBIRD);
                }
                else
                    if (rb1.GroupName == R.GetResourceString(Constant.ROAD_VIEW))
                    {
                        this.map.ChangeMapType(Constants.MapViewType.ROAD);
                    }
                    else
                        if (rb1.GroupName == R.GetResourceString(Constant.TERRIAN_VIEW))
                        {
                            this.map.ChangeMapType(Constants.MapViewType.TERRIAN);
                        }

                      this.messageBox.Dismiss();
        }


        /// <summary>
        /// Both app-bar buttons share this handler and are told apart by their localized Text; any
        /// other text does nothing.
        /// </summary>
        private void ChangeLocateOnMap(object sender, EventArgs e)
        {
            ApplicationBarIconButton localAppBarBtn = (ApplicationBarIconButton)sender;

            if (localAppBarBtn.Text ==   R.GetResourceString("previous_history"))
            {
                ShowLocatePreviousTo(selectedHivm);
            }
            else
            if (localAppBarBtn.Text == R.GetResourceString("next_history"))
            {
                ShowLocateNextTo(selectedHivm);
            }
        }


        /// <summary>
        /// Advances the selection through isNextLocateAvailable(true), thins the old circle if it
        /// is still drawn, and highlights the new one.
        /// </summary>
        private void ShowLocateNextTo(HistoryItemViewModel selectedHivm)
        {
            if (isNextLocateAvailable(true))
            {
                this.SetPreviousCirclesWidth();
                this.RecreateUI(Constants.HaloWidth.THICK);
            }
        }
        /// <summary>
        /// Same sequence as ShowLocateNextTo, stepping backwards.
        /// </summary>
        private void ShowLocatePreviousTo(HistoryItemViewModel selectedHivm)
        {
            if (IsPreviousLocateAvailable(true))
            {
                this.SetPreviousCirclesWidth();
                this.RecreateUI(Constants.HaloWidth.THICK);
            }
        }   
    }
}
