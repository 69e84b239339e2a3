/*
 * Reads cellular network preferences from the FtdCellularBridge singleton into the shared
 * SettingsModel singleton, and turns the user's band choices back into 64-bit masks. The
 * constructor binds the page to the model and starts InitSettings, which awaits the modem values
 * and seeds the model and the multi-select pickers. It also hooks model NetworkMode changes to
 * UpdateBandPicker, which shows or hides the pickers and, outside manual selection, resets each
 * band's IsLocked from a mask. SummarizeItems and SummarizeAllBandItems are set as the pickers'
 * summary delegates; besides building text, they write locked-band masks to the model and, in
 * manual selection, send a network mode to the bridge. Band Id n maps to bit n-1 in every mask
 * built here.
 */
using Microsoft.Phone.Controls;
using Nokia.FTD.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Nokia.FTD.Views
{
    public partial class SettingsPage : PhoneApplicationPage
    {
        /// <summary>
        /// A structure that bunkers some calculated masks
        /// </summary>
        public struct LockedBandMasks
        {
            /// <summary>
            /// Filled by GetBandsMask: the UMTS and LTE fields hold the selected bands' bits plus
            /// any extra available bits the combined mode adds, and networkModeMask is the OR of
            /// the selected bands' NetworkMode values.
            /// </summary>
            public UInt64 umtsLockedBandMask;
            public UInt64 lteLockedBandMask;
            public UInt64 networkModeMask;

            public LockedBandMasks(UInt64 umtsLockedBandMask, UInt64 lteLockedBandMask, UInt64 networkModeMask)
            {
                this.umtsLockedBandMask = umtsLockedBandMask;
                this.lteLockedBandMask = lteLockedBandMask;
                this.networkModeMask = networkModeMask;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SettingsPage()
        {
            InitializeComponent();
            // DataContext is set before InitSettings runs, so the bindings read the same singleton
            // that InitSettings later writes to.
            DataContext = SettingsModel.GetInstance();
            // InitSettings is async void: it returns here at its first await, so the lines below
            // run before the modem values reach the model, and exceptions inside it never reach
            // this constructor.
            InitSettings();

            // The handler sits on the singleton model, so any NetworkMode change, whether made by
            // this page or by other code, re-runs UpdateBandPicker.
            SettingsModel.GetInstance().PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "NetworkMode")
                {
                    UpdateBandPicker();
                }
            };
            // This first pass uses whatever the model holds now; the handler above repeats it once
            // NetworkMode changes.
            UpdateBandPicker();
        }

        /// <summary>
        /// Initialize the settings pages starting values
        /// </summary>
        private async void InitSettings()
        {
            try
            {
                UInt64 umtsLockedBandsMask;
                UInt64 lteLockedBandsMask;

                // The bridge reads are awaited one after another; a throw from any of them skips
                // every model write below and ends in the catch.
                var bridge = FtdCellularBridge.GetInstance();

                var networkMode = await bridge.GetNetworkModeAsync();
                var lteBand = await bridge.GetLTEBandAsync();
                lteLockedBandsMask = await bridge.GetLteBandsLockedAsync();
                var umtsBand = await bridge.GetUMTSBandAsync();

                // With wmrilFtdCaps at zero, the UMTS locked-bands query is not made and the mask
                // stays 0.
                if (SettingsModel.GetInstance().wmrilFtdCaps != 0)
                {
                    umtsLockedBandsMask = await bridge.GetUMTSBandsLockedAsync();
                }
                else
                {
                    // for not breaking compatibility with FTD.
                    umtsLockedBandsMask = 0;
                }

                var ensMode = await bridge.GetENSModeAsync();

                var cmasRMTState = await bridge.GetCMASRMTStatusAsync();

                // The current SuppressEvents value is saved so it can be put back after the model
                // writes below.
                bool temporarySuppressEvents = SettingsModel.GetInstance().SuppressEvents;
                SettingsModel.GetInstance().SuppressEvents = true;
                if (SettingsModel.GetInstance().IsManualBandSelectionEnabled)
                {
                    // The first entry of NetworkModes whose Mode equals the reported mode is
                    // chosen; if none matches, NetworkMode keeps its earlier value.
                    foreach (NetworkMode mode in SettingsModel.GetInstance().NetworkModes)
                    {
                        if (mode.Mode == networkMode)
                        {
                            SettingsModel.GetInstance().NetworkMode = mode;
                            break;
                        }
                    }
                }
                else
                {
                    // With manual selection off, the second entry of NetworkModes (manual) is
                    // forced when wmril is supported, else the first (automatic), whatever mode
                    // the modem reports.
                    SettingsModel.GetInstance().NetworkMode = SettingsModel.GetInstance().NetworkModes[SettingsModel.GetInstance().wmrilFtdCaps != 0 ? 1 : 0];
                }
                SettingsModel.GetInstance().LTEBand = (int)lteBand;
                SettingsModel.GetInstance().LTELockedBandsMask = lteLockedBandsMask;
                SettingsModel.GetInstance().UMTSLockedBandsMask = umtsLockedBandsMask;
                SettingsModel.GetInstance().UMTSBand = (int)umtsBand;
                SettingsModel.GetInstance().IsEnsEnabled = ensMode;
                SettingsModel.GetInstance().IsCMASRMTEnabled = cmasRMTState;
                // ItemsSource has to be set before SelectedItems, because the selection is built
                // from the picker's Items; the summary delegates also write masks back into the
                // model.
                lteBandsPicker.ItemsSource = SettingsModel.GetInstance().LteBands;
                lteBandsPicker.SummaryForSelectedItemsDelegate = SummarizeItems;
                // The initial selection is every item whose IsLocked is already true.
                lteBandsPicker.SelectedItems = lteBandsPicker.Items.OfType<BandViewItem>().Where(b => b.IsLocked).ToList();
                bandsPicker.ItemsSource = SettingsModel.GetInstance().AllBands;
                bandsPicker.SummaryForSelectedItemsDelegate = SummarizeAllBandItems;
                bandsPicker.SelectedItems = bandsPicker.Items.OfType<BandViewItem>().Where(b => b.IsLocked).ToList();

                // We need to remember that the NVI DEFAULTS were set already (equal or not equal to zero) for not altering them when the software
                // gets updated, and NVRAM is initialized to zero. Otherwise, we would lose the original network settings from the factory.
                if (SettingsModel.GetInstance().wmrilFtdCaps != 0 &&
                    ((SettingsModel.GetInstance().UMTSDefaultBandMask == 0 && SettingsModel.GetInstance().LTEDefaultBandMask == 0)
                        || (SettingsModel.GetInstance().NVIStoredVersionInfo != SettingsModel.GetInstance().nviCurrentDeviceVersion)))
                {
                    // First time run after software update. NVRAM Defaults are not written.
                    // NVI stored version information is updated
                    SettingsModel.GetInstance().UMTSDefaultBandMask = SettingsModel.GetInstance().UMTSLockedBandsMask;
                    SettingsModel.GetInstance().LTEDefaultBandMask = SettingsModel.GetInstance().LTELockedBandsMask;
                    SettingsModel.GetInstance().NVIStoredVersionInfo = SettingsModel.GetInstance().nviCurrentDeviceVersion;
                }
                // Puts back the SuppressEvents value saved before the writes.
                SettingsModel.GetInstance().SuppressEvents = temporarySuppressEvents;
            }
            catch (Exception e)
            {
                // Errors are only logged, and the model keeps whatever values were written before
                // the throw.
                Debug.WriteLine("Failed to get network preferences: " + e);
            }
        }

        /// <summary>
        /// Updates the LTE/UMTS band pickers to show/hide the proper one (we use here the Enabled property)
        /// </summary>
        private void UpdateBandPicker()
        {
            SettingsModel settingsModel = SettingsModel.GetInstance();
            UInt64 umtsLockedBandsMask = 0;
            UInt64 lteLockedBandsMask = 0;

            // The LTE pickers are enabled only in LTE mode; the single picker shows when
            // LTEAvailableBandsMask is 0 and the multi-select picker when it is nonzero, so at
            // most one of them is visible.
            lteBandPicker.IsEnabled = SettingsModel.GetInstance().NetworkMode.Mode == FtdNetworkMode.FtdNetworkModeLTE;
            lteBandPicker.Visibility = (lteBandPicker.IsEnabled && SettingsModel.GetInstance().LTEAvailableBandsMask == 0) ? Visibility.Visible : Visibility.Collapsed;
            lteBandsPicker.IsEnabled = lteBandPicker.IsEnabled;
            lteBandsPicker.Visibility = (lteBandsPicker.IsEnabled && SettingsModel.GetInstance().LTEAvailableBandsMask != 0) ? Visibility.Visible : Visibility.Collapsed;

            // The UMTS single picker needs both the WCDMA 3G type and the WCDMA network mode.
            umtsBandPicker.IsEnabled = SettingsModel.GetInstance().Current3GType == Ftd3GType.Ftd3GTypeWCDMA && SettingsModel.GetInstance().NetworkMode.Mode == FtdNetworkMode.FtdNetworkModeWCDMA;

            umtsBandPicker.Visibility = umtsBandPicker.IsEnabled ? Visibility.Visible : Visibility.Collapsed;

            // In manual selection the full-band pickers are chosen by UMTSAvailableBandsMask in
            // the same zero/nonzero way, and the method returns without touching any band's
            // IsLocked, so the user's choice stands.
            if (SettingsModel.GetInstance().IsManualBandSelectionEnabled)
            {
                bandPicker.IsEnabled = true;
                bandPicker.Visibility = (bandPicker.IsEnabled && SettingsModel.GetInstance().UMTSAvailableBandsMask == 0) ? Visibility.Visible : Visibility.Collapsed;

                bandsPicker.IsEnabled = bandPicker.IsEnabled;
                bandsPicker.Visibility = (bandsPicker.IsEnabled && SettingsModel.GetInstance().UMTSAvailableBandsMask != 0) ? Visibility.Visible : Visibility.Collapsed;
                return;
            }

            SettingsModel.GetInstance().IsManualBandSelectionEnabled = false;
            bandPicker.IsEnabled = false;
            bandPicker.Visibility = Visibility.Collapsed;
            bandsPicker.IsEnabled = false;
            bandsPicker.Visibility = Visibility.Collapsed;
            // The stored defaults are used only when both default masks are nonzero; if either is
            // 0, the current locked masks are used instead.
            if (settingsModel.UMTSDefaultBandMask != 0 && settingsModel.LTEDefaultBandMask != 0)
            {
                // We don't want to change the default bands if "automatic" mode is applied. Auto mode uses default bands.
                umtsLockedBandsMask = settingsModel.UMTSDefaultBandMask;
                lteLockedBandsMask = settingsModel.LTEDefaultBandMask;
            }
            else
            {
                umtsLockedBandsMask = settingsModel.UMTSLockedBandsMask;
                lteLockedBandsMask = settingsModel.LTELockedBandsMask;
            }

            // IsLocked is rebuilt from the masks: band Id n is tested against bit n-1 of the mask
            // for its kind. For example, a non-LTE band with Id 3 and a UMTS mask of 0x4 gives
            // (1<<2)&0x4 = 4 > 0, so it is locked, while Id 2 gives 0 and is unlocked.
            foreach (BandViewItem band in settingsModel.AllBands)
            {
                if (!band.IsLteBand)
                {
                    UInt64 test = ((UInt64)1 << (band.Id - 1)) & umtsLockedBandsMask;
                    if (test > 0)
                    {
                        band.IsLocked = true;
                    }
                    else
                    {
                        band.IsLocked = false; // To uncheck UMTS bands when swithching between LTE only, UMTS only mode, AND from down to up.
                    }
                }
                if (band.IsLteBand)
                {
                    UInt64 test = ((UInt64)1 << (band.Id - 1)) & lteLockedBandsMask;
                    if (test > 0)
                    {
                        band.IsLocked = true;
                    }
                    else
                    {
                        band.IsLocked = false; // To uncheck LTE bands when swithching between LTE only, UMTS only mode, AND from up to down.
                    }
                }
            }
            // LTE or UMTS bands are updated after changing network mode
            bandsPicker.SelectedItems = settingsModel.AllBands.OfType<BandViewItem>().Where(b => b.IsLocked).ToList();
            return;
        }

        /// <summary>
        /// Builds the LTE picker summary; a null or empty list returns an empty string.
        /// </summary>
        private string GetSumarizedString(List<BandViewItem> items)
        {
            string info = string.Empty;

            if (items != null && items.Count > 0)
            {
                // Only the counts are compared, so a selection as large as LteBands reads
                // "automatic".
                if (items.Count == SettingsModel.GetInstance().LteBands.Count())
                {
                    return "automatic"; // Expected from design
                }
                // Sorting by Id keeps the text stable: Ids 7 and 3 give "Bands 3, 7", and a single
                // Id 3 gives "Band 3".
                items = items.OrderBy(b => b.Id).ToList();
                info = items.Count == 1 ? "Band " : "Bands ";
                for (int i = 0; i < items.Count; i++)
                {
                    info += items[i].Id.ToString();
                    if (i != items.Count - 1)
                    {
                        info += ", ";
                    }
                }
            }

            return info;
        }

        // Only for Lte
        private ulong GetLteBandsMask(List<BandViewItem> items)
        {
            // Sets one bit per band, with no IsLteBand check: Ids 1 and 3 give 0x1 | 0x4 = 0x5,
            // and an empty list gives 0.
            ulong mask = 0;
            foreach (BandViewItem band in items)
            {
                mask |= (ulong)1 << (band.Id - 1);
            }
            return mask;
        }

        /// <summary>
        /// The LTE picker's summary delegate, which also stores the selection as
        /// LTELockedBandsMask.
        /// </summary>
        private string SummarizeItems(IList items)
        {
            string info = string.Empty;
            SettingsModel settingsModel = SettingsModel.GetInstance();

            // An empty selection becomes "every LTE band locked and selected"; this branch leaves
            // LTELockedBandsMask as it was.
            if (items == null || items.Count == 0)
            {
                foreach (BandViewItem band in settingsModel.LteBands)
                {
                    band.IsLocked = true;
                }
                lteBandsPicker.SelectedItems = settingsModel.LteBands;
                return "automatic";
            }

            settingsModel.LTELockedBandsMask = GetLteBandsMask(items.OfType<BandViewItem>().ToList());
            info = GetSumarizedString(items.OfType<BandViewItem>().ToList());

            return info;
        }

        /// <summary>
        /// Builds the full-picker summary: 3 of 10 bands gives "3/10 bands active", 1 gives "1/10
        /// band active", every band gives "all bands active", and null or empty gives an empty
        /// string.
        /// </summary>
        private string GetAllBandsSumarizedString(List<BandViewItem> items)
        {
            string info = string.Empty;
            if (items != null && items.Count > 0)
            {
                if (items.Count == SettingsModel.GetInstance().AllBands.Count())
                {
                    return "all bands active";
                }
                items = items.OrderBy(b => b.Id).ToList();
                info = items.Count.ToString() + "/" + SettingsModel.GetInstance().AllBands.Count().ToString();
                info += items.Count == 1 ? " band active" : " bands active";
            }
            return info;
        }

        /// <summary>
        /// Makes two passes over the selection: the first ORs the bands' NetworkMode values into a
        /// combined mode, and the second ORs each band's bit into the UMTS or LTE mask.
        /// </summary>
        private LockedBandMasks GetBandsMask(List<BandViewItem> items)
        {
            LockedBandMasks lockedBandMasks;
            UInt64 networkModeMask = 0;
            UInt64 umtsLockedBandMask = 0;
            UInt64 lteLockedBandMask = 0;

            foreach (BandViewItem band in items)
            {
                networkModeMask |= (UInt64)band.NetworkMode;
            }

            // The combined mode decides which extra available bits are ORed in before the selected
            // bands. For example, the GSM case adds the UMTS available bits above position 22 and
            // every LTE available bit. A combination that matches no case adds nothing.
            switch (networkModeMask)
            {
                case (uint)FtdNetworkMode.FtdNetworkModeGSM:
                    umtsLockedBandMask |= getUmtsBandMask3gDisabled();
                    lteLockedBandMask |= getLteBandMask4gDisabled();
                    break;

                case (uint)FtdNetworkMode.FtdNetworkModeWCDMA:
                    umtsLockedBandMask |= getUmtsBandMask2gDisabled();
                    lteLockedBandMask |= getLteBandMask4gDisabled();
                    break;

                case (uint)FtdNetworkMode.FtdNetworkModeGSMWCDMA:
                    lteLockedBandMask |= getLteBandMask4gDisabled();
                    break;

                case (uint)FtdNetworkMode.FtdNetworkModeLTE:
                    umtsLockedBandMask |= getUmtsBandMask2g3gDisabled();
                    break;

                case (uint)FtdNetworkMode.FtdNetworkModeLTEGSM:
                    umtsLockedBandMask |= getUmtsBandMask3gDisabled();
                    break;

                case (uint)FtdNetworkMode.FtdNetworkModeLTEWCDMA:
                    umtsLockedBandMask |= getUmtsBandMask2gDisabled();
                    break;

                default:
                    break;
            }

            // Second pass: each band sets bit Id-1 in the mask for its kind, so an LTE band with
            // Id 20 sets bit 19, which is 0x80000.
            foreach (BandViewItem band in items)
            {
                if (!band.IsLteBand)
                {
                    umtsLockedBandMask |= ((UInt64)1 << (band.Id - 1));
                }
                if (band.IsLteBand)
                {
                    lteLockedBandMask |= ((UInt64)1 << (band.Id - 1));
                }
            }

            // The struct local was not created with new, so all three fields must be assigned
            // before it can be returned.
            lockedBandMasks.umtsLockedBandMask = umtsLockedBandMask;
            lockedBandMasks.lteLockedBandMask = lteLockedBandMask;
            lockedBandMasks.networkModeMask = networkModeMask;

            return lockedBandMasks;
        }

        /// <summary>
        /// Masks 3G bands only
        /// </summary>
        private UInt64 getUmtsBandMask3gDisabled()
        {
            UInt64 umtsLockedBandMask = 0;
            UInt64 test = 0;
            int bitNumCounter = 0;

            // Walks UMTSAvailableBandsMask one bit at a time, counting 1-based positions, and
            // keeps the set bits whose position is above 22. For example, 0x400001 (positions 1
            // and 23) returns 0x400000, and 0 returns 0.
            for (UInt64 mask = SettingsModel.GetInstance().UMTSAvailableBandsMask; mask > 0; mask >>= 1)
            {
                test = (UInt64)1 & mask;
                bitNumCounter++;
                if (test == (UInt64)1 && (bitNumCounter > 22))
                {
                    umtsLockedBandMask |= ((UInt64)1 << (bitNumCounter - 1));
                }
            }
            return umtsLockedBandMask;
        }

        /// <summary>
        /// Masks 2G bands only
        /// </summary>
        private UInt64 getUmtsBandMask2gDisabled()
        {
            UInt64 umtsLockedBandMask = 0;
            UInt64 test = 0;
            int bitNumCounter = 0;

            // The counterpart of the method above: it keeps set bits at positions 1 through 22, so
            // 0x400001 returns 0x1.
            for (UInt64 mask = SettingsModel.GetInstance().UMTSAvailableBandsMask; mask > 0; mask >>= 1)
            {
                test = (UInt64)1 & mask;
                bitNumCounter++;
                if (test == (UInt64)1 && (bitNumCounter <= 22))
                {
                    umtsLockedBandMask |= ((UInt64)1 << (bitNumCounter - 1));
                }
            }
            return umtsLockedBandMask;
        }

        /// <summary>
        /// Masks 4G bands only
        /// </summary>
        private UInt64 getLteBandMask4gDisabled()
        {
            UInt64 lteLockedBandMask = 0;
            UInt64 test = 0;
            int bitNumCounter = 0;

            // Every set bit is kept, so the result equals LTEAvailableBandsMask.
            for (UInt64 mask = SettingsModel.GetInstance().LTEAvailableBandsMask; mask > 0; mask >>= 1)
            {
                test = (UInt64)1 & mask;
                bitNumCounter++;
                if (test == (UInt64)1)
                {
                    lteLockedBandMask |= ((UInt64)1 << (bitNumCounter - 1));
                }
            }
            return lteLockedBandMask;
        }

        /// <summary>
        /// Masks 2G and 3G bands only
        /// </summary>
        private UInt64 getUmtsBandMask2g3gDisabled()
        {
            UInt64 umtsLockedBandMask = 0;
            UInt64 test = 0;
            int bitNumCounter = 0;

            // Every set bit is kept with no position cut-off, so the result equals
            // UMTSAvailableBandsMask.
            for (UInt64 mask = SettingsModel.GetInstance().UMTSAvailableBandsMask; mask > 0; mask >>= 1)
            {
                test = (UInt64)1 & mask;
                bitNumCounter++;
                if (test == (UInt64)1)
                {
                    umtsLockedBandMask |= ((UInt64)1 << (bitNumCounter - 1));
                }
            }
            return umtsLockedBandMask;
        }

        /// <summary>
        /// Networkmodes and bands usage in full mode.
        /// </summary>
        private string SummarizeAllBandItems(IList items)
        {
            // The full picker's summary delegate: it marks the selected bands locked, stores the
            // derived masks and mode mask in the model, and sends the mode to the bridge when
            // manual selection is on.
            string info = string.Empty;
            SettingsModel settingsModel = SettingsModel.GetInstance();

            // An empty selection becomes "all bands locked and selected", and no masks or mode are
            // written.
            if (items == null || items.Count == 0)
            {
                foreach (BandViewItem band in settingsModel.AllBands)
                {
                    band.IsLocked = true;
                }
                bandsPicker.SelectedItems = settingsModel.AllBands;
                return "all bands active";
            }

            // All bands are cleared first so that bands dropped from the selection end unlocked.
            // Each band whose Name equals a selected item's Name is then locked, so the match is
            // by Name rather than by reference.
            foreach (BandViewItem band in settingsModel.AllBands)
            {
                band.IsLocked = false;
            }

            for (int i = 0; i < items.Count; i++)
            {
                foreach (BandViewItem band in settingsModel.AllBands)
                {
                    if (items.OfType<BandViewItem>().ElementAt(i).Name == band.Name)
                    {
                        band.IsLocked = true;
                    }
                }
            }

            LockedBandMasks masks = GetBandsMask(items.OfType<BandViewItem>().ToList());

            UInt64 networkModeMask = masks.networkModeMask;

            SettingsModel.GetInstance().NetworkModeMask = networkModeMask;

            // A combined mask that matches no known combination yields the FtdNetworkModeNone
            // "manual" entry.
            NetworkMode networkMode = GetNetworkModes(networkModeMask);

            settingsModel.UMTSLockedBandsMask = masks.umtsLockedBandMask;
            settingsModel.LTELockedBandsMask = masks.lteLockedBandMask;
            // The bridge is called only in manual selection; the masks above are stored either
            // way.
            if (SettingsModel.GetInstance().IsManualBandSelectionEnabled)
            {
                FtdCellularBridge.GetInstance().SetNetworkMode(networkMode.Mode);
            }
            info = GetAllBandsSumarizedString(items.OfType<BandViewItem>().ToList());
            return info;
        }

        /// <summary>
        /// Used for full mode selection: item in networkModePicker
        /// </summary>
        private NetworkMode GetNetworkModes(UInt64 networkModeMask)
        {
            // Each check compares the whole mask for equality with one NetworkModeMask value, so a
            // mask equal to none of them returns this "manual" entry; every call builds a fresh
            // NetworkMode.
            NetworkMode networkMode = new NetworkMode(FtdNetworkMode.FtdNetworkModeNone, "manual");
            if (networkModeMask == (uint)NetworkMode.NetworkModeMask.MaskModeGsm)
            {
                networkMode = new NetworkMode(FtdNetworkMode.FtdNetworkModeGSM, "2G only");
            }
            if (networkModeMask == (uint)NetworkMode.NetworkModeMask.MaskModeWcdma)
            {
                networkMode = new NetworkMode(FtdNetworkMode.FtdNetworkModeWCDMA, "3G only");
            }
            if (networkModeMask == (uint)NetworkMode.NetworkModeMask.MaskModeGsmWcdma)
            {
                networkMode = new NetworkMode(FtdNetworkMode.FtdNetworkModeGSMWCDMA, "2G and 3G");
            }
            if (networkModeMask == (uint)NetworkMode.NetworkModeMask.MaskModeLte)
            {
                networkMode = new NetworkMode(FtdNetworkMode.FtdNetworkModeLTE, "4G only");
            }
            if (networkModeMask == (uint)NetworkMode.NetworkModeMask.MaskModeGsmLte)
            {
                networkMode = new NetworkMode(FtdNetworkMode.FtdNetworkModeLTEGSM, "2G and 4G");
            }
            if (networkModeMask == (uint)NetworkMode.NetworkModeMask.MaskModeWcdmaLte)
            {
                networkMode = new NetworkMode(FtdNetworkMode.FtdNetworkModeLTEWCDMA, "3G and 4G");
            }
            return networkMode;
        }
    }
}
