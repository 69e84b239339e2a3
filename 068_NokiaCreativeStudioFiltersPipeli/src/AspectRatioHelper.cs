/*
 * Reduces a width and height to an orientation-free ratio (long side over short side). It snaps
 * that ratio to the nearest of the 1:1, 16:9, 4:3 and 3:2 presets, or to Custom when none is close
 * enough, and can turn a preset back into an orientation-dependent number. Region-of-interest
 * fractions are scaled by the image size before classification. Get5MpxSize caps an output size
 * near 5.1 million pixels with fixed preset sizes turned to match orientation, and each preset
 * also maps to a localized tooltip string.
 */
using System;

using Windows.Foundation;
using Nokia.CreativeStudio.L10n.Resx;

namespace Nokia.CreativeStudio.FiltersPipeline
{
    public static class AspectRatioHelper
    {
        /// <summary>
        /// Largest gap to the nearest preset that still counts as that preset; for example 1.80 is
        /// about 0.022 from 16:9 (1.778), so it is classified as 16x9.
        /// </summary>
        private const double _aspectRatioThreshold = 0.05f;

        /// <summary>
        /// Divides the longer side by the shorter, so positive sizes give at least 1, and 1080x1920
        /// and 1920x1080 both give about 1.778; a zero side gives infinity or NaN rather than an
        /// exception, since this is floating-point division.
        /// </summary>
        public static double GetAspectRatioNum(double width, double height)
        {
            return width < height ? height / width : width / height;
        }

        public static double GetAspectRatioNum(Size size)
        {
            return GetAspectRatioNum(size.Width, size.Height);
        }

        /// <summary>
        /// Landscape yields the ratio above 1 and any other orientation its reciprocal; Custom
        /// takes the master image's own ratio, so 3000x2000 gives 1.5 in landscape or about 0.667
        /// otherwise, and an unlisted value returns 0.
        /// </summary>
        public static double GetAspectRatioDependingOnOrientation(AspectRatio aspectRatio, ImageOrientation imageOrientation, Size masterImageSize)
        {
            double aspectRatioNum = 0;

            switch (aspectRatio)
            {
                case AspectRatio.AspectRatio16x9:
                    aspectRatioNum = imageOrientation == ImageOrientation.Landscape ? 16 / 9f : 9 / 16f;
                    break;
                case AspectRatio.AspectRatio4x3:
                    aspectRatioNum = imageOrientation == ImageOrientation.Landscape ? 4 / 3f : 3 / 4f;
                    break;
                case AspectRatio.AspectRatio3x2:
                    aspectRatioNum = imageOrientation == ImageOrientation.Landscape ? 3 / 2f : 2 / 3f;
                    break;
                case AspectRatio.AspectRatio1x1:
                    aspectRatioNum = 1;
                    break;
                case AspectRatio.AspectRatioCustom:
                    aspectRatioNum = imageOrientation == ImageOrientation.Landscape ? GetAspectRatioNum(masterImageSize) : 1 / GetAspectRatioNum(masterImageSize);
                    break;
                default:
                    break;
            }

            return aspectRatioNum;
        }

        public static AspectRatio GetAspectRatio(double width, double height)
        {
            var aspectRatioNum = GetAspectRatioNum(width, height);
            return GetAspectRatio(aspectRatioNum);
        }

        public static AspectRatio GetAspectRatio(Size size)
        {
            var aspectRatioNum = GetAspectRatioNum(size);
            return GetAspectRatio(aspectRatioNum);
        }

        /// <summary>
        /// Starts from 1:1 and lets each preset in turn replace the best only when strictly closer,
        /// so ties keep the earlier one; for 1.4 the distances are 0.4, 0.378, 0.067 and 0.1,
        /// leaving 4x3, but 0.067 exceeds the threshold so the result is Custom. Expects a value of
        /// at least 1, as GetAspectRatioNum produces.
        /// </summary>
        public static AspectRatio GetAspectRatio(double aspectRatio)
        {
            var result = AspectRatio.AspectRatio1x1;

            var minDist = Math.Abs(aspectRatio - 1);
            if (Math.Abs(aspectRatio - 16.0 / 9.0) < minDist)
            {
                result = AspectRatio.AspectRatio16x9;
                minDist = Math.Abs(aspectRatio - 16.0 / 9.0);
            }

            if (Math.Abs(aspectRatio - 4.0 / 3.0) < minDist)
            {
                result = AspectRatio.AspectRatio4x3;
                minDist = Math.Abs(aspectRatio - 4.0 / 3.0);
            }

            if (Math.Abs(aspectRatio - 3.0 / 2.0) < minDist)
            {
                result = AspectRatio.AspectRatio3x2;
                minDist = Math.Abs(aspectRatio - 3.0 / 2.0);
            }

            if (minDist > _aspectRatioThreshold)
            {
                result = AspectRatio.AspectRatioCustom;
            }

            return result;
        }

        public static AspectRatio GetAspectRatio(Size imageSize, Size roi)
        {
            var realSize = TransformImageSizeByRoi(imageSize, roi);
            return GetAspectRatio(realSize.Width, realSize.Height);
        }

        /// <summary>
        /// Treats the roi as per-axis fractions of the image; a 4000x3000 image with a 0.5 by 0.5
        /// roi becomes 2000x1500, which classifies as 4x3.
        /// </summary>
        public static Size TransformImageSizeByRoi(Size imageSize, Size roi)
        {
            return new Size(roi.Width * imageSize.Width, roi.Height * imageSize.Height);
        }

        /// <summary>
        /// At or below 5,100,000 pixels of area possibleTargetImageSize is returned as is; above
        /// that, presets get a fixed landscape size flipped to match its orientation, and Custom
        /// scales both sides by the square root of 5,100,000 over its area, so 4000x3000 shrinks by
        /// about 0.652 to roughly 2608x1956 with its ratio kept.
        /// </summary>
        public static Size Get5MpxSize(Size sourceImageSize, AspectRatio aspectRatio, Size possibleTargetImageSize)
        {
            Size result = new Size();
            const double fiveMpx = 5100000;

            var possibleTargetImageMpx = possibleTargetImageSize.Width * possibleTargetImageSize.Height;
            if (possibleTargetImageMpx > fiveMpx)
            {
                switch (aspectRatio)
                {
                    case AspectRatio.AspectRatio16x9:
                        result = FlipIfSourceImageInPortrait(possibleTargetImageSize, new Size(3072, 1728));
                        break;
                    case AspectRatio.AspectRatio4x3:
                        result = FlipIfSourceImageInPortrait(possibleTargetImageSize, new Size(2592, 1936));
                        break;
                    case AspectRatio.AspectRatio3x2:
                        result = FlipIfSourceImageInPortrait(possibleTargetImageSize, new Size(2736, 1824));
                        break;
                    case AspectRatio.AspectRatio1x1:
                        result = FlipIfSourceImageInPortrait(possibleTargetImageSize, new Size(2240, 2240));
                        break;
                    case AspectRatio.AspectRatioCustom:
                        var ratio = Math.Sqrt(fiveMpx / possibleTargetImageMpx);
                        result = new Size(possibleTargetImageSize.Width * ratio, possibleTargetImageSize.Height * ratio);
                        break;
                    default:
                        throw new Exception("Don't know how to handle aspect ratio: " + aspectRatio);
                }
            }
            else
            {
                result = possibleTargetImageSize;
            }

            return result;
        }

        /// <summary>
        /// Swaps width and height only when the source is strictly taller than wide, so square
        /// sources leave the target unchanged; Size is a struct, so the passed target itself is not
        /// modified.
        /// </summary>
        public static Size FlipIfSourceImageInPortrait(Size sourceImageSize, Size targetImageSize)
        {
            var result = targetImageSize;

            if (sourceImageSize.Height > sourceImageSize.Width)
            {
                result.Width = targetImageSize.Height;
                result.Height = targetImageSize.Width;
            }

            return result;
        }

        public static string GetAspectRatioToolTip(AspectRatio aspectRatio)
        {
            switch (aspectRatio)
            {
                case AspectRatio.AspectRatio16x9:
                    return AppResources.NLNokiaCreativeStudioAspectRatio16to9Text;
                case AspectRatio.AspectRatio4x3:
                    return AppResources.NLNokiaCreativeStudioAspectRatio4to3Text;
                case AspectRatio.AspectRatio3x2:
                    return AppResources.NLNokiaCreativeStudioAspectRatio3to2Text;
                case AspectRatio.AspectRatio1x1:
                    return AppResources.NLNokiaCreativeStudioAspectRatio1to1Text;
                case AspectRatio.AspectRatioCustom:
                    return AppResources.NLNokiaCreativeStudioAspectRatioOriginalText;
                default:
                    return string.Empty;
            }
        }
    }
}
