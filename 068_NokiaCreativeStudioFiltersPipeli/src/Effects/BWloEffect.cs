using System;
using System.Threading.Tasks;
using Nokia.Graphics.Imaging;
using Windows.Foundation;

namespace Nokia.CreativeStudio.FiltersPipeline.Effects
{
    public class BWloEffect : CreativeStudioEffect
    {
        private CurvesFilter m_curvesFilter;

        public BWloEffect()
        {
            // A single curve lifts black to 65 and caps white at 239, giving the flat,
            // low-contrast look.
            m_curvesFilter = new CurvesFilter(
                new Curve(CurveInterpolation.NaturalCubicSpline, new[] { new Point(0, 65), new Point(83, 109), new Point(160, 158), new Point(255, 239) }));
        }

        /// <summary>
        /// The sub-effect BW_LOW: curves, a grayscale conversion and a noise layer.
        /// </summary>
        public override async Task<IImageProvider> GetEffectAsync(IImageProvider source, Windows.Foundation.Size sourceSize, Windows.Foundation.Size renderSize)
        {
            // Get dimension of the input source image
            Nokia.Graphics.Imaging.ImageProviderInfo sourceInfo = await source.GetInfoAsync().AsTask().ConfigureAwait(false);
            // The passed sourceSize is overwritten with the real image size so the noise layer
            // matches the source pixels.
            sourceSize = sourceInfo.ImageSize;

            // The layers apply in order: curves, then grayscale, then Overlay noise on the gray
            // result.
            IImageProvider bwEffect = source.AddAdjustmentLayer(BlendFunction.Normal, 1.0f,
                                      // Being the main curves that differ between the different effects, is included in the main layer
                                      m_curvesFilter)

                                // A second layer adjust the greyscale conversion
                                .AddAdjustmentLayer(BlendFunction.Normal, 1.0f, new GrayscaleFilter(0.69, 0.61, -0.15, -0.1))

                                // blended with a Noise layer with same size of the image and a "intensity" of approx ~18
                                .AddLayer(BlendFunction.Overlay, 1.0f, PhotoshopAlike.CreateNoiseLayer(19, sourceSize));

            // Resources created per call, such as the noise layer, are not owned by this effect
            // and are not disposed here.
            return bwEffect;
        }

        protected override void Dispose(bool disposing)
        {
            DisposableHelper.TryDisposeAndSetToNull(ref m_curvesFilter);
        }
    }
}
