/*
 * Base view model that exposes the shared filters pipeline, editing context and item configuration
 * through static factories, works out where the pipeline's output image sits on screen, validates
 * picture paths and sizes, records adjuster and filter changes as undoable operations, and raises
 * PropertyChanged. RefreshImage pushes the context's adjustment values into the pipeline.
 * GetImageDisplayRect builds on GetDisplayToOriginalImageRatio. AddHistory turns a tool change
 * into an operation and pushes it onto EditHistory. ContextFactory, OperationFactory and
 * EditHistory must be assigned before any member that uses them, and AppPageOrientation must be
 * set before the geometry methods give a nonzero result.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Nokia.CreativeStudio.FiltersPipeline;

using Windows.Foundation;
using Nokia.CreativeStudio.Model.Contracts;
using Nokia.CreativeStudio.Model;
using Microsoft.Phone.Controls;

namespace Nokia.CreativeStudio.ViewModel
{
  
    public class ViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Both folder prefixes are lowercase because IsPictureInPicturesFolder compares them
        /// against a lowercased path, so an uppercase letter here would never match.
        /// </summary>
        public readonly string PHONE_PICTURE_FOLDER = @"c:\data\users\public\pictures\";
        public readonly string SD_CARD_PICTURE_FOLDER = @"d:\pictures\";

        /// <summary>
        /// Resolved from the factory on every access rather than cached, so all view models see
        /// whichever pipeline is current.
        /// </summary>
        public FiltersPipeline.FiltersPipeline FiltersPipeline
        {
            get { return FiltersPipelineFactory.Current; }
        }
        public EditHistoryManager EditHistory { get; set; }
        public EditOperationFactory OperationFactory { get; set; }

        public EditingContextFactory ContextFactory { get; set; }

        /// <summary>
        /// Read through ContextFactory on every access, so it throws NullReferenceException if
        /// ContextFactory has not been assigned.
        /// </summary>
        public IEditingContext Ctx
        {
            get { return ContextFactory.CurrentContext; }
        }
        public IItemsConfiguration ItemsConfiguration
        {
            get { return ItemsViewModelsFactory.ItemsConfiguration; }
        }

        public PageOrientation AppPageOrientation { get; set;}
        
        #region Image Related
        /// <summary>
        /// The pipeline's output width scaled by the fit ratio, giving the on-screen width in host
        /// content units.
        /// </summary>
        private double ImageDisplayWidth {
            get {
                return (this.ImageWidth * this.GetDisplayToOriginalImageRatio());
            }
        }
      
        private double ImageDisplayHeight {
            get {
                return (this.ImageHeight * this.GetDisplayToOriginalImageRatio());
            }
        }

        /// <summary>
        /// Height over width of the host content; before layout, a zero ActualWidth makes this
        /// Infinity or NaN rather than throwing, because it is double division.
        /// </summary>
        private double DisplayApectRatio {
            get { return DisplayHeight / DisplayWidth ;}
        }
        /// <summary>
        /// Width over height of the image, used by the landscape branches in place of
        /// ImageAspectRatio.
        /// </summary>
        private double InvImageApectRatio
        {
            get { return 1 / ImageAspectRatio ; }
        }

        private double ImageAspectRatio {
            get { return ImageHeight / ImageWidth; }
        }
        
        
        private double DisplayWidth {
            get { return System.Windows.Application.Current.Host.Content.ActualWidth; }
        }   
        private double DisplayHeight {
            get { return System.Windows.Application.Current.Host.Content.ActualHeight; }
        }  

        /// <summary>
        /// Read from the pipeline output, so it is the size after filtering, not the size of the
        /// file on disk.
        /// </summary>
        protected double ImageWidth {
            get { return FiltersPipeline.OutputWidth; }
        }
        protected double ImageHeight {
            get { return FiltersPipeline.OutputHeight; }
        }

        /// <summary>
        /// The ten adjustment values are passed by position, so their order must match the
        /// parameter order of RefreshParameters.
        /// </summary>
        public void RefreshImage() {
            FiltersPipeline.RefreshParameters(
            Ctx.ImageAdjust.VibranceAndDesaturation, Ctx.ImageAdjust.Shadows, 
            Ctx.ImageAdjust.Brightness, Ctx.ImageAdjust.Clarity, 
            Ctx.ImageAdjust.ColorTone, Ctx.ImageAdjust.DofEffect, 
            Ctx.ImageAdjust.BlurEffect, Ctx.ImageAdjust.AutoFix,Ctx.ImageAdjust.Effect, Ctx.ImageAdjust.ColorPopEffect);
       
        }

        public bool IsPictureInPicturesFolder(string path) {
            if (String.IsNullOrEmpty(path))
            {
                return false;
            }

            // Lowercasing makes the prefix test case-insensitive against the lowercase folder
            // constants.
            string lowerCasePath = path.ToLower();
            return lowerCasePath.StartsWith(PHONE_PICTURE_FOLDER) || lowerCasePath.StartsWith(SD_CARD_PICTURE_FOLDER);
        }

        public bool IsExtensionJPEG(string path) {
            if (String.IsNullOrEmpty(path))
            {
                return false;
            }

            string lowerCasePath = path.ToLower();
            // Only the name is checked, not the file content; for example "IMG.JPG" passes and
            // "photo.png" fails.
            return lowerCasePath.EndsWith(".jpg") || lowerCasePath.EndsWith(".jpeg");
        }

        public bool IsPictureSizeValid(int width, int height)
        {
            // The limit is inclusive; for example, 6000 x 4000 = 24,000,000 pixels is accepted.
            const int MaxPixelCount = 41483904;
            return width * height <= MaxPixelCount;
        }

        /// <summary>
        /// Fits the image inside the host and centres it along the other axis. In portrait with a
        /// 480x800 host and a 1000x500 image, the aspect is 0.5 &lt;= 1.667, so the ratio is 0.48
        /// and the height is 240, giving the rect (0, 280, 480, 240). If the orientation is neither
        /// portrait nor landscape, an empty Rect is returned.
        /// </summary>
        public Rect GetImageDisplayRect() {
            Rect displayRect = new Rect();
            double displayRatio = GetDisplayToOriginalImageRatio();

            if (PageOrientationExtensions.IsPortrait(AppPageOrientation)) {
                // The image is relatively wider than the screen, so it fills the width and is
                // letterboxed top and bottom.
                if (this.ImageAspectRatio <= DisplayApectRatio) {
                    double displayImageHeight = this.ImageHeight * displayRatio;
                    double verticalOffset = (this.DisplayHeight - displayImageHeight) / 2;

                    displayRect = new Rect(0, verticalOffset, this.DisplayWidth, this.ImageDisplayHeight);
                }
                else {
                    double displayImageWidth = this.ImageWidth * displayRatio;
                    double horizontalOffset = (this.DisplayWidth - displayImageWidth) / 2;

                    displayRect = new Rect(horizontalOffset, 0, this.ImageDisplayWidth, this.DisplayHeight);
                }
            }
            else if (PageOrientationExtensions.IsLandscape(AppPageOrientation)) {
                // Landscape pairs DisplayHeight with the horizontal axis and DisplayWidth with the
                // vertical axis, treating the host's reported width and height as swapped.
                if (this.InvImageApectRatio <= DisplayApectRatio) {
                    double displayImageWidth = this.ImageWidth * displayRatio;
                    double horizontalOffset = (this.DisplayHeight - displayImageWidth) / 2;
                    double verticalOffset = 0;
   
                    displayRect = new Rect(horizontalOffset, verticalOffset, this.ImageDisplayWidth, this.DisplayWidth);
                }
                else {
                    double displayImageHeight = this.ImageHeight * displayRatio;
                    double horizontalOffset = 0;
                    double verticalOffset = (this.DisplayWidth - displayImageHeight) / 2;
                 
                    displayRect = new Rect(horizontalOffset, verticalOffset, this.DisplayHeight, this.ImageDisplayHeight);
                }
            }
            return displayRect;

        }

        /// <summary>
        /// Returns 0 when the orientation is neither portrait nor landscape, which makes
        /// ImageDisplayWidth and ImageDisplayHeight zero as well.
        /// </summary>
        public double GetDisplayToOriginalImageRatio()
        {
            double ratio = 0;
            if (PageOrientationExtensions.IsPortrait(AppPageOrientation))
            {
                // For example, in portrait with a 480x800 host and a 500x1000 image, the aspect is
                // 2 > 1.667, so the else branch gives 800/1000 = 0.8 and a displayed width of 400.
                if (this.ImageAspectRatio <= DisplayApectRatio)
                {
                    ratio = DisplayWidth/ImageWidth;
                }
                else
                {
                    ratio = DisplayHeight/ImageHeight;
                }
            }
            else if (PageOrientationExtensions.IsLandscape(AppPageOrientation))
            {
                // For example, in landscape with the host reporting 480x800 and a 1000x500 image,
                // the inverse aspect is 2 > 1.667, so the ratio is 800/1000 = 0.8 and the image is
                // shown 800 wide along the long side.
                if (this.InvImageApectRatio <= DisplayApectRatio)
                {
                    ratio = DisplayWidth / ImageHeight;
                }
                else
                {
                    ratio = DisplayHeight/ImageWidth;
                }
            }
            return ratio;
        }
        #endregion



        #region History
        /// <summary>
        /// Adjuster tools record the slider's old and new values. Filter tools ignore those values
        /// and record the effect already set on the context together with oldEffect, which defaults
        /// to NoEffect. Any other tool id records nothing.
        /// </summary>
        public void AddHistory(IPickerItem item, float oldValue, float newValue, 
            ImageEditingHistoryOperationType oldEffect = ImageEditingHistoryOperationType.NoEffect)
        {
            // Stays null unless one of the cases matches, so unknown tool ids leave EditHistory
            // unchanged.
            IEditOperation op = null;
            switch (item.Id)
            {
                case ToolId.BrightnessAdjuster:
                    op = OperationFactory.CreateImageAdjustEditingOp(
                        ImageEditingHistoryOperationType.Brightness,
                        oldValue,
                        newValue);
                    break;
                case ToolId.ColorToneAdjuster:
                    op = OperationFactory.CreateImageAdjustEditingOp(
                        ImageEditingHistoryOperationType.Colortone,
                        oldValue,
                        newValue);
                    break;
                case ToolId.ShadowsAdjuster:
                    op = OperationFactory.CreateImageAdjustEditingOp(
                        ImageEditingHistoryOperationType.Shadows,
                        oldValue,
                        newValue);
                    break;
                case ToolId.ClarityAdjuster:
                    op = OperationFactory.CreateImageAdjustEditingOp(
                        ImageEditingHistoryOperationType.Clarity,
                        oldValue,
                        newValue);
                    break;
                case ToolId.VibranceAndDesaturationAdjuster:
                    op = OperationFactory.CreateImageAdjustEditingOp(
                        ImageEditingHistoryOperationType.VibranceAndDesaturation,
                        oldValue,
                        newValue);
                    break;


                // A filter records the effect it was changed to (already applied to the context)
                // and the one it replaced.
                case ToolId.Original:
                case ToolId.VividFilter:
                case ToolId.RetroToneFilter:
                case ToolId.SunsetFilter:
                case ToolId.IndoorFilter:
                case ToolId.BlackWhiteFilter:
                case ToolId.WarmCaressFilter:
                case ToolId.RetroCoolFilter:
                case ToolId.BlackWhiteStrongFilter:
                case ToolId.BlackWhiteAntiqueFilter:
                case ToolId.NightlifeFilter:
                    op = OperationFactory.CreateImageEffectEditingOp(
                        OperationMapper.ToEditHistoryEffect(Ctx.ImageAdjust.Effect),
                        oldEffect);
                    break;
            }
            if (op != null)
                EditHistory.Push(op);
        }

        #endregion

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Expects a member-access lambda such as () =&gt; Name; any other body fails the cast with
        /// InvalidCastException.
        /// </summary>
        protected void OnPropertyChanged<T>(Expression<Func<T>> exp)
        {
            this.OnPropertyChanged(((MemberExpression)exp.Body).Member.Name);
        }
       
        /// <summary>
        /// CallerMemberName fills in the calling property's name when no argument is given, so a
        /// setter can call this with no arguments.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName]string propertyName= null)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        
        #endregion

    }
}
