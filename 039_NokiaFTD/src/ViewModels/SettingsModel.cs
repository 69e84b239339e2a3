/*
 * Keeps the cellular settings shown on a settings page and connects them to the singleton
 * FtdCellularBridge and to IsolatedStorageSettings. Polling period, SMS storage limit, manual band
 * flag, default band masks and stored version go to isolated storage. The other values live in
 * fields and, unless SuppressEvents is set, each change is also sent to the bridge. Setting an
 * available-bands mask rebuilds the LteBands, UmtsBands and AllBands lists of BandViewItem.
 * Setting a locked-bands mask then marks items locked by bit position, after reading the modem
 * network mode asynchronously. The lists start unlocked, so an available mask has to be set before
 * the matching locked mask.
 */
using System;
using System.Diagnostics;
using System.IO.IsolatedStorage;
using System.Collections.Generic;
using System.Windows;
using Nokia.FTD;
using System.Windows.Controls;

namespace Nokia.FTD.ViewModels
{
    /// <summary>
    /// Singleton view model with a private constructor. Every caller shares the one instance from
    /// GetInstance, so its fields and band lists are shared state.
    /// </summary>
    class SettingsModel : ModelBase
    {
        /// <summary>
        /// Keys into IsolatedStorageSettings.ApplicationSettings. Renaming one makes values stored
        /// under the old key unreadable, and the getter then returns default(T).
        /// </summary>
        private const String KEY_POLLING_PERIOD = "FTD.PollingPeriod";
        private const String KEY_LIMIT_SMS_STORAGE = "FTD.LimitSmsStorage";
        private const String KEY_MANUAL_BAND_SELECTION_ENABLED_STORAGE = "FTD.ManualBandSelectionEnabled";
        private const String KEY_UMTS_DEFAULT_BAND_MASK = "FTD.UMTSDefaultBandMask";
        private const String KEY_LTE_DEFAULT_BAND_MASK = "FTD.LTESDefaultBandMask";
        private const String KEY_NVI_VERSION_INFO = "FTD.NVIVersionInfo";
        /// <summary>
        /// Used by PollingPeriod when nothing is stored or the stored value is zero or negative.
        /// </summary>
        private const int DFEAULT_POLLING_PERIOD = 3;
        // GSM max band enumarion value
        public const int GSM_MAX_BAND_BIT = 22;

        // Page uri
        public static readonly Uri SETTINGS_PAGE_URI = new Uri("/FTDComponent;component/Views/SettingsPage.xaml", UriKind.Relative);

        /// <summary>
        /// These names are how the NetworkMode setter tells automatic from manual. Both
        /// NETWORK_MODES entries carry FTD_NETWORK_MODE_AUTOMATIC, so only the Name string
        /// separates them.
        /// </summary>
        public const string MANUAL_BAND_SELECTION_MODE_NAME = "manual";
        public const string AUTOMATIC_BAND_SELECTION_MODE_NAME = "automatic";

        /// <summary>
        /// Each radio has its own bit: GSM is 2, WCDMA is 4 and LTE is 8. Combined modes are sums,
        /// for example 2 + 4 = 6. GetNetworkModes matches NetworkModeMask against these values
        /// exactly.
        /// </summary>
        public enum NETWORKMODE:ulong {GSM_ONLY=2,
        WCDMA_ONLY=4,
        GSM_WCDMA_ONLY=6,
        LTE_ONLY=8,
        GSM_LTE_ONLY=10,
        WCDMA_LTE_ONLY=12
        }

        private string operatorName;
        private int lteBand;
        private ulong lteAvailableBandsMask;
        private ulong lteLockedBandsMask;
        private ulong umtsAvailableBandsMask;
        private ulong umtsLockedBandsMask;
        /// <summary>
        /// Network mode mask read by SetLteBandItems and SetUmtsBandItems. When it is nonzero it
        /// replaces the mode read from the modem. When it is 0 the modem's mode is used.
        /// </summary>
        private ulong networkModeMask;
        private int umtsBand;
        private bool isEnsEnabled;
        private bool isCMASRMTEnabled;
        /// <summary>
        /// When nonzero, NetworkModes offers automatic and manual and hides the fixed 2G/3G/4G
        /// entries. Switching to automatic then also reapplies the stored default band masks.
        /// </summary>
        public ulong wmrilFtdCaps = 0;
        public ulong nviCurrentDeviceVersion = 0;

        // Define network modes
        private static NetworkMode[] NETWORK_MODES = { new NetworkMode(FtdNetworkMode.FTD_NETWORK_MODE_AUTOMATIC, AUTOMATIC_BAND_SELECTION_MODE_NAME),
                                                       new NetworkMode(FtdNetworkMode.FTD_NETWORK_MODE_AUTOMATIC, MANUAL_BAND_SELECTION_MODE_NAME),
                                                       new NetworkMode(FtdNetworkMode.FTD_NETWORK_MODE_2G_ONLY, "2G only"), 
                                                       new NetworkMode(FtdNetworkMode.FTD_NETWORK_MODE_3G_ONLY, "3G only") ,
                                                       new NetworkMode(FtdNetworkMode.FTD_NETWORK_MODE_4G_ONLY, "4G only") };

        // Safekeep the instance
        private static SettingsModel instance = new SettingsModel();

        // FTD UMTS band names          
        private String[] ftdUmtsBandNames =  
            {"CLASS_0_A_SYSTEM", "CLASS_0_B_AB_GSM850", "CLASS_1_ALL_BLOCKS", "CLASS_2_PLACEHOLDER", 
             "CLASS_3_A_SYSTEM", "CLASS_4_ALL_BLOCKS", "CLASS_5_ALL_BLOCKS", "GSM DCS 1800", "E GSM 900", 
             "P GSM 900", "CLASS_6", "CLASS_7", "CLASS_8", "CLASS_9", "CLASS_10", "CLASS_11","GSM 450", 
             "GSM 480", "GSM 750", "GSM 850", "GSM_RAILWAYS_900","GSM PCS 1900", "B1-WCDMA 2100", 
             "B2-WCDMA 1900", "B3-WCDMA 1800", "B4-WCDMA US 1700", "B5-WCDMA US 850", "B6-WCDMA JAPAN 800", "CLASS_12",
             "CLASS_14", "RESERVED", "CLASS_15", "WLAN US 2400", "WLAN ETSI 2400", "WLAN France 2400", 
             "WLAN Spain 2400", "WLAN Japan 2400", "WLAN US 2400","WLAN Europe 5000", "WLAN France 5000", 
             "WLAN Spain 5000", "WLAN Japan 5000", "Reserved", "Reserved", "Reserved", "Reserved", "Reserved", 
             "Reserved", "B7-WCDMA Eu 2600", "B8-WCDMA E/J 900","Bx-WCDMA Jpn 1700", "Reserved", 
             "Reserved", "Reserved", "Reserved", "Reserved", "class 16","class 17", "class 18", "class 19", 
             "Bx-WCDMA Japan 850", "Bx-WCDMA 1500", "Reserved", "Reserved"
             };

        // Currently selected network mode
        private NetworkMode networkMode = NETWORK_MODES[0];

        // Define FreedBandViewItem listsd
        public List<BandViewItem> LteBands { get; private set; }
        public List<BandViewItem> UmtsBands { get; private set; }
        public List<BandViewItem> AllBands { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <remarks>
        /// To prevent a class instantiation from the outside.
        /// </remarks>
        private SettingsModel()
        {
            // The lists are created before the bridge call, so they exist even when that call
            // throws.
            LteBands = new List<BandViewItem>();
            UmtsBands = new List<BandViewItem>();
            AllBands = new List<BandViewItem>();
            try
            {
                // Make sure that FTD is correctly initialized.
                FtdCellularBridge.GetInstance().SetSMSStorageLimited(IsSMSStorageLimited);
            }
            catch (Exception e)
            {
                Debug.WriteLine("Failed to set SMS storage state: " + e);
            }
        }

        /// <summary>
        /// The setter rebuilds the LTE items, all unlocked, but raises no change notification. A
        /// later LTELockedBandsMask set is what marks locks. That setter ignores a value equal to
        /// the current one, so re-setting the same locked mask after a rebuild leaves every item
        /// unlocked.
        /// </summary>
        public ulong LTEAvailableBandsMask
        {
            get
            {
                return lteAvailableBandsMask;
            }
            set
            {
                lteAvailableBandsMask = value;
                CreateLteBandItems(value);
            }
        }

        /// <summary>
        /// Like LTEAvailableBandsMask: the UMTS/GSM items are rebuilt unlocked with no
        /// notification. UMTSLockedBandsMask has no equality check, so setting it again always
        /// restores the flags.
        /// </summary>
        public ulong UMTSAvailableBandsMask
        {
            get { return umtsAvailableBandsMask; }
            set 
            { 
                umtsAvailableBandsMask = value;
                CreateUmtsBandItems(value);
            }
        }

        /// <summary>
        /// Plain storage with no notification and no bridge call. It affects band flags only on the
        /// next locked-mask set.
        /// </summary>
        public ulong NetworkModeMask
        {
            get 
            { 
                return networkModeMask; 
            }
            set 
            { 
                networkModeMask = value; 
            }
        }

        public List<NetworkMode> NetworkModes
        {
            get
            {
                // Fallback used when the bridge query throws: 2G, 3G and 4G all count as
                // supported, so all three fixed modes get listed.
                FtdNetworkMode oemrilSupportedMask = FtdNetworkMode.FTD_NETWORK_MODE_2G_ONLY | FtdNetworkMode.FTD_NETWORK_MODE_3G_ONLY | FtdNetworkMode.FTD_NETWORK_MODE_4G_ONLY;
                try
                {
                     oemrilSupportedMask = FtdCellularBridge.GetInstance().GetSupportedNetworkModes();
                }
                catch (Exception e)
                {
                    Debug.WriteLine("Failed to set cmas rmt message status : " + e);
                }

                // A new list is built on every get, so each read queries the bridge again.
                List<NetworkMode> List = new List<NetworkMode>();

                // Always add automatic mode
                List.Add(NETWORK_MODES[0]);

                // if wmril supported add manual band mode
                if (wmrilFtdCaps != 0)
                {
                    // With nonzero caps the list ends after this entry. The result is just
                    // automatic and manual, and the supported-mode filter below is skipped.
                    List.Add(NETWORK_MODES[1]);
                }

                // Check if the available network modes are supported
                if (wmrilFtdCaps == 0 )
                {
                    foreach (NetworkMode mode in NETWORK_MODES)
                    {
                        // A mode is listed only if all of its bits are in the supported mask.
                        // Automatic is already listed and manual needs wmril, so both are skipped.
                        if (mode != NETWORK_MODES[0] && mode != NETWORK_MODES[1] && (oemrilSupportedMask & mode.Mode) == mode.Mode)
                        {
                            // A mode is listed only if all of its bits are in the supported mask.
                            // If the bridge reports only 2G and 3G, the 4G entry is left out.
                            List.Add(mode);
                        }
                    }
                }
                return List;
            }
        }

        public Ftd3GType Current3GType
        {
            // No exception handling here, so a bridge failure reaches whoever reads the property.
            get { return FtdCellularBridge.GetInstance().Get3GType(); }
        }

        public ulong LTELockedBandsMask
        {
            get { return lteLockedBandsMask; }
            set
            {
                // An equal value returns early without notifying or calling the bridge.
                if (value != lteLockedBandsMask)
                {
                    lteLockedBandsMask = value;
                    // Runs asynchronously and is not awaited. The bridge call and the notification
                    // below can happen before the item lock flags change.
                    SetLteBandItems(value);
                    if (!SuppressEvents)
                    {
                        try
                        {
                            // Unlike UMTSLockedBandsMask, this is sent whether or not manual band
                            // selection is enabled. SuppressEvents is the only gate.
                            FtdCellularBridge.GetInstance().SetLTEBands(value);
                        }
                        catch (Exception e)
                        {
                            Debug.WriteLine("Failed to set lte band: " + e);
                        }
                    }
                    // Raised even when the bridge call failed, so the UI shows the new mask either
                    // way.
                    NotifyPropertyChanged("LTELockedBandsMask");
                }
            }
        }

        public string OperatorName
        {
            get { return operatorName; }
            set
            {
                if (value != operatorName)
                {
                    operatorName = value;
                    NotifyPropertyChanged("OperatorName");
                }
            }
        }

        public int PollingPeriod
        {
            get
            {
                // A missing key or a failed cast yields 0, which falls through to the default of
                // 3.
                int ret = GetSettingsValue<int>(KEY_POLLING_PERIOD);
                return (ret > 0) ? ret : DFEAULT_POLLING_PERIOD;
            }
            set
            {
                // The comparison uses the effective value. When nothing is stored, setting 3
                // equals the default, so nothing gets written.
                if (value != this.PollingPeriod)
                {
                    this.SetSettingsValue(KEY_POLLING_PERIOD, value);
                    NotifyPropertyChanged("PollingPeriod");
                }
            }
        }

        public bool IsSMSStorageLimited
        {
            get
            {
                return GetSettingsValue<bool>(KEY_LIMIT_SMS_STORAGE);
            }
            set
            {
                if (value != this.IsSMSStorageLimited)
                {
                    // The value is persisted before the bridge call. It stays saved even if the
                    // bridge rejects it. SuppressEvents does not gate this setter.
                    this.SetSettingsValue(KEY_LIMIT_SMS_STORAGE, value);
                    try
                    {
                        FtdCellularBridge.GetInstance().SetSMSStorageLimited(value);
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine("Failed to set SMS storage state: " + e);
                    }
                    NotifyPropertyChanged("IsSMSStorageLimited");
                }
            }
        }

        public bool IsManualBandSelectionEnabled
        {
            get
            {
                // Defaults to false when the key was never written.
                return GetSettingsValue<bool>(KEY_MANUAL_BAND_SELECTION_ENABLED_STORAGE);
            }
            set
            {
                if (value != this.IsManualBandSelectionEnabled)
                {
                    this.SetSettingsValue(KEY_MANUAL_BAND_SELECTION_ENABLED_STORAGE, value);
                    NotifyPropertyChanged("IsManualBandSelectionEnabled");
                }
            }
        }

        /// <summary>
        /// The stored default is only read back when the user switches to automatic and the caps
        /// are nonzero. The setter stores it without a notification.
        /// </summary>
        public ulong UMTSDefaultBandMask
        {
            get
            {
                // The value is stored as a ulong and cast back as ulong. A value stored under this
                // key with another boxed type would fail to unbox and read as 0.
                return GetSettingsValue<ulong>(KEY_UMTS_DEFAULT_BAND_MASK);
            }
            set
            {
                this.SetSettingsValue(KEY_UMTS_DEFAULT_BAND_MASK, value);
            }
        }

        public ulong LTEDefaultBandMask
        {
            get
            {
                return GetSettingsValue<ulong>(KEY_LTE_DEFAULT_BAND_MASK);
            }
            set
            {
                this.SetSettingsValue(KEY_LTE_DEFAULT_BAND_MASK, value);
            }
        }

        public ulong NVIStoredVersionInfo
        {
            get
            {
                return GetSettingsValue<ulong>(KEY_NVI_VERSION_INFO);
            }
            set
            {
                this.SetSettingsValue(KEY_NVI_VERSION_INFO, value);
            }
        }

        /// <summary>
        /// When true, setters still update fields and raise notifications but skip bridge calls.
        /// This lets bridge-read values be loaded into the model without sending them straight
        /// back. IsSMSStorageLimited and PollingPeriod ignore it.
        /// </summary>
        public bool SuppressEvents { get; set; }

        /// <summary>
        /// The getter of the singleton instance. This getter is used to access the
        /// singleton <code>SettingsModel</code> object.
        /// </summary>
        /// <returns>The singleton <code>SettingsModel</code> object.</returns>
        public static SettingsModel GetInstance()
        {
            return instance;
        }


        /// <summary>
        /// Gets the value for a given key from the settings storage.
        /// </summary>
        /// <typeparam name="T">The type of the stored value.</typeparam>
        /// <param name="key">The key to be used to locate the value.</param>
        /// <returns>The value corresponding to the key, if found; default of T otherwise.</returns>
        private T GetSettingsValue<T>(string key)
        {
            try
            {
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                // The key is checked first, so a missing key returns default(T) rather than
                // throwing.
                if (settings.Contains(key))
                {
                    // The unboxing cast needs the exact stored type. A mismatch throws, the catch
                    // logs it, and default(T) is returned.
                    return (T)settings[key];
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine("Failed to retrieve settings value: " + e);
            }
            return default(T);
        }

        /// <summary>
        /// Sets a new value for a given key in the settings storage.
        /// </summary>
        /// <param name="key">The key that identifies the value.</param>
        /// <param name="value">The new value to be associated with the key.</param>
        private void SetSettingsValue(string key, Object value)
        {
            try
            {
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                // The indexer replaces an existing entry and Add creates a new one. Save runs
                // after every write, so each setter persists on its own.
                if (settings.Contains(key))
                {
                    settings[key] = value;
                }
                else
                {
                    settings.Add(key, value);
                }
                // Errors from Add, the indexer or Save are logged only. The caller cannot tell
                // that the value was not persisted.
                settings.Save();
            }
            catch (Exception e)
            {
                Debug.WriteLine("Failed to set settings value: " + e);
            }
        }

        //----------------------------------
        // To create BandViewItem list items
        //-----------------------------------
        private void CreateLteBandItems(ulong lteAvailableBandsMask)
        {
            int counter = 0;
            ulong shifting_bit = 0;
            string bandName = String.Empty;
            // Used when the bridge query throws. LTE items then go into AllBands only if this
            // fallback value contains the 4G bits.
            uint oemrilSupportedMask = (uint)FtdNetworkMode.FTD_NETWORK_MODE_AUTOMATIC;
            try
            {
                FtdCellularBridge ftd = FtdCellularBridge.GetInstance();

                oemrilSupportedMask = (uint)ftd.GetSupportedNetworkModes();

             }
             catch (Exception e)
             {
                 Debug.WriteLine("Failed to get network modes: " + e);
             }

            LteBands.Clear();
            // Only LTE entries are removed, so UMTS/GSM items already in AllBands stay where they
            // are.
            AllBands.RemoveAll(item => item.IsLteBand);
            // Bit i, counting from 0, becomes band id i+1. For example, mask 5 (binary 101) gives
            // "LTE Band 1" and "LTE Band 3". Mask 0 leaves the LTE lists empty.
            while (lteAvailableBandsMask > 0)
            {
                counter++;

                // check the lowest bit of the remaining mask
                shifting_bit = 1 & (lteAvailableBandsMask);
                if (shifting_bit == 1)
                {
                    bandName = "LTE Band " + counter;
                    // Earlier LTE items are removed before the walk, so setting the available
                    // mask again rebuilds both lists.
                    LteBands.Add(new BandViewItem(bandName, counter, false, true, FtdNetworkMode.FTD_NETWORK_MODE_4G_ONLY));
                    // LteBands always gets the item. The combined list gets it only when the modem
                    // reports full 4G support.
                    if ((oemrilSupportedMask & (uint)FtdNetworkMode.FTD_NETWORK_MODE_4G_ONLY) == (uint)FtdNetworkMode.FTD_NETWORK_MODE_4G_ONLY)
                    {
                        // A separate BandViewItem instance from the one in LteBands, so lock flags
                        // must be set on both lists.
                        AllBands.Add(new BandViewItem(bandName, counter, false, true, FtdNetworkMode.FTD_NETWORK_MODE_4G_ONLY));
                    }
                }

                // Shift Available Bands Mask - discards the bit we already checked meaning at next
                // iteration the previously existin second bit will be the first one as we shifted.
                lteAvailableBandsMask = lteAvailableBandsMask >> 1;
            }
        }

        /// <summary>
        /// async void: callers cannot await it and exceptions are not returned to them. If the
        /// modem mode read fails, the method returns and every flag stays as it was, even when
        /// NetworkModeMask is set.
        /// </summary>
        private async void SetLteBandItems(ulong lteLockedBandsMask)
        {

                FtdCellularBridge ftd = FtdCellularBridge.GetInstance();
                FtdNetworkMode? readMode = await GetNetworkModeOrNullAsync(ftd);
                if (readMode == null)
                    return;
                FtdNetworkMode networkMode = readMode.Value;
                FtdNetworkMode modemNetworkMode;
                ulong networkModeMask = NetworkModeMask;
                if (networkModeMask != 0)
                {
                    // A nonzero stored mask overrides the mode just read from the modem.
                    modemNetworkMode = GetNetworkModes(networkModeMask);
                }
                else
                {
                    modemNetworkMode = networkMode;
                }
                // LTE locks apply only when some bit is set and the effective mode can use LTE.
                // The 2G-only, 3G-only and 2G/3G automatic modes go to the branch that unlocks
                // every LTE item.
                if (lteLockedBandsMask > 0 && modemNetworkMode != FtdNetworkMode.FTD_NETWORK_MODE_2G_3G_AUTOMATIC && modemNetworkMode != FtdNetworkMode.FTD_NETWORK_MODE_3G_ONLY && modemNetworkMode != FtdNetworkMode.FTD_NETWORK_MODE_2G_ONLY)
                {
                    foreach (BandViewItem item in LteBands)
                    {
                        // Item Id is 1-based, so bit Id-1 is tested. For example, locked mask 4
                        // (binary 100) locks Id 3 and unlocks Ids 1 and 2.
                        ulong and = ((ulong)1 << (item.Id - 1)) & lteLockedBandsMask;
                        if (and > 0)
                        {
                            item.IsLocked = true;
                        }
                        else
                        {
                            item.IsLocked = false;
                        }
                    }

                    // Repeats the test on the separate LTE instances in AllBands. UMTS/GSM items
                    // there are not touched.
                    foreach (BandViewItem item in AllBands)
                    {
                        if (item.IsLteBand)
                        {
                            ulong testAnd = ((ulong)1 << (item.Id - 1)) & lteLockedBandsMask;
                            if (testAnd > 0)
                            {
                                item.IsLocked = true;
                            }
                            else
                            {
                                item.IsLocked = false;
                            }
                        }
                    }
                }
                else
                {
                    // Locked mask 0 or a mode without LTE clears the lock flag on every LTE item
                    // in both lists.
                    foreach (BandViewItem item in LteBands)
                    {
                        item.IsLocked = false;
                    }

                    foreach (BandViewItem item in AllBands)
                    {
                        if (item.IsLteBand)
                        {
                            item.IsLocked = false;
                        }
                    }
                }
        }

        /// <summary>
        /// Builds unlocked items from the available UMTS/GSM mask and takes each name from
        /// ftdUmtsBandNames. That table has 64 entries, one per bit of a ulong, so counter - 1
        /// stays in range.
        /// </summary>
        private void CreateUmtsBandItems(ulong umtsAvailableBandsMask)
        {
            int counter = 0;
            ulong shifting_bit = 0;
            string bandName = String.Empty;

            UmtsBands.Clear();
            // Only non-LTE entries are cleared, so LTE items in AllBands survive a UMTS rebuild.
            AllBands.RemoveAll(item => !item.IsLteBand);
            while (umtsAvailableBandsMask > 0)
            {
                counter++;

                // check the lowest bit of the remaining mask
                shifting_bit = 1 & (umtsAvailableBandsMask);
                if (shifting_bit == 1)
                {
                    bandName = ftdUmtsBandNames[counter - 1];
                    // Bits 1 through 22 count as GSM and get the 2G mode. For example, bit index
                    // 21 is counter 22, "GSM PCS 1900", so 2G. Bit index 22 is counter 23,
                    // "B1-WCDMA 2100", so 3G.
                    if (counter <= GSM_MAX_BAND_BIT)
                    {
                        UmtsBands.Add(new BandViewItem(bandName, counter, false, false, FtdNetworkMode.FTD_NETWORK_MODE_2G_ONLY));
                        // Unlike LTE, these items go into AllBands without checking the supported
                        // network modes.
                        AllBands.Add(new BandViewItem(bandName, counter, false, false, FtdNetworkMode.FTD_NETWORK_MODE_2G_ONLY));
                    }
                    else
                    {
                        UmtsBands.Add(new BandViewItem(bandName, counter, false, false, FtdNetworkMode.FTD_NETWORK_MODE_3G_ONLY));
                        AllBands.Add(new BandViewItem(bandName, counter, false, false, FtdNetworkMode.FTD_NETWORK_MODE_3G_ONLY));
                    }
                }

                // Shift Available Bands Mask - discards the bit we already checked meaning at next
                // iteration the previously existin second bit will be the first one as we shifted.
                umtsAvailableBandsMask = umtsAvailableBandsMask >> 1;
            }
        }

        /// <summary>
        /// Reads the modem's network mode for SetLteBandItems and SetUmtsBandItems; null when the
        /// read fails, so they leave the band flags as they are.
        /// </summary>
        private static async System.Threading.Tasks.Task<FtdNetworkMode?> GetNetworkModeOrNullAsync(FtdCellularBridge ftd)
        {
            try
            {
                return await ftd.GetNetworkModeAsync();
            }
            catch (Exception e)
            {
                Debug.WriteLine("Failed to get network mode: " + e);
                return null;
            }
        }

        /// <summary>
        /// async void, not awaited by UMTSLockedBandsMask. It reads the modem mode the same way as
        /// SetLteBandItems and returns without changes if that read fails.
        /// </summary>
        private async void SetUmtsBandItems(ulong umtsLockedBandsMask)
        {
                FtdCellularBridge ftd = FtdCellularBridge.GetInstance();
                FtdNetworkMode? readMode = await GetNetworkModeOrNullAsync(ftd);
                if (readMode == null)
                    return;
                FtdNetworkMode networkMode = readMode.Value;
                FtdNetworkMode modemNetworkMode;
                ulong networkModeMask = NetworkModeMask;
                if (networkModeMask != 0)
                {
                    modemNetworkMode = GetNetworkModes(networkModeMask);
                }
                else
                {
                    modemNetworkMode = networkMode;
                }

                // Both branches apply the locked mask to every UMTS/GSM item in the same way. The
                // restricted modes listed here also take the else branch's extra step: the switch
                // below clears lock flags in AllBands for network modes the effective mode
                // excludes.
                if (modemNetworkMode != FtdNetworkMode.FTD_NETWORK_MODE_3G_ONLY && modemNetworkMode != FtdNetworkMode.FTD_NETWORK_MODE_2G_ONLY && modemNetworkMode != FtdNetworkMode.FTD_NETWORK_MODE_4G_2G_AUTOMATIC && modemNetworkMode != FtdNetworkMode.FTD_NETWORK_MODE_3G_4G_AUTOMATIC && modemNetworkMode != FtdNetworkMode.FTD_NETWORK_MODE_4G_ONLY)
                {
                    foreach (BandViewItem item in UmtsBands)
                    {
                        // Same 1-based test as for LTE. For example, locked mask 0x400000 is bit
                        // 22, which locks Id 23, "B1-WCDMA 2100".
                        ulong and = ((ulong)1 << (item.Id - 1)) & umtsLockedBandsMask;
                        if (and > 0)
                        {
                            item.IsLocked = true;
                        }
                        else
                        {
                            item.IsLocked = false;
                        }
                    }

                    foreach (BandViewItem item in AllBands)
                    {
                        if (!item.IsLteBand)
                        {
                            ulong and = ((ulong)1 << (item.Id - 1)) & umtsLockedBandsMask;
                            if (and > 0)
                            {
                                item.IsLocked = true;
                            }
                            else
                            {
                                item.IsLocked = false;
                            }
                        }
                    }
                }
                else
                {
                    foreach (BandViewItem item in UmtsBands)
                    {
                        ulong and = ((ulong)1 << (item.Id - 1)) & umtsLockedBandsMask;
                        if (and > 0)
                        {
                            item.IsLocked = true;
                        }
                        else
                        {
                            item.IsLocked = false;
                        }
                    }

                    foreach (BandViewItem item in AllBands)
                    {
                        if (!item.IsLteBand)
                        {
                            ulong and = ((ulong)1 << (item.Id - 1)) & umtsLockedBandsMask;
                            if (and > 0)
                            {
                                item.IsLocked = true;
                            }
                            else
                            {
                                item.IsLocked = false;
                            }
                        }
                    }

                    // Runs after the mask has been applied, so it can unlock items the mask just
                    // locked. LTE items in AllBands carry FTD_NETWORK_MODE_4G_ONLY, so cases that
                    // pass 4G_ONLY clear them too. Any other mode matches no case and changes
                    // nothing further.
                    switch (modemNetworkMode)
                    {
                        case FtdNetworkMode.FTD_NETWORK_MODE_2G_ONLY:
                            unlockItemsFromBandSelectionList(FtdNetworkMode.FTD_NETWORK_MODE_3G_ONLY);
                            unlockItemsFromBandSelectionList(FtdNetworkMode.FTD_NETWORK_MODE_4G_ONLY);
                            break;
                        case FtdNetworkMode.FTD_NETWORK_MODE_4G_2G_AUTOMATIC:
                            unlockItemsFromBandSelectionList(FtdNetworkMode.FTD_NETWORK_MODE_3G_ONLY);
                            break;
                        case FtdNetworkMode.FTD_NETWORK_MODE_3G_ONLY:
                            unlockItemsFromBandSelectionList(FtdNetworkMode.FTD_NETWORK_MODE_2G_ONLY);
                            unlockItemsFromBandSelectionList(FtdNetworkMode.FTD_NETWORK_MODE_4G_ONLY);
                            break;
                        case FtdNetworkMode.FTD_NETWORK_MODE_3G_4G_AUTOMATIC:
                            unlockItemsFromBandSelectionList(FtdNetworkMode.FTD_NETWORK_MODE_2G_ONLY);
                            break;
                        case FtdNetworkMode.FTD_NETWORK_MODE_4G_ONLY:
                            unlockItemsFromBandSelectionList(FtdNetworkMode.FTD_NETWORK_MODE_2G_ONLY);
                            unlockItemsFromBandSelectionList(FtdNetworkMode.FTD_NETWORK_MODE_3G_ONLY);
                            break;
                    }
                }
        }

        /// <summary>
        /// Touches only AllBands. LteBands and UmtsBands keep their flags. Items are matched by the
        /// network mode given at creation: 2G for bits up to 22, 3G above that, and 4G for LTE.
        /// </summary>
        private void unlockItemsFromBandSelectionList(FtdNetworkMode networkMode)
        {
            foreach (BandViewItem item in AllBands)
            {
                if (item.NetworkMode == networkMode)
                {
                    item.IsLocked = false;
                }
            }
        }

        public int LTEBand
        {
            get { return lteBand; }
            set
            {
                if (value != lteBand)
                {
                    lteBand = value;
                    if (!SuppressEvents)
                    {
                        try
                        {
                            // The int is cast straight to FtdLTEBand. The notification below is
                            // raised whether or not this call succeeds.
                            FtdCellularBridge.GetInstance().SetLTEBand((FtdLTEBand)value);
                        }
                        catch (Exception e)
                        {
                            Debug.WriteLine("Failed to set lte band: " + e);
                        }
                    }
                    NotifyPropertyChanged("LTEBand");
                }
            }
        }

        public int UMTSBand
        {
            get { return umtsBand; }
            set
            {
                if (value != umtsBand)
                {
                    umtsBand = value;
                    if (!SuppressEvents)
                    {
                        try
                        {
                            // The int is cast straight to FtdUMTSBand. As with LTEBand, a bridge
                            // failure is only logged.
                            FtdCellularBridge.GetInstance().SetUMTSBand((FtdUMTSBand)value);
                        }
                        catch (Exception e)
                        {
                            Debug.WriteLine("Failed to set umts band: " + e);
                        }
                    }
                    NotifyPropertyChanged("UMTSBand");
                }
            }

        }


        public ulong UMTSLockedBandsMask
        {
            get { return umtsLockedBandsMask; }
            set
            {
                // There is no equality check, so every set rebuilds flags and notifies. That is
                // what lets NetworkMode reapply the default mask even when it is unchanged.
                umtsLockedBandsMask = value;

                SetUmtsBandItems(value);

                // The bridge gets the mask only while manual band selection is enabled. Otherwise
                // only the local item flags change.
                if (IsManualBandSelectionEnabled && !SuppressEvents)
                {
                    try
                    {
                        FtdCellularBridge.GetInstance().SetUMTSBands(value);
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine("Failed to set umts band: " + e);
                    }
                }
                NotifyPropertyChanged("UMTSLockedBandsMask");
            }
        }

        public bool IsEnsEnabled
        {
            get
            {
                return isEnsEnabled;
            }
            set
            {
                if (value != isEnsEnabled)
                {
                    isEnsEnabled = value;
                    if (!SuppressEvents)
                    {
                        try
                        {
                            // The field is updated before the bridge call and is not rolled back
                            // if the call fails.
                            FtdCellularBridge.GetInstance().SetENSMode(value);
                        }
                        catch (Exception e)
                        {
                            Debug.WriteLine("Failed to set ENS mode: " + e);
                        }
                    }
                    NotifyPropertyChanged("IsEnsEnabled");
                }
            }
        }

        public bool IsCMASRMTEnabled
        {
            get
            {
                return isCMASRMTEnabled;
            }
            set
            {
                if (value != isCMASRMTEnabled)
                {
                    isCMASRMTEnabled = value;
                    if (!SuppressEvents)
                    {
                        try
                        {
                            // Same pattern as IsEnsEnabled: the local state changes first, and a
                            // failure is only logged.
                            FtdCellularBridge.GetInstance().SetCMASRMTStatus(value);
                        }
                        catch (Exception e)
                        {
                            Debug.WriteLine("Failed to set cmas rmt message status : " + e);
                        }
                    }
                    NotifyPropertyChanged("IsCMASRMTEnabled");
                }
            }
        }

        public NetworkMode NetworkMode
        {
            get { return networkMode; }
            set
            {
                // Null is ignored. A manual selection skips this block and is handled by the block
                // after it. A non-manual value equal to the current one does nothing.
                if (networkMode != value && value != null && value.Name != MANUAL_BAND_SELECTION_MODE_NAME)
                {
                    // The default masks are reapplied before IsManualBandSelectionEnabled is
                    // cleared. The UMTS setter therefore still sees the previous manual flag when
                    // it decides whether to call the bridge.
                    if (value.Name == AUTOMATIC_BAND_SELECTION_MODE_NAME && SettingsModel.GetInstance().wmrilFtdCaps != 0)
                    {
                        // Update frequency band display when expressly switched to automatic mode for WMRIL supported models.
                        UMTSLockedBandsMask = UMTSDefaultBandMask;
                        LTELockedBandsMask = LTEDefaultBandMask;
                    }
                    // Any non-manual selection turns manual band selection off and persists that
                    // through isolated storage.
                    SettingsModel.GetInstance().IsManualBandSelectionEnabled = false;
                    networkMode = value;
                    if (!SuppressEvents)
                    {
                        try
                        {
                            // Sends the entry's Mode to the bridge. The automatic entry carries
                            // FTD_NETWORK_MODE_AUTOMATIC.
                            FtdCellularBridge.GetInstance().SetNetworkMode(networkMode.Mode);
                        }
                        catch (Exception e)
                        {
                            Debug.WriteLine("Failed to set network mode: " + e);
                        }
                    }
                    NotifyPropertyChanged("NetworkMode");
                }
                // Manual selection only stores the flag and the entry. It never calls the bridge,
                // and because there is no equality check, choosing manual again raises the
                // notification again.
                if (value != null && value.Name == MANUAL_BAND_SELECTION_MODE_NAME)
                {
                    SettingsModel.GetInstance().IsManualBandSelectionEnabled = true;
                    networkMode = value;
                    NotifyPropertyChanged("NetworkMode");
                }
            }
        }

        /// <summary>
        /// Maps NetworkModeMask to an FtdNetworkMode by exact value, so 6 gives
        /// FTD_NETWORK_MODE_2G_3G_AUTOMATIC. A value that matches no NETWORKMODE member, such as
        /// 14, gives FTD_NETWORK_MODE_AUTOMATIC.
        /// </summary>
        private FtdNetworkMode GetNetworkModes(ulong networkModeMask)
        {
            FtdNetworkMode networkMode = FtdNetworkMode.FTD_NETWORK_MODE_AUTOMATIC;

            if ((networkModeMask == (uint)NETWORKMODE.GSM_ONLY))
            {
                networkMode = FtdNetworkMode.FTD_NETWORK_MODE_2G_ONLY;
            }

            if ((networkModeMask == (uint)NETWORKMODE.WCDMA_ONLY))
            {
                networkMode = FtdNetworkMode.FTD_NETWORK_MODE_3G_ONLY;
            }

            if ((networkModeMask == (uint)NETWORKMODE.GSM_WCDMA_ONLY))
            {
                networkMode = FtdNetworkMode.FTD_NETWORK_MODE_2G_3G_AUTOMATIC;
            }

            if ((networkModeMask == (uint)NETWORKMODE.LTE_ONLY))
            {
                networkMode = FtdNetworkMode.FTD_NETWORK_MODE_4G_ONLY;
            }

            if ((networkModeMask == (uint)NETWORKMODE.GSM_LTE_ONLY))
            {
                networkMode = FtdNetworkMode.FTD_NETWORK_MODE_4G_2G_AUTOMATIC;
            }

            if ((networkModeMask == (uint)NETWORKMODE.WCDMA_LTE_ONLY))
            {
                networkMode = FtdNetworkMode.FTD_NETWORK_MODE_3G_4G_AUTOMATIC;
            }
            return networkMode;

        }


    }

    /// <summary>
    /// Wrapper class for frequency band related traits encapsulation.
    /// </summary>
    public class BandViewItem : ModelBase
    {
        // Band Name
        private string name = null;
        // Band Id
        private int id = 0;
        // isLocked
        private bool isLocked = false;
        // isLteBand
        private bool isLteBand;
        // Associated Network mode
        private FtdNetworkMode networkMode;


        /// <summary>
        /// Constructor of BandViewItem
        /// </summary>
        public BandViewItem(String name, int id, bool isLocked, bool isLteBand, FtdNetworkMode networkMode)
        {
            // Items are built with isLocked false by both create methods. Only the Set*BandItems
            // methods and unlockItemsFromBandSelectionList change it afterwards.
            this.name = name;
            this.id = id;
            this.isLocked = isLocked;
            this.isLteBand = isLteBand;
            this.networkMode = networkMode;
        }

        public string Name { get { return name; } }

        /// <summary>
        /// The 1-based bit position in the available mask the item came from. The lock tests shift
        /// by Id - 1.
        /// </summary>
        public int Id { get { return id; } }

        /// <summary>
        /// The setter stores the value without NotifyPropertyChanged, so changing IsLocked raises
        /// no change notification from this item.
        /// </summary>
        public bool IsLocked { get { return isLocked; } set { isLocked = value; } }

        /// <summary>
        /// Used by the rebuild and lock methods to tell LTE entries from UMTS/GSM entries inside
        /// AllBands.
        /// </summary>
        public bool IsLteBand { get { return isLteBand; } set { isLteBand = value; } }

        /// <summary>
        /// The mode unlockItemsFromBandSelectionList matches on: 2G or 3G for UMTS/GSM items, 4G
        /// for LTE items.
        /// </summary>
        public FtdNetworkMode NetworkMode { get { return networkMode; } set { networkMode = value; } }

    }


}
