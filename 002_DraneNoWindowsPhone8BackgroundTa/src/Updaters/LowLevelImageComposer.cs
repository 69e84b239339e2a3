/*
 * Composes images and text into WriteableBitmap pixel buffers, which store each pixel as a
 * premultiplied ARGB int. Colors are converted between straight and premultiplied form with the
 * static helpers. The DrawImageByPixel overloads alpha-blend a source bitmap onto the target at a
 * scaled offset and return the source's size. DrawElements and DrawText lay out content, render it
 * into shared temporary bitmaps and composite the result through the WriteableBitmap overload.
 * Most work runs inside DispatcherHelper.RunAndWaitAsync; the WriteableBitmap overload of
 * DrawImageByPixel does not, and is called from code already inside such a callback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using DraneNo.WindowsPhone8.Model;
using DraneNo.WindowsPhone8.Model.LowLevel;

namespace DraneNo.WindowsPhone8.BackgroundTask.Updaters
{
    /// <summary>
    /// Holds lazily created scratch objects that are reused across calls, so the temporary bitmaps
    /// and text block carry state from one draw to the next until they are overwritten or cleared.
    /// </summary>
    public class LowLevelImageComposer
    {
        /// <summary>
        /// When true, DrawText draws one character at a time through the small temporary bitmap
        /// instead of rendering the whole TextBlock straight into the target.
        /// </summary>
        private readonly bool _lowMemoryUsage;
        /// <summary>
        /// Sized in DrawElements to the largest element being drawn, and cleared to transparent
        /// after each element is composited from it.
        /// </summary>
        private WriteableBitmap _tempElementWriteableBitmap;
        /// <summary>
        /// Shared by DrawText and GetTextSize, so font, weight and opacity set by one call remain
        /// in place for the next.
        /// </summary>
        private TextBlock _tempTextBlock;
        /// <summary>
        /// Scratch bitmap for single glyphs in the low-memory text path; at 40 by 70 pixels, only
        /// that part of each rendered character reaches the target.
        /// </summary>
        private WriteableBitmap _tempWriteableBitmap;

        public LowLevelImageComposer(bool lowMemoryUsage)
        {
            _lowMemoryUsage = lowMemoryUsage;
        }

        /// <summary>
        /// Created on first access with a white foreground, which sets the color of all text drawn
        /// through this composer.
        /// </summary>
        public TextBlock TempTextBlock
        {
            get
            {
                return _tempTextBlock ?? (_tempTextBlock = new TextBlock
                {
                    Foreground = new SolidColorBrush(Colors.White)
                });
            }
        }

        public WriteableBitmap TempWriteableBitmap
        {
            get
            {
                return _tempWriteableBitmap ?? (_tempWriteableBitmap = new WriteableBitmap(40, 70));
            }
        }

        /// <summary>
        /// Writes the premultiplied form of the color to every pixel; Colors.Transparent has alpha
        /// 0, so every premultiplied channel becomes 0 and each pixel is set to 0.
        /// </summary>
        public async Task FillColor(WriteableBitmap targetImage, Color color)
        {
            await DispatcherHelper.RunAndWaitAsync(() =>
            {
                for (int x = 0; x < targetImage.PixelWidth; x++)
                {
                    for (int y = 0; y < targetImage.PixelHeight; y++)
                    {
                        // Pixels is row-major: pixel (x, y) sits at PixelWidth * y + x.
                        int index = targetImage.PixelWidth * y + x;
                        targetImage.Pixels[index] = ToPargb(color);
                    }
                }
            });
        }

        /// <summary>
        /// Wraps the BitmapImage in a WriteableBitmap and blends it in the same way as the
        /// WriteableBitmap overload, returning the image's pixel size.
        /// </summary>
        public async Task<Size> DrawImageByPixel(WriteableBitmap targetImage, BitmapImage bitmapImage, int x, int y, double scale)
        {
            var size = new Size();
            await DispatcherHelper.RunAndWaitAsync(() =>
            {
                var sourceImage = new WriteableBitmap(bitmapImage);
                // Only the offset is scaled, with truncation (x = 10, scale = 1.5 gives 15); the
                // image itself is drawn at its own pixel size.
                x = (int)(x * scale);
                y = (int)(y * scale);
                for (int sourceY = 0; sourceY < sourceImage.PixelHeight; sourceY++)
                {
                    for (int sourceX = 0; sourceX < sourceImage.PixelWidth; sourceX++)
                    {
                        // Skips pixels left of or above the target and columns past the right edge,
                        // so a row does not wrap onto the start of a neighbouring target row.
                        if (x + sourceX >= 0 && y + sourceY >= 0 && x + sourceX < targetImage.PixelWidth)
                        {
                            int i = targetImage.PixelWidth * (y + sourceY) + x + sourceX;
                            int j = sourceX + sourceY * sourceImage.PixelWidth;

                            // Rows below the target's last row give an index past the end of the
                            // array and are skipped.
                            if (targetImage.Pixels.Length > i)
                            {
                                Color targetColor = FromPargb(targetImage.Pixels[i]);
                                Color sourceColor = FromPargb(sourceImage.Pixels[j]);

                                // Straight-alpha "over" blend of the channels: with an opaque
                                // white target and a source of alpha 128 and color (255, 0, 0),
                                // red stays 255 while green and blue become 255 * 127/255 = 127.
                                double oneMinusAlpha = (255 - sourceColor.A) / 255.0;
                                double alpha = sourceColor.A / 255.0;

                                // The result's alpha is the larger of the two alphas rather than a
                                // composited value.
                                byte combinedAlpha = targetColor.A;

                                if (sourceColor.A > targetColor.A)
                                    combinedAlpha = sourceColor.A;

                                var resultColor = Color.FromArgb(combinedAlpha,
                                    (byte)(targetColor.R * oneMinusAlpha + sourceColor.R * alpha),
                                    (byte)(targetColor.G * oneMinusAlpha + sourceColor.G * alpha),
                                    (byte)(targetColor.B * oneMinusAlpha + sourceColor.B * alpha)
                                );


                                targetImage.Pixels[i] = ToPargb(resultColor);
                            }
                        }
                    }
                }

                // The size is read before UriSource is cleared, so it reflects the image that was
                // just drawn.
                size = new Size(bitmapImage.PixelWidth, bitmapImage.PixelHeight);
                bitmapImage.UriSource = null;
            });

            return size;
        }

        /// <summary>
        /// Blends every source pixel onto the target with the same straight-alpha rule as the
        /// BitmapImage overload, clipping to the target; it runs on the calling thread.
        /// </summary>
        public Size DrawImageByPixel(WriteableBitmap targetImage, WriteableBitmap sourceImage, int x, int y, double scale)
        {
            x = (int)(x * scale);
            y = (int)(y * scale);

            int sourceWidth = sourceImage.PixelWidth;
            int targetWidth = targetImage.PixelWidth;

            for (int row = 0; row < sourceImage.PixelHeight; row++)
            {
                for (int column = 0; column < sourceWidth; column++)
                {
                    // Same clipping rules as the BitmapImage overload: skip pixels left of or above
                    // the target, columns past the right edge and rows past the end of the pixel array.
                    if (x + column < 0 || y + row < 0 || x + column >= targetWidth)
                        continue;

                    int targetIndex = targetWidth * (y + row) + x + column;
                    int sourceIndex = column + row * sourceWidth;

                    if (targetImage.Pixels.Length <= targetIndex)
                        continue;

                    Color below = FromPargb(targetImage.Pixels[targetIndex]);
                    Color above = FromPargb(sourceImage.Pixels[sourceIndex]);

                    double belowWeight = (255 - above.A) / 255.0;
                    double aboveWeight = above.A / 255.0;

                    // Example: a source alpha of 64 over a target alpha of 200 keeps 200.
                    byte blendedAlpha = above.A > below.A ? above.A : below.A;

                    var blended = Color.FromArgb(blendedAlpha,
                        (byte)(below.R * belowWeight + above.R * aboveWeight),
                        (byte)(below.G * belowWeight + above.G * aboveWeight),
                        (byte)(below.B * belowWeight + above.B * aboveWeight));

                    targetImage.Pixels[targetIndex] = ToPargb(blended);
                }
            }

            return new Size(sourceWidth, sourceImage.PixelHeight);
        }

        /// <summary>
        /// Setting the decode sizes before LoadFromResource makes the image decode at the requested
        /// width or height; the decoded size is what gets drawn and returned.
        /// </summary>
        public async Task<Size> DrawImageByPixel(WriteableBitmap targetImage, BitmapImage tempBitmapImage, Uri resourceUri, int x, int y, double scale, int? width = null, int? height = null)
        {
            if (width != null && tempBitmapImage != null)
                tempBitmapImage.DecodePixelWidth = width.Value;
            if (height != null && tempBitmapImage != null)
                tempBitmapImage.DecodePixelHeight = height.Value;

            await LoadFromResource(tempBitmapImage, resourceUri);
            return await DrawImageByPixel(targetImage, tempBitmapImage, x, y, scale);
        }

        /// <summary>
        /// Runs two passes: the first computes each wrapper's RenderFrame and the largest element
        /// size, and the second draws elements or images in list order, so later entries blend over
        /// earlier ones.
        /// </summary>
        public async Task DrawElements(WriteableBitmap targetWriteableBitmap, IList<LowLevelElementWrapper> elements)
        {
            await DispatcherHelper.RunAndWaitAsync(async () =>
            {
                var maxX = 0;
                var maxY = 0;


                foreach (var wrapper in elements)
                {
                    // Elements use their measured size rounded up; wrappers with no element use
                    // DesiredWidth and DesiredHeight.
                    var height = wrapper.Element == null ? wrapper.DesiredHeight : (int)Math.Ceiling(wrapper.Element.ActualHeight);
                    var width = wrapper.Element == null ? wrapper.DesiredWidth : (int)Math.Ceiling(wrapper.Element.ActualWidth);
                    // Per axis, End places the item at AbsouluteValue, before it unless Position
                    // is After; Begin uses Value; Middle centers with integer halves plus Value
                    // (target 336, width 101 gives 168 - 50 = 118); any other alignment places it
                    // against the far edge, offset by Value.
                    wrapper.RenderFrame = new Rect(
                        wrapper.X.ParentAlignment == PositionData.AlignType.End ? (wrapper.X.PositionPosition == PositionData.Position.After ? wrapper.X.AbsouluteValue : wrapper.X.AbsouluteValue - width)
                                                      : wrapper.X.ParentAlignment == PositionData.AlignType.Begin ? wrapper.X.Value : wrapper.X.ParentAlignment == PositionData.AlignType.Middle ? targetWriteableBitmap.PixelWidth / 2 - width / 2 + wrapper.X.Value : targetWriteableBitmap.PixelWidth - width + wrapper.X.Value,
                        wrapper.Y.ParentAlignment == PositionData.AlignType.End ? (wrapper.Y.PositionPosition == PositionData.Position.After ? wrapper.Y.AbsouluteValue : wrapper.Y.AbsouluteValue - height)
                                                      : wrapper.Y.ParentAlignment == PositionData.AlignType.Begin ? wrapper.Y.Value : wrapper.Y.ParentAlignment == PositionData.AlignType.Middle ? targetWriteableBitmap.PixelHeight / 2 - height / 2 + wrapper.Y.Value : targetWriteableBitmap.PixelHeight - height + wrapper.Y.Value, width, height);
                    if (wrapper.Element != null)
                    {
                        if (wrapper.Element.ActualWidth > maxX)
                            maxX = (int)Math.Ceiling(wrapper.Element.ActualWidth);
                        if (wrapper.Element.ActualHeight > maxY)
                            maxY = (int)Math.Ceiling(wrapper.Element.ActualHeight);
                    }
                }

                // One bitmap big enough for the widest and tallest element is reused for each
                // element instead of allocating one per element.
                _tempElementWriteableBitmap = new WriteableBitmap(maxX, maxY);


                foreach (var wrapper in elements)
                {
                    if (wrapper.Element != null)
                    {
                        // Each element is rendered at the bitmap's origin; its position comes only
                        // from the RenderFrame offset passed to the blend.
                        _tempElementWriteableBitmap.Render(wrapper.Element, new TranslateTransform());
                        _tempElementWriteableBitmap.Invalidate();
                        DrawImageByPixel(targetWriteableBitmap,
                            _tempElementWriteableBitmap,
                            (int)wrapper.RenderFrame.Left, (int)wrapper.RenderFrame.Top, 1);
                        // Clearing matters because the next, possibly smaller, element is rendered
                        // into the same bitmap and would otherwise pick up leftover pixels.
                        await FillColor(_tempElementWriteableBitmap, Colors.Transparent);
                    }
                    else
                    {
                        // A fresh BitmapImage per image keeps decode sizes from one wrapper from
                        // carrying over to the next.
                        await
                            DrawImageByPixel(targetWriteableBitmap, new BitmapImage(), wrapper.ImageUri,
                                (int)wrapper.RenderFrame.Left, (int)wrapper.RenderFrame.Top, 1,
                                wrapper.DesiredWidth, wrapper.DesiredHeight);
                    }
                }
            });
        }

        /// <summary>
        /// Coordinates and the returned size are in unscaled units; only the font size and drawing
        /// offsets are multiplied by scale.
        /// </summary>
        public async Task<Size> DrawText(WriteableBitmap targetImage, double x, double y,
            string text, double scale, int fontSize, double opacity = 1, string fontFamilyName = "Segoe WP", FontWeight fontWeight = new FontWeight())
        {
            var size = new Size();
            await DispatcherHelper.RunAndWaitAsync(async () =>
            {
                double elementsWidth = 0;
                // Font size 20 at scale 1.5 renders 30-pixel text.
                TempTextBlock.FontSize = fontSize * scale;
                TempTextBlock.Opacity = opacity;
                TempTextBlock.FontFamily = new FontFamily(fontFamilyName);
                TempTextBlock.FontWeight = fontWeight;

                if (_lowMemoryUsage)
                {
                    foreach (char currentChar in text)
                    {
                        TempTextBlock.Text = currentChar.ToString(CultureInfo.CurrentCulture);
                        TempWriteableBitmap.Render(TempTextBlock, new TranslateTransform());
                        TempWriteableBitmap.Invalidate();
                        DrawImageByPixel(targetImage,
                            TempWriteableBitmap,
                            (int)(x + elementsWidth), (int)y, scale);
                        // The advance is divided by scale because DrawImageByPixel multiplies the
                        // offset by scale again: a glyph 15 pixels wide at scale 1.5 advances 10
                        // units, so the next glyph lands 15 pixels further on.
                        elementsWidth += TempTextBlock.ActualWidth/scale;
                        await FillColor(TempWriteableBitmap, Colors.Transparent);
                    }
                    // The full string is set only to measure its size for the return value; the
                    // string itself was already drawn glyph by glyph.
                    TempTextBlock.Text = text;
                    size = new Size(TempTextBlock.ActualWidth / scale, TempTextBlock.ActualHeight / scale);
                    return;
                }
                targetImage.Invalidate();
                TempTextBlock.Text = text;
                // Renders directly into the target at the scaled offset, so the text is drawn by
                // Render rather than by the per-pixel blend.
                targetImage.Render(TempTextBlock,
                    new TranslateTransform {X = x * scale, Y = y * scale});
                targetImage.Invalidate();
                size = new Size(TempTextBlock.ActualWidth / scale, TempTextBlock.ActualHeight / scale);
            });

            return size;
        }

        /// <summary>
        /// Measures with the shared TextBlock at the unscaled font size; its weight and opacity are
        /// whatever the last DrawText left.
        /// </summary>
        public async Task<Size> GetTextSize(string text, double scale, int fontSize, string fontFamilyName = "Segoe WP")
        {
            var size = new Size();
            await DispatcherHelper.RunAndWaitAsync(() =>
            {
                TempTextBlock.Text = text;
                TempTextBlock.FontSize = fontSize;
                TempTextBlock.FontFamily = new FontFamily(fontFamilyName);
                size = new Size(TempTextBlock.ActualWidth, TempTextBlock.ActualHeight);
            });

            return size;
        }

        /// <summary>
        /// Packs straight, non-premultiplied ARGB as A, R, G, B bytes from high to low.
        /// </summary>
        public static int ToArgb(Color color)
        {
            return (color.A << 24) | (color.R << 16) | (color.G << 8) | color.B;
        }

        /// <summary>
        /// Premultiplies each channel by alpha/255 with truncation: alpha 128 and red 255 give 128,
        /// so the result is 0x80800000.
        /// </summary>
        public static int ToPargb(Color color)
        {
            return (color.A << 24) | (((byte)((color.R / 255.0) * color.A)) << 16)
                | (((byte)((color.G / 255.0) * color.A)) << 8) | ((byte)((color.B / 255.0) * color.A));
        }

        /// <summary>
        /// Reverses ToArgb by taking each byte back out of the int.
        /// </summary>
        public static Color FromArgb(int iCol)
        {
            return Color.FromArgb((byte)(iCol >> 24), (byte)(iCol >> 16),
                (byte)(iCol >> 8), (byte)iCol);
        }

        /// <summary>
        /// Undoes premultiplication by dividing by alpha; truncation in both directions loses
        /// precision, so red 100 at alpha 128 stores 50 and reads back as 99.
        /// </summary>
        public static Color FromPargb(int iCol)
        {
            var alpha = (byte)(iCol >> 24);
            return Color.FromArgb(alpha, (byte)(((((byte)(iCol >> 16)) / (double)alpha) * 255)),
                (byte)(((((byte)(iCol >> 8)) / (double)alpha) * 255)), (byte)(((((byte)(iCol)) / (double)alpha) * 255)));
        }

        /// <summary>
        /// Opens the application resource stream, sets it as the image source inside the dispatcher
        /// callback, and disposes the stream once SetSource returns.
        /// </summary>
        public static async Task LoadFromResource(BitmapImage image, Uri uri)
        {
            await DispatcherHelper.RunAndWaitAsync(() =>
            {
                using (Stream stream = Application.GetResourceStream(uri).Stream)
                {
                    image.SetSource(stream);
                }
            });
        }
    }
}
