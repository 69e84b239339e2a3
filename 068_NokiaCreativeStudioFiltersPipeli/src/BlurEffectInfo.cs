using System;

using Windows.Foundation;

namespace Nokia.CreativeStudio.FiltersPipeline
{
    /// <summary>
    /// Holds the information about the blur effect that has been applied to an image.
    /// </summary>
    public class BlurEffectInfo
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the blur type
        /// </summary>
        public BlurEffectType BlurType { get; set; }

        /// <summary>
        /// Gets or sets the blur level
        /// </summary>
        public int BlurLevel { get; set; }

        /// <summary>
        /// Gets or sets the blur area
        /// </summary>
        public Rect BlurArea { get; set; }      

        #endregion // Public Properties


        #region Default Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public BlurEffectInfo()
        {
            // BlurLevel is left at 0; with NoBlur it is ignored by equality anyway.
            this.BlurType = BlurEffectType.NoBlur;
            this.BlurArea = new Rect(0, 0, 0, 0);
        }
        #endregion

        #region Equality

        /// <summary>
        /// With NoBlur the level has no visible effect, so it is left out of the comparison;
        /// GetHashCode skips it in the same case to stay consistent.
        /// </summary>
        protected bool Equals(BlurEffectInfo other)
        {
            if (BlurType == BlurEffectType.NoBlur)
            {
                return (this.BlurType == other.BlurType && this.BlurArea.Equals(other.BlurArea));                
            }
            
            return (this.BlurType == other.BlurType && this.BlurArea.Equals(other.BlurArea) && this.BlurLevel == other.BlurLevel);
        }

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

            // Requires the exact same runtime type, so a derived instance never equals a base one.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return this.Equals((BlurEffectInfo)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // 397 is the usual odd prime multiplier; unchecked lets the product wrap instead
                // of throwing.
                var hashCode = (int)BlurType;
                hashCode = (hashCode * 397) ^ BlurArea.GetHashCode();
                if (BlurType != BlurEffectType.NoBlur)
                {
                    hashCode = (hashCode * 397) ^ BlurLevel;
                }

                return hashCode;
            }
        }

        #endregion
    }
}
