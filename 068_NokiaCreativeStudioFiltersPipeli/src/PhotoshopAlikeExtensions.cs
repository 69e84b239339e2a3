using System;
using Nokia.Graphics.Imaging;
using Windows.Foundation;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace Nokia.CreativeStudio.FiltersPipeline
{
	public static class PhotoshopAlikeExtensions
	{
		/// <summary>
		/// The built text is never returned or written anywhere, so calling this only enumerates
		/// the sequence.
		/// </summary>
		private static void DebugPrintValues<T>(this IEnumerable<T> values)
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendLine("{");
			builder.Append("\t");
			// Reuses an existing array so the sequence is enumerated once; any other IEnumerable
			// is copied first.
			T[] elems = values as T[] ?? values.ToArray();
			for (int i = 0; i < elems.Length; i++)
			{
				builder.Append(elems[i]);
				if (i < elems.Length - 1)
				{
					builder.Append(", ");
				}
			}
			builder.AppendLine("}");
		}

		/// <summary>
		/// Forces an offline <see cref="IImageProvider"/> into an <see cref="BitmapImageSource"/>
		/// This constructor is a lifesaver when used in combination with <see cref="FilterEffect"/> class.
		/// Chaining two <see cref="FilterEffect"/> objects will create deep chains of <see cref="IImageProvider"/> objects which will
		/// cause performance issues. If you know you'll be using a long chain, add in a flattening operation
		/// to enforce a discrete output.
		/// NOTE: This function will add CPU-time to your code.
		/// </summary>
		/// <param name="previous">The source of the image to flatten.</param>
		/// <param name="size">The output dimensions of the flattened image.</param>
		/// <returns>Awaitable task that returns the flattened <see cref="IImageProvider"/>.</returns>
		public static async Task<IImageProvider> FlattenIntoBitmap(this IImageProvider previous, Size size)
		{
			// Bgra8888 with OutputOption.Stretch renders the whole source into exactly the
			// requested size, so aspect ratio is not kept.
			var bmp = new Bitmap(size, ColorMode.Bgra8888);
			await previous.GetBitmapAsync(bmp, OutputOption.Stretch);
			return new BitmapImageSource(bmp);
		}

		/// <summary>
		/// Inserts an <see cref="BlendFilter" /> into a chain of filters. Creates a new <see cref="FilterEffect" /> if neccesary. 
		/// </summary>
		/// <param name="previous">The image provider to which new filter will be inserted at the end of the chain filter.</param>
		/// <param name="layerBlendFunction">The blend function to use.</param>
		/// <param name="layerBlendFactor">The blend factor. Ranges from 0 (only show background layer) to 1 (only show blended layer).</param>
		/// <param name="layer">The layer IImageProvider to blend with the background image provider.</param>
		/// <param name="mask">The optional mask to be applied to the layer.</param>
		/// <returns>An IImageProvider that blends layer the above previous using the provided mask.</returns>
		public static IImageProvider AddLayer(this IImageProvider previous, BlendFunction layerBlendFunction,
			float layerBlendFactor, IImageProvider layer, IImageProvider mask = null)
		{
			// A blend factor of 0 shows only the background and 1 shows only the layer.
			var blendFilter = new BlendFilter(layer, layerBlendFunction, layerBlendFactor);
			if (mask != null)
				blendFilter.MaskSource = mask;
			// Always wraps previous in a new FilterEffect holding just this blend, so every call
			// adds one level of chaining.
			return new FilterEffect(previous)
			{
				Filters = new[] { blendFilter }
			};
		}

		/// <summary>
		/// Adds a new 'adjustment layer' for a filtered image. Use this for filters like ColorBoost, or Gamma.
		/// Doing so will flatten the results of those filters, then blend the original pane over the filtered
		/// result. This allows for control over how much of the original filters effect is applied.
		/// YOU DON'T NEED TO USE THIS IF IT MAKES NO SENSE. SAME RESULTS CAN BE ACHIEVED USING FILTER PARAMETERS.
		/// SOME OPTIONS MIGHT REACH BEYOND 0 AND 1 BOUNDARIES TO OFFER CERTAIN INTERPOLATION EFFECTS.
		/// </summary>
		/// <param name="previous">The previous provider.</param>
		/// <param name="adjustmentLayerBlendFunction">The filter blend function to apply.</param>
		/// <param name="adjustmentLayerBlendFactor">The filter blend factor.</param>
		/// <param name="adjustmentFilters">The filters to apply as an adjustment layer or effect.</param>
		/// <returns>The image provider with the adjustment layer applied.</returns>
		public static IImageProvider AddAdjustmentLayer(this IImageProvider previous,
			BlendFunction adjustmentLayerBlendFunction, float adjustmentLayerBlendFactor, params IFilter[] adjustmentFilters)
		{
			// As an optimization, don't add an origninal image adjustment layer if... 
			var retVal = new FilterEffect(previous);
			// Treats any factor within 0.01 of 1, such as 0.995, as full strength, where blending
			// the original back would change nothing.
			var limit = 0.01f; // ...the blend factor is (almost) at a maximum (1), and we're using a NORMAL blend function.
			if (adjustmentLayerBlendFunction == BlendFunction.Normal && Math.Abs(adjustmentLayerBlendFactor - 1.0f) < limit)
			{
				// No need to apply Adjustment layer filter. Just concat our filters.
				retVal.Filters = adjustmentFilters;
			}
			else
			{
				// Apply adjustment layer filter
				var filters = new List<IFilter>();
				// Create source filter, add it to list
				var sourceFilter = new InlineSourceFilter();
				// The source filter must come before the adjustments so it captures the unadjusted
				// image for the final blend.
				filters.Add(sourceFilter);
				// append applicable adjustments
				filters.AddRange(adjustmentFilters);
				// Add an autoblender that blends the original image by the blend factor.
				filters.Add(new InlineBlendFilter(sourceFilter, adjustmentLayerBlendFunction, adjustmentLayerBlendFactor));
				// Resulting order: source capture, adjustments, then blend of the captured
				// original by the factor.
				retVal.Filters = filters;
			}
			return retVal;
		}

		public static void AppendFilters(this FilterEffect filterEffect, params IFilter[] newFilters)
		{
			// Filters is reassigned as a new array, not modified in place, so the effect sees the
			// change.
			var newFilterList = filterEffect.Filters.ToList();
			newFilterList.AddRange(newFilters);
			filterEffect.Filters = newFilterList.ToArray();
		}

		/// <summary>
		/// Rotate an image with specific amount of degrees 
		/// </summary>
		/// <param name="previous">The image provider to rotate</param>
		/// <param name="rotationAngle">The angle to rotate the image by</param>
		/// <returns>Rotated as a new image provider</returns>
		public static IImageProvider Rotate(this IImageProvider previous, double rotationAngle)
		{						
			// An existing FilterEffect gets the rotation appended and is returned as is, so the
			// caller's object is mutated; any other provider is wrapped in a new effect.
			var fe = previous as FilterEffect;
			if (fe != null)
			{
				fe.AppendFilters(new RotationFilter(rotationAngle));
				return previous;
			}
			return new FilterEffect(previous)
			{
                Filters = new RotationFilter[]
		        {
			        new RotationFilter(rotationAngle)
		        }
			};
		}

		/// <summary>
		/// This filter adds a blur filter, and a sharpen filter. The end result is a high-pass filter layer as a separate
		/// layer of image core.
		/// </summary>
		/// <param name="input">Input image provider.</param>
		/// <param name="kernelSize">Size of blur kernel. NOTE: Change kernelSize to a value that seems to produce 
		/// the desired results. Values depend heavily on the input image resolution and intended use of the blended
		/// result. Make sure the screen you're displaying your results on is calibrated to sRGB color profile.</param>
		/// <param name="blendFunction">The blend function to apply</param>
		/// <param name="blendAmount">The blend amount to apply as a factor.</param>
		/// <param name="highPassModifier">An optional modifier hook for providing filters that will be applied over the actual highpass layer.</param>
		/// <returns>An image provider with the high pass layer applied</returns>
		public static IImageProvider BlendedWithHighPass(this IImageProvider input, int kernelSize,
									  BlendFunction blendFunction = BlendFunction.Normal, float blendAmount = 1.0f, IFilter highPassModifier = null)
		{
			// Instead of wrapping input source filter, we need it to pass through several FilterEffects

			// First, wrap input inside a deferring adjustment layer. This will create something like
			// a provider that can not be inlined.
			// Move what we have processed so far to an intermediate provider
			var retval = new FilterEffect(input);
			// Second, create a blend filter that will be using the pre-defined "deferring adjustment" layer.
			var preFilteredImage = new InlineSourceFilter();
			// The blur radius is three times kernelSize; the difference between the captured image
			// and its blur gives the high-pass detail.
			var filters = new List<IFilter>()
			{
				preFilteredImage,
				new BlurFilter(3 * kernelSize),
				new InlineBlendFilter(preFilteredImage, BlendFunction.Difference, 1.0),
			};

			if (highPassModifier != null)
				filters.Add(highPassModifier);

			// The final blend with the original is skipped for Normal at about full strength,
			// leaving the high-pass layer itself as the output.
			if (blendFunction != BlendFunction.Normal || Math.Abs(blendAmount - 1.0f) > 0.01f)
				filters.Add(new InlineBlendFilter(preFilteredImage, blendFunction, blendAmount));
			retval.Filters = filters;
			return retval;
		}

		public class HighpassResult
		{
			public HighpassResult(InlineSourceFilter original, FilterEffect highpass)
			{
				Original = original;
				Highpass = highpass;
			}

			public InlineSourceFilter Original { get; private set; }
			public FilterEffect Highpass { get; private set; }
		}

		public static async Task<HighpassResult> ToHighpassLayer(this IImageProvider input, Size imageSize, int kernelSize,
																 int downscaleFactor)
		{
			// Only an already flattened bitmap is accepted, so the downscale flatten below is a
			// single render.
			if (!(input is BitmapImageSource))
				throw new ArgumentException("input must be BitmapImageSource to avoid slowdown.");

			// Downscale input
			int width = (int)(imageSize.Width / downscaleFactor);
			int height = (int)(imageSize.Height / downscaleFactor);
			// Dimensions are rounded up to even numbers, e.g. 1001x750 becomes 1002x750.
			var size = new Size(width + (width & 1), height + (height & 1));
			// Integer division: a kernelSize smaller than downscaleFactor gives 0 and so a zero
			// blur radius.
			int kernelSize2 = kernelSize / downscaleFactor;

			// If we use ConfigureAwait(false) here, the rest of the image processing will be finished from a background
			// thread. 
			IImageProvider blurredInput =
				await input.FlattenIntoBitmap(size).ConfigureAwait(false);
			// Prepare the blur for the high pass filter. This shouldn't create any
			// rendering tasks at all.
			var highpassEffect = new FilterEffect(blurredInput)
			{
				Filters = new IFilter[]
				{
					new BlurFilter((int) (3.0*kernelSize2)),
				}
			};

			// Calculate the high pass filter graph

			// Create source filter, will be attached to the shaded input
			var sourceFilter2 = new InlineSourceFilter();

			// Apply high-pass filter onto the input
			var shadedInput = new FilterEffect(input)
			{
				Filters = new IFilter[]
				{
					sourceFilter2,
					new BlendFilter(highpassEffect, BlendFunction.Difference, 1.0)
				}
			};
			// Original is the capture point of the full-size input, for blending it back later.
			return new HighpassResult(sourceFilter2, shadedInput);
		}

		public static IImageProvider ToHighpassLayer(this IImageProvider imageProvider, double kernelSize,
												   out InlineSourceFilter originalSourceFilter)
		{
			originalSourceFilter = new InlineSourceFilter();
			// Normal at 1.0 makes AddAdjustmentLayer use these filters directly, with no extra
			// blend of the original.
			IImageProvider highpassImageProvider = imageProvider.AddAdjustmentLayer(BlendFunction.Normal, 1.0f,
																					originalSourceFilter,
																					new BlurFilter(
																						(int)(3 * kernelSize)),
																					new InlineBlendFilter(
																						originalSourceFilter,
																						BlendFunction.Difference, 1.0));
			return highpassImageProvider;
		}

		public static IImageProvider ToHighpassLayer(this IImageProvider imageProvider, double kernelSize)
		{
			// The captured source filter is discarded for callers that only need the layer.
			InlineSourceFilter dummy;
			return imageProvider.ToHighpassLayer(kernelSize, out dummy);
		}
	}
}
