/*
 * Produces a cold cross-processed look by stacking a lookup-table curves adjustment, an overlay
 * noise layer and a soft-light vignette over the source. The curves filter starts loading in the
 * constructor and is awaited on each call, while the vignette is requested per call at the image's
 * measured size.
 */
using System;
using System.Threading.Tasks;
using Nokia.Graphics.Imaging;

namespace Nokia.CreativeStudio.FiltersPipeline.Effects
{
    public class CrossProcessColdEffect : CreativeStudioEffect
    {
        LookupCurves m_curves;
        LookupImage m_vignette;
        Task<CurvesFilter> m_curvesFilterTask;

        public CrossProcessColdEffect()
        {
            m_curves = new LookupCurves("Images\\cold_table.bmp", 1.0, 0);
            m_curvesFilterTask = m_curves.GetFilterAsync();
            m_vignette = new LookupImage("Images\\cold_vignette.png");
        }

        /// <summary>
        /// The CrossProcess_Cold effect: lookup curves, a noise layer and a vignette.
        /// </summary>
        public async override Task<IImageProvider> GetEffectAsync(IImageProvider source, Windows.Foundation.Size sourceSize, Windows.Foundation.Size renderSize)
        {
            // Get dimension of the input source image
            Nokia.Graphics.Imaging.ImageProviderInfo sourceInfo = await source.GetInfoAsync().AsTask().ConfigureAwait(false);
            // The measured size replaces the sourceSize argument, so noise and vignette match the
            // real image rather than the caller's value.
            sourceSize = sourceInfo.ImageSize;

            var vignette = m_vignette.GetAsync(sourceSize);
            // Both loads must finish before Result is read below; awaiting them together lets the
            // vignette load overlap with any remaining curves load.
            await Task.WhenAll(m_curvesFilterTask, vignette).ConfigureAwait(false);

            IImageProvider crossProcessedEffect = source.AddAdjustmentLayer(BlendFunction.Normal, 1.0f, m_curvesFilterTask.Result)
                                                        .AddLayer(BlendFunction.Overlay, 0.8f, PhotoshopAlike.CreateNoiseLayer(12, sourceSize))
                                                        .AddLayer(BlendFunction.Softlight, 1.0f, vignette.Result);

            return crossProcessedEffect;
        }

        protected override void Dispose(bool disposing)
        {
            DisposableHelper.TryDisposeAndSetToNull(ref m_curves);
            DisposableHelper.TryDisposeAndSetToNull(ref m_curvesFilterTask);
            DisposableHelper.TryDisposeAndSetToNull(ref m_vignette);
        }
    }
}
