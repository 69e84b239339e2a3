using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Nokia.CreativeStudio.FiltersPipeline;
using Nokia.Graphics.Imaging;
using Windows.Foundation;

namespace Nokia.CreativeStudio.Model
{
    /// <summary>
    /// Pixel work of the model: reframing the master image, converting to JPEG, and the editing masks of the colour pop
    /// and the depth of field. A region of interest has its centre and size as fractions of the image's width and height
    /// (the size along the region's own axes) and its angle in radians.
    /// </summary>
    public static class ImageProcessing
    {
        private const int Transparent = 0;
        private const int Opaque = unchecked((int)0xFFFFFFFF);

        /// <summary>
        /// The size in pixels that the region covers in an image of the given size.
        /// </summary>
        public static Size GetReframingOutputSize(Size roiSize, Size imageSize)
        {
            return new Size(Math.Round(roiSize.Width * imageSize.Width), Math.Round(roiSize.Height * imageSize.Height));
        }

        /// <summary>
        /// The region's rectangle in pixels before it is turned, and its centre in pixels.
        /// </summary>
        public static Rect GetCropRect(float angle, Point roiCenter, Size roiSize, Size imageSize, out Point center)
        {
            center = new Point(roiCenter.X * imageSize.Width, roiCenter.Y * imageSize.Height);
            double width = roiSize.Width * imageSize.Width, height = roiSize.Height * imageSize.Height;
            return new Rect(center.X - width / 2, center.Y - height / 2, width, height);
        }

        public static double GetRotationDegrees(float angle)
        {
            return angle * 180 / Math.PI;
        }

        /// <summary>
        /// The crop rectangle of the JPEG, turned by the angle about the centre, scaled to the output size and encoded
        /// as JPEG.
        /// </summary>
        public static async Task<byte[]> ReframeFileAsync(double rotateAngleDegrees, Rect cropRect, Size outputSize, byte[] jpegData, Point center)
        {
            var output = new Bitmap(outputSize, ColorMode.Bgra8888);
            using (var source = new BufferImageSource(jpegData.AsBuffer()))
            {
                var reframed = new FilterEffect(source) { Filters = new[] { new ReframingFilter(cropRect, rotateAngleDegrees, center) } };
                await reframed.GetBitmapAsync(output, OutputOption.Stretch).AsTask().ConfigureAwait(false);
            }
            return (await new JpegRenderer(new BitmapImageSource(output)).RenderAsync().AsTask().ConfigureAwait(false)).ToArray();
        }

        /// <summary>
        /// The image (a PNG, say) of the given size encoded as JPEG.
        /// </summary>
        public static async Task<byte[]> ConvertDataToJPEG(byte[] imageData, Size imageSize)
        {
            var bitmap = new Bitmap(imageSize, ColorMode.Bgra8888);
            using (var source = new BufferImageSource(imageData.AsBuffer()))
            {
                await source.GetBitmapAsync(bitmap, OutputOption.Stretch).AsTask().ConfigureAwait(false);
            }
            return (await new JpegRenderer(new BitmapImageSource(bitmap)).RenderAsync().AsTask().ConfigureAwait(false)).ToArray();
        }

        /// <summary>
        /// The colour pop mask as the opacity mask of the grey picture: opaque where the mask is 1 (grey), else clear.
        /// </summary>
        public static WriteableBitmap GenerateColorPopEditingMask(WriteableBitmap opacityMask, byte[] pixelMask)
        {
            for (int i = 0; i < opacityMask.Pixels.Length && i < pixelMask.Length; i++)
            {
                opacityMask.Pixels[i] = pixelMask[i] == 1 ? Opaque : Transparent;
            }
            return opacityMask;
        }

        /// <summary>
        /// The colour pop mask read back from the edited opacity mask: 1 where it is at least half opaque.
        /// </summary>
        public static void UpdateColorPopEditingMask(byte[] pixelMask, WriteableBitmap opacityMask)
        {
            for (int i = 0; i < opacityMask.Pixels.Length && i < pixelMask.Length; i++)
            {
                pixelMask[i] = (byte)(((uint)opacityMask.Pixels[i] >> 24) >= 128 ? 1 : 0);
            }
        }

        /// <summary>
        /// The depth of field's editing mask: the mask colour over the background (the dark part of the segmentation),
        /// clear over the foreground.
        /// </summary>
        public static WriteableBitmap GenerateEditingMask(DepthOfFieldEffectInfo effect, int maskColor)
        {
            var mask = new WriteableBitmap((int)effect.MaskWidth, (int)effect.MaskHeight);
            byte[] segmentation = effect.SegmentationMaskData.ToArray();
            for (int i = 0; i < mask.Pixels.Length; i++)
            {
                mask.Pixels[i] = segmentation[i * 4] < 128 ? maskColor : Transparent;
            }
            return mask;
        }

        /// <summary>
        /// The segmentation read back from the edited editing mask: background (black) where the mask colour is, else
        /// foreground (white).
        /// </summary>
        public static void UpdateSegmentationMask(DepthOfFieldEffectInfo effect, int maskColor)
        {
            byte[] segmentation = effect.SegmentationMaskData.ToArray();
            for (int i = 0; i < effect.EditingMask.Pixels.Length; i++)
            {
                byte value = effect.EditingMask.Pixels[i] == maskColor ? (byte)0 : (byte)255;
                segmentation[i * 4] = segmentation[i * 4 + 1] = segmentation[i * 4 + 2] = value;
                segmentation[i * 4 + 3] = 255;
            }
            effect.AddMaskData(segmentation);
            effect.IsModifiedSegmentationMask = true;
        }
    }
}
