/*
 * Builds a vivid look from a chain of image providers. Vibrance, hue-dependent saturation and
 * lightness, and table-driven curves are flattened to a bitmap. That bitmap becomes a grayscale
 * high-pass layer blended with itself, and a vignette is soft-lit on top. The constructor starts
 * loading the curves and creates the vignette lookup, so each GetEffectAsync call reuses them.
 */
using Nokia.Graphics.Imaging;
using System;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Nokia.CreativeStudio.FiltersPipeline.Effects
{
    public class VividEffect : CreativeStudioEffect
    {
        private LookupImage m_vignetteLookupImage;
        /// <summary>
        /// Started once in the constructor and awaited on every render; awaiting an already
        /// completed task returns the same filter again.
        /// </summary>
        private Task<CurvesFilter> m_curvesFilterTask;
        private HueSaturationLightnessFilter2 m_hslFilter;

        public VividEffect()
        {
            m_vignetteLookupImage = new LookupImage(@"Images\vivid_vignette2.bmp");

            m_curvesFilterTask = new LookupCurves(@"Images\vivid_table.bmp", 1.03, 0).GetFilterAsync();

            // The saturation curve combines four hue-range adjustments with positive amounts, and
            // the lightness curve combines three with negative amounts.
            m_hslFilter = new HueSaturationLightnessFilter2()
            {
                Saturation = PhotoshopAlike.CreateCurveFromHueRangeAdjustments(
                    new PhotoshopAlike.HueRangeAdjustment(0, 12),
                    new PhotoshopAlike.HueRangeAdjustment(2, 13),
                    new PhotoshopAlike.HueRangeAdjustment(3, 17),
                    new PhotoshopAlike.HueRangeAdjustment(5, 2)),

                Lightness = PhotoshopAlike.CreateCurveFromHueRangeAdjustments(
                    new PhotoshopAlike.HueRangeAdjustment(2, -5),
                    new PhotoshopAlike.HueRangeAdjustment(3, -5),
                    new PhotoshopAlike.HueRangeAdjustment(5, -10))
            };
        }

        public async override Task<IImageProvider> GetEffectAsync(IImageProvider source, Size sourceSize, Size renderSize)
        {
            var input = source;

            // Requested before the adjustment work and awaited only at the end, so the vignette
            // fetch can overlap the other steps.
            var vignetteLookup = m_vignetteLookupImage.GetAsync(sourceSize);

            var layer1data = await input.AddAdjustmentLayer(
                BlendFunction.Normal,
                1.0f,
                new VibranceFilter() { Level = 0.25 },
                m_hslFilter,
                (await m_curvesFilterTask.ConfigureAwait(false)))
                .FlattenIntoBitmap(renderSize)
                .ConfigureAwait(false);

            var highpassResult = await
                    layer1data.ToHighpassLayer(sourceSize, 72, 8)
                    .ConfigureAwait(false);

            // Equal 1/3 weights turn the high-pass into gray, which is then blended with the
            // flattened original in soft-light mode at 0.75.
            var highpass = highpassResult.Highpass.AddAdjustmentLayer(
                BlendFunction.Normal,
                1.0f,
                new GrayscaleFilter(1.0 / 3, 1.0 / 3, 1.0 / 3),
                new InlineBlendFilter(highpassResult.Original, BlendFunction.Softlight, 0.75));

            return
                highpass
                .AddLayer(
                    BlendFunction.Softlight,
                    1.0f,
                    (await vignetteLookup.ConfigureAwait(false)));
        }

        /// <summary>
        /// Disposes the lookup image and drops the other references; a second call finds the image
        /// null and skips it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (m_vignetteLookupImage != null)
            {
                m_vignetteLookupImage.Dispose();
                m_vignetteLookupImage = null;
            }

            m_curvesFilterTask = null;
            m_hslFilter = null;
        }
    }
}
