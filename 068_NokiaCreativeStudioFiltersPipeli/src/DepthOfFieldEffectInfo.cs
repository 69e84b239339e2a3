using System;
using Nokia.Graphics.Imaging;
using System.Windows.Media.Imaging;
using Windows.UI;
using Windows.Storage.Streams;
using System.Runtime.InteropServices.WindowsRuntime;

namespace Nokia.CreativeStudio.FiltersPipeline
{
    /// <summary>
    /// Holds the information needed to apply the DoF effect
    /// </summary>
    public class DepthOfFieldEffectInfo
    {
        /// <summary>
        /// Gets or sets the strokes placed by the user
        /// </summary>
        public WriteableBitmap Scribbles { get; set; }

        /// <summary>
        /// Default white foreground and black background annotation colors; ResetSegmentationColors
        /// restores the same values.
        /// </summary>
        public Color Foreground = Color.FromArgb(255, 255, 255, 255);

        public Color Background = Color.FromArgb(255, 0, 0, 0);

        /// <summary>
        /// Gets a flag indicating if the effect is active or not
        /// </summary>
        public bool IsActive 
        { 
            get 
            {
                // Needs a mask and a mode other than Off; BlurLevel is not considered.
                return HasMask && (BlurMode != DofBlurMode.Off);
            } 
        }

        /// <summary>
        /// Gets or sets the blur mode (SingleArea, Multiarea, ..)
        /// </summary>
        public DofBlurMode BlurMode { get; set; }

        public string SegmentationMaskPath { get; set; }

        /// <summary>
        /// Gets or sets the blur level (range 0, 15)
        /// </summary>
        public uint BlurLevel { get; set; }

        /// <summary>
        /// Holds the segmentation mask
        /// </summary>
        private Bitmap _bitmapMask;

        /// <summary>
        /// Gets or sets a value indicating whether the extracted mask was modified by a user
        /// </summary>
        public bool IsModifiedSegmentationMask { get; set; }

        /// <summary>
        /// Gets or sets a WriteableBitmap representation of the mask used for 
        /// DoF effect.
        /// </summary>
        public WriteableBitmap EditingMask { get; set; }

        /// <summary>
        /// Gets or sets the width of the mask used for DoF effect.
        /// </summary>
        public uint MaskWidth { get; set; }

        /// <summary>
        /// Gets or sets the height of the mask used for DoF effect.
        /// </summary>
        public uint MaskHeight { get; set; }

        /// <summary>
        /// Gets or sets the length of each row of the mask used for DoF effect.
        /// </summary>
        public uint MaskPitch { get; set; }

        /// <summary>
        /// Gets the total number of pixels in the DoF mask.
        /// </summary>
        public uint MaskPixelCount
        {
            get
            {
                return this.MaskWidth * this.MaskHeight;
            }
        }

        /// <summary>
        /// Gets a boolean indicating whether the SegmentationMask is valid or not.
        /// </summary>
        public bool HasMask
        {
            get
            {
                return this.SegmentationMask != null;
            }
        }

        /// <summary>
        /// Gets or sets the bitmap used to hold the raw mask used for the DoF effect.
        /// </summary>
        public Bitmap SegmentationMask
        {
            get
            {
                return this._bitmapMask;
            }
            
            // Null is ignored, so once a mask is set it cannot be cleared here. Dimensions and
            // pitch are cached from the first buffer so AddMaskData can rebuild a bitmap of the
            // same layout.
            set
            {
                if (value != null)
                {
                    this.MaskWidth = (uint)value.Dimensions.Width;
                    this.MaskHeight = (uint)value.Dimensions.Height;
                    this.MaskPitch = value.Buffers[0].Pitch;
                    this._bitmapMask = value;
                }
            }
        }

        /// <summary>
        /// Gets the SegmentationMask Buffer
        /// </summary>
        public Windows.Storage.Streams.IBuffer SegmentationMaskData
        {
            // Throws if no mask has been set.
            get { return this.SegmentationMask.Buffers[0].Buffer; }
        }

        /// <summary>
        /// Add mask data to the DepthOfFieldEffectInfo class
        /// </summary>
        /// <param name="data">Mask data to be added</param>
        public void AddMaskData(byte[] data)
        {
            // Relies on MaskWidth, MaskHeight and MaskPitch from an earlier mask; the data length
            // must match pitch times height. It writes the field directly, so the cached sizes
            // stay unchanged.
            this._bitmapMask = new Bitmap(
                new Windows.Foundation.Size((double)this.MaskWidth, (double)this.MaskHeight),
                ColorMode.Ayuv64,
                MaskPitch,
                data.AsBuffer());
        }
       
        internal void ResetSegmentationColors()
        {
            Foreground = Color.FromArgb(255, 255, 255, 255);
            Background = Color.FromArgb(255, 0, 0, 0);
        }

        #region Equals

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return Equals(obj as DepthOfFieldEffectInfo);
        }

        /// <summary>
        /// Uses the same fields as Equals; the mask hashes by reference because Equals compares it
        /// by reference.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = this.IsModifiedSegmentationMask.GetHashCode();
                hashCode = (hashCode * 397) ^ (int)this.BlurLevel;
                hashCode = (hashCode * 397) ^ this.BlurMode.GetHashCode();
                hashCode = (hashCode * 397) ^ (this.SegmentationMask != null ? this.SegmentationMask.GetHashCode() : 0);
                return hashCode;
            }
        }

        public bool Equals(DepthOfFieldEffectInfo obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (this.IsModifiedSegmentationMask != obj.IsModifiedSegmentationMask)
            {
                return false;
            }

            if (this.BlurLevel != obj.BlurLevel)
            {
                return false;
            }

            if (this.BlurMode != obj.BlurMode)
            {
                return false;
            }

            // Reference comparison: two masks with identical pixels in different bitmaps are
            // unequal.
            if (this.SegmentationMask != obj.SegmentationMask)
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
