/*
 * Keeps one lazily created effect per effect type in a dictionary, hands out either that or a
 * fresh instance depending on the creation policy, and disposes the cached ones on Dispose. Static
 * helpers build brightness and shadow tone curves, lens blur masked by a radial or vertical linear
 * gradient, a depth-of-field lens blur driven by a segmentation kernel map, and a preloaded
 * interactive foreground segmenter. Full-render lens blur quality comes from a static field that
 * the constructor sets from the device memory limit, so CreateDepthOfFieldEffect outside preview
 * relies on an instance having been constructed first.
 */
using System;
using System.Collections.Generic;

using Nokia.Graphics.Imaging;
using Nokia.CreativeStudio.FiltersPipeline.Effects;


using Windows.Foundation;
using System.Threading.Tasks;
using Windows.UI;

namespace Nokia.CreativeStudio.FiltersPipeline
{
    /// <summary>
    /// Wrapper over the Nokia imaging library. Facilitates the access to the API.
    /// </summary>
    public class EffectsManager : IDisposable
    {
        private const double InteractiveForegroundSegmenterQuality = 0.50;
        private const double LensBlurPreviewQuality = 0.25;
        /// <summary>
        /// KernelSize divides the blur level by this and adds MinBlurKernelSize times 8, so level
        /// 15 gives 15 / 3 + 24 = 29.
        /// </summary>
        private const double BlurLevelDivider = 3;
        private const uint MinBlurKernelSize = 3;
        
        /// <summary>
        /// Static, so all instances share it; every constructor recomputes it, and it stays 0 until
        /// the first one runs.
        /// </summary>
        private static double _lensBlurOutputQuality;
        private Dictionary<Type, CreativeStudioEffect> _effects;

        public EffectsManager()
        {
            this._effects = new Dictionary<Type, CreativeStudioEffect>();

            SetLensBlurOutputQuality();
        }

        /// <summary>
        /// Picks 0.25 when the app memory limit is below the lower threshold, 0.5 when it is below
        /// the upper one, and full quality 1.0 otherwise.
        /// </summary>
        private static void SetLensBlurOutputQuality()
        {
            // These thresholds are determined through testing
            if (Microsoft.Phone.Info.DeviceStatus.ApplicationMemoryUsageLimit < 209715200)
            {
                // Lower than that, lens blur on preview runs into severe crashes
                _lensBlurOutputQuality = EffectsManager.LensBlurPreviewQuality;
            }
            else if (Microsoft.Phone.Info.DeviceStatus.ApplicationMemoryUsageLimit < 314572800)
            {
                _lensBlurOutputQuality = 0.5;
            }
            else
            {
                _lensBlurOutputQuality = 1.0;
            }
        }

        /// <summary>
        /// Moves the curve's middle by 40 per unit of level and mirrors it across the diagonal:
        /// level 0.5 gives middle 148 and the point (108, 148), lifting midtones, while -1 gives
        /// (168, 88). The int cast truncates, both coordinates stay within 0..255 only while the
        /// level's magnitude is at most about 3.17, and level 0 leaves the identity line.
        /// </summary>
        public static Curve GenerateBrightnessCurve(double level)
        {
            var brightnessCurve = new Curve(CurveInterpolation.Spline);
            if (level != 0)
            {
                var newMiddle = (int)(128 + level * 40);
                brightnessCurve.SetPoint(0, 0);
                brightnessCurve.SetPoint(128 - (newMiddle - 128), newMiddle);
                brightnessCurve.SetPoint(255, 255);
            }
            else
            {
                brightnessCurve.SetPoint(0, 0);
                brightnessCurve.SetPoint(255, 255);
            }

            return brightnessCurve;
        }

        /// <summary>
        /// Bends only the shadow anchor at input 40, by 50 per unit upward and 40 per unit
        /// downward, while 190, 210 and 255 stay fixed so highlights do not move: 0.5 gives (40,
        /// 65), -0.5 gives (40, 20) and -1 gives (40, 0).
        /// </summary>
        public static Curve GenerateShadowsCurve(double level)
        {
            var curve = new Curve();
            if (level > 0)
            {
                var yShadowsPlus = (40 + level * 50);
                curve.SetPoint(0, 0);
                curve.SetPoint(40, (int)yShadowsPlus);
                curve.SetPoint(190, 190);
                curve.SetPoint(210, 210);
                curve.SetPoint(255, 255);
                
            }
            else if (level < 0)
            {
                var yShadowsMinus = (40 + level * 40);
                curve.SetPoint(0, 0);
                curve.SetPoint(40, (int)yShadowsMinus);
                curve.SetPoint(190, 190);
                curve.SetPoint(210, 210);
                curve.SetPoint(255, 255);
            }
            else
            {
                curve.SetPoint(0, 0);
                curve.SetPoint(255, 255);   
            }

            curve.CurveInterpolation = CurveInterpolation.Spline;
            return curve;
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so GetEffect checks ContainsKey before calling
        /// this.
        /// </summary>
        private void AddEffect<TEffect>(TEffect effect) where TEffect : CreativeStudioEffect
        {
            this._effects.Add(typeof(TEffect), effect);
        }

        /// <summary>
        /// NewInstance returns an uncached object that Dispose here never reaches, so the caller
        /// owns it; any other policy returns the shared instance created on the first request.
        /// </summary>
        public CreativeStudioEffect GetEffect<TEffect>(CreationPolicy creationPolicy)
            where TEffect : CreativeStudioEffect, new()
        {
            if (creationPolicy == CreationPolicy.NewInstance)
            {
                return new TEffect();
            }

            if (!this._effects.ContainsKey(typeof(TEffect)))
            {
                this.AddEffect<TEffect>(new TEffect());
            }

            return this._effects[typeof(TEffect)];
        }

        public Task<IImageProvider> ApplyEffectAsync<TEffect>(
            CreationPolicy creationPolicy, 
            IImageProvider source, 
            Size sourceSize, 
            Size renderSize)
            where TEffect : CreativeStudioEffect, new()
        {
            var effect = this.GetEffect<TEffect>(creationPolicy);
            return effect.GetEffectAsync(source, sourceSize, renderSize);
        }

        /// <summary>
        /// Positions are normalized by the image size; the circular case centres a radial gradient
        /// on the area with radii 1.4 times half its size, so a 200x100 area at (100, 100) in a
        /// 1000x500 image gets centre (0.2, 0.3) and radii (0.14, 0.14). Lens blur always runs at
        /// preview quality here, and shapes other than circular or linear return null.
        /// </summary>
        public static FilterEffect GetBlurEffectUsingLens(IImageProvider source, BlurRegionShape regionShape, int blurLevel, Rect blurArea, Size imageSize)
        {
            FilterEffect resultEffect = null;

            if (regionShape == BlurRegionShape.Circular)
            {
                uint kernelSize = KernelSize(blurLevel);

                var centerPoint = new Point((blurArea.X + (blurArea.Width / 2.0)) / imageSize.Width, (blurArea.Y + (blurArea.Height / 2.0)) / imageSize.Height);
                var ellipseRadius = new EllipseRadius(blurArea.Width * 1.4 / 2.0 / imageSize.Width, blurArea.Height * 1.4 / 2.0 / imageSize.Height);

                var blurImageSource = new FilterEffect(source);
                var lensBlur = new LensBlurEffect(source, new LensBlurPredefinedKernel(LensBlurPredefinedKernelShape.Hexagon, kernelSize));
                lensBlur.Quality = LensBlurPreviewQuality;
                var radialGradient  = new RadialGradient(centerPoint, ellipseRadius);
                var radialGradientImageSource = new GradientImageSource(imageSize, radialGradient);
                var blendFilter = new BlendFilter(lensBlur, radialGradientImageSource, BlendFunction.Normal, 1.0);

                radialGradient.Stops = new GradientStop[] { 
                    new GradientStop() { Color = Color.FromArgb(255,0,0,0) , Offset = 0.50 }, 
                    new GradientStop() { Color = Color.FromArgb(255,255,255,255) , Offset = 1.00 } 
                };

                blurImageSource.Filters = new[] { blendFilter };

                resultEffect = blurImageSource;
            }
            else if (regionShape == BlurRegionShape.Linear)
            {
                // The band runs from the area's top (End) to its bottom (Start) as fractions of
                // the height, with a 0.10 blending range.
                double blendRange = 0.10;
                var linearGradientEnd = blurArea.Top / imageSize.Height;
                var linearGradientStart = (blurArea.Bottom / imageSize.Height);

                uint kernelSize = KernelSize(blurLevel);

                var blurImageSource = new FilterEffect(source);
                var lensBlur = new LensBlurEffect(source, new LensBlurPredefinedKernel(LensBlurPredefinedKernelShape.Hexagon, kernelSize));
                lensBlur.Quality = LensBlurPreviewQuality;

                var linearGradient = new LinearGradient(new Point(0, 0), new Point(0, 1));
                // Bands taller than the blend range get ramps centred on both edges, so top 0.1
                // and bottom 0.3 give stops at 0.05, 0.15, 0.25 and 0.35; narrower bands keep the
                // black stops on the edges and ramp only outward by 0.05. Offsets can fall outside
                // 0..1 when the area touches the image border.
                if (linearGradientStart - linearGradientEnd > blendRange)
                {
                    linearGradient.Stops = new GradientStop[] {
                        new GradientStop() { Color = Color.FromArgb(255,255,255,255), Offset = linearGradientEnd - blendRange / 2.0 }, 
                        new GradientStop() { Color = Color.FromArgb(255,0,0,0), Offset = linearGradientEnd + blendRange / 2.0 },
                        new GradientStop() { Color = Color.FromArgb(255,0,0,0), Offset = linearGradientStart - blendRange / 2.0 },
                        new GradientStop() { Color = Color.FromArgb(255,255,255,255), Offset = linearGradientStart + blendRange / 2.0 } 
                    };
                  
                }
                else
                {
                    linearGradient.Stops = new GradientStop[] {
                        new GradientStop() { Color = Color.FromArgb(255,255,255,255), Offset = linearGradientEnd - blendRange / 2.0 }, 
                        new GradientStop() { Color = Color.FromArgb(255,0,0,0), Offset = linearGradientEnd},
                        new GradientStop() { Color = Color.FromArgb(255,0,0,0), Offset = linearGradientStart },
                        new GradientStop() { Color = Color.FromArgb(255,255,255,255), Offset = linearGradientStart + blendRange / 2.0 } 
                    };
                }

                var linearGradientImageSource = new GradientImageSource(imageSize, linearGradient);
                var blendFilter = new BlendFilter(lensBlur, linearGradientImageSource, BlendFunction.Normal, 1.0);
                blurImageSource.Filters = new[] { blendFilter };

                resultEffect = blurImageSource;
            }

            return resultEffect;
        }

        /// <summary>
        /// Starts from a blank Gray8 annotation bitmap of the given size and awaits PreloadAsync
        /// before handing the segmenter back.
        /// </summary>
        public static async Task<InteractiveForegroundSegmenter> CreateInteractiveForegroundSegmenter(IImageProvider source,Size size, Color foreground, Color background)
        {
            var interactiveForegroundSegmenter = new InteractiveForegroundSegmenter(source) 
            {
                Quality = InteractiveForegroundSegmenterQuality,
                AnnotationsSource = new BitmapImageSource(new Bitmap(size, ColorMode.Gray8)),
                ForegroundColor = foreground,
                BackgroundColor = background
            };

            await interactiveForegroundSegmenter.PreloadAsync();
            return interactiveForegroundSegmenter;
        }

        /// <summary>
        /// Apply the DoF effect
        /// </summary>
        /// <param name="source">Input source on which the effect is applied</param>
        /// <param name="effectInfo">DepthOfFieldEffectInfo containing the information needed to apply the effect</param>
        /// <param name="preview">True to render at preview quality</param>
        /// <returns>Filtered effect</returns>
        internal static IImageProvider CreateDepthOfFieldEffect(IImageProvider source, DepthOfFieldEffectInfo effectInfo, bool preview)
        {
            // Preview renders at 0.25; otherwise the memory-based quality set by the constructor
            // applies.
            var renderSizeUnit = _lensBlurOutputQuality;
            if (preview)
            {
                renderSizeUnit = LensBlurPreviewQuality;
            }

            uint kernelSize = KernelSize(effectInfo.BlurLevel);

            var lensBlurKernel = new LensBlurPredefinedKernel(LensBlurPredefinedKernelShape.Hexagon,
                kernelSize);

            return new LensBlurEffect(source, lensBlurKernel)
            {
                Quality = renderSizeUnit,
                KernelMap = new BitmapImageSource(effectInfo.SegmentationMask),
                FocusAreaEdgeHandling = FocusAreaEdgeHandling.Inclusive
            };
        }

        /// <summary>
        /// Convert.ToUInt32 rounds to the nearest integer, with halves going to even, so level 10
        /// gives 27.33 and then 27, and level 0 gives 24; a level whose sum rounds below zero, such
        /// as -75, throws OverflowException.
        /// </summary>
        private static uint KernelSize(double blurLevel)
        {
            return Convert.ToUInt32((blurLevel / BlurLevelDivider) + (MinBlurKernelSize * 8));
        }

        /// <summary>
        /// Disposes every cached effect and drops the dictionary, so GetEffect's shared policy
        /// cannot be used afterwards, though NewInstance requests still work.
        /// </summary>
        public void Dispose()
        {
            foreach(var effect in this._effects)
            {
                effect.Value.Dispose();
            }

            this._effects = null;
        }
    }
}
