/*
 * Produces a faded retro tone by stacking four layers over the source: a per-channel curves
 * filter, a hue-dependent saturation and lightness filter, an overlaid noise layer, and a black
 * hard-light layer accompanied by a vignette image. The filters and the vignette lookup are built
 * once in the constructor and reused by every GetEffectAsync call, which first measures the source
 * so that generated layers match its size; Dispose releases all three fields.
 */
using Nokia.Graphics.Imaging;
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI;
namespace Nokia.CreativeStudio.FiltersPipeline.Effects
{
	internal class RetrotoneEffect : CreativeStudioEffect
	{
		private CurvesFilter m_curvesFilter;
		private HueSaturationLightnessFilter2 m_hslFilter;
		private LookupImage m_vignette;
		public RetrotoneEffect()
		{
			// Shared base baseCurve lifting black to 45 and capping white at 236; composed with each
			// channel baseCurve below so one filter applies both.
			Curve baseCurve = new Curve(CurveInterpolation.Linear, new Point[]
			{
				new Point(0.0, 45.0),
				new Point(33.0, 57.0),
				new Point(178.0, 207.0),
				new Point(255.0, 236.0)
			});
			Curve redCurve = new Curve(CurveInterpolation.Linear, new Point[]
			{
				new Point(10.0, 0.0),
				new Point(34.0, 25.0),
				new Point(124.0, 119.0),
				new Point(255.0, 246.0),
				new Point(255.0, 255.0)
			});
			Curve greenCurve = new Curve(CurveInterpolation.Linear, new Point[]
			{
				new Point(0.0, 0.0),
				new Point(37.0, 32.0),
				new Point(209.0, 213.0),
				new Point(255.0, 250.0),
				new Point(255.0, 255.0)
			});
			// Unlike red and green, which reach 0, the blue curve keeps a raised floor: input 0
			// maps to 52 and input 255 to 239.
			Curve blueCurve = new Curve(CurveInterpolation.Linear, new Point[]
			{
				new Point(0.0, 52.0),
				new Point(29.0, 62.0),
				new Point(100.0, 102.0),
				new Point(176.0, 171.0),
				new Point(222.0, 211.0),
				new Point(255.0, 239.0),
				new Point(255.0, 255.0)
			});
			// Order is red, green, blue as passed to CurvesFilter; each entry is the base baseCurve
			// composed with that channel's baseCurve.
			Curve[] channelCurves = new Curve[]
			{
				Curve.Compose(baseCurve, redCurve),
				Curve.Compose(baseCurve, greenCurve),
				Curve.Compose(baseCurve, blueCurve)
			};
			this.m_curvesFilter = new CurvesFilter(channelCurves[0], channelCurves[1], channelCurves[2]);
			// Sets both Saturation and Lightness from hue-range adjustments, whereas the neon
			// effect sets only Saturation.
			this.m_hslFilter = new HueSaturationLightnessFilter2
			{
				Saturation = PhotoshopAlike.CreateCurveFromHueRangeAdjustments(new PhotoshopAlike.HueRangeAdjustment[]
				{
					new PhotoshopAlike.HueRangeAdjustment(0, -25),
					new PhotoshopAlike.HueRangeAdjustment(2, 5),
					new PhotoshopAlike.HueRangeAdjustment(5, 10)
				}),
				Lightness = PhotoshopAlike.CreateCurveFromHueRangeAdjustments(new PhotoshopAlike.HueRangeAdjustment[]
				{
					new PhotoshopAlike.HueRangeAdjustment(1, -4),
					new PhotoshopAlike.HueRangeAdjustment(2, -9),
					new PhotoshopAlike.HueRangeAdjustment(3, -4),
					new PhotoshopAlike.HueRangeAdjustment(4, -4),
					new PhotoshopAlike.HueRangeAdjustment(5, -9),
					new PhotoshopAlike.HueRangeAdjustment(6, -4)
				})
			};
			// The vignette is fetched through GetAsync at render time, at the source's measured
			// size.
			this.m_vignette = new LookupImage("Images\\retrotone_vignette_gray.png");
		}
		public override async Task<IImageProvider> GetEffectAsync(IImageProvider source, Size sourceSize, Size renderSize)
		{
			// The caller's sourceSize is replaced by the source's real dimensions, so the noise,
			// colour and vignette layers all match the image they cover.
			sourceSize = (await source.GetInfoAsync().AsTask().ConfigureAwait(continueOnCapturedContext: false)).ImageSize;
			IImageProvider imageProvider = source;
			imageProvider = imageProvider.AddAdjustmentLayer(BlendFunction.Normal, 1f, new IFilter[]
			{
				this.m_curvesFilter
			});
			imageProvider = imageProvider.AddAdjustmentLayer(BlendFunction.Normal, 1f, new IFilter[]
			{
				this.m_hslFilter
			});
			// Adds noise generated at the source size, with overlay blending at full opacity and
			// null as the fourth argument.
			imageProvider = imageProvider.AddLayer(BlendFunction.Overlay, 1f, PhotoshopAlike.CreateNoiseLayer(13, sourceSize), null);
			// An opaque black layer in hard-light mode at 25% opacity darkens the image; unlike
			// the noise layer, it receives the awaited vignette image as its fourth argument.
			imageProvider = imageProvider.AddLayer(BlendFunction.Hardlight, 0.25f, new ColorImageSource(sourceSize, Color.FromArgb(byte.MaxValue, 0, 0, 0)), await this.m_vignette.GetAsync(sourceSize).ConfigureAwait(continueOnCapturedContext: false));
			return imageProvider;
		}
		protected override void Dispose(bool disposing)
		{
			// Each field is passed by ref to DisposableHelper, whatever the value of disposing.
			DisposableHelper.TryDisposeAndSetToNull<CurvesFilter>(ref this.m_curvesFilter);
			DisposableHelper.TryDisposeAndSetToNull<HueSaturationLightnessFilter2>(ref this.m_hslFilter);
			DisposableHelper.TryDisposeAndSetToNull<LookupImage>(ref this.m_vignette);
		}
	}
}
