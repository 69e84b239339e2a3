using System.Threading.Tasks;
using Nokia.Graphics.Imaging;
using Windows.Foundation;

namespace Nokia.CreativeStudio.FiltersPipeline.Effects
{
    /// <summary>
    /// Warm caress look: muted colours with a warm cast.
    /// </summary>
    public class LoSatWarmEffect : CreativeStudioEffect
    {
        public override Task<IImageProvider> GetEffectAsync(IImageProvider source, Size sourceSize, Size renderSize)
        {
            return Task.FromResult(source.AddAdjustmentLayer(BlendFunction.Normal, 1.0f,
                new HueSaturationFilter { Saturation = -0.4 }, new TemperatureAndTintFilter(0.25, 0)));
        }

        protected override void Dispose(bool disposing)
        {
        }
    }
}
