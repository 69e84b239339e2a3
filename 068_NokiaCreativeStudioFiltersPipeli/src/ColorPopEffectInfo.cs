/*
 * Holds a colour-pop mask as a byte array alongside colour bytes, a dominant-colour list and a
 * byte of button states. A mask counts as present only when some byte is exactly 1, and equality
 * compares the masks alone, ignoring colours, list and button states.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nokia.CreativeStudio.FiltersPipeline
{
    /// <summary>
    /// Class holding information about the color pop effect
    /// </summary>
    public class ColorPopEffectInfo
    {
        private bool _pipelineProcessed;

         #region Properties

        public byte[] PixelMask { get; set; }

        public byte[] PixelColors { get; set; }

        public List<int> Rgbs { get; set; }

        public byte ButtonStates { get; set; }

        public int DominantColorCount
        {
            get { return (Rgbs == null) ? 0 : this.Rgbs.Count; }
        }

        public bool HasMask
        {
            get
            {
                // A non-null mask with no byte equal to 1, such as one just cleared by Reset,
                // reports no mask.
                return this.PixelMask != null && HasAnyGrayPixels(PixelMask);
            }
        }

        #endregion

        #region Public Methods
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

            return obj is ColorPopEffectInfo && Equals((ColorPopEffectInfo)obj);
        }

        /// <summary>
        /// Reuses the existing array when the lengths match and reallocates otherwise, then copies
        /// every byte; a null argument leaves the current mask untouched.
        /// </summary>
        public void CopyToMaskData(byte[] mask)
        {
            if (mask != null)
            {
                if (PixelMask == null)
                {
                    PixelMask = new byte[mask.Length];
                }
                else if (PixelMask.Length != mask.Length)
                {
                    PixelMask = new byte[mask.Length];
                }

                Buffer.BlockCopy(mask, 0, PixelMask, 0, mask.Length);
            }
        }

        /// <summary>
        /// Replaces the mask with a zeroed array of the same length, so its size survives while
        /// HasMask turns false; colours, list and button states are cleared too.
        /// </summary>
        public void Reset()
        {
            if (this.PixelMask != null)
            {
                this.PixelMask = new byte[this.PixelMask.Length];
            }

            this.PixelColors = null;
            this.Rgbs = null;

            this.ResetButtonStates();
        }

        public void ResetButtonStates()
        {
            this.ButtonStates = 0x00;
        }
        #endregion // Public Methods


        #region Private Methods

        private bool HasAnyGrayPixels(byte[] arr)
        {
            if (arr != null)
            {
                return arr.Any(pixel => pixel == 1);
               
            }

            return false;
        }

        /// <summary>
        /// Net effect of the checks below: equal when both masks are null or both hold identical
        /// bytes; a null mask never equals a non-null one, whether or not that one has any 1 bytes.
        /// </summary>
        private bool Equals(ColorPopEffectInfo other)
        {
            // both pixel masks are ok to be null -> both color pop effect info are identical
            if (PixelMask == null && other.PixelMask == null)
            {
                return true;
            }

            // one of them has pixels which were painted gray
            if (PixelMask == null && HasAnyGrayPixels(other.PixelMask))
            {
                return false;
            }

            // the same as in the previous case
            if (other.PixelMask == null && HasAnyGrayPixels(PixelMask))
            {
                return false;
            }

            return PixelMask != null && other.PixelMask != null && PixelMask.SequenceEqual(other.PixelMask);
        }
        #endregion // Private Methods
    }
}
