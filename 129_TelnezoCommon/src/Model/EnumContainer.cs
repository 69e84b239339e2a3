using System;

namespace Telnezo.Common.Model
{
    /// <summary>
    /// Wraps an enum value with a display text for list binding; identity is the integer value
    /// alone.
    /// </summary>
    public sealed class EnumContainer
    {
        public int EnumValue { get; set; }

        public string EnumDescription { get; set; }

        /// <summary>
        /// For example, in the case of Language enum we have there en to ingles or es to español and this is the value for this row
        /// </summary>
        public object EnumOriginalValue { get; set; }

        public override string ToString()
        {
            return EnumDescription;
        }

        /// <summary>
        /// Equal to another container with the same EnumValue, or to a boxed int with that value.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            EnumContainer other = obj as EnumContainer;
            if (other != null)
            {
                return EnumValue.Equals(other.EnumValue);
            }

            // Int32.Equals(object) is true only for a boxed int, so a boxed enum of the same
            // number is not equal.
            return EnumValue.Equals(obj);
        }

        /// <summary>
        /// Hashes on EnumValue only, which keeps it consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return EnumValue.GetHashCode();
        }
    }
}
