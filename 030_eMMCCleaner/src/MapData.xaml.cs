/*
 * Code-behind for a page that shows how much space map data uses on the phone and on the SD card,
 * the free space on each, and which of the two new map downloads go to. On each navigation the
 * page disables the download button and starts a BackgroundWorker that either triggers a maps
 * refresh through MemorySummary or waits for another caller to load MemorySummary.Summary; the
 * worker's completion fills in the size fields and enables the button again. The storage choice is
 * kept in the registry value UseExternalStorage, where 0 means phone and 1 means SD card, matching
 * the picker's item indexes. Pressing the button records which size will need refreshing and opens
 * the map downloader task; the next OnNavigatedTo uses those flags to refresh only that figure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Threading;

using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

using eMMCCleaner.L10n.Resx;
using RegistryRT;

namespace eMMCCleaner
{
    public partial class MapData : PhoneApplicationPage
    {
        /// <summary>
        /// Registry key and value holding the SD-card scan setting; the selection handler sets this
        /// value to 1 when maps are moved to the SD card and the service is version 2.
        /// </summary>
        private const string SCAN_SD_CARD_REG_KEY = @"Software\OEM\Nokia\eMMCCleaner\2.0";
        private const string SCAN_SD_CARD_REG_VALUE = "uSD";

        /// <summary>
        /// Last orientation seen, used to pick the direction of the next rotate animation.
        /// </summary>
        private PageOrientation _lastOrientation;
        /// <summary>
        /// Gates the rotate animation in MapDataPage_OrientationChanged; it is set by
        /// MapData_Loaded and reset on each navigation in OnNavigatedTo.
        /// </summary>
        private bool _loadedFired;
        /// <summary>
        /// Set by MapDownloaderButton_Click just before the downloader task opens, and read and
        /// cleared by the next OnNavigatedTo.
        /// </summary>
        private bool _mapDownloaderTaskAccessed;
        /// <summary>
        /// Set when the downloader task was opened with phone storage selected, so the phone maps
        /// size is reloaded on return.
        /// </summary>
        private bool _mapsPhoneRefereshNeeded;
        /// <summary>
        /// Set when the downloader task was opened with SD storage selected and only if the service
        /// is version 2, since otherwise the SD panel is hidden.
        /// </summary>
        private bool _mapsSDCardRefereshNeeded;

        public MapData()
        {
            InitializeComponent();

            // On high-resolution screens every label and value is shrunk to 80% of its size, for
            // example 30 becomes 24.
            if (Utils.IsHiRes)
            {
                MapsPhone.FontSize *= 0.8;
                MapsPhoneValue.FontSize *= 0.8;
                FreeSpace.FontSize *= 0.8;
                FreeSpaceValue.FontSize *= 0.8;
                MapsSDCard.FontSize *= 0.8;
                MapsSDCardValue.FontSize *= 0.8;
                FreeSpaceSDCard.FontSize *= 0.8;
                FreeSpaceSDCardValue.FontSize *= 0.8;
                StoringInfo.FontSize *= 0.8;
                DownloadMaps.FontSize *= 0.8;
                // The picker header is replaced by a TextBlock so its font can be scaled too,
                // using 80% of the page font.
                TargetStorageListPicker.Header = new TextBlock() { Text = AppResources.NLStorageCheckStoreMapsFieldLabelText, FontSize = this.FontSize * 0.8 };
            }

            // Item order matters: index 0 is the phone and index 1 is the SD card, the same
            // numbers written to UseExternalStorage.
            TargetStorageListPicker.ItemsSource = new List<string>() { AppResources.NLStorageCheckPhoneOptionText, AppResources.NLStorageCheckSDCardOptionText };

            this.Loaded += new RoutedEventHandler(MapData_Loaded);
            this.OrientationChanged += new EventHandler<OrientationChangedEventArgs>(MapDataPage_OrientationChanged);

            TiltEffect.TiltEffect.SetIsTiltEnabled(this, true);
        }

        #region Page lifecycle

        /// <summary>
        /// Runs on every navigation to the page, including the return from the map downloader task.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // On return from the downloader task the flag becomes true at once, so rotations
            // animate before Loaded; on any other navigation animation waits for MapData_Loaded.
            _loadedFired = _mapDownloaderTaskAccessed;

            _mapDownloaderTaskAccessed = false;

            // The button stays disabled until RefreshWorker_RunWorkerCompleted has filled in the
            // sizes.
            SetMapsButtonEnabledStatus(false);

            MapDownloaderButton.Width = GetButtonWidth();

            // If both flags are set, only the phone placeholder is shown and only its flag is
            // cleared on this visit.
            if (_mapsPhoneRefereshNeeded || _mapsSDCardRefereshNeeded)
            {
                if (_mapsPhoneRefereshNeeded)
                {
                    MapsPhoneValue.Text = "...";
                    _mapsPhoneRefereshNeeded = false;
                }
                else if (_mapsSDCardRefereshNeeded)
                {
                    MapsSDCardValue.Text = "...";
                    _mapsSDCardRefereshNeeded = false;
                }

                // The refresh runs on a worker because MemorySummary.SummaryRefresh blocks while
                // waiting for the daemon's summary file.
                BackgroundWorker refreshWorker = new BackgroundWorker();
                refreshWorker.DoWork += delegate(object s, DoWorkEventArgs args)
                {
                    //Refresh asynchronously
                    MemorySummary.SummaryRefresh(RefreshType.Maps);
                };
                // Both branches finish in RefreshWorker_RunWorkerCompleted, which BackgroundWorker
                // raises on the thread that started it, so the handler may update the page
                // controls.
                refreshWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RefreshWorker_RunWorkerCompleted);

                refreshWorker.RunWorkerAsync();
            }
            else
            {
                //Wait unti the initial Summary data is populated
                BackgroundWorker bg = new BackgroundWorker();
                // First visit: poll every 200 ms until another path has loaded Summary, or until a
                // refresh has ended without one.
                bg.DoWork += delegate(object s, DoWorkEventArgs args)
                {
                    while (MemorySummary.Summary == null && !MemorySummary.SummaryRefreshed)
                    {
                        System.Threading.Thread.Sleep(200);
                    }
                };
                bg.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RefreshWorker_RunWorkerCompleted);

                bg.RunWorkerAsync();
            }


            // Free space is read synchronously here, while the maps sizes arrive later from the
            // worker.
            FreeSpaceValue.Text = Utils.BytesToSuitableDataUnit(Utils.GetDiskFreeSpace());

            // With a card present the SD free space is shown only for service version 2; older
            // versions hide the whole SD panel, and with no card the label says so and the value
            // fields are hidden.
            if (Utils.IsSDCardAvailable)
            {
                if (Utils.ServiceVersion2)
                {
                    FreeSpaceSDCardValue.Text = Utils.BytesToSuitableDataUnit(Utils.GetSDCardFreeSpace());
                }
                else
                {
                    SDCardStoragePanel.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                MapsSDCard.Text = AppResources.NLStorageCheckNoSDCardFieldLabelText;
                MapsSDCardValue.Visibility = Visibility.Collapsed;
                FreeSpaceSDCard.Visibility = Visibility.Collapsed;
                FreeSpaceSDCardValue.Visibility = Visibility.Collapsed;
            }

            // The saved storage choice decides the picker selection; any value other than 1 is
            // treated as phone.
            uint value;
            NrsUtils.GetRegValue(@"\Registry\Machine\System\Maps\Storage", "UseExternalStorage", out value);

            // Disable the picker if SD card is not present
            if (!Utils.IsSDCardAvailable && value != 1)
            {
                // The picker is left enabled when the registry already says SD card, even with no
                // card present, so that choice can still be switched back to phone.
                TargetStorageListPicker.IsEnabled = false;
            }

            if (value == 1)
            {
                TargetStorageListPicker.SelectedIndex = 1;
                DownloadMaps.Text = AppResources.NLStorageCheckDownloadMapsSDCardFieldLabelText;

            }
            else
            {
                // On the first visit SelectionChanged is not yet attached, so this initial
                // selection writes nothing to the registry and logs nothing.
                TargetStorageListPicker.SelectedIndex = 0; 
                DownloadMaps.Text = AppResources.NLStorageCheckDownloadMapsPhoneFieldLabelText;
            }
        }
        #endregion
        #region User events
        /// <summary>
        /// Sets the screen name used by later analytics calls, and only then attaches the picker
        /// handler so it reacts to user changes and not to the selection made in OnNavigatedTo.
        /// </summary>
        private void MapData_Loaded(object sender, RoutedEventArgs e)
        {
            _loadedFired = true;
            _lastOrientation = Orientation;

            NACUtils.CurrentScreen = "MapData";
            NACUtils.LogPageAccessedEvent("Maps page accessed");

            TargetStorageListPicker.SelectionChanged += new SelectionChangedEventHandler(TargetStorageListPicker_SelectionChanged);
        }

        /// <summary>
        /// Picks a rotate animation from the previous and new orientation: for example
        /// LandscapeRight to PortraitUp turns 90 degrees clockwise, LandscapeLeft to PortraitUp
        /// turns 90 counterclockwise, and LandscapeLeft to LandscapeRight turns 180 clockwise.
        /// </summary>
        private void MapDataPage_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            PageOrientation currentOrientation = e.Orientation;
            RotateTransition transition = new RotateTransition();

            switch (currentOrientation)
            {
                //Portrait orientation
                case PageOrientation.Portrait:
                case PageOrientation.PortraitUp:
                    if (_lastOrientation == PageOrientation.LandscapeLeft)
                    {
                        transition.Mode = RotateTransitionMode.In90Counterclockwise;
                    }
                    else
                    {
                        transition.Mode = RotateTransitionMode.In90Clockwise;
                    }
                    break;

                //Landscape left orientation
                case PageOrientation.LandscapeLeft:
                    if (_lastOrientation == PageOrientation.LandscapeRight)
                    {
                        transition.Mode = RotateTransitionMode.In180Counterclockwise;
                    }
                    else
                    {
                        transition.Mode = RotateTransitionMode.In90Clockwise;
                    }
                    break;

                //Landscape right orientation
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeRight:
                    if (_lastOrientation == PageOrientation.PortraitUp || _lastOrientation == PageOrientation.None)
                    {
                        transition.Mode = RotateTransitionMode.In90Counterclockwise;
                    }
                    else
                    {
                        transition.Mode = RotateTransitionMode.In180Clockwise;
                    }
                    break;
            }
            // Before the page has loaded, no animation is played, but _lastOrientation is still
            // updated.
            if (_loadedFired)
            {
                // Execute the transition
                PhoneApplicationPage phoneApplicationPage =
                                        (PhoneApplicationPage)((PhoneApplicationFrame)Application.Current.RootVisual).Content;

                // The transition is applied to whatever page the root frame currently shows, and
                // is stopped as soon as it completes.
                ITransition iTransition = transition.GetTransition(phoneApplicationPage);
                iTransition.Completed += delegate
                {
                    iTransition.Stop();
                };
                iTransition.Begin();
            }
            _lastOrientation = currentOrientation;
        }

        /// <summary>
        /// Writes the new choice to UseExternalStorage at once, updates the download label and logs
        /// the change; selections other than 0 or 1 do nothing.
        /// </summary>
        private void TargetStorageListPicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (TargetStorageListPicker.SelectedIndex == 0)
            {
                NrsUtils.SetRegValue(@"\Registry\Machine\System\Maps\Storage", "UseExternalStorage", 0);
                DownloadMaps.Text = AppResources.NLStorageCheckDownloadMapsPhoneFieldLabelText;
                NACUtils.LogEvent("Maps storage location changed to Phone eMMC");
            }
            else if (TargetStorageListPicker.SelectedIndex == 1)
            {
                NrsUtils.SetRegValue(@"\Registry\Machine\System\Maps\Storage", "UseExternalStorage", 1);
                DownloadMaps.Text = AppResources.NLStorageCheckDownloadMapsSDCardFieldLabelText;
                if (Utils.ServiceVersion2)
                {
                    CRegistryRT reg = new CRegistryRT();

                    // The stored value is compared as the string "1" and written only when it
                    // differs, so repeated selections leave the registry unchanged.
                    if (reg.GetRegistryValue(SCAN_SD_CARD_REG_KEY, SCAN_SD_CARD_REG_VALUE) != "1")
                    {
                        reg.SetRegistryValue(SCAN_SD_CARD_REG_KEY, SCAN_SD_CARD_REG_VALUE, 1);
                    }
                }
                NACUtils.LogEvent("Maps storage location changed to SD card");
            }
        }

        /// <summary>
        /// Completion handler shared by both workers started in OnNavigatedTo.
        /// </summary>
        private void RefreshWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            PopulateSummaryValues();
        }

        private void PopulateSummaryValues()
        {
            // The SD figure defaults to the display form of zero bytes, so it reads zero when no
            // uSDMapData entry exists; the phone figure is only changed when a MapsCache entry is
            // found, otherwise it keeps its earlier text.
            string sdMaps = Utils.BytesToSuitableDataUnit(0);

            // Summary can be null if the summary file failed to parse; this loop is then skipped.
            // Entries are matched by exact, case-sensitive id.
            if (MemorySummary.Summary != null)
            foreach (SummaryEntry entry in MemorySummary.Summary.DirSummary)
            {
                if (string.Equals(entry.id, "MapsCache"))
                {
                    MapsPhoneValue.Text = Utils.BytesToSuitableDataUnit(entry.size);
                }
                else if (string.Equals(entry.id, "uSDMapData"))
                {
                    sdMaps = Utils.BytesToSuitableDataUnit(entry.size);
                }
            }
            MapsSDCardValue.Text = sdMaps;

            // Re-enables the download button that OnNavigatedTo and the click handler disabled.
            SetMapsButtonEnabledStatus(true);

        }

        private void SetMapsButtonEnabledStatus(bool status)
        {
            MapDownloaderButton.IsEnabled = status;
        }

        /// <summary>
        /// Width is four times the larger of 45 and the measured width of the button text; with
        /// text narrower than 45 the result is 45 × 4 = 180.
        /// </summary>
        private double GetButtonWidth()
        {
            double width = 45;

            TextBlock buttonText = new TextBlock();
            buttonText.Text = AppResources.NLStorageCheckMapsButtonText;

            if (width < buttonText.ActualWidth)
            {
                width = buttonText.ActualWidth;
            }

            return width * 4;
        }

        /// <summary>
        /// Disables the button so it cannot be pressed twice, then reads the current storage choice
        /// to decide which size OnNavigatedTo must reload when the task closes.
        /// </summary>
        private void MapDownloaderButton_Click(object sender, RoutedEventArgs e)
        {
            SetMapsButtonEnabledStatus(false);

            uint tmpValue;
            NrsUtils.GetRegValue(@"\Registry\Machine\System\Maps\Storage", "UseExternalStorage", out tmpValue);
            if (tmpValue == 1)
            {
                _mapsSDCardRefereshNeeded = Utils.ServiceVersion2;
            }
            else
            {
                _mapsPhoneRefereshNeeded = true;
            }

            // Tells the next OnNavigatedTo that this navigation is the return from the task.
            _mapDownloaderTaskAccessed = true;

            MapDownloaderTask mapDownloader = new MapDownloaderTask();
            mapDownloader.Show();
        }
        #endregion
    }
}
