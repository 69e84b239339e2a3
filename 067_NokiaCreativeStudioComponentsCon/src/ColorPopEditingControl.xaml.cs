/*
 * Lets touch strokes paint into a WriteableBitmap that is shown through an image brush named
 * OpacityMask, over a grey image (MaskImage) and a colour image (BackgroundImage). Initialize
 * positions and sizes the layers and assigns both images, and ActivateMaskEditing installs the
 * mask bitmap. For each stroke segment, EditMask scales the two screen points into mask pixels,
 * stamps a disc at the new point and a band back to the previous point, then invalidates the
 * bitmap. Mask, BrushSize and EditColor are shared state. EditMask needs a non-null Mask and the
 * MaskImage size that SetSize sets.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Media;
using Windows.Foundation;
using Microsoft.Phone.Controls;
using Nokia.CreativeStudio.Model;

namespace Nokia.CreativeStudio.Components.Controls
{
    public partial class ColorPopEditingControl : UserControl
    {
        /// <summary>
        /// Holds packed 32-bit ARGB ints in Pixels, which the drawing helpers overwrite. It is null
        /// until ActivateMaskEditing and again after Close.
        /// </summary>
        public WriteableBitmap Mask { get; private set; }
        public MaskEditMode Mode { get; set; }
        /// <summary>
        /// The packed pixel value written by every stroke. SetEditingMode sets it, and
        /// ActivateMaskEditing does not reset it.
        /// </summary>
        public int EditColor { get; set; }
        /// <summary>
        /// Radius of the stamped disc and half-width of the stroke band, in mask pixels. At 0,
        /// neither helper writes any pixel.
        /// </summary>
        public int BrushSize { get; set; }       

        public ColorPopEditingControl()
        {
            InitializeComponent();
        }

        public void ActivateMaskEditing(WriteableBitmap opacityMask)
        {
            // Only the mode is reset here, so EditColor keeps whatever SetEditingMode last chose.
            this.Mode = MaskEditMode.None;
            this.Mask = opacityMask;

            // Binds the same bitmap instance to the brush, so later Pixels edits plus Invalidate
            // show on screen without rebinding.
            this.OpacityMask.ImageSource = this.Mask;
            this.IsHitTestVisible = true;
            this.Visibility = Visibility.Visible;

            this.MaskImage.Visibility = Visibility.Visible;
            this.BackgroundImage.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shows the control and takes input but hides both image layers. Mask is left as it was.
        /// </summary>
        public void ActivateFlooding()
        {
            this.IsHitTestVisible = true;
            this.Visibility = Visibility.Visible;

            this.MaskImage.Visibility = Visibility.Collapsed;
            this.BackgroundImage.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Keeps Mask and the image sources, so a later Activate call resumes with the same
        /// content. Close is what releases them.
        /// </summary>
        public void Deactivate()
        {
            this.IsHitTestVisible = false;
            this.Visibility = Visibility.Collapsed;
        }

        public void Close()
        {
            this.Deactivate();
            this.Mask = null;
            this.MaskImage.Source = null;
            this.BackgroundImage.Source = null;
            this.OpacityMask.ImageSource = null;
        }

        /// <summary>
        /// Initializes the control for usage.
        /// </summary>
        /// <param name="displayRect">Size of the control.</param>
        /// <param name="orientation">Phone orientation.</param>
        /// <param name="colorImage">The color image.</param>
        /// <param name="grayImage">The gray image.</param>
        public void Initialize(Windows.Foundation.Rect displayRect, PageOrientation orientation, WriteableBitmap colorImage, WriteableBitmap grayImage)
        {
            // The grey image goes to MaskImage and the colour image to BackgroundImage. EditMask
            // later scales by MaskImage's size, so SetSize must run before editing.
            this.SetTransform(orientation);
            this.SetSize(displayRect);

            this.MaskImage.Source = grayImage;
            this.BackgroundImage.Source = colorImage;
        }

        /// <summary>
        /// Sets the size of the control.
        /// </summary>
        /// <param name="DisplayRect">The size of the control.</param>
        public void SetSize(Windows.Foundation.Rect DisplayRect)
        {
            // The right and bottom margins repeat Left and Top. For example, a rect at Left 40,
            // Top 0 gives margins 40,0,40,0.
            Thickness marginSpecs = new Thickness(DisplayRect.Left, DisplayRect.Top, DisplayRect.Left, DisplayRect.Top);

            this.ColorpopDrawingCanvas.Margin = marginSpecs;
            this.ColorpopDrawingCanvas.Height = DisplayRect.Height;
            this.ColorpopDrawingCanvas.Width = DisplayRect.Width;

            this.MaskImage.Margin = marginSpecs;
            this.MaskImage.Height = DisplayRect.Height;
            this.MaskImage.Width = DisplayRect.Width;

            this.BackgroundImage.Margin = marginSpecs;
            this.BackgroundImage.Height = DisplayRect.Height;
            this.BackgroundImage.Width = DisplayRect.Width;

            // The clip is in the canvas's own coordinates, so it starts at 0,0 rather than at the
            // rect's Left and Top.
            RectangleGeometry clipRectangle = new RectangleGeometry()
            {
                Rect = new System.Windows.Rect()
                {
                    X = 0,
                    Y = 0,
                    Width = DisplayRect.Width,
                    Height = DisplayRect.Height
                }
            };
            this.ColorpopDrawingCanvas.Clip = clipRectangle;
        }

        /// <summary>
        /// Sets the transformation of the control.
        /// </summary>
        /// <param name="orientation">The Phone orientation.</param>
        public void SetTransform(PageOrientation orientation)
        {
            // Only LandscapeRight shifts the control left, by the host content's ActualHeight.
            // Every other orientation resets the translation to 0.
            if (orientation == PageOrientation.LandscapeRight)
            {
                this.RenderTransform = new CompositeTransform()
                {
                    TranslateX = Application.Current.Host.Content.ActualHeight * (-1)
                };
            }
            else
            {
                this.RenderTransform = new CompositeTransform()
                {
                    TranslateX = 0
                };
            }
        }

        public void SetEditingMode(MaskEditMode mode)
        {
            // Erasing writes alpha 0 (0x00FFFFFF), so the grey MaskImage turns transparent there
            // and the colour BackgroundImage beneath shows through. Every other mode writes -1
            // (0xFFFFFFFF), which is opaque and shows grey again.
            this.EditColor = mode == MaskEditMode.Erasing ? 0xFFFFFF : -1;
            this.Mode = mode;
        }

        public void EditMask(System.Windows.Point newPoint, System.Windows.Point previousPoint)
        {
            // Arguments follow CalculatePoint's (height, width) order, while DrawAroundPoint below
            // takes width first.
            System.Windows.Point newRelativePoint = this.CalculatePoint(newPoint,  this.Mask.PixelHeight,  this.Mask.PixelWidth);
            System.Windows.Point previousRelativePoint = this.CalculatePoint(previousPoint, this.Mask.PixelHeight, this.Mask.PixelWidth);
            // The new point is drawn even when it lies off the mask. DrawAroundPoint clamps its
            // box, so only the part of the disc inside the bitmap is written.
            this.DrawAroundPoint(newRelativePoint, this.Mask.PixelWidth, this.Mask.PixelHeight, EditColor);
            // A previous point outside the mask's pixel range skips the band, leaving just the
            // disc for this segment.
            if (previousRelativePoint.X >= 0 && previousRelativePoint.X < this.Mask.PixelWidth && previousRelativePoint.Y >= 0 && previousRelativePoint.Y < this.Mask.PixelHeight)
            {
                this.DrawBetweenPoints(newRelativePoint, previousRelativePoint, EditColor);
            }
           
            // Invalidate makes the WriteableBitmap redraw after the direct Pixels writes. Without
            // it, the strokes would not appear.
            this.Mask.Invalidate();
        }

        public System.Windows.Point CalculatePoint(System.Windows.Point point, int height, int width)
        {
            return new System.Windows.Point()
            {
                X = (int)(point.X / this.MaskImage.Width * width),
                Y = (int)(point.Y / this.MaskImage.Height * height)
            };
        }

        public bool IsPointInsideImage(System.Windows.Point point, int height, int width)
        {
            // The comparisons are strict, so points on row 0 or column 0 return false.
            return (point.X > 0 && point.X < width && point.Y > 0 && point.Y < height);
        }

        /// <summary>
        /// Draws a line.
        /// </summary>
        private void DrawBetweenPoints(
            System.Windows.Point point1, System.Windows.Point point2, int color)
        {
            // Get point positions.
            int x1 = (int)point1.X;
            int y1 = (int)point1.Y;
            int x2 = (int)point2.X;
            int y2 = (int)point2.Y;

            // Calculate linepoints.
            var diffX = x1 - x2;
            var diffY = y1 - y2;
            // (-diffY, diffX) is the segment direction turned a quarter turn. Scaled by BrushSize,
            // it offsets the band's edges.
            var perpendicularX = -diffY;
            var perpendicularY = diffX;
            var len = Math.Sqrt((float)(diffX * diffX + diffY * diffY));
            // Coincident points give len 0 and would divide by zero below. In that case the disc
            // already covers the spot.
            if (len == 0)
                return;
            var normalPerpL = perpendicularX / len;
            var normalPerpR = perpendicularY / len;
            var dxL = BrushSize * normalPerpL;
            var dyL = BrushSize * normalPerpR;
            // The four corners lie BrushSize away on both sides of each endpoint. Their min and
            // max give the pixel box to scan, which is then clamped to the bitmap.
            var x1L = x2 + dxL;
            var y1L = y2 + dyL;
            var x2L = x2 - dxL;
            var y2L = y2 - dyL;
            var x3L = x1 + dxL;
            var y3L = y1 + dyL;
            var x4L = x1 - dxL;
            var y4L = y1 - dyL;

            var xMin = Math.Min(x1L, Math.Min(x2L, Math.Min(x3L, x4L)));
            var yMin = Math.Min(y1L, Math.Min(y2L, Math.Min(y3L, y4L)));
            var xMax = Math.Max(x1L, Math.Max(x2L, Math.Max(x3L, x4L)));
            var yMax = Math.Max(y1L, Math.Max(y2L, Math.Max(y3L, y4L)));

            int xMinInt = (int)xMin;
            int yMinInt = (int)yMin;
            int xMaxInt = (int)xMax;
            int yMaxInt = (int)yMax;
            if (xMaxInt - (float)xMax > 0)
                ++xMaxInt;
            if (yMaxInt - (float)yMax > 0)
                ++yMaxInt;
            if (xMinInt < 0)
                xMinInt = 0;
            if (yMinInt < 0)
                yMinInt = 0;
            if (xMaxInt > Mask.PixelWidth - 1)
                xMaxInt = Mask.PixelWidth - 1;
            if (yMaxInt > Mask.PixelHeight - 1)
                yMaxInt = Mask.PixelHeight - 1;
            // A pixel is painted when its projection along the segment is in [0, len] and across
            // it is in [0, 2*BrushSize-1].
            var a = len + 1;
            var b = 2 * BrushSize;

            // The scan's origin is the corner beside point2 on the negative perpendicular side.
            // dir points from point2 toward point1.
            var startX = x2L;
            var startY = y2L;
            var dirX = diffX / len;
            var dirY = diffY / len;

            //Fill image. 
            for (var y = yMinInt; y <= yMaxInt; ++y)
            {
                for (var x = xMinInt; x <= xMaxInt; ++x)
                {
                    // Row-major index into the flat Pixels array.
                    var i = y * Mask.PixelWidth + x;

                    var pa = x - startX;
                    var pb = y - startY;

                    // For example, with point2 (10,10), point1 (20,10) and BrushSize 3, start is
                    // (10,7). Pixel (15,12) has along 5 and across 5, so it is painted. Pixel
                    // (15,13) has across 6, so it is not.
                    var along = dirX * pa + dirY * pb;
                    var across = -dirY * pa + dirX * pb;

                    if (along >= 0 && along <= a - 1 && across >= 0 && across <= b - 1)
                    {
                        Mask.Pixels[i] = color;
                    }
                }
            }
        }

        /// <summary>
        /// Draws an ellipse around the given point.
        /// </summary>
        private void DrawAroundPoint(System.Windows.Point point, int maxWidth, int maxHeight, int color)
        {
            var centerX = (int)point.X;
            var centerY = (int)point.Y;
            var brushSize = this.BrushSize;
            // Box around the centre clamped to the bitmap. For example, centre (2,2) with
            // BrushSize 3 scans x and y from 0 to 4.
            var x1 = Math.Max(0, centerX - brushSize);
            var y1 = Math.Max(0, centerY - brushSize);
            // Upper bounds are exclusive, so column centerX+BrushSize and row centerY+BrushSize
            // are never visited, even though the distance test would accept them.
            var x2 = Math.Min(maxWidth, centerX + brushSize);
            var y2 = Math.Min(maxHeight, centerY + brushSize);
            for (var x = x1; x < x2; ++x)
            {
                for (var y = y1; y < y2; ++y)
                {
                    var dx = (double) x - centerX;
                    var dy = (double) y - centerY;
                    // Keeps pixels whose squared distance from the centre is at most BrushSize
                    // squared, which gives a filled disc.
                    if (Math.Pow(dx, 2) + Math.Pow(dy, 2) <= Math.Pow(this.BrushSize, 2))
                    {
                        var index = x + y * Mask.PixelWidth;
                        // Writes only when the index falls within the pixel array.
                        if(index<= Mask.Pixels.Length-1 && index >= 0)
                        {
                            Mask.Pixels[index] = color;

                        }
                    }
                }
            }
        }
    }
}
