/*
 * Wraps one LorsaRexItem as a bindable row whose editor is chosen from the item's UI type. The
 * constructor decides whether the row is editable and turns on at most one of four visibility
 * flags, for the text, password, list and toggle editors; custom items with ids 122 or 118 get a
 * dedicated sub-view-model instead. Value, ListIndex and ToggleEnable all read and write the
 * wrapped item's Value, so edits land directly on the data object. Toggle rows with ids 114, 115
 * and 116 reach into the shared detail list to switch sibling rows. NotifyValueChanged raises
 * change notice for whichever property the row's editor binds to.
 */
using System;
using System.Windows;
using LorsaRex.Runtime;
using System.Linq;
using System.Collections.ObjectModel;

namespace LorsaRex.ViewModels
{
    // A ViewModel wrapper for the Item data items.
    //
    public class ItemViewItem : ModelBase
    {
        /// <summary>
        /// Matches the item's integer UIType by position, 0 through 4; a UIType outside that range
        /// matches no case in either switch, so such a row shows no editor and raises no notice.
        /// </summary>
        private enum LorsaRex_UI_Type
        {
            FTD_UI_TEXTBOX = 0,

            FTD_UI_PASSWORD,

            FTD_UI_LIST,

            FTD_UI_TOGGLE_BUTTON,

            FTD_UI_CUSTOM
        }

        /// <summary>
        /// Marks an item as not applicable; the constructor makes such rows read-only even when
        /// editing is allowed.
        /// </summary>
        public const String NOT_APPLICABLE = "N/A";

        /// <summary>
        /// All editor flags start collapsed, and the constructor makes at most one of them visible,
        /// so a bound view shows a single editor per row.
        /// </summary>
        private Visibility gVisibleTxt = Visibility.Collapsed;
        private Visibility gVisiblePwdTxt = Visibility.Collapsed;
        private Visibility gVisibleTSwitch = Visibility.Collapsed;
        private Visibility gVisibleListBx = Visibility.Collapsed;
        private LorsaRexItem ftdItem;
        /// <summary>
        /// The sibling rows passed in by the creator; the toggle setter finds linked rows in this
        /// list by position only.
        /// </summary>
        private ObservableCollection<ItemViewItem> gDetailItems;
        /// <summary>
        /// Cached list position; the ListIndex getter recomputes it from the item's value on every
        /// read.
        /// </summary>
        private Int32 gSelectedIndexList;
        /// <summary>
        /// Last known toggle state; it is kept when the item's value is neither Enable nor Disable.
        /// </summary>
        private bool gEnableToggleBtn = false;
        private bool isEnabled = false;
        private static int i =0;

        private ApnSettingsViewModel gApnSettingsModel;
        private BandPriorityViewModel gBandPriorityModel;

        public ApnSettingsViewModel ApnSettings
        {
            get
            {
                return gApnSettingsModel;
            }
        }

        public BandPriorityViewModel BandPriority
        {
            get
            {
                return gBandPriorityModel;
            }
        }

        public Int32 Id
        {
            get
            {
                return ftdItem.Id;
            }
        }

        public String Name
        {
            get
            {
                return ftdItem.Name;
            }
        }

        public String Value
        {
            get
            {
                return ftdItem.Value;
            }

            set
            {
                ftdItem.Value = value;
            }
        }

        public String[] ValidValues
        {
            get
            {
                return ftdItem.ValidValues;
            }
        }

        public Visibility VisibleTxt
        {
            get
            {
                return gVisibleTxt;
            }
        }

        public Visibility VisiblePwdTxt
        {
            get
            {
                return gVisiblePwdTxt;
            }
        }

        public Visibility VisibleToggleSwtch
        {
            get
            {
                return gVisibleTSwitch;
            }
        }

        public Visibility VisibleListBx
        {
            get
            {
                return gVisibleListBx;
            }
        }

        public Boolean AllowEdit
        {
            get
            {
                return isEnabled;
            }
        }

        /// <summary>
        /// Derived from the current value on each read: if the value is not among the item's
        /// choices, the lookup gives -1 and the list shows its first entry, index 0, without the
        /// stored value being changed.
        /// </summary>
        public int ListIndex
        {
            get
            {
                gSelectedIndexList = ftdItem.GetIndexOfCurrentValue();
                if (gSelectedIndexList == -1)
                {
                    gSelectedIndexList = 0;
                }
                return gSelectedIndexList;
            }

            // Stores the chosen position and writes the matching choice string back into the item,
            // so the data object holds a value string rather than an index.
            set
            {
                gSelectedIndexList = value;
                ftdItem.Value = ftdItem.GetCurrentValueFromIndex(value);
            }
        }

        /// <summary>
        /// Reads the state from the stored string: Enable gives true, Disable gives false, and any
        /// other string returns the previous state unchanged.
        /// </summary>
        public bool ToggleEnable
        {
            get 
            {
                if (ftdItem.Value.Equals("Enable"))
                {
                    gEnableToggleBtn = true;
                }
                else if (ftdItem.Value.Equals("Disable"))
                {
                    gEnableToggleBtn = false;
                }
                return gEnableToggleBtn; 
            }

            // Applies the linked changes before writing Enable or Disable, so this item's own
            // value is set last; the setter raises no change notice for this row, only for the
            // sibling rows it updates.
            set 
            { 
                gEnableToggleBtn = value;
                // Linked toggles are found only by position, so gDetailItems needs at least two
                // rows here and three for ids 115 and 116, or ElementAt throws. Setting
                // ToggleEnable on those rows runs this setter again for their own ids.
                if (ftdItem.Id == 114)
                {
                    ItemViewItem activeSetDualSimItem = gDetailItems.ElementAt(0);
                    ItemViewItem operatModeItem = gDetailItems.ElementAt(1);

                    // Turning id 114 off forces the first two rows off and refreshes their bound
                    // toggles; turning it on leaves them as they are.
                    if (gEnableToggleBtn == false)
                    {
                        activeSetDualSimItem.ToggleEnable = false;
                        operatModeItem.ToggleEnable = false;
                        activeSetDualSimItem.NotifyValueChanged();
                        operatModeItem.NotifyValueChanged();
                    }
                }
                if (ftdItem.Id == 115 || ftdItem.Id == 116)
                {
                    ItemViewItem operatModeItem = gDetailItems.ElementAt(2);

                    // Turning id 115 or 116 on forces the third row on; turning either of them off
                    // changes nothing else.
                    if (gEnableToggleBtn == true)
                    {
                        operatModeItem.ToggleEnable = true;
                        operatModeItem.NotifyValueChanged();
                    }
                }

                // For example, switching id 114 off first sets rows 0 and 1 to Disable, then
                // stores Disable on 114 itself.
                if (gEnableToggleBtn == true)
                {
                    ftdItem.Value = "Enable";
                }
                else
                {
                    ftdItem.Value = "Disable";
                }
            }
        }

        public LorsaRexItem Data
        {
            get
            {
                return ftdItem;
            }
        }

        /// <summary>
        /// Rejects a null item; detailItems is kept as given, and only the toggle setter for ids
        /// 114 to 116 reads it.
        /// </summary>
        public ItemViewItem(LorsaRexItem ftdItem, bool allowEdit, ObservableCollection<ItemViewItem> detailItems)
        {
            if (ftdItem == null)
            {
                throw new ArgumentNullException("LorsaRex : The Item cannot be null");
            }
            i++;
            this.ftdItem = ftdItem;
            gDetailItems = detailItems;
            // A row is editable only when editing is allowed, its value is not N/A and the item
            // itself reports IsEditable; any other combination leaves AllowEdit false.
            if (allowEdit == true)
            {
                if (ftdItem.Value.Equals(NOT_APPLICABLE))
                {
                    isEnabled = false;
                }
                else
                {
                    isEnabled = this.ftdItem.IsEditable;
                }
            }
            else
            {
                isEnabled = false;
            }
            switch ((LorsaRex_UI_Type)this.ftdItem.UIType)
            {
                case LorsaRex_UI_Type.FTD_UI_TEXTBOX:
                    gVisibleTxt = Visibility.Visible;
                    break;

                case LorsaRex_UI_Type.FTD_UI_PASSWORD:
                    gVisiblePwdTxt = Visibility.Visible;
                    break;

                // Seeds the list position the same way the ListIndex getter does, falling back to
                // the first entry when the value is not a known choice.
                case LorsaRex_UI_Type.FTD_UI_LIST:
                    gVisibleListBx = Visibility.Visible;
                    gSelectedIndexList = ftdItem.GetIndexOfCurrentValue();
                    if (gSelectedIndexList == -1)
                    {
                        gSelectedIndexList = 0;
                    }
                    break;

                case LorsaRex_UI_Type.FTD_UI_TOGGLE_BUTTON:
                    gVisibleTSwitch = Visibility.Visible;
                    // Only the exact string Enable turns the toggle on here; any other value,
                    // including Disable or N/A, starts it off.
                    if (ftdItem.Value.Equals("Enable"))
                    {
                        gEnableToggleBtn = true;
                    }
                    else
                    {
                        gEnableToggleBtn = false;
                    }
                    break;

                // Custom items get a sub-view-model only for ids 122 and 118; other custom ids
                // leave both ApnSettings and BandPriority null.
                case LorsaRex_UI_Type.FTD_UI_CUSTOM:
                    if (ftdItem.Id == 122)   // Data.ApnSettings
                    {
                        gApnSettingsModel = new ApnSettingsViewModel(ftdItem);
                    }
                    if (ftdItem.Id == 118)  // LTE.BandPriority
                    {
                        gBandPriorityModel = new BandPriorityViewModel(ftdItem);
                    }
                    break;
            }
        }

        /// <summary>
        /// Raises change notice for the one property the row's editor binds to, so the view
        /// re-reads the item's value after it was changed elsewhere, as the toggle setter does for
        /// sibling rows.
        /// </summary>
        public void NotifyValueChanged()
        {
            switch ((LorsaRex_UI_Type)ftdItem.UIType)
            {
                case LorsaRex_UI_Type.FTD_UI_TEXTBOX:
                case LorsaRex_UI_Type.FTD_UI_PASSWORD:
                    NotifyPropertyChanged("Value");
                    break;

                case LorsaRex_UI_Type.FTD_UI_LIST:
                    NotifyPropertyChanged("ListIndex");
                    break;

                case LorsaRex_UI_Type.FTD_UI_TOGGLE_BUTTON:
                    NotifyPropertyChanged("ToggleEnable");
                    break;

                case LorsaRex_UI_Type.FTD_UI_CUSTOM:
                    // Custom rows forward the refresh to their sub-view-model; these ids match the
                    // ones the constructor used to create it, so the field is set whenever this
                    // runs.
                    if (ftdItem.Id == 122)   // Data.ApnSettings
                    {
                        gApnSettingsModel.UpdateViewModel();
                    }
                    if (ftdItem.Id == 118)  // LTE.BandPriority
                    {
                        gBandPriorityModel.UpdateViewModel();
                    }
                    break;
            }
        }
    }
}
