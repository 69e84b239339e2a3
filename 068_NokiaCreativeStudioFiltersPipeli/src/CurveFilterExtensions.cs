using Nokia.Graphics.Imaging;

namespace Nokia.CreativeStudio.FiltersPipeline
{
    static class CurveFilterExtensions
    {
        /// <summary>
        /// Assign provided curve to all channels.
        /// </summary>
        public static void SetCurve(this CurvesFilter filter, Curve curve)
        {
            filter.Red = curve;
            filter.Green = curve;
            filter.Blue = curve;
        }
    }
}
