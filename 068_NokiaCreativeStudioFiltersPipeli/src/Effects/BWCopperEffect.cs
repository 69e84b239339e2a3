using System.Threading.Tasks;
using Nokia.Graphics.Imaging;

namespace Nokia.CreativeStudio.FiltersPipeline.Effects
{
    public class BWCopperEffect : CreativeStudioEffect
    {
        private LookupCurves m_curves;
        private GrayscaleFilter m_grayscaleFilter;
        private Task<CurvesFilter> m_curvesFilterTask;

        public BWCopperEffect()
        {
            // Loading starts in the constructor so the table is usually ready by the first
            // GetEffectAsync call.
            m_curves = new LookupCurves("Images\\coppertable.bmp", 1.0, 0);
            // The task is kept so every call awaits the same load and shares one filter instance.
            m_curvesFilterTask = m_curves.GetFilterAsync();
        }

        /// <summary>
        /// The BW_Copper effect: a grayscale conversion followed by the copper curves.
        /// </summary>
        public async override Task<IImageProvider> GetEffectAsync(IImageProvider source, Windows.Foundation.Size sourceInfo, Windows.Foundation.Size renderSize)
        {
            // Initialize the Curve filter using coppertable.bmp
            var curvesFilter = await m_curvesFilterTask.ConfigureAwait(false);

            // Create adjustment layer on top of the source image with filters:
            //     GreyscaleFilter R:0.54, G:0.64, B:0.0, A:-0.1
            //     CurvesFilter
            return source.AddAdjustmentLayer(BlendFunction.Normal, 1.0f, new GrayscaleFilter(0.54, 0.64, 0.0, -0.1), curvesFilter);
        }

        /// <summary>
        /// m_grayscaleFilter is never assigned, so disposing it only sets null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            DisposableHelper.TryDisposeAndSetToNull(ref m_curves);
            // The task overload reads Result, which blocks until the table load finishes.
            DisposableHelper.TryDisposeAndSetToNull(ref m_curvesFilterTask);
            DisposableHelper.TryDisposeAndSetToNull(ref m_grayscaleFilter);
        }
    }
}
