using System;
using Windows.Foundation;

namespace Nokia.CreativeStudio.FiltersPipeline
{
    /// <summary>
    /// Sizes for the editing pipeline.
    /// </summary>
    public static class ImageUtils
    {
        /// <summary>
        /// The pipeline edits at screen resolution: the longer side at most 1280 pixels.
        /// </summary>
        private const double MaxPipelineSide = 1280;

        /// <summary>
        /// The image's size scaled down (keeping its aspect) to the pipeline's limit, its sides cut to even numbers as the
        /// NV12 bitmaps of the pipeline need.
        /// </summary>
        public static Size TrimImageSizeForPipeline(Size imageSize)
        {
            double scale = Math.Min(1, MaxPipelineSide / Math.Max(imageSize.Width, imageSize.Height));
            int width = (int)(imageSize.Width * scale), height = (int)(imageSize.Height * scale);
            return new Size(width & ~1, height & ~1);
        }
    }
}
