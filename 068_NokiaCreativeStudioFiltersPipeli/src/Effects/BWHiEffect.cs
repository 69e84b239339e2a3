/*
 * Builds a fixed black-and-white tone effect: spline curves are composed once in the constructor
 * into a CurvesFilter, and each GetEffectAsync call stacks that filter and a new grayscale
 * conversion as one adjustment layer over the source. The work is synchronous, so the result is
 * returned as an already completed task.
 */
using System.Threading.Tasks;
using Nokia.Graphics.Imaging;
using Windows.Foundation;

namespace Nokia.CreativeStudio.FiltersPipeline.Effects
{
    public class BWHiEffect : CreativeStudioEffect
    {
        private CurvesFilter m_curvesFilter;

        public BWHiEffect()
        {
            var master = new Curve(CurveInterpolation.NaturalCubicSpline,
                new[] { new Point(0, 8), new Point(42, 29), new Point(137, 157), new Point(220, 229), new Point(255, 251) });

            var r = new Curve(CurveInterpolation.NaturalCubicSpline,
                new[] { new Point(0, 0), new Point(93, 79), new Point(149, 117), new Point(207, 186), new Point(255, 255) });
            // Composing with master folds the shared master curve into r; b gets the same
            // treatment below, while c is master alone, so all three curves passed to CurvesFilter
            // carry it.
            r = Curve.Compose(master, r);

            var b = new Curve(CurveInterpolation.NaturalCubicSpline,
                new[] { new Point(0, 0), new Point(118, 125), new Point(255, 255) });
            b = Curve.Compose(master, b);

            var c = master;

            m_curvesFilter = new CurvesFilter(r, b, c);
        }

        public override Task<IImageProvider> GetEffectAsync(IImageProvider source, Windows.Foundation.Size sourceInfo, Windows.Foundation.Size renderSize)
        {
            return Task.FromResult((IImageProvider)source.AddAdjustmentLayer(BlendFunction.Normal, 1.0f, m_curvesFilter
                                                                           , new GrayscaleFilter(0.39, 0.55, 0.32, -0.1)));
        }

        protected override void Dispose(bool disposing)
        {
            DisposableHelper.TryDisposeAndSetToNull(ref m_curvesFilter);
        }
    }
}
