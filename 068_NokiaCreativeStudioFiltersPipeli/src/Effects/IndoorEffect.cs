using System.Threading.Tasks;
using Nokia.Graphics.Imaging;
using Windows.Foundation;

namespace Nokia.CreativeStudio.FiltersPipeline.Effects
{
    /// <summary>
    /// Indoor look: a cooler white balance against warm room light, and lifted midtones.
    /// </summary>
    public class IndoorEffect : CreativeStudioEffect
    {
        public override Task<IImageProvider> GetEffectAsync(IImageProvider source, Size sourceSize, Size renderSize)
        {
            return Task.FromResult(source.AddAdjustmentLayer(BlendFunction.Normal, 1.0f,
                new TemperatureAndTintFilter(-0.3, 0), new CurvesFilter(new Curve(CurveInterpolation.NaturalCubicSpline, new[] { new Point(0, 0), new Point(128, 146), new Point(255, 255) }))));
        }

        protected override void Dispose(bool disposing)
        {
        }
    }
}
