/*
 * Code-behind for the photo editing page: it loads a picture (from deep-link query parameters,
 * tombstone recovery or the state already in the view model), shows it in an image viewer fed by a
 * filters pipeline, and switches between tool panels for reframing, filters, adjustments, blur,
 * depth of field and color pop. App bar buttons and the first two menu items pick a tool group.
 * ChangeModule, CloseModuleAsync, HideToolPanelAsync and ShowSelectedToolPanel then work through
 * two shared values: ViewModel.ActiveModule, which is set before any panel is hidden or shown, and
 * the _currentModule field. A single nullable CancellationTokenSource marks a close, switch or
 * save that is still running, so the back key and navigating away can cancel it. Taps toggle the
 * app bar and panel (the "chrome"), and a flag stops drag handlers from undoing a tap-driven hide;
 * save, save as copy, revert, first-run overlays and orientation layouts make up the rest.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;

using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Media.PhoneExtensions;

using Nokia.CreativeStudio.Components;
using Nokia.CreativeStudio.Components.Controls;
using Nokia.CreativeStudio.FiltersPipeline;
using Nokia.CreativeStudio.L10n.Resx;
using Nokia.CreativeStudio.Model;
using Nokia.CreativeStudio.Model.Contracts;
using Nokia.CreativeStudio.ViewModel;
using Nokia.CreativeStudio.ViewModel.AutofacIntegration;
using Nokia.Metadata;

namespace Nokia.CreativeStudio.Views
{    
    /// <summary>
    /// Image editing page
    /// </summary>
    public partial class ImageEditorPage : AutofacAwarePage
    {
        #region Private Properties

        /// <summary>
        /// Work around for only one module per time protection.
        /// </summary>
        private bool _isProcessingChromeVisibility;

        /// <summary>
        /// Current module.
        /// </summary>
        private RotatingControlBase _currentModule;
        
        /// <summary>
        /// Application bar initialization state.
        /// </summary>
        private bool _appBarInitialized;

        /// <summary>
        /// Set when a DoF, ColorPop or Blur module is closed, because those modules lock the page
        /// orientation. HideToolPanelAsync or the next ShowSelectedToolPanel then restores
        /// portrait-or-landscape support and clears the flag. RotateAndLockOrientation clears it
        /// too, so switching straight into another locking module keeps the lock.
        /// </summary>
        private bool _unlockOrientation;

        /// <summary>
        /// Delays single-tap handling by 150 ms. A double tap within that window stops the timer,
        /// so a double tap used to zoom does not also toggle the chrome.
        /// </summary>
        private readonly DispatcherTimer _imageViewerTapTimer;

        /// <summary>
        /// Flips each time ToggleChromeVisibility completes. While it is true, the manipulation
        /// started and completed handlers leave the app bar alone, so chrome hidden by a tap stays
        /// hidden through a pan or mask stroke. Example: a tap hides the chrome and the flag
        /// becomes true; a drag then changes nothing; a second tap shows the chrome and the flag
        /// becomes false; after that a drag hides the bar and restores it.
        /// </summary>
        private bool _chromeVisibilitySetWithTap;

        /// <summary>
        /// Non-null only while a module change, close, save or revert is being awaited.
        /// OnBackKeyPress and OnNavigatedFrom test it to cancel that work, and each method that
        /// creates it sets it back to null once its await returns.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Screen shape, computed once from the host content size. It is only compared with
        /// AspectRatio16x9 when the DoF first-run overlay is built.
        /// </summary>
        private AspectRatio _aspectRatio;

        /// <summary>
        /// One-shot 200 ms delay before navigating to the About page. Its Tick handler is attached
        /// on the menu click and detached on the first tick.
        /// </summary>
        private readonly DispatcherTimer _aboutPageTimer;

        /// <summary>
        /// True while the first-run save overlay is on screen. The back key then removes the
        /// overlay and leaves the page instead of running the normal back handling.
        /// </summary>
        private bool _saveFtuVisible;

        /// <summary>
        /// Set only around the revert menu action, so that closing the Reframe module without
        /// animation skips RevertROIChanges and keeps the ROI state the revert produced.
        /// </summary>
        private bool _isRevertingToOriginal;

        /// <summary>
        /// Kept so that orientation changes can realign the DoF overlay and CloseModuleAsync can
        /// remove it from DrawingSurfaceBackground.
        /// </summary>
        private DepthOfFieldEditingControl _dofEditingControl;

        /// <summary>
        /// Kept so that orientation changes can realign the ColorPop overlay and CloseModuleAsync
        /// can remove it from DrawingSurfaceBackground.
        /// </summary>
        private ColorPopEditingControl _colorPopEditingControl;

        /// <summary>
        /// True after a successful save as copy, until the first ROI change or ImageAdjust property
        /// change. While it is true, the back key skips the unsaved-changes prompt even when
        /// IsImageModified is set.
        /// </summary>
        private bool _savedCopyContainsLatestChanges;

        /// <summary>
        /// Last IsMenuVisible value reported by the app bar StateChanged event;
        /// DelayAppBarActionIfNeeded reads it.
        /// </summary>
        private bool _applicationBarIsMenuVisible;

        #endregion

        /// <summary>
        /// Gets the is buy view model.
        /// It is used to enable busy animation.
        /// </summary>
        /// <value>The is buy view model.</value>
        public IsBusyViewModel IsBusyViewModel { get; set; }

        /// <summary>
        /// Gets the floating text view model.
        /// It is used to enable manage floating texts.
        /// </summary>
        /// <value>The floating text view model.</value>
        public FloatingTextViewModel FloatingTextViewModel { get; set; }

        /// <summary>
        /// Gets the view model.
        /// </summary>
        /// <value>The view model.</value>
        public MainViewModel ViewModel { get; set; }

        #region Constructor

        /// <summary>
        /// ViewModel and IsBusyViewModel are dereferenced in this body, so both must already be
        /// assigned when it runs. The MainViewModel becomes the DataContext for XAML bindings.
        /// </summary>
        public ImageEditorPage()
        {
            InitializeComponent();
            this.DataContext = ViewModel;

            this.ViewModel.SetAppPageOrientation(this.Orientation);

            this.IsBusyViewModel.SetDispatcher(this.Dispatcher);

            // The host content size feeds AspectRatioHelper. The resulting AspectRatio only
            // decides which layout of the DoF first-run overlay is built.
            var width = Application.Current.Host.Content.ActualWidth;
            var height = Application.Current.Host.Content.ActualHeight;

            this._aspectRatio = AspectRatioHelper.GetAspectRatio(width, height);

            this._aboutPageTimer = new DispatcherTimer();
            this._aboutPageTimer.Interval = System.TimeSpan.FromMilliseconds(200);
            
            // imageViewer_Tap starts this timer, ImageViewer_OnDoubleTap stops it, and
            // OnImageViewerTapTimerTick runs only if 150 ms pass with no double tap. Example: a
            // tap at 0 ms followed by a double tap at 100 ms gives no toggle; a lone tap toggles
            // the chrome at about 150 ms.
            this._imageViewerTapTimer = new DispatcherTimer();
            this._imageViewerTapTimer.Interval = System.TimeSpan.FromMilliseconds(150);
            this._imageViewerTapTimer.Tick += this.OnImageViewerTapTimerTick;
            this._chromeVisibilitySetWithTap = false;
        }

        #endregion

        #region Public and private methods

        #region Page lifecycle methods

        /// <summary>
        /// Called on every OnNavigatedTo and undone by UnregisterEvents in OnNavigatedFrom, so
        /// handlers do not pile up when the user navigates away and back. The app bar StateChanged
        /// handler is attached in InitializeApplicationBar instead, because the bar may not exist
        /// yet when this runs.
        /// </summary>
        private void RegisterEvents()
        {
            this.IsBusyViewModel.OnButtonStateChanged += this.ViewModel_OnButtonStateChanged;
            this.BlurAreaControl.OnBlurAreaManipulationStarted += this.HideChromeOnManipulation;
            this.BlurAreaControl.OnBlurAreaManipulationCompleted += this.ShowChromeOnManipulationCompleted;
            this.BlurAreaControl.OnBlurAreaTap += this.BlurAreaControlOnOnBlurAreaTap;
            this.DepthOfFieldToolsControl.DofMaskEditStateChanged += this.OnDofEditConfirmStateChanged;
            this.DepthOfFieldToolsControl.OnDofManipulationCompleted += this.OnDofManipulationCompleted;
            this.DepthOfFieldToolsControl.OnDofManipulationStarted += this.OnDofManipulationStarted;
            this.DepthOfFieldToolsControl.OnDofTap += this.OnDepthOfFieldToolsControlTap;
            this.ColorPopToolsControl.OnColorpopManipulationCompleted += this.OnColorpopManipulationCompleted;
            this.ColorPopToolsControl.OnColorpopManipulationStarted += this.OnColorpopManipulationStarted;
            this.ColorPopToolsControl.OnColorPopConfirmToolStateChanged += this.OnColorPopColorPopConfirmStateChanged;
            this.ColorPopToolsControl.OnColorPopToolsControlTap += this.OnColorPopToolsControlTap;
        }

        /// <summary>
        /// Mirrors RegisterEvents and also removes the app bar StateChanged handler.
        /// InitializeApplicationBar adds that handler back on the next visit, whether it builds a
        /// new bar or reuses the existing one.
        /// </summary>
        private void UnregisterEvents()
        {
            this.IsBusyViewModel.OnButtonStateChanged -= this.ViewModel_OnButtonStateChanged;
            this.BlurAreaControl.OnBlurAreaManipulationStarted -= this.HideChromeOnManipulation;
            this.BlurAreaControl.OnBlurAreaManipulationCompleted -= this.ShowChromeOnManipulationCompleted;
            this.BlurAreaControl.OnBlurAreaTap -= this.BlurAreaControlOnOnBlurAreaTap;
            this.DepthOfFieldToolsControl.DofMaskEditStateChanged -= this.OnDofEditConfirmStateChanged;
            this.DepthOfFieldToolsControl.OnDofManipulationCompleted -= this.OnDofManipulationCompleted;
            this.DepthOfFieldToolsControl.OnDofManipulationStarted -= this.OnDofManipulationStarted;
            this.DepthOfFieldToolsControl.OnDofTap -= this.OnDepthOfFieldToolsControlTap;
            this.ColorPopToolsControl.OnColorpopManipulationCompleted -= this.OnColorpopManipulationCompleted;
            this.ColorPopToolsControl.OnColorpopManipulationStarted -= this.OnColorpopManipulationStarted;
            this.ColorPopToolsControl.OnColorPopConfirmToolStateChanged -= this.OnColorPopColorPopConfirmStateChanged;
            this.ColorPopToolsControl.OnColorPopToolsControlTap -= this.OnColorPopToolsControlTap;
            this.ApplicationBar.StateChanged -= this.ApplicationBarStateChanged;
        }


        /// <summary>
        /// Close module, Save last visible module mask, delete it.
        /// </summary>
        /// <returns>
        /// Task with no result.
        /// </returns>
        private async Task CloseImageEditingAsync()
        {
            // A module still open when the page is left is closed without animation. Passing
            // appClosing as true keeps the Reframe branch from reactivating the image viewer and
            // refreshing editing state.
            if (this._currentModule != null)
            {
                await this.CloseModuleAsync(HidingMode.HideWithoutAnimation, CancellationToken.None, ToolGroupId.Undefined, true);
            }

            // Teardown runs after the module is gone: the pipeline is released and the view states
            // are reset, so the next OnNavigatedTo starts from a fresh panel layout.
            this.IsBusyViewModel.UnregisterEvents();
            this.ViewModel.ReleaseFiltersPipeline();
            this.ViewModel.ResetSelectedSliderItems();
            this.FloatingTextViewModel.ResetAnimationTriggers();
            this.ResetControlViewStates();
        }

        /// <summary>
        /// The bar is built once per page instance. On later visits the existing bar is kept and
        /// its items are disabled until the busy view model enables them again through
        /// ViewModel_OnButtonStateChanged. The StateChanged handler that UnregisterEvents removed
        /// is attached again.
        /// </summary>
        private void InitializeApplicationBar()
        {
            if (this._appBarInitialized)
            {
                this.EnableApplicationBarButtons(false);
                this.ApplicationBar.StateChanged += this.ApplicationBarStateChanged;
                return;
            }

            // On the first visit every item starts disabled; EnableApplicationBarButtons turns
            // them on once busy state allows it.
            var bar = new ApplicationBar();
            this.SetApplicationBarButtons(bar);
            this.SetApplicationBarMenuItems(bar);

            this.ApplicationBar = bar;
            this.ApplicationBar.StateChanged += this.ApplicationBarStateChanged;
            this._appBarInitialized = true;
        }

        /// <summary>
        /// Button order matters: GetModule maps indexes 0 to 3 (reframe, filters, adjust, blur) to
        /// tool groups, and SetAppBarButton and UnsetAllAppBarButtons rely on each icon path ending
        /// in .png. ConfirmButtonStateChanged also calls this to rebuild the buttons after the
        /// confirm button is dismissed.
        /// </summary>
        private void SetApplicationBarButtons(IApplicationBar bar)
        {
            bar.ForegroundColor = (Color)Application.Current.Resources[UiResources.ApplicationBarForegroundKey];
            bar.BackgroundColor = (Color)Application.Current.Resources[UiResources.ApplicationBarBackgroundKey];

            var reframeIconButton = new ApplicationBarIconButton(new Uri("/Assets/AppBar/appbar_reframe.png", UriKind.Relative)) { IsEnabled = false, Text = AppResources.NLNokiaCreativeStudioReframeModuleButtonIconText };
            bar.Buttons.Add(reframeIconButton);

            var filtersIconButton = new ApplicationBarIconButton(new Uri("/Assets/AppBar/appbar_filter.png", UriKind.Relative)) { IsEnabled = false, Text = AppResources.NLNokiaCreativeStudioFiltersModuleButtonIconText };
            bar.Buttons.Add(filtersIconButton);

            var adjustIconButton = new ApplicationBarIconButton(new Uri("/Assets/AppBar/appbar_adjust.png", UriKind.Relative)) { IsEnabled = false, Text = AppResources.NLNokiaCreativeStudioAdjustModuleButtonIconText };
            bar.Buttons.Add(adjustIconButton);

            var blurIconButton = new ApplicationBarIconButton(new Uri("/Assets/AppBar/appbar_blur.png", UriKind.Relative)) { IsEnabled = false, Text = AppResources.NLNokiaCreativeStudioBlurModuleButtonIconText };
            bar.Buttons.Add(blurIconButton);

            // All buttons share one click handler, which identifies the clicked button by its
            // index in bar.Buttons.
            foreach (ApplicationBarIconButton button in bar.Buttons)
            {
                button.Click += this.AppBarButtonOnClick;
            }
        }

        /// <summary>
        /// Menu order is fixed and relied on elsewhere: 0 DoF, 1 ColorPop, 2 Save, 3 Save as copy,
        /// 4 Revert, 5 About. AppBarMenuItemOnClick switches on these indexes,
        /// EnableApplicationBarButtons treats index 2 specially, and ApplicationBarStateChanged
        /// reads indexes 2 to 4 directly.
        /// </summary>
        private void SetApplicationBarMenuItems(IApplicationBar bar)
        {
            var dofModuleMenuItem = new ApplicationBarMenuItem(AppResources.NLNokiaCreativeStudioDoFModuleText)
            {
                IsEnabled = false
            };
            bar.MenuItems.Add(dofModuleMenuItem); 

            var colorPopModuleMenuItem = new ApplicationBarMenuItem(AppResources.NLNokiaCreativeStudioColorPopModuleText)
            {
                IsEnabled = false
            };
            bar.MenuItems.Add(colorPopModuleMenuItem);

            var saveMenuItem = new ApplicationBarMenuItem(AppResources.NLNokiaCreativeStudioSaveText) { IsEnabled = false };
            bar.MenuItems.Add(saveMenuItem);

            var saveAsNewMenuItem = new ApplicationBarMenuItem(AppResources.NLNokiaCreativeStudioSaveCopyText) { IsEnabled = false };
            bar.MenuItems.Add(saveAsNewMenuItem);

            var revertMenuItem = new ApplicationBarMenuItem(AppResources.NLNokiaCreativeStudioRevertText) { IsEnabled = false };
            bar.MenuItems.Add(revertMenuItem);

            var aboutMenuItem = new ApplicationBarMenuItem(AppResources.NLNokiaCreativeStudioAboutText) { IsEnabled = false };
            bar.MenuItems.Add(aboutMenuItem);

            foreach (ApplicationBarMenuItem item in bar.MenuItems)
            {
                item.Click += this.AppBarMenuItemOnClick;
            }
        }

        /// <summary>
        /// Reattaches the viewer to the drawing surface and restarts its rendering.
        /// CloseModuleAsync calls it after the reframe (SPV) control has been de-initialised, when
        /// the viewer has to take over the surface again.
        /// </summary>
        private void ActivateImageViewerModule()
        {
            this.imageViewer.Grid = DrawingSurfaceBackground;
            this.imageViewer.InitRendering();
            this.imageViewer.EnableDoubleTapToZoom = true;
        }

        /// <summary>
        /// Enable and disable the AppBar buttons.
        /// </summary>
        /// <param name="enable">Desiered state.</param>
        private void EnableApplicationBarButtons(bool enable)
        {
            // The bar can be null before InitializeApplicationBar has run.
            if (ApplicationBar == null)
            {
                return;
            }

            foreach (var button in ApplicationBar.Buttons)
            {
                var appBarButton = button as ApplicationBarIconButton;

                if (appBarButton != null)
                {
                    appBarButton.IsEnabled = enable;
                }
            }

            // An index loop is used so that the Save item can be recognised by its position.
            for (var i = 0; i < ApplicationBar.MenuItems.Count; i++)
            {
                var appBarMenuItem = ApplicationBar.MenuItems[i] as ApplicationBarMenuItem;

                if (appBarMenuItem != null)
                {
                    // This is the "Save" menu item, its enabled state is driven by ViewModel.IsSavingEnabled
                    if (i == 2)
                    {
                        // Example: enable=true with IsSavingEnabled=false leaves Save disabled
                        // while Revert and the other items are enabled; enable=false still copies
                        // IsSavingEnabled to Save.
                        appBarMenuItem.IsEnabled = this.ViewModel.IsSavingEnabled;
                    }
                    else
                    {
                        appBarMenuItem.IsEnabled = enable;
                    }
                }
            }
        }

        #endregion

        #region Reframing handling

        /// <summary>
        /// Enable reframing.
        /// </summary>
        private void ActivateSPVModule()
        {
            // While the user drags the crop, the viewer's manipulation events hide the chrome, and
            // they restore it when the drag ends. CloseModuleAsync's Reframe branch detaches both
            // handlers. IsBusy is raised and lowered around the synchronous activation call.
            this.IsBusyViewModel.IsBusy = true;
            this.imageViewer.ManipulationDelta += this.HideChromeOnManipulation;
            this.imageViewer.ManipulationCompleted += this.ShowChromeOnManipulationCompleted;
            this.ReframeToolsControl.ActivateSpvModule(DrawingSurfaceBackground);
            this.IsBusyViewModel.IsBusy = false;
        }

        #endregion

        /// <summary>
        /// Inits the image editing.
        /// </summary>
        /// <param name="reframeAndShowPreview">if set to <c>true</c> [reframe and show preview].</param>
        /// <returns>Task Async.</returns>
        private async Task InitImageEditingAsync(bool reframeAndShowPreview)
        {
            // initialize filters pipeline with the image viewer control as source image control
            this.ViewModel.InitializeFiltersPipeline(imageViewer);

            // Same viewer setup as ActivateImageViewerModule, done here after the pipeline is
            // bound to the viewer.
            imageViewer.Grid = DrawingSurfaceBackground;
            imageViewer.InitRendering();
            imageViewer.EnableDoubleTapToZoom = true;

            // True only for a new navigation or a tombstone recovery. Returning to a live page,
            // for example from the About page, skips the preview and reframe and only refreshes
            // editing state.
            if (reframeAndShowPreview)
            {
                // step1: Set the original file (without any filters) as source for the image control
                await this.ViewModel.ShowPreviewAsync();

                await this.ViewModel.ReframeFromMasterFileAsync();
            }

            // Runs on every path, back-navigation included, so the viewer reflects the current
            // editing state.
            await this.ViewModel.RefreshEditingStateAsync();

            imageViewer.SetOrientationNow(this.Orientation);
            // The viewer receives the photo's full pixel size from the current editing context.
            imageViewer.ImageSize = new Windows.Foundation.Size(this.ViewModel.Ctx.Photo.ImageSize.Width, this.ViewModel.Ctx.Photo.ImageSize.Height);
        }

        /// <summary>
        /// Initializes the image source.
        /// </summary>
        /// <param name="imagePath">The image path.</param>
        /// <returns>Task for editing context creation</returns>
        /// <exception cref="System.ArgumentNullException">imagePath is null.</exception>
        private async Task InitImageSourceAsync(string imagePath)
        {
            if (imagePath == null)
            {
                throw new ArgumentNullException("imagePath");
            }

            await this.ViewModel.ContextFactory.CreateContextAsync(imagePath);
        }

        /// <summary>
        /// Sets the app bar button.
        /// </summary>
        /// <param name="index">The index.</param>
        private void SetAppBarButton(int index)
        {
            // Example: with four buttons, index 4 throws, and so does -1, which
            // AppBarButtonOnClick passes when IndexOf cannot find the sender.
            if (index < 0 || index >= this.ApplicationBar.Buttons.Count)
            {
                throw new ArgumentException("Invalid index");
            }

            var button = (ApplicationBarIconButton)this.ApplicationBar.Buttons[index];

            // The path is read before all buttons are reset, so the clicked button's previous
            // state decides the toggle.
            var path = button.IconUri.ToString();

            this.UnsetAllAppBarButtons();            

            // Pressed and normal icons differ only by suffix: appbar_filter.png becomes
            // appbar_filter_pressed.png. A button that was already pressed is left unpressed. This
            // matches ChangeModule closing a module when its button is tapped again.
            if (!path.EndsWith("_pressed.png"))
            {
                button.IconUri = new Uri(button.IconUri.ToString().Replace(".png", "_pressed.png"), UriKind.Relative);
            }
        }

        /// <summary>
        /// Unsets all app bar buttons.
        /// </summary>
        private void UnsetAllAppBarButtons()
        {
            // Reverses the suffix on every button; icons that are not pressed stay the same
            // because their path contains no _pressed.png. The cast expects every button to be an
            // ApplicationBarIconButton, as the buttons built in this class are.
            foreach (var button in this.ApplicationBar.Buttons.Cast<ApplicationBarIconButton>())
            {
                button.IconUri = new Uri(button.IconUri.ToString().Replace("_pressed.png", ".png"), UriKind.Relative);
            }
        }

        /// <summary>
        /// Gets the module given the button index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>Enum value of type ticket group</returns>
        private Model.ToolGroupId GetModule(int index)
        {
            // Index order matches SetApplicationBarButtons. Any other index, -1 included, yields
            // Undefined, which ChangeModule treats as a request to close the active module.
            Model.ToolGroupId toolGroupId = Model.ToolGroupId.Undefined;

            switch (index)
            {
                case 0:
                    toolGroupId = Model.ToolGroupId.Reframe;
                    break;
                case 1:
                    toolGroupId = Model.ToolGroupId.Filters;
                    break;
                case 2:
                    toolGroupId = Model.ToolGroupId.Adjust;
                    break;
                case 3:
                    toolGroupId = Model.ToolGroupId.Blur;
                    break;
            }

            return toolGroupId;
        }

        /// <summary>
        /// Checks the querystring.
        /// </summary>
        /// <returns>
        /// Task with no result.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// File parameter not given
        /// </exception>
        private async Task CheckQuerystringAsync()
        {
            string launchType;
            // Only deep-link launches carry Type. A launch without it leaves the existing context
            // as it is and logs nothing.
            if (NavigationContext.QueryString.TryGetValue("Type", out launchType))
            {
                using (var mediaLibrary = new MediaLibrary())
                {
                    string fileId;
                    string filePath = null;
                    // FileId, a media library token, takes priority; FilePath is read only when no
                    // FileId is present.
                    bool validFileId = NavigationContext.QueryString.TryGetValue("FileId", out fileId);
                    if (!validFileId)
                    {
                        NavigationContext.QueryString.TryGetValue("FilePath", out filePath);
                    }

                    // GetPhoto throws ArgumentException when both values are null or empty, and
                    // OnNavigatedTo handles that as a generic error. A null result (no picture
                    // with that file name) skips context creation without any message.
                    using (var photo = GetPhoto(mediaLibrary, fileId, filePath))
                    {
                        if (photo != null)
                        {
                            if (validFileId)
                            {
                                // For token launches the file path is only known once the picture
                                // has been resolved.
                                filePath = photo.GetPath();
                            }

                            // A picture already in the pictures folder is opened by its path. Any
                            // other picture is copied into memory and opened as a stream under its
                            // library name.
                            if (this.ViewModel.IsPictureInPicturesFolder(filePath))
                            {
                                await this.ViewModel.ContextFactory.CreateContextAsync(filePath);
                            }
                            else
                            {
                                using (var imageStream = new MemoryStream())
                                {
                                    photo.GetImage().CopyTo(imageStream);
                                    // CopyTo leaves the stream position at the end; rewinding lets
                                    // the factory read from the first byte.
                                    imageStream.Seek(0, SeekOrigin.Begin);
                                    await this.ViewModel.ContextFactory.CreateContextAsync(imageStream, photo.Name);
                                }
                            }
                        }
                    }
                }

                // Logged for every deep-link launch, including one where no picture was found.
                var analyticsParams = new Dictionary<string, object>
                {
                    {
                        "Source", this.GetLaunchSource(launchType)
                    }
                };

                this.ViewModel.Nac.LogUserActivity(
                    "ImageEditorPage",
                    "ApplicationLaunchedFromDeeplink",
                    analyticsParams);
            }
        }

        /// <summary>
        /// Resolves the picture by token when one is given. Otherwise it compares only the file
        /// name against every library picture, so same-named pictures in different folders resolve
        /// to the first one enumerated. Example: FilePath "a/b/photo1.jpg" matches the first
        /// picture named photo1.jpg.
        /// </summary>
        private static Microsoft.Xna.Framework.Media.Picture GetPhoto(MediaLibrary lib, string fileId, string filePath)
        {
            if (!string.IsNullOrEmpty(fileId))
            {
                return lib.GetPictureFromToken(fileId);
            }

            if (!string.IsNullOrEmpty(filePath))
            {
                var name = Path.GetFileName(filePath);
                return lib.Pictures.FirstOrDefault(photo => photo.Name == name);
            }

            throw new ArgumentException("File parameter not given");
        }

        /// <summary>
        /// Analytics source label: "PhotoLib" passes through unchanged, and every other Type value,
        /// an empty one included, becomes "OtherApps".
        /// </summary>
        private string GetLaunchSource(string launchParam)
        {
            if (launchParam == "PhotoLib")
            {
                return launchParam;
            }

            return "OtherApps";
        }

        /// <summary>
        /// Taps on the DoF, ColorPop and blur-area controls all go to ToggleChromeVisibility. The
        /// flag flips only when the toggle actually ran, not when it was refused because another
        /// toggle was still in progress.
        /// </summary>
        private async void OnDepthOfFieldToolsControlTap(object sender, EventArgs e)
        {
            if (await ToggleChromeVisibility())
            {
                _chromeVisibilitySetWithTap = !_chromeVisibilitySetWithTap;
            }
        }

        private async void OnColorPopToolsControlTap(object sender, EventArgs e)
        {
            if (await ToggleChromeVisibility())
            {
                _chromeVisibilitySetWithTap = !_chromeVisibilitySetWithTap;
            }
        }

        /// <summary>
        /// Dragging on the DoF surface hides the app bar for the length of the stroke unless a tap
        /// has already set chrome visibility; the completed handler below shows the bar again.
        /// </summary>
        private void OnDofManipulationStarted(object sender, EventArgs eventArgs)
        {
            if(!_chromeVisibilitySetWithTap)
                this.ApplicationBar.IsVisible = false;
        }

        private void OnDofManipulationCompleted(object sender, EventArgs eventArgs)
        {
            if (!_chromeVisibilitySetWithTap)
                this.ApplicationBar.IsVisible = true;
        }

        /// <summary>
        /// ColorPop counterpart of the DoF handlers. OnColorPopColorPopConfirmStateChanged detaches
        /// this handler and the completed one while manual editing shows the confirm button, so
        /// that button stays visible.
        /// </summary>
        private void OnColorpopManipulationStarted(object sender, EventArgs eventArgs)
        {
            if (!_chromeVisibilitySetWithTap)
                this.ApplicationBar.IsVisible = false;
        }

        private void OnColorpopManipulationCompleted(object sender, EventArgs eventArgs)
        {
            if (!_chromeVisibilitySetWithTap)
                this.ApplicationBar.IsVisible = true;
        }

        /// <summary>
        /// Fires when manipulation on the image viewer starts.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="ManipulationDeltaEventArgs"/> instance containing the event data.</param>
        private async void HideChromeOnManipulation(object sender, EventArgs eventArgs)
        {
            // Apply chorme visibility set with tap, only if double tap is not performed.
            if(!_chromeVisibilitySetWithTap)
            {
                // Bound both to the blur-area manipulation-started event and, during reframing, to
                // the viewer's ManipulationDelta. In the second case it runs on every delta, so it
                // can fire many times in one drag.
                this.ApplicationBar.IsVisible = false;

                if (this._currentModule != null)
                {
                    await this._currentModule.HidePanelAsync(HidingMode.HideWithAnimation);
                }
            }

        }

        /// <summary>
        /// Fires when manipulation on the image viewer finishes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="ManipulationCompletedEventArgs"/> instance containing the event data.</param>
        private async void ShowChromeOnManipulationCompleted(object sender, EventArgs eventArgs)
        {
            // Apply chorme visibility set with tap, only if double tap is not performed.
            if (!_chromeVisibilitySetWithTap)
            {
                // Counterpart that shows the bar and the current module's panel again once the
                // drag ends.
                this.ApplicationBar.IsVisible = true;
                if (this._currentModule != null)
                {
                    await this._currentModule.ShowPanelAsync();
                }
            }

        }


        private async void BlurAreaControlOnOnBlurAreaTap(object sender, EventArgs eventArgs)
        {
            if (await ToggleChromeVisibility())
            {
                _chromeVisibilitySetWithTap = !_chromeVisibilitySetWithTap;
            }
        }

        /// <summary>
        /// async void override. The busy indicator goes up before the first await and comes down
        /// after all loading or error handling, so progress is shown while the image loads.
        /// </summary>
        protected override async void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            try
            {
                var reframeAndShowPreview = false;

                this.IsBusyViewModel.TopScreenIndicatorIsVisible = true;
                this.IsBusyViewModel.IsBusy = true;

                // Handlers and the app bar are set up before loading, so busy-state changes during
                // loading can already update the bar.
                this.RegisterEvents();
                this.InitializeApplicationBar();

                // A new navigation takes the picture from the query string, then previews and
                // reframes it. A tombstone restore recovers state and gets the same preview and
                // reframe. Any other mode, such as returning from another page in a live process,
                // only refreshes.
                if (e.NavigationMode == NavigationMode.New)
                {
                    await this.CheckQuerystringAsync();
                    reframeAndShowPreview = true;
                }
                else if (App.WasTombstoned)
                {
                    // Cleared before recovery, so later navigations back to this page are not
                    // treated as tombstone restores.
                    App.WasTombstoned = false;
                    await this.ViewModel.RecoverFromTombstoneAsync();

                    // Flag to withoutRoiManipulation during ReframeAndShowPreview.
                    reframeAndShowPreview = true;
                }

                // Tool panels, the reframe ratio and the blur area are reset on every visit before
                // editing starts.
                this.ViewModel.InitToolPanels();
                this.ReframeToolsControl.SetupOriginRatio();
                this.BlurAreaControl.ResetBlurArea();

                await this.InitImageEditingAsync(reframeAndShowPreview);
            }
            catch (FileNotFoundException)
            {
                // Each failure shows a dialog whose close callback leaves the page through
                // NavigateBackOrTerminate. The specific file errors are caught before the generic
                // case.
                SystemDialogs.ShowFileNotFoundErrorDialog(this.OnNavigatedToErrorMessageClosed);
            }
            catch (UnsupportedFileException)
            {
                SystemDialogs.ShowPictureNotSupportedDialog(this.OnNavigatedToErrorMessageClosed);
            }
            catch (Exception)
            {
                SystemDialogs.ShowGenericErrorDialog(this.OnNavigatedToErrorMessageClosed);
            }

            // Reached after success and also after an error dialog has been started, because the
            // dialogs report back through a callback instead of returning a result here.
            this.IsBusyViewModel.IsBusy = false;
        }

        /// <summary>
        /// The dialog result arrives through an IAsyncResult callback, so navigation is posted to
        /// the page dispatcher to run on the UI thread.
        /// </summary>
        void OnNavigatedToErrorMessageClosed(IAsyncResult result)
        {
            Dispatcher.BeginInvoke(this.NavigateBackOrTerminate);
        }

        /// <summary>
        /// Back is always cancelled before any await, because an async void override returns to its
        /// caller at the first await; leaving the page is then done explicitly through
        /// NavigateBackOrTerminate. Checks run in priority order: save overlay, pending operation,
        /// open tool or edit mode, unsaved changes, then leave.
        /// </summary>
        protected override async void OnBackKeyPress(CancelEventArgs e)
        {
            e.Cancel = true;
            base.OnBackKeyPress(e);

            // The save overlay only appears after a successful save, so back here closes it and
            // leaves the page.
            if (this._saveFtuVisible)
            {
                this.HideSavingFTU();
                this.NavigateBackOrTerminate();
                return;
            }

            this.FloatingTextViewModel.ClearTitleHintText();
            this.FloatingTextViewModel.ClearSeletedToolName();

            // A close, switch or save is still running: it is cancelled and the module is forced
            // shut without animation. Example: a back press during the panel hide animation
            // started by a previous back press ends up here.
            if (this._cancellationTokenSource != null)
            {
                this._cancellationTokenSource.Cancel();
                await this.CloseModuleAsync(HidingMode.HideWithoutAnimation, CancellationToken.None);
                this._cancellationTokenSource = null;
                return;
            }

            // With a tool open, back first leaves DoF mask editing or a non-idle ColorPop state,
            // passing false to both. Only a further back press closes the module.
            if (this.ViewModel.IsToolPanelActive)
            {
                if (this.ViewModel.ActiveModule == ToolGroupId.DepthOfField && this.DepthOfFieldToolsControl.IsEditActive)
                {
                    this.DepthOfFieldToolsControl.CloseMaskEditing(false);
                    return;
                }

                if (this.ViewModel.ActiveModule == ToolGroupId.ColorPop && this.ColorPopToolsControl.EditingState != ColorPopEditingState.Idle)
                {
                    this.ColorPopToolsControl.CloseColorPopTool(false);
                    return;
                }

                // The token source is stored in the field, so a second back press during this
                // animated close reaches the cancellation branch above.
                this._cancellationTokenSource = new CancellationTokenSource();

                await this.CloseModuleAsync(HidingMode.HideWithAnimation, this._cancellationTokenSource.Token);
                this._cancellationTokenSource = null;
                return;
            }

            // Unsaved edits trigger a prompt, unless a copy made with Save as copy still matches
            // the current state.
            if (this.ViewModel.IsImageModified && !_savedCopyContainsLatestChanges)
            {
                SystemDialogs.ShowSaveConfirmationDialog(this.OnSaveConfirmation);
                return;
            }

            this.NavigateBackOrTerminate();
        }

        /// <summary>
        /// Teardown order: leave DoF mask editing, cancel work in flight, remove the save overlay,
        /// unlock orientation, close the module and pipeline, then detach handlers. Because this
        /// override is async void, base.OnNavigatedFrom runs only after the awaits in
        /// CloseImageEditingAsync complete.
        /// </summary>
        protected override async void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (this.ViewModel.IsToolPanelActive && this.ViewModel.ActiveModule == ToolGroupId.DepthOfField)
            {
                if (this.DepthOfFieldToolsControl.IsEditActive)
                {
                    this.DepthOfFieldToolsControl.CloseMaskEditing(false);
                }
            }

            this.FloatingTextViewModel.ClearSeletedToolName();

            // This only cancels; the method that created the token source resets the field when
            // its await returns.
            if (this._cancellationTokenSource != null)
            {
                this._cancellationTokenSource.Cancel();
            }

            if (this._saveFtuVisible)
            {
                this.HideSavingFTU();
            }

            UnlockOrientation();

            await this.CloseImageEditingAsync();

            this.UnregisterEvents();
            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Button 0 saves and leaves on success, button 1 leaves without saving, and a dismissed
        /// dialog (null) keeps the user on the page. The work is posted to the page dispatcher so
        /// it runs on the UI thread.
        /// </summary>
        private void OnSaveConfirmation(IAsyncResult result)
        {
            int? choice = SystemDialogs.EndShowMessageBox(result);

            if (choice != null)
            {
                this.Dispatcher.BeginInvoke(async () =>
                {
                    if (choice.Value == 0)
                    {
                        this._cancellationTokenSource = new CancellationTokenSource();

                        await this.SaveAfterConfirmationAsync(this._cancellationTokenSource.Token);
                        this._cancellationTokenSource = null;
                    }
                    else if (choice.Value == 1)
                    {
                        this.NavigateBackOrTerminate();
                    }
                });
            }
        }

        /// <summary>
        /// The viewer and bar items are disabled before saving so no edits land during the save. A
        /// local image (IsLocalImage) is overwritten with SavingMode.Replace, and any other source
        /// is written as a new copy. Success leaves the page; failure shows an error dialog and
        /// keeps the user here.
        /// </summary>
        private async Task SaveAfterConfirmationAsync(CancellationToken token)
        {
            this.imageViewer.IsEnabled = false;
            this.EnableApplicationBarButtons(false);

            if (this.ViewModel.Ctx.Photo.IsLocalImage)
            {
                if (await this.SaveAsync(SavingMode.Replace, token))
                {
                    this.ViewModel.LogSaveActionToNac("SavedFromDialog", "Copy");
                    this.NavigateBackOrTerminate();
                }
                else
                {
                    SystemDialogs.ShowSaveErrorDialog();
                }

                return;
            }

            if (await this.SaveAsync(SavingMode.SaveAsCopy, token))
            {
                this.ViewModel.LogSaveActionToNac("SavedFromDialog", "Replace");
                this.NavigateBackOrTerminate();
            }
            else
            {
                SystemDialogs.ShowSaveErrorDialog();
            }
        }

        /// <summary>
        /// Go back if possible. Else terminate the app.
        /// </summary>
        private void NavigateBackOrTerminate()
        {
            // With a back stack, viewer rendering is shut down before going back. Without one, for
            // example when a deep link opened this page first, analytics are stopped and the app
            // terminates.
            if (this.NavigationService.CanGoBack)
            {
                imageViewer.DeInitRendering();
                this.NavigationService.GoBack();

                return;
            }

            this.ViewModel.Nac.Stop();
            App.Current.Terminate();
        }

        /// <summary>
        /// Closes the module.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="newModule">The new module ID</param>
        /// <param name="appClosing">Should be true if the safe closing is due to app closing</param>
        /// <returns>
        /// task with no result.
        /// </returns>
        private async Task CloseModuleAsync(HidingMode mode, CancellationToken cancellationToken, ToolGroupId newModule = ToolGroupId.Undefined, bool appClosing = false)
        {
            // ActiveModule is switched to the next module before anything closes, so a
            // HideAndActivate hide that ends in ShowSelectedToolPanel opens newModule. Example:
            // with Blur active and Filters requested, ActiveModule becomes Filters, the blur
            // controls deactivate, and HideToolPanelAsync hides the blur panel and then shows
            // Filters.
            ToolGroupId moduleToClose = this.ViewModel.ActiveModule;
            this.ViewModel.ActiveModule = newModule;            

            switch (moduleToClose)
            {
                case ToolGroupId.Reframe:
                    // Reframe close: the viewer handlers hooked by ActivateSPVModule are detached
                    // while the busy indicator is shown.
                    this.IsBusyViewModel.IsBusyMode = IsBusyMode.Default;
                    this.IsBusyViewModel.IsBusy = true;
                    imageViewer.ManipulationDelta -= this.HideChromeOnManipulation;
                    imageViewer.ManipulationCompleted -= this.ShowChromeOnManipulationCompleted;
                    try
                    {
                        // An animated close commits the crop, first clearing DoF, blur and color
                        // pop if the ROI moved. A close without animation (back cancellation,
                        // revert, leaving the page) restores the original ratio and discards ROI
                        // edits, except during a revert, when RevertROIChanges is skipped.
                        if (mode != HidingMode.HideWithoutAnimation)
                        {
                            this.ResetDofBlurAndColorPopIfRoiHasChanged(false);
                            await this.ReframeToolsControl.ProcessReframingAsync(cancellationToken);
                        }
                        else
                        {
                            this.ReframeToolsControl.SetupOriginRatio();
                            if (!_isRevertingToOriginal)
                            {
                                this.ReframeToolsControl.RevertROIChanges();
                            }
                        }

                        // The SPV control is torn down on every path that gets this far. Unless
                        // the page is closing, the normal viewer is reattached and refreshed with
                        // the new editing state.
                        this.ReframeToolsControl.DeInitSPV();

                        if (!appClosing)
                        {
                            this.ActivateImageViewerModule();
                            await this.ViewModel.RefreshEditingStateAsync();
                            imageViewer.SetOrientationNow(this.Orientation);
                        }

                        // Bug fix 5463: Asynchronous and synchronous call of reframing can lead to conflict.
                        // This need some in years thinking, but solves the problem
                        return;
                    }
                    catch (OperationCanceledException)
                    {

                    }
                    finally
                    {
                        // this code path to get executed regardless of whether an exception is thrown or not
                        this.IsBusyViewModel.IsBusy = false;
                    }

                    // Reached only after OperationCanceledException. A Reframe close that
                    // completes returns inside the try and never calls HideToolPanelAsync, and
                    // when the token passed in is cancelled, that call does nothing.
                    break;
                // DoF, ColorPop and Blur lock orientation and disable zoom while open, so closing
                // any of them enables zoom again and marks orientation to be unlocked once the
                // hide has finished.
                case ToolGroupId.DepthOfField:
                    this.DepthOfFieldToolsControl.Deactivate();
                    this.RemoveEditingControl(this._dofEditingControl);
                    this.EnableZoom();                   
                    _unlockOrientation = true;
                    break;
                case ToolGroupId.ColorPop:
                    this.RemoveEditingControl(this._colorPopEditingControl);
                    this.ColorPopToolsControl.Deactivate();
                    this.EnableZoom();
                    _unlockOrientation = true;
                    break;
                case ToolGroupId.Blur:
                    this.BlurAreaControl.Deactivate();
                    this.BlurToolsControl.Deactivate();
                    this.EnableZoom();
                    _unlockOrientation = true;
                    break;
            }

            // Reached for every module except a Reframe close that completed without cancellation.
            await this.HideToolPanelAsync(mode, cancellationToken);
        }

        /// <summary>
        /// Undoes the two switches turned off by DisableZooming; the zoom reset done there is not
        /// restored.
        /// </summary>
        private void EnableZoom()
        {
            this.imageViewer.ZoomingEnabled = true;
            this.imageViewer.EnableDoubleTapToZoom = true;
        }

        /// <summary>
        /// Blur may depend on ROI, Dof mask too, reset them if ROI changed
        /// </summary>
        private void ResetDofBlurAndColorPopIfRoiHasChanged(bool resetInFiltersPipeline)
        {
            // RoiChanged comes from the reframe control. CloseModuleAsync passes false for
            // resetInFiltersPipeline and SaveAsync passes true; ColorPop is reset without that
            // flag.
            if (this.ReframeToolsControl.RoiChanged)
            {
                this.ViewModel.ResetBlur(resetInFiltersPipeline);
                this.ViewModel.ResetDepthOfField(resetInFiltersPipeline);
                this.ColorPopToolsControl.ResetColorPop();
            }
        }

        /// <summary>
        /// Changes the module.
        /// </summary>
        /// <param name="toolGroupId">The tool group id.</param>
        /// <returns>
        /// task with no result.
        /// </returns>
        private async Task ChangeModule(ToolGroupId toolGroupId)
        {
            // Each call creates a new token source, replacing any previous one in the field, and
            // clears the field at the end; a back press in between cancels this token.
            this.FloatingTextViewModel.ClearTitleHintText();
            this._cancellationTokenSource = new CancellationTokenSource();
            var token = this._cancellationTokenSource.Token;

            // A panel that is still animating is stopped and hidden before the new request is
            // handled.
            if (this._currentModule != null && this._currentModule.IsInTransition)
            {
                this._currentModule.StopTransitionAndHide();
            }

            // Four cases. Nothing open: open the requested module. Same module already active but
            // _currentModule is another control: show its panel. A different module requested:
            // close the current one with HideAndActivate, which opens the new one. Otherwise (same
            // module with its own control, or Undefined): close with animation. Example: with
            // Filters open, tapping the Filters button again takes the last case and closes it.
            if (this.ViewModel.ActiveModule == ToolGroupId.Undefined && toolGroupId != ToolGroupId.Undefined)
            {
                this.ViewModel.ActiveModule = toolGroupId;
                await this.ShowSelectedToolPanel(token);

                // If the back key cancelled while the panel was opening, the partly opened module
                // is closed without animation.
                if (token.IsCancellationRequested)
                {
                    this.FloatingTextViewModel.ClearTitleHintText();
                    this.FloatingTextViewModel.ClearSeletedToolName();
                    await this.CloseModuleAsync(HidingMode.HideWithoutAnimation, CancellationToken.None);
                }
            }
            else if (this.ViewModel.ActiveModule == toolGroupId && this.ViewModel.ActiveModule != this._currentModule.UiControlId)
            {
                // The module is already recorded as active, so only its panel needs showing.
                await this.ShowSelectedToolPanel(token);
            }
            else if (this.ViewModel.ActiveModule != toolGroupId && toolGroupId != ToolGroupId.Undefined)
            {
                // toolGroupId is passed to CloseModuleAsync, which makes it the active module
                // before hiding, so the hide ends by opening it.
                await this.CloseModuleAsync(HidingMode.HideAndActivate, token, toolGroupId);
            }
            else
            {
                await this.CloseModuleAsync(HidingMode.HideWithAnimation, token);
            }

            this._cancellationTokenSource = null;
        }

        /// <summary>
        /// Nothing happens when no module is set, the token is already cancelled, or HidePanelAsync
        /// returns false. HideWithAnimation keeps _currentModule so a later tap can show the same
        /// panel again; HideWithoutAnimation forgets it.
        /// </summary>
        private async Task HideToolPanelAsync(HidingMode mode, CancellationToken cancellationToken)
        {
            if (this._currentModule != null && !cancellationToken.IsCancellationRequested && await this._currentModule.HidePanelAsync(mode, cancellationToken))
            {
                switch (mode)
                {
                    case HidingMode.HideAndActivate:
                        await this.ShowSelectedToolPanel(cancellationToken);
                        break;
                    case HidingMode.HideWithAnimation:
                        if (this._unlockOrientation)
                        {
                            this.UnlockOrientation();
                        }
                        this.UnsetAllAppBarButtons();
                        break;
                    case HidingMode.HideWithoutAnimation:
                        if (this._unlockOrientation)
                        {
                            this.UnlockOrientation();
                        }
                        this._currentModule = null;
                        this.UnsetAllAppBarButtons();
                        break;
                }
            }
        }

        /// <summary>
        /// Shows the selected tool panel.
        /// </summary>
        /// <param name="token">The cancellation token.</param>
        /// <returns>
        /// Task with no result.
        /// </returns>
        private async Task ShowSelectedToolPanel(CancellationToken token)
        {
            // Points _currentModule at the control for ActiveModule and activates it. Blur, DoF
            // and ColorPop first reset and disable zoom and lock orientation. DoF and ColorPop
            // also create their overlay and await an activation that the token can cancel.
            switch (this.ViewModel.ActiveModule)
            {
                case ToolGroupId.Undefined:
                    return;

                case ToolGroupId.Reframe:
                    this._currentModule = this.ReframeToolsControl;
                    this.ActivateSPVModule();
                    break;

                case ToolGroupId.Filters:
                    this._currentModule = this.FilterToolsControl;
                    break;

                case ToolGroupId.Adjust:
                    this._currentModule = this.AdjustToolsControl;
                    this.AdjustToolsControl.Activate();
                    break;

                case ToolGroupId.Blur:
                    {
                        this._currentModule = this.BlurToolsControl;
                        this.DisableZooming();
                        this.RotateAndLockOrientation();
                        this.BlurToolsControl.Activate();
                        this.BlurAreaControl.Activate();
                    }
                    break;
                case ToolGroupId.DepthOfField:
                    this._currentModule = this.DepthOfFieldToolsControl;
                    this.DisableZooming();
                    this.RotateAndLockOrientation();
                    this._dofEditingControl = this.CreateDepthOfFieldEditingControl();
                    await this.DepthOfFieldToolsControl.ActivateAsync(this._dofEditingControl, token);
                    break;
                case ToolGroupId.ColorPop:
                    this._currentModule = this.ColorPopToolsControl;
                    this.DisableZooming();
                    this.RotateAndLockOrientation();
                    this._colorPopEditingControl = this.CreateColorPopEditingControl();
                    await this.ColorPopToolsControl.Activate(this._colorPopEditingControl, token);
                    break;
            }

            // A cancelled activation stops before the panel is shown and leaves the cleanup to the
            // caller.
            if (token.IsCancellationRequested)
            {
                return;
            }

            // The title shows the root item name configured for the active tool group.
            this.FloatingTextViewModel.SelectedToolName = ItemsViewModelsFactory.ItemsConfiguration.RootItemStore[this.ViewModel.ActiveModule].ItemName;
            await this._currentModule.ShowPanelAsync();
            // Set only if a locking module was closed on the way here and the new module does not
            // lock. Example: Blur to Filters unlocks; Blur to DoF stays locked because
            // RotateAndLockOrientation has already cleared the flag.
            if (this._unlockOrientation)
            {
                this.UnlockOrientation();
            }
        }

        private void DisableZooming()
        {
            // Zoom is reset first, so the image is shown unzoomed while zooming is off.
            imageViewer.ResetZoom();
            imageViewer.EnableDoubleTapToZoom = false;
            imageViewer.ZoomingEnabled = false;
        }

        private DepthOfFieldEditingControl CreateDepthOfFieldEditingControl()
        {
            // The overlay pivots on its left edge, centred vertically. In LandscapeRight it is
            // anchored top-right; in every other orientation it stretches, the same rule the
            // orientation handlers apply later.
            var editingControl = new DepthOfFieldEditingControl
            {
                RenderTransformOrigin = new Point(0.0, 0.5)
            };

            if (this.Orientation == PageOrientation.LandscapeRight)
            {
                editingControl.HorizontalAlignment = HorizontalAlignment.Right;
                editingControl.VerticalAlignment = VerticalAlignment.Top;
            }
            else
            {
                editingControl.HorizontalAlignment = HorizontalAlignment.Stretch;
                editingControl.VerticalAlignment = VerticalAlignment.Stretch;
            }

            // Inserted at index 1: above the first child of the drawing surface and below children
            // added later with Add, such as the first-run overlays.
            this.DrawingSurfaceBackground.Children.Insert(1, editingControl);
            return editingControl;
        }

        private void RemoveEditingControl(UIElement editingControl)
        {
            this.DrawingSurfaceBackground.Children.Remove(editingControl);
            editingControl = null;
        }

        private ColorPopEditingControl CreateColorPopEditingControl()
        {
            // Same placement rules as the DoF overlay, but hit testing is off, so touches pass
            // through to the elements beneath it.
            var colorPopEditingControl = new ColorPopEditingControl()
            {
                RenderTransformOrigin = new Point(0.0, 0.5),
                IsHitTestVisible = false
            };

            if (this.Orientation == PageOrientation.LandscapeRight)
            {
                colorPopEditingControl.HorizontalAlignment = HorizontalAlignment.Right;
                colorPopEditingControl.VerticalAlignment = VerticalAlignment.Top;
            }
            else
            {
                colorPopEditingControl.HorizontalAlignment = HorizontalAlignment.Stretch;
                colorPopEditingControl.VerticalAlignment = VerticalAlignment.Stretch;
            }

            this.DrawingSurfaceBackground.Children.Insert(1, colorPopEditingControl);
            return colorPopEditingControl;
        }

        private void RotateAndLockOrientation()
        {
            // Locks the page to the orientation opposite the photo's: a landscape photo forces
            // portrait, and a photo with any other orientation forces landscape. Clearing
            // _unlockOrientation here stops a pending unlock from undoing this lock.
            this._unlockOrientation = false;
            if (this.ViewModel.Ctx.Photo.Orientation == ImageOrientation.Landscape)
            {
                SupportedOrientations = SupportedPageOrientation.Portrait;
                return;
            }

            SupportedOrientations = SupportedPageOrientation.Landscape;
        }

        private void UnlockOrientation()
        {
            // Also clears the pending-unlock flag, because the unlock has now happened.
            this._unlockOrientation = false;
            SupportedOrientations = SupportedPageOrientation.PortraitOrLandscape;
        }

        #endregion

        #region BottomToolsPanelOven

        private async void AppBarButtonOnClick(object sender, EventArgs eventArgs)
        {
            // Unlike menu items, buttons are not blocked while busy. The icon is toggled before
            // the module change is awaited.
            DelayAppBarActionIfNeeded();

            var index = this.ApplicationBar.Buttons.IndexOf(sender);

            this.SetAppBarButton(index);

            await this.ChangeModule(this.GetModule(index));
        }        

        #endregion

        /// <summary>
        /// Needed for wp 8 amber bug on application bar close.
        /// </summary>
        private void DelayAppBarActionIfNeeded()
        {
            // Blocks the calling thread for 150 ms, but only while Reframe is active and the app
            // bar menu was last reported open.
            if (this.ViewModel.ActiveModule == ToolGroupId.Reframe && _applicationBarIsMenuVisible)
            {
                System.Threading.Thread.Sleep(150);
            }
        }

        #region ApplicationMenu

        private async void AppBarMenuItemOnClick(object sender, EventArgs eventArgs)
        {
            // Menu actions are ignored while the busy indicator is up.
            if (this.IsBusyViewModel.IsBusy)
            {
                return;
            }

            DelayAppBarActionIfNeeded();

            // Any pressed button icon is reset before the menu action runs.
            this.UnsetAllAppBarButtons();

            // IndexOf returns -1 for an unknown sender, which falls to the default case.
            int itemIndex = this.ApplicationBar.MenuItems.IndexOf(sender);
            switch (itemIndex)
            {
                // dof
                case 0:
                    // On first DoF use, a persisted dofFTU setting records that the overlay was
                    // shown, the page is locked to portrait and the bar items are disabled. The
                    // module opens only after OK, in OnFirstTimeDofOkBtnClick. The setting is
                    // saved before the overlay is dismissed, so the overlay appears at most once.
                    if (!IsolatedStorageSettings.ApplicationSettings.Contains("dofFTU"))
                    {
                        this.EnableApplicationBarButtons(false);
                        this.SupportedOrientations = SupportedPageOrientation.Portrait;
                        IsolatedStorageSettings.ApplicationSettings.Add("dofFTU", "true");
                        IsolatedStorageSettings.ApplicationSettings.Save();

                        var dofFtu = new FtuDof(this._aspectRatio == AspectRatio.AspectRatio16x9);
                        dofFtu.OnOkBtnClick = this.OnFirstTimeDofOkBtnClick;
                        dofFtu.Visibility = Visibility.Visible;
                        this.DrawingSurfaceBackground.Children.Add(dofFtu);
                    }
                    else
                    {
                        await this.ChangeModule(ToolGroupId.DepthOfField);
                    }
                    break;

                // color pop
                case 1:
                    await this.ChangeModule(ToolGroupId.ColorPop);
                    break;

                // save
                case 2:
                    // Replace save: after a success, the first-run save overlay is shown once
                    // (saveFTU); on later saves the page is left straight away.
                    this._cancellationTokenSource = new CancellationTokenSource();

                    if (await this.SaveAsync(SavingMode.Replace, this._cancellationTokenSource.Token))
                    {
                        this.ViewModel.LogSaveActionToNac("SavedFromMenu", "Replace");
                        if (!IsolatedStorageSettings.ApplicationSettings.Contains("saveFTU"))
                        {
                            this._saveFtuVisible = true;
                            this.EnableApplicationBarButtons(false);
                            this.SupportedOrientations = SupportedPageOrientation.Portrait;
                            IsolatedStorageSettings.ApplicationSettings.Add("saveFTU", "true");
                            var saveFtu = new FtuSave();
                            saveFtu.OnOkBtnClick = this.OnFirstTimeSaveOkClick;
                            saveFtu.Visibility = Visibility.Visible;
                            this.DrawingSurfaceBackground.Children.Add(saveFtu);
                            IsolatedStorageSettings.ApplicationSettings.Save();
                        }
                        else
                        {
                            this.NavigateBackOrTerminate();
                        }
                    }
                    else
                    {
                        SystemDialogs.ShowSaveErrorDialog();
                    }

                    this._cancellationTokenSource = null;
                    break;

                // save as new
                case 3:
                    // Save as copy keeps the user on the page. Listeners on ImageAdjust and ROI
                    // changes clear _savedCopyContainsLatestChanges at the next edit, so the back
                    // key prompts again only after further changes.
                    this._cancellationTokenSource = new CancellationTokenSource();

                    if (await this.SaveAsync(SavingMode.SaveAsCopy, this._cancellationTokenSource.Token))
                    {
                        this.ViewModel.LogSaveActionToNac("SavedFromMenu", "Copy");
                        this.ViewModel.Ctx.ImageAdjust.PropertyChanged += ImageAdjust_PropertyChanged;
                        this.ViewModel.ReframeViewModel.RoiChanged += ReframeViewModel_RoiChanged;
                        this._savedCopyContainsLatestChanges = true;
                    }
                    else
                    {
                        SystemDialogs.ShowSaveErrorDialog();
                    }

                    this._cancellationTokenSource = null;
                    break;

                // revert
                case 4:

                    // Editing state is rolled back only when the view model reports that a revert
                    // happened; the open module is then force-closed without animation.
                    if (await this.ViewModel.RevertToOriginal())
                    {
                        this._isRevertingToOriginal = true;
                        this._cancellationTokenSource = new CancellationTokenSource();

                        try
                        {
                            // When Reframe is active, CloseModuleAsync refreshes editing state
                            // itself because appClosing is false, so only the other modules need
                            // the explicit refresh.
                            if (this.ViewModel.ActiveModule == ToolGroupId.Reframe)
                            {
                                await this.CloseModuleAsync(HidingMode.HideWithoutAnimation, this._cancellationTokenSource.Token);
                            }
                            else
                            {
                                await this.CloseModuleAsync(HidingMode.HideWithoutAnimation, this._cancellationTokenSource.Token);
                                await this.ViewModel.RefreshEditingStateAsync();
                            }
                        }
                        finally
                        {
                            // Reset even if closing throws.
                            this._isRevertingToOriginal = false;
                            this._cancellationTokenSource = null;
                        }
                    }

                    break;

                // about
                case 5:
                    // Navigation waits 200 ms; the handler is added here and removed on the first
                    // tick.
                    this._aboutPageTimer.Tick += this.AboutPageTimerOnTick;
                    this._aboutPageTimer.Start();
                    break;

                default:
                    // Any index outside 0 to 5 is rejected.
                    throw new InvalidOperationException(string.Format("Invalid menu item, index: {0}", itemIndex));
            }
        }

        #endregion

        /// <summary>
        /// One-shot handler: the first ROI change after a save as copy marks the copy as out of
        /// date and detaches both listeners. ImageAdjust_PropertyChanged does the same for any
        /// adjustment property change.
        /// </summary>
        private void ReframeViewModel_RoiChanged(object sender, EventArgs e)
        {
            _savedCopyContainsLatestChanges = false;
            this.ViewModel.ReframeViewModel.RoiChanged -= ReframeViewModel_RoiChanged;
            this.ViewModel.Ctx.ImageAdjust.PropertyChanged -= ImageAdjust_PropertyChanged;
        }

        private void ImageAdjust_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _savedCopyContainsLatestChanges = false;
            this.ViewModel.ReframeViewModel.RoiChanged -= ReframeViewModel_RoiChanged;
            this.ViewModel.Ctx.ImageAdjust.PropertyChanged -= ImageAdjust_PropertyChanged;
        }

        private async void OnFirstTimeDofOkBtnClick()
        {
            // The overlay was appended with Add, so it is looked up as the last child of the
            // drawing surface; the DoF module opens only once the overlay is gone.
            this.EnableApplicationBarButtons(true);
            var ftu = this.DrawingSurfaceBackground.Children.Last() as FtuDof;
            ftu.OnOkBtnClick = null;
            ftu.Visibility = System.Windows.Visibility.Collapsed;
            this.DrawingSurfaceBackground.Children.Remove(ftu);
            await this.ChangeModule(ToolGroupId.DepthOfField);
        }

        /// <summary>
        /// OK on the save overlay leaves the page, the same as pressing back while it is shown.
        /// </summary>
        private void OnFirstTimeSaveOkClick()
        {
            this.HideSavingFTU();
            this.NavigateBackOrTerminate();
        }

        private void HideSavingFTU()
        {
            // Restores the free orientation that was locked when the overlay appeared, then
            // removes the overlay, found as the last child of the drawing surface. Bar items are
            // not enabled again here, since OnBackKeyPress and OnFirstTimeSaveOkClick leave the
            // page right after.
            this.SupportedOrientations = SupportedPageOrientation.PortraitOrLandscape;

            var ftu = this.DrawingSurfaceBackground.Children.Last() as FtuSave;
            ftu.OnOkBtnClick = null;
            ftu.Visibility = System.Windows.Visibility.Collapsed;
            this.DrawingSurfaceBackground.Children.Remove(ftu);
            this._saveFtuVisible = false;
        }

        protected override void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            // While the reframe (SPV) module is active, the viewer's orientation is left
            // unchanged; otherwise it follows the page.
            if (imageViewer != null && !this.ViewModel.IsSpvModuleActive)
            {
                imageViewer.SetOrientation(e.Orientation);
            }

            // Landscape and LandscapeLeft share the left layout; every portrait value falls to the
            // default case.
            switch (e.Orientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                    this.SetControlsToLandscapeLeft(e.Orientation);
                    break;

                case PageOrientation.LandscapeRight:
                    this.SetControlsToLandscapeRight(e.Orientation);
                    break;

                default:
                    this.SetControlsToPortrait(e.Orientation);
                    break;
            }

            base.OnOrientationChanged(e);
        }

        private void AboutPageTimerOnTick(object sender, EventArgs e)
        {
            // Detached and stopped first, so navigation happens once per tick.
            this._aboutPageTimer.Tick -= this.AboutPageTimerOnTick;
            this._aboutPageTimer.Stop();
            this.NavigationService.Navigate(new Uri("/Views/AboutPage.xaml", UriKind.Relative));
        }        

        /// <summary>
        /// Returns false if the token is cancelled before SaveJPEGAsync runs, and otherwise the
        /// result of SaveJPEGAsync. With Reframe open, the pending crop is committed first,
        /// clearing ROI-dependent effects in the pipeline as well. The reframed image is then
        /// reloaded into the pipeline, so the saved JPEG includes it.
        /// </summary>
        private async Task<bool> SaveAsync(SavingMode mode, CancellationToken token)
        {
            bool isSuccess = false;

            this.IsBusyViewModel.IsBusy = true;

            // Progress text depends on the mode; any other mode keeps the previous text.
            if (mode == SavingMode.Replace)
            {
                this.IsBusyViewModel.InProgressText = AppResources.NLNokiaCreativeStudioSavingProgressText;
            }
            else if (mode == SavingMode.SaveAsCopy)
            {
                this.IsBusyViewModel.InProgressText = AppResources.NLNokiaCreativeStudioSavingCopyProgressText;
            }

            if (this.ViewModel.ActiveModule == ToolGroupId.Reframe)
            {
                this.ResetDofBlurAndColorPopIfRoiHasChanged(true);
                await this.ReframeToolsControl.ProcessReframingAsync(token);

                if (!token.IsCancellationRequested)
                {
                    await this.ViewModel.LoadImageToFilterPipeLineAsync();
                }
            }

            if (!token.IsCancellationRequested)
            {
                isSuccess = await this.ViewModel.SaveJPEGAsync(mode, token);
            }

            // The busy indicator comes down before returning, whether the save ran or was
            // cancelled.
            this.IsBusyViewModel.IsBusy = false;

            return isSuccess;
        }

        /// <summary>
        /// Portrait layout: each tool panel docks to the bottom at full width with TranslateY 1,
        /// and the blur area and editing overlays stretch over the image. Each panel's
        /// OnOrientationChanged then receives the new orientation.
        /// </summary>
        private void SetControlsToPortrait(PageOrientation orientation)
        {
            this.FloatingTextControl.ChangeOrientation(orientation);

            this.AdjustToolsControl.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.AdjustToolsControl.VerticalAlignment = VerticalAlignment.Bottom;
            this.AdjustToolsControl.RenderTransform = new CompositeTransform { TranslateY = 1 };
            ((RotatingControlBase)this.AdjustToolsControl).OnOrientationChanged(orientation);

            this.FilterToolsControl.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.FilterToolsControl.VerticalAlignment = VerticalAlignment.Bottom;
            this.FilterToolsControl.RenderTransform = new CompositeTransform { TranslateY = 1 };
            ((RotatingControlBase)this.FilterToolsControl).OnOrientationChanged(orientation);

            this.ReframeToolsControl.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.ReframeToolsControl.VerticalAlignment = VerticalAlignment.Bottom;
            this.ReframeToolsControl.RenderTransform = new CompositeTransform { TranslateY = 1 };
            ((RotatingControlBase)this.ReframeToolsControl).OnOrientationChanged(orientation);

            this.BlurToolsControl.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.BlurToolsControl.VerticalAlignment = VerticalAlignment.Bottom;
            this.BlurToolsControl.RenderTransform = new CompositeTransform { TranslateY = 1 };
            ((RotatingControlBase)BlurToolsControl).OnOrientationChanged(orientation);

            this.DepthOfFieldToolsControl.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.DepthOfFieldToolsControl.VerticalAlignment = VerticalAlignment.Bottom;
            this.DepthOfFieldToolsControl.RenderTransform = new CompositeTransform { TranslateY = 1 };
            ((RotatingControlBase)this.DepthOfFieldToolsControl).OnOrientationChanged(orientation);

            this.BlurAreaControl.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.BlurAreaControl.VerticalAlignment = VerticalAlignment.Stretch;
            BlurAreaControl.OnOrientationChanged(orientation);

            if (this._dofEditingControl != null)
            {
                this._dofEditingControl.HorizontalAlignment = HorizontalAlignment.Stretch;
                this._dofEditingControl.VerticalAlignment = VerticalAlignment.Stretch;
            }

            this.ColorPopToolsControl.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.ColorPopToolsControl.VerticalAlignment = VerticalAlignment.Bottom;
            this.ColorPopToolsControl.RenderTransform = new CompositeTransform { TranslateY = 1 };
            ((RotatingControlBase)this.ColorPopToolsControl).OnOrientationChanged(orientation);

            if (this._colorPopEditingControl != null)
            {
                this._colorPopEditingControl.HorizontalAlignment = HorizontalAlignment.Stretch;
                this._colorPopEditingControl.VerticalAlignment = VerticalAlignment.Stretch;
            }
        }

        /// <summary>
        /// LandscapeRight layout: panels dock to the left edge at full height with TranslateX -1,
        /// and the blur area and editing overlays are anchored top-right, matching how the overlays
        /// are first placed in this orientation.
        /// </summary>
        private void SetControlsToLandscapeRight(PageOrientation orientation)
        {
            this.FloatingTextControl.ChangeOrientation(orientation);

            this.AdjustToolsControl.HorizontalAlignment = HorizontalAlignment.Left;
            this.AdjustToolsControl.VerticalAlignment = VerticalAlignment.Stretch;
            this.AdjustToolsControl.RenderTransform = new CompositeTransform { TranslateX = -1 };
            ((RotatingControlBase)this.AdjustToolsControl).OnOrientationChanged(orientation);

            this.FilterToolsControl.HorizontalAlignment = HorizontalAlignment.Left;
            this.FilterToolsControl.VerticalAlignment = VerticalAlignment.Stretch;
            this.FilterToolsControl.RenderTransform = new CompositeTransform { TranslateX = -1 };
            ((RotatingControlBase)this.FilterToolsControl).OnOrientationChanged(orientation);

            this.ReframeToolsControl.HorizontalAlignment = HorizontalAlignment.Left;
            this.ReframeToolsControl.VerticalAlignment = VerticalAlignment.Stretch;
            this.ReframeToolsControl.RenderTransform = new CompositeTransform { TranslateX = -1 };
            ((RotatingControlBase)this.ReframeToolsControl).OnOrientationChanged(orientation);

            this.BlurToolsControl.HorizontalAlignment = HorizontalAlignment.Left;
            this.BlurToolsControl.VerticalAlignment = VerticalAlignment.Stretch;
            this.BlurToolsControl.RenderTransform = new CompositeTransform { TranslateX = -1 };
            ((RotatingControlBase)this.BlurToolsControl).OnOrientationChanged(orientation);

            this.DepthOfFieldToolsControl.HorizontalAlignment = HorizontalAlignment.Left;
            this.DepthOfFieldToolsControl.VerticalAlignment = VerticalAlignment.Stretch;
            this.DepthOfFieldToolsControl.RenderTransform = new CompositeTransform { TranslateX = -1 };
            ((RotatingControlBase)this.DepthOfFieldToolsControl).OnOrientationChanged(orientation);

            this.BlurAreaControl.HorizontalAlignment = HorizontalAlignment.Right;
            this.BlurAreaControl.VerticalAlignment = VerticalAlignment.Top;
            this.BlurAreaControl.OnOrientationChanged(orientation);

            if (this._dofEditingControl != null)
            {
                this._dofEditingControl.HorizontalAlignment = HorizontalAlignment.Right;
                this._dofEditingControl.VerticalAlignment = VerticalAlignment.Top;
            }

            this.ColorPopToolsControl.HorizontalAlignment = HorizontalAlignment.Left;
            this.ColorPopToolsControl.VerticalAlignment = VerticalAlignment.Stretch;
            this.ColorPopToolsControl.RenderTransform = new CompositeTransform { TranslateX = -1 };
            ((RotatingControlBase)this.ColorPopToolsControl).OnOrientationChanged(orientation);

            if (this._colorPopEditingControl != null)
            {
                this._colorPopEditingControl.HorizontalAlignment = HorizontalAlignment.Right;
                this._colorPopEditingControl.VerticalAlignment = VerticalAlignment.Top;
            }
        }

        /// <summary>
        /// Each of the six tool panels resets its view state for the current page orientation;
        /// CloseImageEditingAsync calls this as the last teardown step.
        /// </summary>
        private void ResetControlViewStates()
        {
            ((RotatingControlBase)this.AdjustToolsControl).ResetViewState(Orientation);
            ((RotatingControlBase)this.FilterToolsControl).ResetViewState(Orientation);
            ((RotatingControlBase)this.ReframeToolsControl).ResetViewState(Orientation);
            ((RotatingControlBase)this.BlurToolsControl).ResetViewState(Orientation);
            ((RotatingControlBase)this.DepthOfFieldToolsControl).ResetViewState(Orientation);
            ((RotatingControlBase)this.ColorPopToolsControl).ResetViewState(Orientation);
        }

        /// <summary>
        /// Landscape and LandscapeLeft layout: panels dock to the right edge at full height with
        /// TranslateX 1, and the blur area and editing overlays stretch as they do in portrait.
        /// </summary>
        private void SetControlsToLandscapeLeft(PageOrientation orientation)
        {
            this.FloatingTextControl.ChangeOrientation(orientation);

            this.AdjustToolsControl.HorizontalAlignment = HorizontalAlignment.Right;
            this.AdjustToolsControl.VerticalAlignment = VerticalAlignment.Stretch;
            this.AdjustToolsControl.RenderTransform = new CompositeTransform { TranslateX = 1 };
            ((RotatingControlBase)this.AdjustToolsControl).OnOrientationChanged(orientation);

            this.FilterToolsControl.HorizontalAlignment = HorizontalAlignment.Right;
            this.FilterToolsControl.VerticalAlignment = VerticalAlignment.Stretch;
            this.FilterToolsControl.RenderTransform = new CompositeTransform { TranslateX = 1 };
            ((RotatingControlBase)this.FilterToolsControl).OnOrientationChanged(orientation);

            this.ReframeToolsControl.HorizontalAlignment = HorizontalAlignment.Right;
            this.ReframeToolsControl.VerticalAlignment = VerticalAlignment.Stretch;
            this.ReframeToolsControl.RenderTransform = new CompositeTransform { TranslateX = 1 };
            ((RotatingControlBase)this.ReframeToolsControl).OnOrientationChanged(orientation);

            this.BlurToolsControl.HorizontalAlignment = HorizontalAlignment.Right;
            this.BlurToolsControl.VerticalAlignment = VerticalAlignment.Stretch;
            this.BlurToolsControl.RenderTransform = new CompositeTransform { TranslateX = 1 };
            ((RotatingControlBase)this.BlurToolsControl).OnOrientationChanged(orientation);

            this.DepthOfFieldToolsControl.HorizontalAlignment = HorizontalAlignment.Right;
            this.DepthOfFieldToolsControl.VerticalAlignment = VerticalAlignment.Stretch;
            this.DepthOfFieldToolsControl.RenderTransform = new CompositeTransform { TranslateX = 1 };
            ((RotatingControlBase)this.DepthOfFieldToolsControl).OnOrientationChanged(orientation);

            this.BlurAreaControl.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.BlurAreaControl.VerticalAlignment = VerticalAlignment.Stretch;
            this.BlurAreaControl.OnOrientationChanged(orientation);

            if (this._dofEditingControl != null)
            {
                this._dofEditingControl.HorizontalAlignment = HorizontalAlignment.Stretch;
                this._dofEditingControl.VerticalAlignment = VerticalAlignment.Stretch;
            }

            this.ColorPopToolsControl.HorizontalAlignment = HorizontalAlignment.Right;
            this.ColorPopToolsControl.VerticalAlignment = VerticalAlignment.Stretch;
            this.ColorPopToolsControl.RenderTransform = new CompositeTransform { TranslateX = 1 };
            ((RotatingControlBase)this.ColorPopToolsControl).OnOrientationChanged(orientation);

            if (this._colorPopEditingControl != null)
            {
                this._colorPopEditingControl.HorizontalAlignment = HorizontalAlignment.Stretch;
                this._colorPopEditingControl.VerticalAlignment = VerticalAlignment.Stretch;
            }
        }

        #region Manual mask editing

        /// <summary>
        /// While DoF mask editing is active, the app bar is swapped for a single confirm button.
        /// </summary>
        private void OnDofEditConfirmStateChanged(object sender, bool active)
        {
            this.ConfirmButtonStateChanged(active, this.OnDofEditConfirmClick);
        }

        private void OnColorPopColorPopConfirmStateChanged(object sender, ColorPopConfirmToolStateChangedArgs args)
        {
            // During manual ColorPop editing the manipulation handlers are detached, so strokes do
            // not hide the bar that holds the confirm button; they are attached again when manual
            // editing ends. Other editing states only swap the bar.
            if(args.IsActive && args.ColorPopEditingState == ColorPopEditingState.ManualEdit)
            {
                // Remove manipulation events so the user can make changes
                this.ColorPopToolsControl.OnColorpopManipulationCompleted -= OnColorpopManipulationCompleted;
                this.ColorPopToolsControl.OnColorpopManipulationStarted -= OnColorpopManipulationStarted;
            }
            else if (!args.IsActive && args.ColorPopEditingState == ColorPopEditingState.ManualEdit)
            {
                // Re-add manipulation events for "normal" behaviour
                this.ColorPopToolsControl.OnColorpopManipulationCompleted += OnColorpopManipulationCompleted;
                this.ColorPopToolsControl.OnColorpopManipulationStarted += OnColorpopManipulationStarted;
            }

            this.ConfirmButtonStateChanged(args.IsActive, this.OnColorPopFloodingConfirmClick);
        }

        /// <summary>
        /// Active: every button and menu item is removed and one confirm button wired to
        /// onConfirmClick is added. Inactive: buttons are rebuilt, menu items added again and every
        /// item enabled, restoring the standard layout that the index-based handlers expect.
        /// </summary>
        private void ConfirmButtonStateChanged(bool active, EventHandler onConfirmClick)
        {
            if (active)
            {
                // Confirm button enabled
                this.ApplicationBar.Buttons.Clear();
                this.ApplicationBar.MenuItems.Clear();
                var confirmButton = new ApplicationBarIconButton(new Uri("/Assets/AppBar/ApplicationBar.Check.png", UriKind.Relative)) { Text = AppResources.NLNokiaCreativeStudioReadyText };
                confirmButton.Click += onConfirmClick;
                this.ApplicationBar.Buttons.Add(confirmButton);
            }
            else
            {
                // Confirm button disabled
                this.ApplicationBar.Buttons.Clear();
                this.SetApplicationBarButtons(this.ApplicationBar);
                this.SetApplicationBarMenuItems(this.ApplicationBar);
                this.EnableApplicationBarButtons(true);
            }
        }

        private void OnDofEditConfirmClick(object sender, EventArgs eventArgs)
        {
            // The confirm button detaches its own handler before closing mask editing with true;
            // the back key closes mask editing with false instead.
            var iconButton = sender as ApplicationBarIconButton;
            if (iconButton != null)
            {
                iconButton.Click -= this.OnDofEditConfirmClick;
                this.DepthOfFieldToolsControl.CloseMaskEditing(true);
            }
        }

        private void OnColorPopFloodingConfirmClick(object sender, EventArgs e)
        {
            var iconButton = sender as ApplicationBarIconButton;
            if (iconButton != null)
            {
                iconButton.Click -= this.OnColorPopFloodingConfirmClick;
                this.ColorPopToolsControl.CloseColorPopTool(true);
            }
        }

        #endregion

        private void imageViewer_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            _imageViewerTapTimer.Start();
        }

        private void ImageViewer_OnDoubleTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            _imageViewerTapTimer.Stop();
        }

        private async void OnImageViewerTapTimerTick(object sender, EventArgs eventArgs)
        {
            // Stopped first, so the tick fires once per tap.
            _imageViewerTapTimer.Stop();

            if (await ToggleChromeVisibility())
            {
                _chromeVisibilitySetWithTap = !_chromeVisibilitySetWithTap;
            }

        }

        /// <summary>
        /// Returns false and does nothing when another toggle is still awaiting; otherwise returns
        /// true. There are three outcomes. A visible panel of an active module is hidden together
        /// with the bar. A hidden bar is shown, and if a module is active but its panel is hidden,
        /// the panel is shown (or the module reopened through ChangeModule when _currentModule
        /// belongs to another tool). A visible bar with no visible panel is hidden.
        /// </summary>
        private async Task<bool> ToggleChromeVisibility()
        {
            // a boolean-ish work around to prevent two modules being visible at the same time when tapping super fast
            if (this._isProcessingChromeVisibility)
            {
                return false;
            }

            this._isProcessingChromeVisibility = true;

            this.FloatingTextViewModel.ClearTitleHintText();

                if (this.ViewModel.ActiveModule != ToolGroupId.Undefined && this._currentModule.IsVisible)
                {
                    this.ApplicationBar.IsVisible = false;
                    await this._currentModule.HidePanelAsync(HidingMode.HideWithAnimation);
                }
                else
                {
                    if (this.ApplicationBar.IsVisible == false)
                    {
                        this.ApplicationBar.IsVisible = true;
                        if (this._currentModule != null && !this._currentModule.IsVisible && this.ViewModel.ActiveModule != ToolGroupId.Undefined)
                        {
                            // User has single-tapped on the panel in order to hide it, and now wants it to show again.
                            // Or the user has just launched the app.
                            if (this._currentModule.UiControlId == this.ViewModel.ActiveModule)
                            {
                                await this._currentModule.ShowPanelAsync();
                            }
                            else
                            {
                                await this.ChangeModule(this.ViewModel.ActiveModule);
                            }
                        }
                    }
                    else
                    {
                        this.ApplicationBar.IsVisible = false;
                    }
                }

            // The guard is cleared only after every awaited hide and show has finished.
            this._isProcessingChromeVisibility = false;

            return true;
        }

        /// <summary>
        /// Finds the reframe button by icon path rather than by position, so it also matches the
        /// pressed icon (appbar_reframe_pressed.png). Returns -1 when no such button exists, as in
        /// the confirm-button layout.
        /// </summary>
        private int GetReframeButtonIndex()
        {
            int reframeIndex = -1;

            for (var i = 0; i < this.ApplicationBar.Buttons.Count; i++)
            {
                var button = (ApplicationBarIconButton)this.ApplicationBar.Buttons[i];
                var path = button.IconUri.ToString();

                if (path.Contains("_reframe"))
                {
                    reframeIndex = i;
                    break;
                }
            }

            return reframeIndex;
        }

        /// <summary>
        /// Handles the StateChanged event of the ApplicationBar.
        /// We need this event to set "enabled=false" when the user navigates back to the App from the Tasksbar.
        /// See http://msdn.microsoft.com/en-us/library/hh202962(v=VS.92).aspx for more details.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="applicationBarStateChangedEventArgs">The <see cref="ApplicationBarStateChangedEventArgs"/> instance containing the event data.</param>
        private void ApplicationBarStateChanged(object sender, ApplicationBarStateChangedEventArgs applicationBarStateChangedEventArgs)
        {
            // Runs as the menu opens or closes. When the menu opens while busy, Save, Save as copy
            // and Revert are disabled. Otherwise only Save is synced again with IsSavingEnabled,
            // and the other items keep their state. Indexes 2 to 4 assume the standard menu
            // layout.
            _applicationBarIsMenuVisible = applicationBarStateChangedEventArgs.IsMenuVisible;

            if (_applicationBarIsMenuVisible)
            {
                var saveMenuItem = this.ApplicationBar.MenuItems[2] as ApplicationBarMenuItem;
                var saveAsCopyMenuItem = this.ApplicationBar.MenuItems[3] as ApplicationBarMenuItem;
                var revertMenuItem = this.ApplicationBar.MenuItems[4] as ApplicationBarMenuItem;

                if (this.IsBusyViewModel.IsBusy)
                {
                    saveAsCopyMenuItem.IsEnabled = false;
                    saveMenuItem.IsEnabled = false;
                    revertMenuItem.IsEnabled = false;
                }
                else
                {
                    saveMenuItem.IsEnabled = this.ViewModel.IsSavingEnabled;
                }
            }
        }

        /// <summary>
        /// The busy view model drives whether bar items are enabled; inside
        /// EnableApplicationBarButtons, Save still follows IsSavingEnabled.
        /// </summary>
        private void ViewModel_OnButtonStateChanged(object sender, ButtonEventArgs e)
        {
            this.EnableApplicationBarButtons(e.ButtonsEnabled);
        }
    }
}
