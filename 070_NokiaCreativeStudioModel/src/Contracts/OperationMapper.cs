/*
 * Classifies image-editing history operations and converts effect entries between the history
 * enumeration and the filter pipeline's EffectType. The two predicates sort a history entry into
 * adjust operations or effect operations, and the two converters map effects one-to-one by
 * matching member names. Every value accepted by IsEffectOperation is handled by ToEffectType, so
 * checking IsEffectOperation first keeps the conversion from throwing. Any other input, such as an
 * adjust operation, reaches the throwing branch.
 */
using Nokia.CreativeStudio.FiltersPipeline;
using System;

namespace Nokia.CreativeStudio.Model.Contracts
{
    /// <summary>
    /// Holds no state; every method is a pure mapping of its argument, so calls can be made in any
    /// order.
    /// </summary>
    public static class OperationMapper
    {
        /// <summary>
        /// Checks if the history operation it's an adjust operation
        /// </summary>
        /// <param name="op">Operation to check</param>
        /// <returns>True if it's an adjust operation, false if not</returns>
        public static bool IsAdjustOperation(ImageEditingHistoryOperationType op)
        {
            // Only these five members count as adjustments; any member not listed here, including
            // every effect member, returns false.
            switch (op)
            {
                case ImageEditingHistoryOperationType.Brightness:
                case ImageEditingHistoryOperationType.Clarity:
                case ImageEditingHistoryOperationType.Colortone:
                case ImageEditingHistoryOperationType.VibranceAndDesaturation:
                case ImageEditingHistoryOperationType.Shadows:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Checks if the history operation it's an effect
        /// </summary>
        /// <param name="op">Operation to check</param>
        /// <returns>True if it's an effect operation, false if not</returns>
        public static bool IsEffectOperation(ImageEditingHistoryOperationType op)
        {
            switch (op)
            {
                // NoEffect counts as an effect, so an entry that removes the effect is still
                // classified as an effect operation and converts to EffectType.NoEffect.
                case ImageEditingHistoryOperationType.NoEffect:
                case ImageEditingHistoryOperationType.VividEffect:
                case ImageEditingHistoryOperationType.RetrotoneEffect:
                case ImageEditingHistoryOperationType.BlackAndWhiteEffect:
                case ImageEditingHistoryOperationType.SunsetEffect:
                case ImageEditingHistoryOperationType.IndoorEffect:
                case ImageEditingHistoryOperationType.WarmCaressEffect:
                case ImageEditingHistoryOperationType.RetroCoolEffect:
                case ImageEditingHistoryOperationType.BlackWhiteStrongEffect:
                case ImageEditingHistoryOperationType.BlackWhiteAntiqueEffect:
                case ImageEditingHistoryOperationType.NightlifeEffect:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Converts a history effect to the pipeline EffectType of the same name, for example
        /// RetroCoolEffect becomes EffectType.RetroCoolEffect. Each branch tests one value, so the
        /// branch order does not change the result and each history effect matches exactly one
        /// branch.
        /// </summary>
        public static EffectType ToEffectType(ImageEditingHistoryOperationType value)
        {
            EffectType effectType;
            if (value == ImageEditingHistoryOperationType.NoEffect)
            {
                effectType = (EffectType.NoEffect);
            }
            else if (value == ImageEditingHistoryOperationType.IndoorEffect)
            {
                effectType = (EffectType.IndoorEffect);
            }
            else if (value == ImageEditingHistoryOperationType.BlackAndWhiteEffect)
            {
                effectType = (EffectType.BlackAndWhiteEffect);
            }
            else if (value == ImageEditingHistoryOperationType.RetrotoneEffect)
            {
                effectType = (EffectType.RetrotoneEffect);
            }
            else if (value == ImageEditingHistoryOperationType.SunsetEffect)
            {
                effectType = (EffectType.SunsetEffect);
            }
            else if (value == ImageEditingHistoryOperationType.VividEffect)
            {
                effectType = (EffectType.VividEffect);
            }
            else if (value == ImageEditingHistoryOperationType.WarmCaressEffect)
            {
                effectType = (EffectType.WarmCaressEffect);
            }
            else if (value == ImageEditingHistoryOperationType.RetroCoolEffect)
            {
                effectType = (EffectType.RetroCoolEffect);
            }
            else if (value == ImageEditingHistoryOperationType.BlackWhiteStrongEffect)
            {
                effectType = (EffectType.BlackWhiteStrongEffect);
            }
            else if (value == ImageEditingHistoryOperationType.BlackWhiteAntiqueEffect)
            {
                effectType = (EffectType.BlackWhiteAntiqueEffect);
            }
            else if (value == ImageEditingHistoryOperationType.NightlifeEffect)
            {
                effectType = (EffectType.NightlifeEffect);
            }
            else
            {
                // Reached for every non-effect value, for example Brightness, and raises a plain
                // Exception rather than a specific type, so callers catching ArgumentException
                // will not catch it.
                throw new Exception("No EffectType for the selected history operation");
            }
            return effectType;
        }

        /// <summary>
        /// Inverse of ToEffectType: converting any of the eleven effects with ToEffectType and back
        /// with this method returns the original history value.
        /// </summary>
        public static ImageEditingHistoryOperationType ToEditHistoryEffect(EffectType value)
        {
            ImageEditingHistoryOperationType type;
            if (value == EffectType.NoEffect)
            {
                type = (ImageEditingHistoryOperationType.NoEffect);
            }
            else if (value == EffectType.IndoorEffect)
            {
                type = (ImageEditingHistoryOperationType.IndoorEffect);
            }
            else if (value == EffectType.BlackAndWhiteEffect)
            {
                type = (ImageEditingHistoryOperationType.BlackAndWhiteEffect);
            }
            else if (value == EffectType.RetrotoneEffect)
            {
                type = (ImageEditingHistoryOperationType.RetrotoneEffect);
            }
            else if (value == EffectType.SunsetEffect)
            {
                type = (ImageEditingHistoryOperationType.SunsetEffect);
            }
            else if (value == EffectType.VividEffect)
            {
                type = (ImageEditingHistoryOperationType.VividEffect);
            }
            else if (value == EffectType.WarmCaressEffect)
            {
                type = (ImageEditingHistoryOperationType.WarmCaressEffect);
            }
            else if (value == EffectType.RetroCoolEffect)
            {
                type = (ImageEditingHistoryOperationType.RetroCoolEffect);
            }
            else if (value == EffectType.BlackWhiteStrongEffect)
            {
                type = (ImageEditingHistoryOperationType.BlackWhiteStrongEffect);
            }
            else if (value == EffectType.BlackWhiteAntiqueEffect)
            {
                type = (ImageEditingHistoryOperationType.BlackWhiteAntiqueEffect);
            }
            else if (value == EffectType.NightlifeEffect)
            {
                type = (ImageEditingHistoryOperationType.NightlifeEffect);
            }
            else
            {
                // Any EffectType member without a branch above, or a number cast outside the
                // enumeration, ends here with a plain Exception.
                throw new Exception("No ImageEditingHistoryOperationType for the effect operation");
            }
            return type;
        }
    }
}
