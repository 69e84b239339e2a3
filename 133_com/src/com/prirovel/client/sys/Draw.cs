/*
 * Turns a tree of paint operations into visual elements for a phone Canvas. Each PaintOp subclass
 * builds one UIElement in createUIElement. The translate, clip and list ops build a Canvas and
 * recurse into their sub-ops, so one call on the root renders the whole tree. Each Vars variant
 * first builds the same element through its base class, then registers its non-null Var fields
 * with the ScreenContext against a Canvas property path or a child collection. Colours go through
 * a shared static brush cache, and FontOp supplies the metrics that TextOp reads to place text by
 * its baseline.
 */
using Microsoft.Phone.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Colors = System.Windows.Media.Colors;

namespace com.prirovel.client.sys
{
    // draw primitives for phone.
    public abstract class PaintOp
    {
        /// <summary>
        /// Shared cache holding one SolidColorBrush per distinct argb value. brushForArgb fills it
        /// on demand and nothing here removes entries, so every op that draws in the same colour
        /// reuses the same brush.
        /// </summary>
        public static Dictionary<uint, Brush> brushes = new Dictionary<uint, Brush>();

        /// <summary>
        /// Property paths passed to ScreenContext.addActiveVar to name the layout property a Var
        /// drives. All Vars ops bind Left and Top; the fill and clip variants also bind Width and
        /// Height.
        /// </summary>
        public static PropertyPath CANVAS_LEFT = new PropertyPath("(Canvas.Left)");
        public static PropertyPath CANVAS_TOP = new PropertyPath("(Canvas.Top)");
        public static PropertyPath CANVAS_WIDTH = new PropertyPath("(Canvas.Width)");
        public static PropertyPath CANVAS_HEIGHT = new PropertyPath("(Canvas.Height)");

        /// <summary>
        /// Returns the cached brush for the colour and builds a new one only on a cache miss, so
        /// each value is converted once.
        /// </summary>
        public static Brush brushForArgb(uint argb)
        {
            Brush result = null;
            if (!brushes.TryGetValue(argb, out result))
            {
                // The top byte is bit-inverted before it is used as alpha, so 0x00FF0000 gives
                // alpha 255, which is opaque red, and 0xFF00FF00 gives alpha 0, which is fully
                // transparent green.
                brushes[argb] = result = new SolidColorBrush(Color.FromArgb(
                    (byte)~(argb >> 24), // alpha
                    (byte)(argb >> 16), // red
                    (byte)(argb >> 8), // green
                    (byte)(argb))); // blue
            }
            return result;
        }

        // Abstract: create a visual element suitable for displaying in a UI
        public abstract UIElement createUIElement(ScreenContext ctx);
    }

    /// <summary>
    /// Solid rectangle at (x, y), w by h. The int colour is cast to uint when drawn, so a negative
    /// value keeps its bit pattern and its top byte still feeds the inverted alpha.
    /// </summary>
    public class FillOp : PaintOp
    {
        public int argb, x, y, w, h;

        public FillOp(int argb, int x, int y, int w, int h)
        {
            this.argb = argb;
            this.x = x;
            this.y = y;
            this.w = w;
            this.h = h;
        }

        public override UIElement createUIElement(ScreenContext ctx)
        {
            Shape rect = new Rectangle();
            Canvas.SetLeft(rect, x);
            Canvas.SetTop(rect, y);
            rect.Width = w;
            rect.Height = h;
            rect.Fill = brushForArgb((uint)argb);
            // Drawn elements are left out of hit testing, so touches pass through them to whatever
            // lies beneath.
            rect.IsHitTestVisible = false;
            return rect;
        }
    }

    /// <summary>
    /// Fill whose position and size can follow Vars. A null Var leaves that property at the fixed
    /// value that was given to the base constructor.
    /// </summary>
    public class FillVarsOp : FillOp
    {
        public Var xvar, yvar, wvar, hvar;

        public FillVarsOp(int argb, int x, int y, int w, int h,
            Var xvar, Var yvar, Var wvar, Var hvar)
            : base(argb, x, y, w, h)
        {
            this.xvar = xvar;
            this.yvar = yvar;
            this.wvar = wvar;
            this.hvar = hvar;
        }

        public override UIElement createUIElement(ScreenContext ctx)
        {
            // FillOp builds the complete rectangle first, so each Var is registered against an
            // element that already has the fixed geometry.
            UIElement result = base.createUIElement(ctx);
            if (xvar != null)
            {
                ctx.addActiveVar(xvar, result, CANVAS_LEFT);
            }
            if (yvar != null)
            {
                ctx.addActiveVar(yvar, result, CANVAS_TOP);
            }
            if (wvar != null)
            {
                ctx.addActiveVar(wvar, result, CANVAS_WIDTH);
            }
            if (hvar != null)
            {
                ctx.addActiveVar(hvar, result, CANVAS_HEIGHT);
            }
            return result;
        }
    }

    // the translate operator
    public class TransOp : PaintOp
    {
        /// <summary>
        /// Sub-operation drawn inside the translated panel. Its own coordinates become relative to
        /// (x, y).
        /// </summary>
        public PaintOp subop;
        public int x, y;

        public TransOp(PaintOp subop, int x, int y)
        {
            this.subop = subop;
            this.x = x;
            this.y = y;
        }

        public override UIElement createUIElement(ScreenContext ctx)
        {
            // A new Canvas is placed at (x, y) and the sub-op's element goes inside it, so offsets
            // add up. For example, a FillOp at (5, 5) inside a TransOp at (100, 40) appears at
            // (105, 45).
            Canvas panel = new Canvas();
            Canvas.SetLeft(panel, x);
            Canvas.SetTop(panel, y);
            panel.Children.Add(subop.createUIElement(ctx));
            panel.IsHitTestVisible = false;
            return panel;
        }
    }

    // the translate operator
    public class TransVarsOp : TransOp
    {
        public Var xvar, yvar;
        private UIElement cached;

        public TransVarsOp(PaintOp subop, int x, int y, Var xvar, Var yvar)
            : base(subop, x, y)
        {
            this.xvar = xvar;
            this.yvar = yvar;
        }

        public override UIElement createUIElement(ScreenContext ctx)
        {

            // A previously built element is reused only while it is attached to a Canvas. It is
            // first removed from that parent, because an element can have only one parent at a
            // time.
            if (cached != null)
            {
                DependencyObject parent = VisualTreeHelper.GetParent(cached);
                if (parent is Canvas)
                {
                    ((Canvas)parent).Children.Remove(cached);
                    return cached;
                }
            }

            // Otherwise TransOp builds a new translated panel, and its Left and Top are bound to
            // whichever Vars are present.
            UIElement result = base.createUIElement(ctx);
            if (xvar != null)
            {
                ctx.addActiveVar(xvar, result, CANVAS_LEFT);
            }
            if (yvar != null)
            {
                ctx.addActiveVar(yvar, result, CANVAS_TOP);
            }

            return result;
        }
    }

    /// <summary>
    /// Draws its sub-op inside an unpositioned Canvas whose Clip is the rectangle (x, y, w, h) in
    /// that canvas's own coordinates. Only the part of the sub-op's drawing inside the rectangle is
    /// visible.
    /// </summary>
    public class ClipOp : PaintOp
    {
        public PaintOp subop;
        public int x, y, w, h;

        public ClipOp(PaintOp subop, int x, int y, int w, int h)
        {
            this.subop = subop;
            this.x = x;
            this.y = y;
            this.w = w;
            this.h = h;
        }

        public override UIElement createUIElement(ScreenContext ctx)
        {
            Canvas panel = new Canvas();
            RectangleGeometry geom = new RectangleGeometry();
            geom.Rect = new Rect(x, y, w, h);
            panel.Clip = geom;
            panel.Children.Add(subop.createUIElement(ctx));
            panel.IsHitTestVisible = false;
            return panel;
        }
    }

    public class ClipVarsOp : ClipOp
    {
        public Var xvar, yvar, wvar, hvar;

        public ClipVarsOp(PaintOp subop, int x, int y, int w, int h, Var xvar, Var yvar, Var wvar, Var hvar)
            : base(subop, x, y, w, h)
        {
            this.xvar = xvar;
            this.yvar = yvar;
            this.wvar = wvar;
            this.hvar = hvar;
        }

        public override UIElement createUIElement(ScreenContext ctx)
        {
            // The Vars are bound to the clipping panel's own Canvas properties, not to its clip
            // geometry.
            UIElement result = base.createUIElement(ctx);
            if (xvar != null)
            {
                ctx.addActiveVar(xvar, result, CANVAS_LEFT);
            }
            if (yvar != null)
            {
                ctx.addActiveVar(yvar, result, CANVAS_TOP);
            }
            if (wvar != null)
            {
                ctx.addActiveVar(wvar, result, CANVAS_WIDTH);
            }
            if (hvar != null)
            {
                ctx.addActiveVar(hvar, result, CANVAS_HEIGHT);
            }
            return result;
        }
    }

    /// <summary>
    /// Draws its sub-ops in array order as children of one Canvas. Later entries are added later
    /// and so are drawn over earlier ones.
    /// </summary>
    public class ListOp : PaintOp
    {
        public PaintOp[] subops;
        private UIElement cached;

        public ListOp(PaintOp[] subops)
        {
            this.subops = subops;
        }

        public override UIElement createUIElement(ScreenContext ctx)
        {
            if (cached != null)
            {
                DependencyObject parent = VisualTreeHelper.GetParent(cached);
                // Same reuse rule as TransVarsOp, except that any Panel parent is accepted, not
                // only a Canvas.
                if (parent is Panel)
                {
                    ((Panel)parent).Children.Remove(cached);
                    return cached;
                }
            }

            Canvas panel = new Canvas();
            panel.IsHitTestVisible = false;
            // A null subops array throws here. An empty array yields an empty Canvas.
            for (int i = 0, n = subops.Length; i < n; i++)
            {                
                panel.Children.Add(subops[i].createUIElement(ctx));
            }
            return panel;
        }
    }

    public class ListVarsOp : ListOp
    {
        public Var ivar;

        public ListVarsOp(PaintOp[] subops, Var ivar)
            : base(subops)
        {
            this.ivar = ivar;
        }

        public override UIElement createUIElement(ScreenContext ctx)
        {
            UIElement result = base.createUIElement(ctx);
            // The index Var is bound to the list panel's child collection. The cast depends on
            // ListOp returning a Canvas.
            ctx.addActiveIndexVar(ivar, ((Canvas)result).Children);
            return result;
        }
    }

    /// <summary>
    /// Places a bitmap at (x, y) at its native pixel size. The constructor reads PixelWidth and
    /// PixelHeight once, so a null bitmap fails at construction rather than at draw time.
    /// </summary>
    public class ImageOp : PaintOp
    {
        private BitmapSource bitmap;
        public int x, y, w, h;

        public ImageOp(BitmapSource b, int x, int y)
        {
            bitmap = b;
            this.x = x;
            this.y = y;
            this.w = b.PixelWidth;
            this.h = b.PixelHeight;
        }

        public override UIElement createUIElement(ScreenContext ctx)
        {
            System.Windows.Controls.Image img = new System.Windows.Controls.Image();
            Canvas.SetLeft(img, x);
            Canvas.SetTop(img, y);
            img.Width = w;
            img.Height = h;
            img.IsHitTestVisible = false;
            img.Source = bitmap;
            return img;
        }
    }

    public class FontOp : SysFont
    {
        public string name;
        /// <summary>
        /// Colour in the inverted-alpha form that brushForArgb expects. TextOp passes it there
        /// through color().
        /// </summary>
        public uint argb;
        public FontMetrics metrics;

        public FontOp(String name, uint argb, FontMetrics metrics)
        {
            this.name = name;
            this.argb = argb;
            this.metrics = metrics;
        }


        // return width of character
        public float charWidth(char c)
        {
            // Only the low eight bits of the character code select the width entry, so 'A' (0x41)
            // and U+0141 both read widths[0x41].
            return metrics.widths[c & 0xff];
        }

        // return width of string
        public float stringWidth(String s, int offset, int len)
        {
            float result = 0;
            // Substring throws if offset plus len runs past the string. Otherwise the widths of
            // the sliced characters are summed; for example, entries of 6, 6 and 4 give 16 for a
            // three-character slice.
            char[] chars = s.Substring(offset, len).ToCharArray();
            for (int i = 0; i < len; i++)
            {
                result += metrics.widths[chars[i] & 0xff];
            }
            return result;
        }

        // return height of font
        public float height()
        {
            return metrics.height;
        }

        // return maximum ascent for font
        public float ascent()
        {
            return metrics.ascent;
        }

        // return maximum descent for font
        public float descent()
        {
            return metrics.descent;
        }

        // return maximumleading for font
        public float leading()
        {
            return metrics.leading;
        }

        // return offset from top to baseline
        public float baseline()
        {
            return metrics.baseline;
        }

        // return size of font
        public float size()
        {
            return metrics.size;
        }

        // return style of font
        public FontStyle style()
        {
            return metrics.style;
        }

        // return weight of font
        public FontWeight weight()
        {
            return metrics.weight;
        }

        // return color of font (alpha/red/green/blue)
        public uint color()
        {
            return argb;
        }
    }

    public class TextOp : PaintOp
    {
        public SysFont sysfont;
        public string text;
        public int x, y;

        public TextOp(SysFont sysfont, string s, int x, int y)
        {
            this.sysfont = sysfont;
            this.text = s;
            this.x = x;
            this.y = y;
        }

        public override UIElement createUIElement(ScreenContext ctx)
        {
            TextBlock textBlock = new TextBlock();
            textBlock.Text = text;
            // Size, style and weight come from the font's metrics. With NoWrap the text stays on
            // one line however long it is.
            textBlock.FontSize = sysfont.size();
            textBlock.FontStyle = sysfont.style();
            textBlock.FontWeight = sysfont.weight();
            textBlock.TextAlignment = TextAlignment.Left;
            textBlock.TextWrapping = TextWrapping.NoWrap;
            textBlock.Foreground = brushForArgb(sysfont.color());
            textBlock.IsHitTestVisible = false;
            Canvas.SetLeft(textBlock, x);
            // y is the baseline position, so the block's top is raised by the font's baseline
            // offset. With y = 100 and baseline() = 12, the top sits at 88.
            Canvas.SetTop(textBlock, y - sysfont.baseline() );
            return textBlock;
        }
    }

    public class TextVarsOp : TextOp
    {
        public Var xvar, yvar;

        public TextVarsOp(SysFont sysfont, string s, int x, int y,
            Var xvar, Var yvar)
            : base(sysfont, s, x, y)
        {
            this.xvar = xvar;
            this.yvar = yvar;
        }

        public override UIElement createUIElement(ScreenContext ctx)
        {
            UIElement result = base.createUIElement(ctx);
            if (xvar != null)
            {
                ctx.addActiveVar(xvar, result, CANVAS_LEFT);
            }

            if (yvar != null)
            {
                ctx.addActiveVar(yvar, result, CANVAS_TOP);
            }
            // The baseline shift moves into a render transform and Canvas.Top is reset to y.
            // Canvas.Top, which the y Var is bound to, then holds the baseline position, while the
            // text still renders baseline() higher.
            TranslateTransform translateTransform = new TranslateTransform();
            translateTransform.X = 0;
            translateTransform.Y = -sysfont.baseline();

            result.RenderTransform = translateTransform;
            Canvas.SetTop(result, y);
            return result;
        }
    }


}
