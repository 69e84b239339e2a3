using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using ImageViewerD3D;
using Microsoft.Phone.Controls;
using Nokia.CreativeStudio.Model;
using Nokia.CreativeStudio.Model.Contracts;
using Nokia.Metadata;
using Nokia.Metadata.Jpeg;
using Windows.Storage.Streams;

namespace Nokia.CreativeStudio.ViewModel
{
    /// <summary>
    /// This view model maintains all other view models, save and load settings and resources, do initializations for all pages
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        public MainViewModel()
        {
            // The session starts with no module, so IsToolPanelActive starts false.
            ActiveModule = ToolGroupId.Undefined;
        }

        #region View models

        /// <summary>
        /// The AdjustViewModel holds state and implements commands for the adjust sub-system UI.
        /// </summary>
        public AdjustViewModel AdjustViewModel { get; set; }

        /// <summary>
        /// The FiltersViewModel holds state and implements commands for the filters sub-system UI.
        /// </summary>
        public FiltersViewModel FiltersViewModel { get; set; }

        /// <summary>
        /// The BlurViewModel holds state and implements commands for the blur sub-system UI.
        /// </summary>
        public BlurViewModel BlurViewModel { get; set; }

        /// <summary>
        /// The DepthOfFieldViewModel holds state and implements commands for the DOF sub-system UI.
        /// </summary>
        public DepthOfFieldViewModel DepthOfFieldViewModel { get; set; }

        public FloatingTextViewModel FloatingTextViewModel { get; set; }

        /// <summary>
        /// The ReframeViewModel holds state and implements commands for the re-frame sub-system UI.
        /// </summary>
        public ReframeViewModel ReframeViewModel { get; set; }

        /// <summary>
        /// The models of displaying the busy state of the application
        /// </summary>
        public IsBusyViewModel IsBusyViewModel { get; set; }


        public ColorPopViewModel ColorPopViewModel { get; set; }

        #endregion

        #region Services

        /// <summary>
        /// The saving service
        /// </summary>
        public ISavingService SavingService { get; set; }

        #endregion

        /// <summary>
        /// The module to be displayed on SPV
        /// </summary>
        public ToolGroupId ActiveModule { get; set; }

        public INac Nac { get; set; }

        public bool IsSpvModuleActive
        {
            get { return ActiveModule == ToolGroupId.Reframe; }
        }

        public bool IsToolPanelActive
        {
            get { return ActiveModule != ToolGroupId.Undefined; }
        }

        public bool IsImageModified
        {
            get { return Ctx.IsModified; }
        }

        /// <summary>
        /// Images of unknown type (tombstoned image data) cannot be saved even when they are modified
        /// and local.
        /// </summary>
        public bool IsSavingEnabled { get { return Ctx.Photo.IsLocalImage && IsImageModified && Ctx.Photo.ImageType != Model.ImageType.UNKNOWN; } }

        public bool IsLocalImage { get { return Ctx.Photo.IsLocalImage; } }

        public int LatestGridCount { get; set; }

        private bool _toolPanelsInitialized;

        public void InitializeFiltersPipeline(ImageViewerControl imageViewer)
        {
            // The factory creates the pipeline bound to the given viewer, and FiltersPipeline
            // depends on it. It must be paired with ReleaseFiltersPipeline.
            FiltersPipelineFactory.Create(imageViewer);
        }

        /// <summary>
        /// Release the filters pipeline when navigating to pages that don't use the editor
        /// such as the landing page, this should be called in OnNavigatedFrom()
        /// </summary>
        public void ReleaseFiltersPipeline()
        {
            FiltersPipelineFactory.Release();
        }

        /// <summary>
        /// Reset the selected slider items - block filtering until main view is shown/unblocked
        /// </summary>
        public void ResetSelectedSliderItems()
        {
            this.AdjustViewModel.ResetSelectedSliderItem();
            this.BlurViewModel.ResetSelectedSliderItem();
        }

        public void InitToolPanels()
        {
            // Initialization runs only once, and repeated calls return without rebuilding the
            // items.
            if (_toolPanelsInitialized)
            {
                return;
            }

            // The configuration has to exist before any panel creates its items.
            ItemsViewModelsFactory.ItemsConfiguration = new ItemsConfiguration();

            this.ReframeViewModel.InitToolPanelItems();
            this.FiltersViewModel.InitToolPaneliItems();
            this.AdjustViewModel.InitToolPanelItems();
            this.BlurViewModel.InitToolPanelItems();
            this.DepthOfFieldViewModel.InitToolPanelItems();
            this.ColorPopViewModel.InitToolPanelItems();

            // The tool picker is built after the tool groups, from the same configuration.
            ItemsViewModelsFactory.CreateToolItems<ToolPickerItem>(ItemsConfiguration.ToolsSet[ToolGroupId.RedEye]);

            _toolPanelsInitialized = true;
        }

        /// <summary>
        /// Save the image as JPEG.
        /// </summary>
        /// <param name="option"></param>
        /// <param name="token"></param>
        public async Task<bool> SaveJPEGAsync(SavingMode option, CancellationToken token)
        {
            try
            {
                token.ThrowIfCancellationRequested();

                // img is the same photo as Ctx.Photo, so the encoded JPEG replaces the in-memory
                // image data before any masks are added.
                var img = Ctx.Photo;

                // All of the work has to be done here on the UI thread since the filter
                // pipeline hardware is accessed for getting the full-size picture
                img.ImageData = (await FiltersPipeline.EncodeJpegAsync()).ToArray();

                if (option == SavingMode.Replace)
                {
                    // Add the DOF mask
                    if (Ctx.ImageAdjust.DofEffect.HasMask)
                    {
                        // Each marker call wraps the current ImageData, so the DOF mask is
                        // embedded first and the ColorPop mask after it. The marker name ends in a
                        // NUL character, unlike "colorpopData", so readers must match the exact
                        // name including the terminator.
                        Ctx.Photo.ImageData = JpegExtender.AddCustomMarker("MCS.v1" + '\0',
                            CompressionHelper.Compress(Ctx.ImageAdjust.DofEffect.SegmentationMaskData.ToArray()),
                            Ctx.Photo.ImageData);
                    }
                    // This is cleared after every SaveAs, even when there is no mask, because the
                    // mask state now matches the stored file.
                    Ctx.ImageAdjust.DofEffect.IsModifiedSegmentationMask = false;

                    // Add the ColorPop mask
                    if (Ctx.ImageAdjust.ColorPopEffect.HasMask)
                    {
                        Ctx.Photo.ImageData = JpegExtender.AddCustomMarker("colorpopData",
                            CompressionHelper.Compress(Ctx.ImageAdjust.ColorPopEffect.PixelMask),
                            Ctx.Photo.ImageData);
                    }

                    // This is the last cancellation point. Once the storage write starts,
                    // cancelling the token no longer stops the save.
                    token.ThrowIfCancellationRequested();

#pragma warning disable 4014
                    await SavingService.ReplaceImageAsync(Ctx);
#pragma warning restore 4014

                    // Image parameters are refreshed only after the replaced file is written, so
                    // they describe the saved image.
                    Ctx.RefreshImageParameters();

                    // Only SaveAs records the picture in the recently edited list. A plain Save
                    // leaves that list unchanged.
                    AddPictureToLatestEdited("LatestEditedPictures", Ctx.Photo.ImageName);
                }
                else if (option == SavingMode.SaveAsCopy)
                {
                    token.ThrowIfCancellationRequested();

#pragma warning disable 4014
                    await SavingService.SaveImageAsync(Ctx);
#pragma warning restore 4014

                }

                return true;
            }
            catch (Exception)
            {

                // Any failure, including cancellation from ThrowIfCancellationRequested, ends up
                // here as false, so callers cannot tell a cancel from an error.
                return false;
            }
        }

        /// <summary>
        /// The list is kept newest first. A name that is already present is not moved to the front.
        /// </summary>
        private void AddPictureToLatestEdited(string settingsKey, string name)
        {
            List<string> latestEdited;

            if (IsolatedStorageSettings.ApplicationSettings.Contains(settingsKey))
            {
                latestEdited = IsolatedStorageSettings.ApplicationSettings[settingsKey] as List<string>;

                if (!latestEdited.Contains(name))
                    latestEdited.Insert(0, name);

                // Only one entry is removed per call, at index LatestGridCount. For example, with
                // a count of 5 and LatestGridCount of 4, the fifth item is dropped.
                if (latestEdited.Count > LatestGridCount)
                    latestEdited.RemoveAt(LatestGridCount);

                // The list is assigned back so the settings store sees the key as changed.
                IsolatedStorageSettings.ApplicationSettings[settingsKey] = latestEdited;
            }
            else
            {
                // On the first save the list starts with one name and is not trimmed.
                IsolatedStorageSettings.ApplicationSettings.Add(settingsKey, new List<string> { name });
            }
        }

        public void LogSaveActionToNac(string description, string mode)
        {
            Nac.LogSaveActionToNac(description, mode, this.Ctx);
        }

        /// <summary>
        /// Revert to the original state
        /// </summary>
        public async Task<bool> RevertToOriginal()
        {
            // An image that is already original is a no-op and returns false, and busy mode is not
            // entered.
            if (!Ctx.IsOriginal)
            {
                // Busy stays on until the first frame is rendered, so something else has to clear
                // it.
                IsBusyViewModel.IsBusyMode = IsBusyMode.BusyUntilFirstFrameReady;
                IsBusyViewModel.IsBusy = true;

                await Ctx.RevertToOriginalAsync();

                Nac.LogUserActivity("ImageEditorPage", "RevertedToOriginal", null);

                return true;
            }

            return false;
        }

        public async Task RefreshEditingStateAsync()
        {

            if (FiltersPipeline != null)
            {
                // The image has to be in the pipeline before the refresh and before effects are
                // reapplied to it.
                await LoadImageToFilterPipeLineAsync();

                RefreshImage();

                UpdateSliderToolValues();//update related slider's member value and selected slider item should also be updated
                // Slider values are updated before selections are reset, so the reset works on
                // current values.
                ResetSliderToolSelections();

                FiltersViewModel.ResetFilterToolSelections(); //reset filter tool item's data value but not selection
                // Filter data is reset first, then the stored effect is selected and applied to
                // the pipeline.
                FiltersViewModel.SelectEffect(Ctx.ImageAdjust.Effect);//and then update filter tool item selection and apply filter tool effect to FilterPipeline

                AdjustViewModel.AutofixToolItem.IsSelected = Ctx.ImageAdjust.AutoFix;//update autofix selection
            }
        }

        /// <summary>
        /// Before the image is loaded to FilterPipeLine, its related information has to be loaded from serialized data source and
        /// editing context
        /// </summary>
        public async Task LoadImageToFilterPipeLineAsync()
        {
            if (FiltersPipeline != null)
            {
                // Without a pipeline this does nothing, and the image data is not loaded anywhere.
                await FiltersPipeline.LoadAsync(Ctx.Photo.ImageData);
            }
        }

        public async Task RecoverFromTombstoneAsync()
        {
            // This state is created from whichever image source is found, and then it receives the
            // saved adjustments.
            IEditingContext editingState;

            var appSettings = IsolatedStorageSettings.ApplicationSettings;

            // Restoring requires the name, the adjustments and either a file path or the raw image
            // data. Without them nothing is restored and the current context is left untouched.
            if (appSettings.Contains("imageName") &&
                appSettings.Contains("ImageAdjust") &&
                (appSettings.Contains("imagePath") || IsolatedStorageFile.GetUserStoreForApplication().FileExists("imageData")))
            {
                // A file path takes precedence over the image data stored in isolated storage.
                if (appSettings.Contains("imagePath"))
                {
                    editingState = await ContextFactory.CreateContextAsync(
                        appSettings["imagePath"] as string
                        );
                }
                else
                {
                    // We are loading from the IsolatedStorage since our image is stored inside there
                    // and it's size is larger than the maximum allowed tombstoning size
                    using (var iStorage = IsolatedStorageFile.GetUserStoreForApplication())
                    using (var stream = iStorage.OpenFile("imageData", FileMode.Open))
                    {
                        editingState = await ContextFactory.CreateContextAsync(
                          stream,
                          appSettings["imageName"] as string
                          );
                    }
                }

                var imageAdjust = appSettings["ImageAdjust"] as Dictionary<string, string>;
                // ImageAdjust is replaced here, so the DOF mask has to be added after this line.
                // Adding it earlier would put it on the object that gets discarded.
                editingState.ImageAdjust = ImageParamsSerializer.LoadFromDictionary(imageAdjust);

                var roi = appSettings["ImageCurrentRoi"] as Dictionary<string, string>;
                editingState.CurrentRegionOfInterest = ImageParamsSerializer.LoadRegionOfInterest(roi);

                // Load the DOF mask
                if (appSettings.Contains("dofMask"))
                {
                    // The DOF mask is attached to the restored adjustments, not the current
                    // context.
                    editingState.ImageAdjust.DofEffect.AddMaskData(appSettings["dofMask"] as byte[]);
                }

                // Load the ColorPop data
                if (appSettings.Contains("colorpopData"))
                {
                    ColorPopViewModel.RestoreColorPopData(appSettings["colorpopData"] as byte[]);
                }

                // Recover the editing history as well
                if (appSettings.Contains("editingHistory"))
                    EditHistory.Deserialize(appSettings["editingHistory"] as string);
            }
        }

        /// <summary>
        /// SPV need define current view dependently on app orientation
        /// </summary>
        public void SetAppPageOrientation(PageOrientation orientation)
        {
            // Set the current page orientation in this view model
            AppPageOrientation = orientation;

            // Set the corresponding orientation for tool view models with internal views
            ReframeViewModel.AppPageOrientation = orientation;
            BlurViewModel.AppPageOrientation = orientation;
            FiltersViewModel.AppPageOrientation = orientation;
            AdjustViewModel.AppPageOrientation = orientation;
            DepthOfFieldViewModel.AppPageOrientation = orientation;
            FloatingTextViewModel.AppPageOrientation = orientation;
            ColorPopViewModel.AppPageOrientation = orientation;
        }

        /// <summary>
        /// Update slider tool item values
        /// </summary>
        public void UpdateSliderToolValues()
        {
            AdjustViewModel.UpdateSliderToolValues();
            BlurViewModel.UpdateSliderToolValues();
        }

        //reset slider tool item selection values to default. It should be executed whenever navigated to new filename in SPV page.

        public void ResetSliderToolSelections()
        {
            AdjustViewModel.ResetSliderToolSelections();
            BlurViewModel.ResetSliderToolSelections();
        }

        /// <summary>
        /// Cancel any effect the blur might have
        /// </summary>
        /// <param name="resetInFiltersPipeline"></param>
        public void ResetBlur(bool resetInFiltersPipeline)
        {
            Ctx.ImageAdjust.ResetBlur();

            // Passing false resets only the model state and leaves the pipeline untouched.
            if (resetInFiltersPipeline)
            {
                FiltersPipeline.ResetBlur();
            }
        }

        public void ResetDepthOfField(bool resetInFiltersPipeline)
        {
            Ctx.ImageAdjust.ResetDofEffect();

            // Passing false resets only the model's DOF effect and leaves the pipeline untouched.
            if (resetInFiltersPipeline)
                FiltersPipeline.ResetDofEffect();
        }

        /// <summary>
        /// Perform reframe from previously saved master image file by following orientation parameters
        /// </summary>
        public async Task ReframeFromMasterFileAsync()
        {
            await Ctx.DoReframingAsync();
        }

        /// <summary>
        /// Displays preview by applying the filters to the untouched master image and then updating the UI thread
        /// </summary>
        public Task ShowPreviewAsync()
        {
            // The preview is built from the photo's current ImageData.
            return FiltersPipeline.ShowPreviewAsync(Ctx.Photo.ImageData);
        }
    }

    internal static class PageOrientationExtensions
    {
        /// <summary>
        /// Check whether PageOrientation is portrait
        /// </summary>
        public static bool IsPortrait(this PageOrientation pageOrientation)
        {
            // The combined Portrait value counts as portrait along with both of its directions.
            // Any other value returns false.
            switch (pageOrientation)
            {
                case PageOrientation.PortraitUp:
                case PageOrientation.PortraitDown:
                case PageOrientation.Portrait:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Check whether PageOrientation is landscape
        /// </summary>
        public static bool IsLandscape(this PageOrientation pageOrientation)
        {
            // The combined Landscape value counts as landscape along with both of its directions.
            // A value that is neither portrait nor landscape returns false from both methods.
            switch (pageOrientation)
            {
                case PageOrientation.LandscapeLeft:
                case PageOrientation.LandscapeRight:
                case PageOrientation.Landscape:
                    return true;
                default:
                    return false;
            }
        }
    }
}
