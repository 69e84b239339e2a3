using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Windows.Foundation;

using Nokia.CreativeStudio.FiltersPipeline;
using Nokia.CreativeStudio.Model.Contracts;
using Nokia.Metadata;

namespace Nokia.CreativeStudio.Model
{
    /// <summary>
    /// Provides context for image editing operations.
    /// </summary>
    public class EditingContext : IEditingContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EditingContext"/> class.
        /// </summary>
        /// <param name="photo">The photo.</param>
        public EditingContext(ImageInfo photo)
        {
            this.Photo = photo;
            // Adjustments are cloned so that editing leaves StoredParams untouched until
            // RefreshImageParameters.
            this.ImageAdjust = this.Photo.StoredParams.Clone();
            this.CurrentRegionOfInterest = this.Photo.ROI;
        }

        /// <summary>
        /// Gets an object that contains the photo information.
        /// </summary>
        public ImageInfo Photo { get; private set; }

        /// <summary>
        /// Gets or sets the current region of interest.
        /// </summary>
        /// <value>
        /// The current region of interest.
        /// </value>
        public SinglePhotoViewerUserControl.RegionOfInterest CurrentRegionOfInterest { get; set; }

        /// <summary>
        /// Gets an objects containing the parameters of the image
        /// visual properties.
        /// </summary>
        public ImageAdjustParams ImageAdjust { get; set; }


        /// <summary>
        /// Gets a value indicating whether is modified.
        /// </summary>
        /// <value>
        ///   <c>true</c> if is modified; otherwise, <c>false</c>.
        /// </value>
        public bool IsModified
        {
            // The context is compared against the last stored state. IsOriginal compares against
            // the original framing and default adjustments instead.
            get { return !this.CurrentRegionOfInterest.AlmostEquals(Photo.ROI) || !this.ImageAdjust.Equals(Photo.StoredParams); }
        }

        /// <summary>
        /// Gets a value indicating whether is original.
        /// </summary>
        /// <value>
        ///   <c>true</c> if is original; otherwise, <c>false</c>.
        /// </value>
        public bool IsOriginal
        {
            get
            {
                return (this.CurrentRegionOfInterest.AlmostEquals(Photo.OriginalRegionOfInterest) &&
                    !this.ImageAdjust.IsChanged());
            }
        }

        /// <summary>
        /// Gets a value indicating whether we need to update the master file or not.
        /// </summary>
        /// <value>
        ///   <c>true</c> if masterfile update is required; otherwise, <c>false</c>.
        /// </value>
        public bool IsMasterFileUpdateRequired
        {
            get { return Photo.MasterfileType == MasterFileType.DotOrig && this.IsOnlyReframed; }
        }

        /// <summary>
        /// Gets a value indicating whether the picture was only reframed but no adjustments were made.
        /// </summary>
        public bool IsOnlyReframed
        {
            // A reframe counts only when no adjustment differs from its defaults. This is also the
            // condition for a master file update when the master file type is DotOrig.
            get { return !this.CurrentRegionOfInterest.AlmostEquals(Photo.ROI) && !this.ImageAdjust.IsChanged(); }
        }

        /// <summary>
        /// Updates the metadata of the file.
        /// </summary>
        /// <param name="stream">The stream where to update metadata.</param>
        /// <param name="mode">The saving mode.</param>
        public void UpdateMetadata(Stream stream, SavingMode mode)
        {
            if (Photo.IsLocalImage)
            {
                // Full edit metadata (adjustments, current and original ROI) is written only when
                // replacing a local image. Every other save copies the plain metadata.
                if (mode == SavingMode.Replace)
                {
                    MetadataService.AddMetadataToImageDataWithAdjustments(
                            stream, 
                            Photo.ImageData, 
                            ImageParamsSerializer.ToDictionary(this.ImageAdjust), 
                            RoiHelper.ROIToStoredROI(this.CurrentRegionOfInterest),
                            RoiHelper.ROIToStoredROI(Photo.OriginalRegionOfInterest),
                            GetGenerateEditDetectMode());
                }
                else
                {
                    MetadataService.AddMetadataToImageData(stream, Photo.ImageData);
                }
            }
            else
            {
                MetadataService.AddMetadataToImageData(stream, Photo.ImageData);
            }
        }

        /// <summary>
        /// Updates Highress Metadata
        /// </summary>
        /// <param name="stream">The output stream of Highress.</param>
        public void UpdateHighressMetadata(Stream stream)
        {
            MetadataService.UpdateHighressROI(this.Photo.MasterImageData, stream, RoiHelper.ROIToStoredROI(this.CurrentRegionOfInterest));
        }

        /// <summary>
        /// Reverts the image to the original.
        /// </summary>
        public async Task RevertToOriginalAsync()
        {
            // The ROI is set first because DoReframingAsync reads it. Adjustments are reset only
            // after reframing finishes.
            this.CurrentRegionOfInterest = this.Photo.OriginalRegionOfInterest;
            await DoReframingAsync();
            this.ImageAdjust.Reset();
        }

        /// <summary>
        /// Reframes the image based on the current region of interest.
        /// </summary>
        public async Task DoReframingAsync()
        {
            SinglePhotoViewerUserControl.RegionOfInterest roi = this.CurrentRegionOfInterest;

            Point center;
            double rotateAngleDegrees;
            Rect cropRect;
            // The output size is computed before the crop so that the reframed data and
            // Photo.ImageSize agree.
            Size imageSize = ImageProcessing.GetReframingOutputSize(roi.Size, Photo.MasterImageSize);

            cropRect = ImageProcessing.GetCropRect(roi.Angle, roi.Center, roi.Size, Photo.MasterImageSize, out center);
            rotateAngleDegrees = ImageProcessing.GetRotationDegrees(roi.Angle);

            var imgData = await ImageProcessing.ReframeFileAsync(rotateAngleDegrees, cropRect, imageSize, Photo.MasterImageData, center);

            // ImageData and ImageSize are written together after the await, so a failed reframe
            // leaves both unchanged.
            this.Photo.ImageData = imgData;
            this.Photo.ImageSize = imageSize;
        }

        /// <summary>
        /// Stores the current adjustments and region of interest in the photo.
        /// </summary>
        public void RefreshImageParameters()
        {
            // The clone keeps later edits to ImageAdjust from changing the stored baseline, which
            // IsModified compares against.
            Photo.StoredParams = ImageAdjust.Clone();
            Photo.ROI = CurrentRegionOfInterest;
        }

        private GenerateEditDetectionMode GetGenerateEditDetectMode()
        {            
            switch (Photo.MasterfileType)
            {
                case MasterFileType.DotOrig:
                    //When editing dot orig check if the highress is created. 
                    var metadata = MetadataService.GetMetadata();
                    if (metadata.ContainsEditDetection)
                    {
                        // Editing again same dot orig
                        goto case MasterFileType.Highress;
                    }

                    // The name minus its last three characters plus "*" matches sibling files with
                    // the same stem.
                    var highressFiles = Directory.GetFiles(Path.GetDirectoryName(Photo.ImagePath), Photo.ImageName.Substring(0, Photo.ImageName.Length - 3) + "*");
                    // The pattern also matches the source file itself, so at least two results are
                    // needed before any sibling exists.
                    if (highressFiles != null && highressFiles.Length > 1) //* pattern also returns source file name
                    {
                        // Any sibling that is neither .orig nor .jpg is taken as an existing
                        // high-res file, which means this is a repeat edit.
                        var len = highressFiles.Where(x => !x.EndsWith(".orig") && !x.EndsWith(".jpg")).ToArray().Count();
                        if (len > 0)
                        {
                            // Editing again same dot orig
                            goto case MasterFileType.Highress;
                        }
                        else {
                            return GenerateEditDetectionMode.None;
                        }
                    }
                    else
                    {
                        return GenerateEditDetectionMode.None;
                    }

                case MasterFileType.None:
                    metadata = MetadataService.GetMetadata();
                    if (metadata.ContainsEditDetection)
                    {
                        goto case MasterFileType.Highress;
                    }
                    else
                    {
                        return GenerateEditDetectionMode.None;
                    }

                // Only reframed gives priority over original. Any adjustment without returning to
                // the original framing and defaults leads to Merge.
                case MasterFileType.Highress:
                    if (IsOnlyReframed)
                    {
                        return GenerateEditDetectionMode.Reframed;
                    }

                    if (IsOriginal)
                    {
                        return GenerateEditDetectionMode.Original;
                    }

                    return GenerateEditDetectionMode.Edited;

            }

            return GenerateEditDetectionMode.None;
        }

    }
}
