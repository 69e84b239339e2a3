/*
 * Lets the user choose between viewing and editing one service page, and carries that choice to
 * the next page through IsolatedStorageSettings. OnNavigatedTo restores the page name, ID and type
 * from the NAVIGATION_DATA entry into the static NavigationData.navigationdata. Each button
 * handler clears that entry and object, refills the object with the same page fields plus an
 * editable flag, saves it under NAVIGATION_DATA and navigates to GroupList or CheckSPC.
 * ServiceSettings holds the shared static state and wraps Cellcore calls, round-tripping query
 * structs through unmanaged buffers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;
using System.Windows.Threading;
using Microsoft.Phone.Scheduler;
using System.Runtime.InteropServices;
using cellularPRT;

namespace Product_Support_Tool
{
    public partial class PageChoice : PhoneApplicationPage
    {
        public PageChoice()
        {
            InitializeComponent();

            // Creates the shared ServiceSettings.imd only when no earlier page has, so later pages
            // reuse the same instance and its Cellcore object.
            if (ServiceSettings.imd == null)
                ServiceSettings.imd = new ServiceSettings();

            ServiceSettings.strDebugMsg = "[ServiceTools]: [PageChoice] Initialization.";
            ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            try
            {
                // The three fields start as empty strings, so the first navigation to a new page
                // instance restores them. Once all three are set, later returns to the same
                // instance skip the reload and leave PageTitle as it was. If the restore finds
                // nothing, the fields stay empty and the next navigation tries again.
                if (String.IsNullOrEmpty(m_strPageName) || String.IsNullOrEmpty(m_strPageID) || String.IsNullOrEmpty(m_strPageType))
                {
                    // Without the key, PageTitle keeps its markup text and only an error line is
                    // logged.
                    if (IsolatedStorageSettings.ApplicationSettings.Contains(ServiceSettings.NAVIGATION_DATA))
                    {
                        // The `as` cast yields null when the stored value is not a
                        // NavigationSettings; the reads below then throw and the catch only logs.
                        // The loaded object replaces the static NavigationData.navigationdata, so
                        // later Get_NavigationSettings calls return this same instance.
                        NavigationSettings currentNavigationDataCache = IsolatedStorageSettings.ApplicationSettings[ServiceSettings.NAVIGATION_DATA] as NavigationSettings;
                        NavigationData.navigationdata = currentNavigationDataCache;
                        m_strPageID = NavigationData.navigationdata.strPageID;
                        m_strPageType = NavigationData.navigationdata.strPageType;
                        m_strPageName = NavigationData.navigationdata.strPageName;
                    }
                    else
                    {
                        ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][PageChoice] No NAVIGATION_DATA.";
                        ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
                    }

                    // An empty name leaves the title from the markup in place.
                    if (!String.IsNullOrEmpty(m_strPageName))
                        PageTitle.Text = m_strPageName;

                    ServiceSettings.strDebugMsg = "[ServiceTools]: [PageChoice] Navigated Information, PageName=[" + m_strPageName + "], PageID=[" + m_strPageID + "], PageType=[" + m_strPageType + "].";
                    ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
                }
            }
            catch (Exception exp)
            {
                ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][PageChoice] OnNavigatedTo() Exception: " + exp.ToString();
                ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
            }
        }

        private void btnView_Click(object sender, RoutedEventArgs e)
        {
            ServiceSettings.strDebugMsg = "[ServiceTools]: [PageChoice] Click View Button, Navigate to GroupList, PageName=[" + m_strPageName + "], PageID=[" + m_strPageID + "], PageType=[" + m_strPageType + "].";
            ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);

            // Reset_NavigationSettings removes the NAVIGATION_DATA key first, and
            // ApplicationSettings.Add throws ArgumentException when the key already exists, so the
            // reset must come before the Add below. It also blanks every field of the shared
            // object, so group and item fields left from earlier selections are not stored along
            // with the page fields.
            ServiceSettings.m_NavigateData.Reset_NavigationSettings();
            // Get_NavigationSettings returns the static NavigationData.navigationdata, the same
            // object added to storage below, so these writes are exactly what gets saved.
            ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageName = m_strPageName;
            ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageID = m_strPageID;
            ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageType = m_strPageType;
            // The flag is kept as text: this path stores "false", while every path in
            // btnEdit_Click stores "true".
            ServiceSettings.m_NavigateData.Get_NavigationSettings().strEditable = "false";
            IsolatedStorageSettings.ApplicationSettings.Add(ServiceSettings.NAVIGATION_DATA, NavigationData.navigationdata);
            // Save writes the settings to isolated storage now instead of only when the
            // application exits.
            IsolatedStorageSettings.ApplicationSettings.Save();

            String uri = "/ProductSupportTool;component/GroupList.xaml";
            // Navigation is requested after the save, so the stored entry is complete before the
            // next page is created.
            NavigationService.Navigate(new Uri(uri, UriKind.RelativeOrAbsolute));
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // m_strPageID is parsed and used as an index into the page settings collection,
                // and bPassSPC picks the route: true goes straight to GroupList in edit mode,
                // false goes to CheckSPC. For example, "2" reads entry 2's flag. With ""
                // Int32.Parse throws FormatException, and any exception from the parse or lookup
                // lands in the catch below.
                if (ServiceSettings.m_PageSettings.Get_PageSettings()[Int32.Parse(m_strPageID)].bPassSPC == true)
                {
                    ServiceSettings.strDebugMsg = "[ServiceTools]: [PageChoice] Pass SPC Code and click Edit Button, Navigate to GroupList, PageName=[" + m_strPageName + "], PageID=[" + m_strPageID + "], PageType=[" + m_strPageType + "].";
                    ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);

                    // Same reset, fill, add and save order as btnView_Click, with strEditable
                    // "true" instead.
                    ServiceSettings.m_NavigateData.Reset_NavigationSettings();
                    ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageName = m_strPageName;
                    ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageID = m_strPageID;
                    ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageType = m_strPageType;
                    ServiceSettings.m_NavigateData.Get_NavigationSettings().strEditable = "true";
                    IsolatedStorageSettings.ApplicationSettings.Add(ServiceSettings.NAVIGATION_DATA, NavigationData.navigationdata);
                    IsolatedStorageSettings.ApplicationSettings.Save();

                    String uri = "/ProductSupportTool;component/GroupList.xaml";
                    NavigationService.Navigate(new Uri(uri, UriKind.RelativeOrAbsolute));
                }
                else
                {
                    ServiceSettings.strDebugMsg = "[ServiceTools]: [PageChoice] Not Pass SPC Code and click Edit Button, Navigate to CheckSPC, PageName=[" + m_strPageName + "], PageID=[" + m_strPageID + "], PageType=[" + m_strPageType + "].";
                    ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);

                    // The stored entry is identical to the bPassSPC branch; only the target page
                    // differs, CheckSPC instead of GroupList.
                    ServiceSettings.m_NavigateData.Reset_NavigationSettings();
                    ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageName = m_strPageName;
                    ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageID = m_strPageID;
                    ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageType = m_strPageType;
                    ServiceSettings.m_NavigateData.Get_NavigationSettings().strEditable = "true";
                    IsolatedStorageSettings.ApplicationSettings.Add(ServiceSettings.NAVIGATION_DATA, NavigationData.navigationdata);
                    IsolatedStorageSettings.ApplicationSettings.Save();

                    String uri = "/ProductSupportTool;component/CheckSPC.xaml";
                    NavigationService.Navigate(new Uri(uri, UriKind.RelativeOrAbsolute));
                }
            }
            catch (Exception exp)
            {
                ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][PageChoice] Click Edit Button Exception: " + exp.ToString();
                ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);

                // Any exception in the try block falls back to the CheckSPC route with edit mode
                // stored, the same as a page that has not passed SPC. The reset runs again first,
                // so the Add cannot meet an existing key even if the try block had already saved
                // one before throwing.
                ServiceSettings.m_NavigateData.Reset_NavigationSettings();
                ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageName = m_strPageName;
                ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageID = m_strPageID;
                ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageType = m_strPageType;
                ServiceSettings.m_NavigateData.Get_NavigationSettings().strEditable = "true";
                IsolatedStorageSettings.ApplicationSettings.Add(ServiceSettings.NAVIGATION_DATA, NavigationData.navigationdata);
                IsolatedStorageSettings.ApplicationSettings.Save();

                String uri = "/ProductSupportTool;component/CheckSPC.xaml";
                NavigationService.Navigate(new Uri(uri, UriKind.RelativeOrAbsolute));
            }
        }

        /// <summary>
        /// Page context for this page instance, filled from NAVIGATION_DATA in OnNavigatedTo and
        /// copied back into storage by both button handlers. Empty strings mean not yet loaded.
        /// </summary>
        private string m_strPageName = "";
        private string m_strPageID = "";
        private string m_strPageType = "";
    }

    /// <summary>
    /// Holds one item addressed by page, group and item index, with text fields for its label,
    /// value and modified value. Instances live in the shared GlobalItemSettings list.
    /// </summary>
    public class ItemSettings
    {
        public uint uPageID { get; set; }
        public uint uGroupID { get; set; }
        public uint uItemIndex { get; set; }
        public string strItemText { get; set; }
        public string strItemValue { get; set; }
        public string strItemModifiedValue { get; set; }
        public uint uDirtyBit { get; set; }
    }

    public class GlobalItemSettings
    {
        public List<ItemSettings> Get_ItemSettings()
        {
            return collectiondata;
        }

        /// <summary>
        /// Static, so every GlobalItemSettings instance, including
        /// ServiceSettings.m_GlobalSettings, hands out this one list. Get_ItemSettings returns the
        /// reference itself, so changes made through it are seen by every caller.
        /// </summary>
        public static List<ItemSettings> collectiondata = new List<ItemSettings>();
    }

    /// <summary>
    /// Every member is a string, numeric IDs and counts included; btnEdit_Click turns strPageID
    /// back into a number with Int32.Parse.
    /// </summary>
    public class NavigationSettings
    {
        public string strPageName { get; set; }
        public string strPageID { get; set; }
        public string strPageType { get; set; }
        public string strGroupID { get; set; }
        public string strGroupName { get; set; }

        /// <summary>
        /// Holds "true" or "false" as text when set by the PageChoice handlers, and "" after
        /// Reset_NavigationSettings.
        /// </summary>
        public string strEditable { get; set; }

        public string strItemIndex { get; set; }
        public string strItemName { get; set; }
        public string strItemValue { get; set; }
        public string strItemType { get; set; }
        public string strItemAttr { get; set; }
        public string strItemOptionCount { get; set; }
    }

    /// <summary>
    /// Wraps one static NavigationSettings: every NavigationData instance reads and resets that
    /// same object, and OnNavigatedTo may replace it with the object loaded from storage.
    /// </summary>
    public class NavigationData
    {
        public NavigationSettings Get_NavigationSettings()
        {
            return navigationdata;
        }

        public void Reset_NavigationSettings()
        {
            // Removing the key lets callers Add it again without an ArgumentException. The
            // in-memory fields below are then set to empty strings, not null.
            if (IsolatedStorageSettings.ApplicationSettings.Contains(ServiceSettings.NAVIGATION_DATA))
                IsolatedStorageSettings.ApplicationSettings.Remove(ServiceSettings.NAVIGATION_DATA);

            navigationdata.strPageName = "";
            navigationdata.strPageID = "";
            navigationdata.strPageType = "";
            navigationdata.strGroupID = "";
            navigationdata.strGroupName = "";
            navigationdata.strEditable = "";

            navigationdata.strItemIndex = "";
            navigationdata.strItemName = "";
            navigationdata.strItemValue = "";
            navigationdata.strItemType = "";
            navigationdata.strItemAttr = "";
            navigationdata.strItemOptionCount = "";
        }

        /// <summary>
        /// Starts with every property null. Values only become empty strings after the first
        /// Reset_NavigationSettings call.
        /// </summary>
        public static NavigationSettings navigationdata = new NavigationSettings();
    }

    public class ServiceSettings
    {
        /// <summary>
        /// rilInterface is an instance field initialized to null, so on a new object this branch
        /// runs. Each ServiceSettings gets its own Cellcore from Cellcore.Factory and initializes
        /// it. The pages keep this to one by creating the static imd only when it is null.
        /// </summary>
        public ServiceSettings()
        {
            if (rilInterface == null)
            {
                rilInterface = Cellcore.Factory();
                rilInterface.Initialize();
            }
        }
        /// <summary>
        /// Calls Shutdown on this object's Cellcore when the garbage collector finalizes it, then
        /// drops the reference.
        /// </summary>
        ~ServiceSettings()
        {
            if (rilInterface != null)
            {
                rilInterface.Shutdown();
                rilInterface = null;
            }
        }

        private Cellcore rilInterface = null;

        /*************************************************
            -----                        START            -----
            -----                        RIL STRUCT            -----
            ***********************************************/
        /**
        *RIL data struct
        */
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct RILEPSTRADIOSTATEITEM
        {
            /// <summary>
            /// Sequential layout fixes field order for marshaling. Each ByValTStr string is an
            /// inline character buffer: MAXLENGTH_EPSTRADIOITEMNAMETEXT (64) characters for the
            /// name and MAXLENGTH_EPSTRADIOITEMVALUETEXT (256) for the value. CharSet.Auto lets the
            /// platform choose the character width, which sets the byte size of those buffers.
            /// </summary>
            public uint dwItemId;
            public uint dwItemType;
            public uint dwItemValOption;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAXLENGTH_EPSTRADIOITEMNAMETEXT)]
            public string wszItemName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAXLENGTH_EPSTRADIOITEMVALUETEXT)]
            public string wszItemValue;
            public uint dwDirtyBit;
            public uint dwAccessFlag;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct Struct_SERVICE_ITEM_QUERY
        {
            /// <summary>
            /// GetItemDetail copies the whole struct out and reads the whole struct back, so any
            /// field may come back changed after the call.
            /// </summary>
            public uint dwPageID;
            public uint dwGroupID;
            public uint dwItemID;
            public uint dwItemType;
            public uint dwItemAttr;
            public uint dwItemOptionCount;

            /// <summary>
            /// Title and value buffers hold SERVICE_ITEM_TITLE_LEN_MAX (64) and
            /// SERVICE_ITEM_VALUE_LEN_MAX (256) characters; longer strings are cut to fit when
            /// marshaled.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = SERVICE_ITEM_TITLE_LEN_MAX)]
            public string strItemTitle;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = SERVICE_ITEM_VALUE_LEN_MAX)]
            public string strItemVal;
        };

        /**
		*RIL data struct
		*/
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct Struct_SERVICE_ITEM_NAME
        {
            public uint dwPageID;
            public uint dwGroupID;
            public uint dwItemID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = SERVICE_ITEM_TITLE_LEN_MAX)]
            public string strItemTitle;
        };

        /**
        *RIL data struct
        */
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct Struct_SERVICE_ITEM_UPDATE
        {
            /// <summary>
            /// SetItemDetail's argument. SPCFailure leaves every field except dwGroupID at its
            /// default and puts FUNC_SPC_FAILED (903) there.
            /// </summary>
            public uint dwPageID;
            public uint dwGroupID;
            public uint dwItemID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = SERVICE_ITEM_VALUE_LEN_MAX)]
            public string strItemVal;
        };

        /**
        *RIL data struct
        */
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct Struct_SERVICE_ITEM_OPTION_QUERY
        {
            public uint dwPageID;
            public uint dwGroupID;
            public uint dwItemID;
            /// <summary>
            /// The struct carries a single option string, so each GetItemOptions round-trip returns
            /// one option of up to SERVICE_ITEM_OPTION_LEN_MAX (256) characters.
            /// </summary>
            public uint dwOptionIndex;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = SERVICE_ITEM_OPTION_LEN_MAX)]
            public string strItemOption;
        }

        /**
		*RIL data struct
		*/
        public struct Struct_SERVICE_ITEM_OPTIONS
        {
            public uint dwGroupID;
            public uint dwItemID;

            /// <summary>
            /// SizeConst multiplies EPST_ITEM_OPTIONS_MAX by SERVICE_ITEM_OPTION_LEN_MAX: 32 × 256
            /// = 8192 array elements. This struct has no StructLayout attribute, though C# structs
            /// are sequential by default.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = EPST_ITEM_OPTIONS_MAX * SERVICE_ITEM_OPTION_LEN_MAX)]
            public string[] strItemOptionList;
        }

        /**
        *RIL data struct
        */
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct Struct_SERVICE_PAGE_QUERY
        {
            /// <summary>
            /// Filled by GetPageDetail. The title buffer is sized by SERVICE_GROUP_TITLE_LEN_MAX
            /// (64), the same size as group titles.
            /// </summary>
            public uint dwPageID;
            public uint dwPageType;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = SERVICE_GROUP_TITLE_LEN_MAX)]
            public string strPageTitle;

        }
        /**
        *RIL data struct
        */
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct Struct_SERVICE_GROUP_NAME
        {
            public uint dwPageID;
            public uint dwGroupID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = SERVICE_GROUP_TITLE_LEN_MAX)]
            public string strGroupTitle;
        }


        /*************************************************
            -----                        END                -----
            -----                        RIL STRUCT            -----
           ***********************************************/

        /*************************************************
            -----                        START            -----
            -----                        RIL API            -----
            ***********************************************/
        public void DebugLog(string sz_Msg)
        {
        }

        /// <summary>
        /// The ref parameters are handed to Cellcore as out arguments, so their incoming values are
        /// ignored and both are overwritten.
        /// </summary>
        public void GetPageCount(ref uint total, ref uint result)
        {
            rilInterface.GetPageCount(out total, out result);
        }

        public void GetPageDetail(ref Struct_SERVICE_PAGE_QUERY pageQuery, ref uint result)
        {
            // Copies the struct into a fresh unmanaged buffer of Marshal.SizeOf bytes, lets
            // Cellcore fill it through the pointer, then copies it back into pageQuery.
            // StructureToPtr gets false because the new buffer holds no earlier structure to free.
            IntPtr ptr = IntPtr.Zero;
            try
            {
                ptr = Marshal.AllocHGlobal(Marshal.SizeOf(pageQuery));
                Marshal.StructureToPtr(pageQuery, ptr, false);
                rilInterface.GetPageDetail(ptr, out result);
                pageQuery = (Struct_SERVICE_PAGE_QUERY)Marshal.PtrToStructure(ptr, typeof(Struct_SERVICE_PAGE_QUERY));
            }
            catch (Exception)
            {
            }

            // The catch above swallows every exception, so execution always reaches this free. ptr
            // is still zero only when the allocation itself failed. If a step threw, pageQuery
            // keeps its earlier value unless the copy back had finished.
            if (ptr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(ptr);
                ptr = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Passes dwPageID through; total and result are overwritten through out arguments, as in
        /// GetPageCount.
        /// </summary>
        public void GetGroupCount(uint dwPageID, ref uint total, ref uint result)
        {
            rilInterface.GetGroupCount(dwPageID, out total, out result);
        }

        /// <summary>
        /// Same buffer round-trip and freeing as GetPageDetail, applied to
        /// Struct_SERVICE_GROUP_NAME.
        /// </summary>
        public void GetGroupName(ref Struct_SERVICE_GROUP_NAME outGroupName, ref uint result)
        {
            IntPtr ptr = IntPtr.Zero;
            try
            {
                ptr = Marshal.AllocHGlobal(Marshal.SizeOf(outGroupName));
                Marshal.StructureToPtr(outGroupName, ptr, false);
                rilInterface.GetGroupName(ptr, out result);
                outGroupName = (Struct_SERVICE_GROUP_NAME)Marshal.PtrToStructure(ptr, typeof(Struct_SERVICE_GROUP_NAME));
            }
            catch (Exception)
            {
            }

            if (ptr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(ptr);
                ptr = IntPtr.Zero;
            }
        }

        public void GetItemCount(uint dwPageID, uint groupID, ref uint itemTotal, ref uint result)
        {
            rilInterface.GetItemCount(dwPageID, groupID, out itemTotal, out result);
        }

        /// <summary>
        /// Same buffer round-trip as GetPageDetail; the caller gets back the whole
        /// Struct_SERVICE_ITEM_QUERY as Cellcore left it.
        /// </summary>
        public void GetItemDetail(ref Struct_SERVICE_ITEM_QUERY groupItemQ, ref uint result)
        {
            IntPtr ptr = IntPtr.Zero;
            try
            {
                ptr = Marshal.AllocHGlobal(Marshal.SizeOf(groupItemQ));
                Marshal.StructureToPtr(groupItemQ, ptr, false);
                rilInterface.GetItemDetail(ptr, out result);
                groupItemQ = (Struct_SERVICE_ITEM_QUERY)Marshal.PtrToStructure(ptr, typeof(Struct_SERVICE_ITEM_QUERY));
            }
            catch (Exception)
            {
            }

            if (ptr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(ptr);
                ptr = IntPtr.Zero;
            }
        }

        /// <summary>
        /// The struct is read back after the call as well, so the caller sees whatever Cellcore
        /// left in the buffer, not just what was sent.
        /// </summary>
        public void SetItemDetail(ref Struct_SERVICE_ITEM_UPDATE groupItemU, ref uint result)
        {
            IntPtr ptr = IntPtr.Zero;
            try
            {
                ptr = Marshal.AllocHGlobal(Marshal.SizeOf(groupItemU));
                Marshal.StructureToPtr(groupItemU, ptr, false);
                rilInterface.SetItemDetail(ptr, out result);
                groupItemU = (Struct_SERVICE_ITEM_UPDATE)Marshal.PtrToStructure(ptr, typeof(Struct_SERVICE_ITEM_UPDATE));
            }
            catch (Exception)
            {
            }

            if (ptr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(ptr);
                ptr = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Same allocate, copy, call, copy back and free sequence as the other struct wrappers.
        /// </summary>
        public void GetItemOptions(ref Struct_SERVICE_ITEM_OPTION_QUERY itemOptionQ, ref uint result)
        {
            IntPtr ptr = IntPtr.Zero;
            try
            {
                ptr = Marshal.AllocHGlobal(Marshal.SizeOf(itemOptionQ));
                Marshal.StructureToPtr(itemOptionQ, ptr, false);
                rilInterface.GetItemOptions(ptr, out result);
                itemOptionQ = (Struct_SERVICE_ITEM_OPTION_QUERY)Marshal.PtrToStructure(ptr, typeof(Struct_SERVICE_ITEM_OPTION_QUERY));
            }
            catch (Exception)
            {
            }

            if (ptr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(ptr);
                ptr = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Hands the entered string straight to Cellcore; the outcome comes back only through
        /// result.
        /// </summary>
        public void CheckSPC(string szInput, ref uint result)
        {
            rilInterface.CheckSPC(szInput, out result);
        }

        /// <summary>
        /// count and result are overwritten through out arguments.
        /// </summary>
        public void GetMaxSPCRetry(ref uint count, ref uint result)
        {
            rilInterface.GetMaxSPCRetry(out count, out result);
        }

        public void ResetDevice(ref uint result)
        {
        }
        /*************************************************
            -----                        END                -----
            -----                        RIL API            -----
        ***********************************************/

        public const string APP_NAME = "Service tools";
        /// <summary>
        /// Static and initialized before ServiceSettings is first used, so every page shares one
        /// page collection, one item list and one navigation store, whether or not imd exists yet.
        /// </summary>
        public static GlobalItemSettings m_GlobalSettings = new GlobalItemSettings();
        public static GlobalPageSettings m_PageSettings = new GlobalPageSettings();
        public static NavigationData m_NavigateData = new NavigationData();
        /// <summary>
        /// Set by the first page constructor that finds it null; pages send Cellcore calls and log
        /// lines through it.
        /// </summary>
        public static ServiceSettings imd = null;
        /// <summary>
        /// One shared message buffer: each caller overwrites it just before passing it to DebugLog.
        /// </summary>
        public static string strDebugMsg = null;

        public const string SharedKey = "MFGCode";
        public const string COLLECTION_PAGE_DATA = "CollectionPageData";
        public const string COLLECTION_ITEM_DATA = "CollectionItemData";
        /// <summary>
        /// Key of the single NavigationSettings entry passed between pages; handlers remove it
        /// before adding it again.
        /// </summary>
        public const string NAVIGATION_DATA = "NavigationData";
        public const string ITEM_MODIFIED_VALUE = "ModifiedValue";
        public const string ITEM_MODIFIED_INDEX = "ModifiedIndex";

        //value
        public const int RESULT_OK = 0;
        public const int RESULT_FAILED = 1;
        /// <summary>
        /// These function codes lie far above EPST_GROUP_COUNT_MAX (24). SPCFailure places
        /// FUNC_SPC_FAILED in the dwGroupID of an update struct as a flag.
        /// </summary>
        public const int FUNC_REBOOT = 901;
        public const int FUNC_COLDBOOT = 902;
        public const int FUNC_SPC_FAILED = 903;
        public const int FUNC_APP_LAUNCH = 904;

        //thickness and height define
        public const string ITEM_VISIBILE = "Visible";
        public const string ITEM_COLLAPSED = "Collapsed";
        public const double BUTTON_FONTSIZE = 32;
        public const double BUTTON_HEIGHT = 85;
        public const double BUTTON_WIDTH = 460;

        /*************************************************
            -----                        START            -----
            -----                        RIL DEFINE    -----
          ***********************************************/
        public const int SERVICE_GROUP_TITLE_LEN_MAX = 64;//64 Plus '\0'(0x0)
        /// <summary>
        /// These sizes feed the SizeConst of the marshaled structs, so changing one changes a
        /// struct's size and the offsets of every field after it.
        /// </summary>
        public const int SERVICE_ITEM_TITLE_LEN_MAX = 64;//64 Plus '\0'(0x0)
        public const int SERVICE_ITEM_VALUE_LEN_MAX = 256;//256 Plus '\0'(0x0)
        public const int SERVICE_ITEM_OPTION_LEN_MAX = 256;//256 Plus '\0'(0x0)

        public const int SERVICE_ITEM_RW = 0;
        public const int SERVICE_ITEM_RO = 1;
        public const int SERVICE_ITEM_WO = 2;

        public const int SERVICE_ITEM_TYPE_EDITBOX = 0;
        public const int SERVICE_ITEM_TYPE_LISTBOX = 1;

        public const int SERVICE_PAGE_TYPE_GENERAL = 1;
        public const int SERVICE_PAGE_TYPE_SPC_DETAIL = 2;
        public const int SERVICE_PAGE_TYPE_GROUP_DETAIL = 3;

        /// <summary>
        /// EPST_ITEM_OPTIONS_MAX also sets the array length in Struct_SERVICE_ITEM_OPTIONS.
        /// </summary>
        public const int EPST_ITEM_OPTIONS_MAX = 32;//max items number
        public const int EPST_PAGE_COUNT_MAX = 4; //max page number
        public const int EPST_GROUP_COUNT_MAX = 24; //max group number
        public const int EPST_ITEM_COUNT_MAX = 32; //max item number
        public const int EPST_ITEM_OPTION_LEN_MAX = SERVICE_ITEM_OPTION_LEN_MAX; //256 Plus '\0'(0x0)

        //Define default max spc retry timers
        public const int SVT_EPST_DEFAULT_RETRY_MAX = 15;
        //Define special group ID 
        public const int SVT_EPST_SPECIAL_GROUP_ID = 901;

        /// <summary>
        /// Buffer sizes for RILEPSTRADIOSTATEITEM's name and value strings.
        /// </summary>
        public const int MAXLENGTH_EPSTRADIOITEMNAMETEXT = 64;	//64 Plus '\0'(0x0)
        public const int MAXLENGTH_EPSTRADIOITEMVALUETEXT = 256;//256 Plus '\0'(0x0)
        /*************************************************
            -----                        END                -----
            -----                        RIL DEFINE    -----
          ***********************************************/
    }
}
