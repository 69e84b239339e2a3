/*
 * Builds a neon look by stacking three colour adjustment layers over the source, flattening the
 * result to a bitmap, and then soft-light blending that bitmap back over its own high-pass layer.
 * The constructor prepares all filters once and starts the asynchronous load of the lookup curves
 * filter, which each GetEffectAsync call awaits before using it; Dispose releases the three
 * fields.
 */
using Nokia.Graphics.Imaging;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI;
namespace Nokia.CreativeStudio.FiltersPipeline.Effects
{
	public class NeonEffect : CreativeStudioEffect
	{
		private LightnessFilter m_curvesFilter1;
		/// <summary>
		/// Held as a task so the lookup file is requested once per instance, and every render
		/// awaits this same task.
		/// </summary>
		private Task<CurvesFilter> m_curvesFilter2Task;
		private HueSaturationLightnessFilter2 m_hslFilter;
		public NeonEffect()
		{
			// Linear lightness curve: input 0 becomes 36 and input 255 becomes 245, so blacks are
			// lifted and whites capped; input 150 lies between the points at 104 and 197, so it
			// maps to about 146 + 46 × 61/93 ≈ 176.
			this.m_curvesFilter1 = new LightnessFilter(new Curve(CurveInterpolation.Linear, new Point[]
			{
				new Point(0.0, 36.0),
				new Point(45.0, 60.0),
				new Point(104.0, 146.0),
				new Point(197.0, 207.0),
				new Point(255.0, 245.0)
			}));
			this.m_curvesFilter2Task = new LookupCurves("Images\\neon_table.bmp", 1.0, 0).GetFilterAsync();
			this.m_hslFilter = new HueSaturationLightnessFilter2
			{
				Saturation = PhotoshopAlike.CreateCurveFromHueRangeAdjustments(new PhotoshopAlike.HueRangeAdjustment[]
				{
					new PhotoshopAlike.HueRangeAdjustment(0, 60),
					new PhotoshopAlike.HueRangeAdjustment(1, -5),
					new PhotoshopAlike.HueRangeAdjustment(2, -7),
					new PhotoshopAlike.HueRangeAdjustment(3, -10),
					new PhotoshopAlike.HueRangeAdjustment(5, 25),
					new PhotoshopAlike.HueRangeAdjustment(6, 22)
				})
			};
		}
		public override async Task<IImageProvider> GetEffectAsync(IImageProvider source, Size sourceSize, Size renderSize)
		{
			IImageProvider imageProvider = source;
			imageProvider = imageProvider.AddAdjustmentLayer(BlendFunction.Normal, 1f, new IFilter[]
			{
				this.m_curvesFilter1
			});
			imageProvider = imageProvider.AddAdjustmentLayer(BlendFunction.Normal, 1f, new IFilter[]
			{
				await this.m_curvesFilter2Task.ConfigureAwait(continueOnCapturedContext: false)
			});
			imageProvider = imageProvider.AddAdjustmentLayer(BlendFunction.Normal, 1f, new IFilter[]
			{
				this.m_hslFilter
			});
			// The colour-adjusted chain is fixed into a bitmap at renderSize here, before the
			// high-pass split, which is then given sourceSize.
			imageProvider = await imageProvider.FlattenIntoBitmap(renderSize).ConfigureAwait(continueOnCapturedContext: false);
			PhotoshopAlikeExtensions.HighpassResult highpassResult = await imageProvider.ToHighpassLayer(sourceSize, 32, 8).ConfigureAwait(continueOnCapturedContext: false);
			imageProvider = highpassResult.Highpass;
			// Blends the image from before the high-pass step back over the high-pass layer, in
			// soft-light mode at 0.75 strength.
			imageProvider = imageProvider.AddAdjustmentLayer(BlendFunction.Normal, 1f, new IFilter[]
			{
				new InlineBlendFilter(highpassResult.Original, BlendFunction.Softlight, 0.75)
			});
			return imageProvider;
		}
		protected override void Dispose(bool disposing)
		{
			DisposableHelper.TryDisposeAndSetToNull<LightnessFilter>(ref this.m_curvesFilter1);
			DisposableHelper.TryDisposeAndSetToNull<CurvesFilter>(ref this.m_curvesFilter2Task);
			DisposableHelper.TryDisposeAndSetToNull<HueSaturationLightnessFilter2>(ref this.m_hslFilter);
		}
	}
}
