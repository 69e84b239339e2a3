/*
 * Holds five adjustment levels in public fields; Update overwrites all five together, and CopyTo
 * pushes them into another instance through Update.
 */
namespace Nokia.CreativeStudio.FiltersPipeline
{
    internal class AdjustValuesStruct
    {
        public double vibrance;
        public double shadows;
        public double brightness;
        public double clarity;
        public double colorTone;

        public void Update(double vibranceValue, double shadowsValue, double brightnessValue, double clarityValue, double colortoneValue)
        {
            vibrance = vibranceValue;
            shadows = shadowsValue;
            brightness = brightnessValue;
            clarity = clarityValue;
            colorTone = colortoneValue;
        }

        /// <summary>
        /// Writes into the caller's instance in place, since the type is a class; a null target
        /// throws.
        /// </summary>
        public void CopyTo(AdjustValuesStruct adjustValues)
        {
            adjustValues.Update(vibrance, shadows, brightness, clarity, colorTone);
        }
    }
}
