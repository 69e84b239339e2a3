using System.Threading.Tasks;
using Nokia.Graphics.Imaging;
using Windows.Foundation;

namespace Nokia.CreativeStudio.FiltersPipeline.Effects
{
    /// <summary>
    /// Sunset look: a warm orange cast, livelier colours and deeper shadows.
    /// </summary>
    public class SunsetEffect : CreativeStudioEffect
    {
        public override Task<IImageProvider> GetEffectAsync(IImageProvider source, Size sourceSize, Size renderSize)
        {
            return Task.FromResult(source.AddAdjustmentLayer(BlendFunction.Normal, 1.0f,
                new TemperatureAndTintFilter(0.4, 0.1), new VibranceFilter { Level = 0.3 }, new CurvesFilter(new Curve(CurveInterpolation.NaturalCubicSpline, new[] { new Point(0, 0), new Point(64, 52), new Point(255, 255) }))));
        }

        protected override void Dispose(bool disposing)
        {
        }
    }
}
