using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Tasks;
using Nokia.CreativeStudio.FiltersPipeline;
using Nokia.CreativeStudio.Model;
using Nokia.CreativeStudio.L10n.Resx;
using Nokia.Metadata;
using System.Threading.Tasks;
using System.Threading;

namespace Nokia.CreativeStudio.ViewModel
{
    /// <summary>
    /// Represents properties that focus on ColorPop tool
    /// </summary>
    public class ColorPopViewModel : ViewModelBase
    {
        /// <summary>
        /// Represent max count of dominant colors. 
        /// </summary>
        public const int MaxColorsCount = 5;

        /// <summary>
        /// Low six bits set (0b111111), one bit per dominant colour slot; it covers one more bit
        /// than MaxColorsCount.
        /// </summary>
        private const Byte _bitAllcolors = 63;

        /// <summary>
        /// The ColorPop deactivation snapshot - it will restore the state
        /// of ColorPop effect when the user selects a new adjustment.
        /// </summary>
        private readonly ImageAdjustParams _colorPopDeactivationSnapshot;

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorPopViewModel"/> class.
        /// </summary>
        public ColorPopViewModel()
        {
            this._colorPopDeactivationSnapshot = new ImageAdjustParams();
        }

        #region Properties

        /// <summary>
        /// Gets or sets the floating text view model.
        /// </summary>
        /// <value>
        /// The floating text view model.
        /// </value>
        public FloatingTextViewModel FloatingTextViewModel { get; set; }

        /// <summary>
        /// Gets or sets the is busy view model.
        /// </summary>
        /// <value>
        /// The is busy view model.
        /// </value>
        public IsBusyViewModel IsBusyViewModel { get; set; }

        /// <summary>
        /// Gets the brush size of ColorPop tool.
        /// </summary>
        public int BrushSize { get; private set; }

        /// <summary>
        /// Gets the rect area that the image displayed.
        /// </summary>
        public Windows.Foundation.Rect DisplayRect { get; private set; }

        /// <summary>
        /// Gets the indicator that represents whether the ColorPop has mask or not.
        /// </summary>
        public bool ColorPopEffectHasMask
        {
            get
            {
                return this.ColorPopEffect.HasMask;
            }
        }

        /// <summary>
        /// Gets the count of dominant colors.
        /// </summary>
        public int ColorCount
        {
            get
            {
                return this.ColorPopEffect.DominantColorCount;
            }
        }

        /// <summary>
        /// Gets the domainant colors.
        /// </summary>
        public IEnumerable<System.Windows.Media.Color> DominantColors { get; private set; }

        /// <summary>
        /// Gets the source ColorPopEffect data from pipeline(FiltersPipeline).
        /// </summary>
        public ColorPopEffectInfo ColorPopEffect
        {
            get
            {
                return this.FiltersPipeline.ColorPopEffectInfo;
            }
        }

        /// <summary>
        /// Gets the width of output.
        /// </summary>
        public double OutputWidth
        {
            get
            {
                return this.FiltersPipeline.OutputWidth;
            }
        }

        /// <summary>
        /// Gets the height of output.
        /// </summary>
        public double OutputHeight
        {
            get
            {
                return this.FiltersPipeline.OutputHeight;
            }
        }

        /// <summary>
        /// Gets or sets the button states from 5 dominant colors.
        /// </summary>
        public byte CurrentButtonState
        {
            get
            {
                return ColorPopEffect.ButtonStates;
            }
            private set
            {
                this.ColorPopEffect.ButtonStates = value;
            }
        }

        /// <summary>
        /// Gets or sets the color bits that changed.
        /// </summary>
        public byte ColorBits { get; private set; }

        /// <summary>
        /// Gets or sets the color mode that indicated which mode the adjustment click.
        /// </summary>
        public ColorPopColoringMode ColoringMode { get; private set; }

        /// <summary>
        /// Gets the image orientation.
        /// </summary>
        public ImageOrientation ImageOrientation
        {
            get
            {
                return this.Ctx.Photo.Orientation;
            }
        }

        private WriteableBitmap _opacityMask;

        private WriteableBitmap _grayImage;

        private WriteableBitmap _coloredImage;

        private bool _isFirstHintShown;
        private bool _isPanningHintShown;
        private bool _isAddFloodingHintShown;
        private bool _isRemoveFloodingHintShown;
        private bool _isEditHintShown;
        #endregion

        #region Public methods

        /// <summary>
        /// Activates the ColorPop adjustment page.
        /// </summary>
        /// <param name="token">The cancellation token.</param>
        /// <returns></returns>
        public async Task Activate(CancellationToken token)
        {
            // If the ColorPop effect was activated before and now there are different values 
            // of the image adjustment parameters, it means that the user change the image adjustment 
            // manually. The ColorPop handles this situation by reseting the dirty button states,
            // because the dominant colors will completely change.
            if (this.ColorPopEffect.HasMask)
            {
                // The snapshot is taken in Deactivate; a difference means other adjustments
                // changed the picture, so the dominant colours no longer match the saved button
                // states.
                if (!_colorPopDeactivationSnapshot.Equals(this.Ctx.ImageAdjust))
                {
                    // The ColorPop mask is not reset, but its button states are.
                    this.ColorPopEffect.ResetButtonStates();
                }
            }

            // init all necessary data - dominant colors
            await this.FiltersPipeline.InitializeColorPopDominantColors(token);
            // get the gray image
            _grayImage = await this.FiltersPipeline.CreateGrayImageAsync();
            // get the output image
            _coloredImage = await this.FiltersPipeline.GetAdjustOutput();
            // generate the opacity mask
            this._opacityMask = new WriteableBitmap((int)this.OutputWidth, (int)this.OutputHeight);

            // The result is lazy: Rgbs is read each time DominantColors is enumerated, not here.
            this.DominantColors = this.GetDominantColors();
            // Depends on the output size, so it must follow the pipeline initialisation above.
            this.BrushSize = this.CalculateBrushSize();
            this.DisplayRect = this.GetImageDisplayRect();
        }

        /// <summary>
        /// Resets the color pop - resets all pipelines and underneath editor.
        /// </summary>
        public void ResetColorPop()
        {
            this.ColorPopEffect.Reset();
            this.Ctx.ImageAdjust.ResetColorPop();
            this.ColorBits = 0;
            // The coloured image is kept here; only Deactivate clears it.
            _grayImage = null;
            _opacityMask = null;
        }

        /// <summary>
        /// Inits the tool panel items.
        /// </summary>
        public void InitToolPanelItems()
        {
            ItemsViewModelsFactory.CreateToolItemsDictionary<ToolPickerItem>(ItemsConfiguration.ToolsSet[ToolGroupId.ColorPop]);
        }

        /// <summary>
        /// Sets the dominant color asynchronous. 
        /// </summary>
        /// <param name="colorbits">The color bits - each bit indicates whether the respective domainant color has been changed.</param>
        /// <param name="mode">The color mode - colored and gray.</param>
        public async Task SetDominantColorAsync(byte colorbits, ColorPopColoringMode mode)
        {
            await this.FiltersPipeline.ApplyDominantColorAsync(mode == ColorPopColoringMode.Color, colorbits);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Calculates the size of the brush.
        /// </summary>
        /// <returns></returns>
        private int CalculateBrushSize()
        {
            // The longer side is used so the brush scales with the image regardless of
            // orientation.
            double maxLength = this.FiltersPipeline.OutputWidth > this.FiltersPipeline.OutputHeight ? this.FiltersPipeline.OutputWidth : this.FiltersPipeline.OutputHeight;
            switch (AspectRatioHelper.GetAspectRatio(this.FiltersPipeline.OutputWidth, this.FiltersPipeline.OutputHeight))
            {
                case AspectRatio.AspectRatio16x9:
                case AspectRatio.AspectRatio3x2:
                case AspectRatio.AspectRatioCustom:
                    // Example: a 1000-pixel long side gives a 20-pixel brush.
                    return (int)Math.Round(maxLength*0.02); // 1/50
                case AspectRatio.AspectRatio4x3:
                    // Example: a 1000-pixel long side gives a 35-pixel brush.
                    return (int)Math.Round(maxLength*0.035); // 1/factor:28.57~=29
                case AspectRatio.AspectRatio1x1:
                    // Example: a 1000-pixel long side gives a 25-pixel brush.
                    return (int)Math.Round(maxLength*0.025); // 1/40
                default:
                    // Any new aspect ratio value must get a case here or activation throws.
                    throw new NotImplementedException("Unknown aspect ratio");    
            }
        }

        /// <summary>
        /// Gets the color image.
        /// </summary>
        /// <returns>returns the color image</returns>
        public WriteableBitmap GetColorImage()
        {
            return _coloredImage;
        }

        /// <summary>
        /// Gets the gray image.
        /// </summary>
        /// <returns>tetuens the gray image</returns>
        public WriteableBitmap GetGrayImage()
        {
            return _grayImage;
        }

        /// <summary>
        /// Gets the opacity mask.
        /// </summary>
        /// <returns>returns the opacity mask image</returns>
        public WriteableBitmap GetOpacityMask()
        {
            // Returns the mask bitmap filled from the effect's pixel mask; it depends on Activate
            // having created the bitmap.
            return ImageProcessing.GenerateColorPopEditingMask(_opacityMask,
                this.ColorPopEffect.PixelMask);
        }

        /// <summary>
        /// Disables the color pop.
        /// </summary>
        public void DisableColorPop()
        {
            this.FiltersPipeline.HideColorPop();
        }

        /// <summary>
        /// Updates the color pop.
        /// </summary>
        public void UpdateColorPop()
        {
            // The bitmap is null before Activate and after ResetColorPop or Deactivate; the pixel
            // mask is then not synced or saved, but the effect is still applied.
            if (_opacityMask != null)
            {
                ImageProcessing.UpdateColorPopEditingMask(this.ColorPopEffect.PixelMask, _opacityMask);
                SaveMaskToEditingContext();
            }

            this.FiltersPipeline.ApplyColorPop();
        }

        /// <summary>
        /// Changes the state of the button.
        /// </summary>
        /// <param name="buttonsState">The states from 5 dominant colors' buttons.</param>
        public void ChangeButtonState(byte buttonsState)
        {
            // click event
            if (buttonsState == 0)
            {
                // A zero state is treated as "everything off": all colour bits are reported as
                // changed and the mode is gray.
                this.ColorBits = _bitAllcolors;
                this.ColoringMode = ColorPopColoringMode.Gray;
            }
            else if (this.ColorPopEffect.HasMask)
            {
                // Color mode logic:
                //  - if there is at least one colored button, everything that's colored, belongs to colored state
                //  - if there no colored buttons, everything is gray, the colored state belong to gray state
                // Mode determination:
                //  - XOR new and old config
                //  - looking for far right symbol == that changed from 1 to 0 or from 0 to 1
                byte xorValue = (byte)(buttonsState ^ this.CurrentButtonState);
                // XOR leaves set only the bits whose button changed; the integer part of log2
                // gives the index of the highest set bit. Example: old 0b000101, new 0b000111
                // gives xor 2 and phase 1. If xor is 0, Log returns negative infinity and the cast
                // does not yield a usable bit index, so callers are expected to pass a state that
                // differs from the current one.
                int phase = (int)Math.Log(xorValue, 2);
                // True when the changed bit is set in the new state, i.e. that button went from 0
                // to 1; with more than one changed bit only the highest is considered. In the
                // example, (7 & 2) >> 1 is 1, so the mode becomes Gray.
                bool wasOneByte = ((buttonsState & xorValue) >> phase) == 1;
                // Only the single changed colour is reported, even if several bits differ.
                this.ColorBits = (byte)(1 << phase); 
                this.ColoringMode = wasOneByte ? ColorPopColoringMode.Gray : ColorPopColoringMode.Color;
            }
            else
            {// no mask so we switch all colors
                // Without a mask every colour starts coloured, so the bits to report are the ones
                // now cleared. Example: state 0b000011 gives 0b111100 colored.
                this.ColorBits = (byte)(buttonsState ^ _bitAllcolors);
                this.ColoringMode = ColorPopColoringMode.Color;
            }
            // Stored last because the branches above compare against the previous state.
            this.CurrentButtonState = buttonsState;
        }

        /// <summary>
        /// Restores the color pop data.
        /// </summary>
        /// <param name="data">mask.</param>
        public void RestoreColorPopData(byte[] data)
        {
            // Expects data in the form CompressionHelper produces.
            this.Ctx.ImageAdjust.ColorPopEffect.PixelMask = CompressionHelper.Uncompress(data);
        }

        /// <summary>
        /// Floods the dominant color.
        /// </summary>
        /// <param name="p">the touched point</param>
        public void FloodDominantColor(Point p)
        {
            this.FiltersPipeline.ApplyColorFlooding(new Nokia_CreativeStudio_Utils_Native.FloodingParams()
            {
                tapped_x = Convert.ToInt32(p.X),
                tapped_y = Convert.ToInt32(p.Y)
            });

            // The hint is shown once per instance; later calls only flood.
            this.ShowHintText(ColorPopHintText.RemoveFlooding);
        }

        /// <summary>
        /// Saves the mask to editing context.
        /// </summary>
        public void SaveMaskToEditingContext()
        {
            this.Ctx.ImageAdjust.ColorPopEffect.CopyToMaskData(this.ColorPopEffect.PixelMask);
            this.Ctx.ImageAdjust.ColorPopEffect.ButtonStates = this.CurrentButtonState;
        }
        #endregion

        /// <summary>
        /// Gets the dominant colors.
        /// </summary>
        /// <returns>list of dominant colors</returns>
        private IEnumerable<System.Windows.Media.Color> GetDominantColors()
        {
            foreach (var rgb in this.ColorPopEffect.Rgbs)
            {
                byte r = (byte)(rgb >> 16);
                byte g = (byte)(rgb >> 8);
                byte b = (byte)rgb;
                yield return System.Windows.Media.Color.FromArgb(255, r, g, b);
            }
        }

        public async Task EnableFloodingTool()
        {
            // With no mask yet, all colours are switched to coloured first so flooding has a mask
            // to work on.
            if (this.ColorPopEffect.HasMask == false)
            {
                await this.FiltersPipeline.ApplyDominantColorAsync(true, ColorPopViewModel._bitAllcolors);
            }

            this.ShowHintText(ColorPopHintText.AddFlooding);
        }

        public void RestoreColorPopMask()
        {
            // Copies from the editing context into the effect, the reverse of
            // SaveMaskToEditingContext.
            this.ColorPopEffect.CopyToMaskData(Ctx.ImageAdjust.ColorPopEffect.PixelMask);
            this.FiltersPipeline.ApplyColorPop();
        }

        public void Deactivate()
        {
            // The mask is saved before the snapshot so the snapshot includes the current button
            // states.
            SaveMaskToEditingContext();
            // Compared in the next Activate to detect adjustments made elsewhere.
            Ctx.ImageAdjust.CopyTo(_colorPopDeactivationSnapshot);

            // Free memory
            this._grayImage = null;
            this._opacityMask = null;
            this._coloredImage = null;
        }

        /// <summary>
        /// Each hint is shown at most once for the lifetime of this view model, and the flags are
        /// never cleared. An unknown mode shows nothing.
        /// </summary>
        public void ShowHintText(ColorPopHintText mode)
        {
            String hintText = null;
            bool show = false;

            switch (mode)
            {
                case ColorPopHintText.First:
                    if (!this._isFirstHintShown)
                    {
                        hintText = AppResources.NLNokiaCreativeStudioColorPopEntryHintText;
                        this._isFirstHintShown = true;
                        show = true;
                    }
                    break;

                case ColorPopHintText.Panning:
                    if (!this._isPanningHintShown)
                    {
                        hintText = AppResources.NLNokiaCreativeStudioColorPopPanHintText;
                        this._isPanningHintShown = true;
                        show = true;
                    }
                    break;

                case ColorPopHintText.AddFlooding:
                    if (!this._isAddFloodingHintShown)
                    {
                        hintText = AppResources.NLNokiaCreativeStudioColorpopFloodingAddHintText;
                        this._isAddFloodingHintShown = true;
                        show = true;
                    }
                    break;

                case ColorPopHintText.RemoveFlooding:
                    if (!this._isRemoveFloodingHintShown)
                    {
                        hintText = AppResources.NLNokiaCreativeStudioColorpopFloodingRemoveHintText;
                        this._isRemoveFloodingHintShown = true;
                        show = true;
                    }
                    break;

                case ColorPopHintText.EditMask:
                    if (!this._isEditHintShown)
                    {
                        hintText = AppResources.NLNokiaCreativeStudioColorPoPEditMaskText;
                        this._isEditHintShown = true;
                        show = true;
                    }
                    break;

                default:
                    break;
            }

            if (show)
            {
                // The old text is cleared before the new text is set.
                this.FloatingTextViewModel.ClearTitleHintText();
                this.FloatingTextViewModel.TitleHintText = hintText;
            }
        }
    }
}
