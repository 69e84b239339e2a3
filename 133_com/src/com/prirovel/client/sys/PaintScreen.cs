using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace com.prirovel.client.sys
{
    /// <summary>
    /// The drawing surface of the paint API: the root paint tree is shown in the given panel (none
    /// when it is null), images are decoded into image ops, fonts carry plain proportional metrics,
    /// and paint variables are set and read directly.
    /// </summary>
    public class PaintScreen : Screen, Paint, Callback
    {
        private readonly Panel canvas;
        private PaintOp root;
        private ScreenContext context;
        private int width, height;
        private int started, completed;

        public PaintScreen(Panel canvas)
        {
            this.canvas = canvas;
        }

        public PaintOp Root
        {
            set
            {
                started++;
                root = value;
                context = new ScreenContext();
                if (canvas != null)
                {
                    canvas.Children.Clear();
                    if (root != null) canvas.Children.Add(root.createUIElement(context));
                    context.update();
                }
                completed++;
            }
        }

        public int ScreenId { get { return 0; } }

        /// <summary>At exit the paint tree is taken off the screen.</summary>
        public void call(object[] args)
        {
            Root = null;
        }

        public int configure(int flags, PaintOp newRoot)
        {
            if (newRoot != null) Root = newRoot;
            return Screen_Fields.CONFIG_CHANGED;
        }

        public int getWidth() { return width; }
        public int getHeight() { return height; }

        public void setSize(int newWidth, int newHeight, bool post)
        {
            width = newWidth;
            height = newHeight;
        }

        public void frames(out int completed, out int started)
        {
            completed = this.completed;
            started = this.started;
        }

        public void decode(byte[] bytes, int offset, int length, int w, int h, DecodeCb callback)
        {
            ImageOp img = image(bytes, offset, length, w, h);
            callback.onDecode(img, img.w, img.h);
        }

        public ImageOp image(byte[] bytes, int offset, int length, int x, int y)
        {
            BitmapImage bitmap = new BitmapImage();
            bitmap.SetSource(new MemoryStream(bytes, offset, length));
            return new ImageOp(bitmap, x, y);
        }

        /// <summary>Metrics in proportion to the size: advance 0.6, ascent 0.8, descent 0.2 of it.</summary>
        public SysFont font(string name, int color, int size, int style)
        {
            FontMetrics m = new FontMetrics();
            m.size = size;
            m.ascent = size * 0.8f;
            m.descent = size * 0.2f;
            m.height = m.ascent + m.descent;
            m.baseline = m.ascent;
            for (int i = 0; i < m.widths.Length; i++) m.widths[i] = (int)System.Math.Round(size * 0.6);
            if ((style & Paint_Fields.BOLD) != 0) m.weight = FontWeights.Bold;
            if ((style & Paint_Fields.ITALIC) != 0) m.style = FontStyles.Italic;
            return new FontOp(name, (uint)color, m);
        }

        public void setvars(Var[] vars, object[] vals)
        {
            for (int i = 0; i < vars.Length && i < vals.Length; i++)
            {
                if (vars[i] != null && vals[i] is int) vars[i].setValueAtTime(0, (int)vals[i]);
                else if (vars[i] != null && vals[i] is SysSpline) vars[i].setValueAtTime(0, (SysSpline)vals[i]);
            }
            if (context != null) context.update();
        }

        public void getvars(Var[] vars, int[] vals)
        {
            for (int i = 0; i < vars.Length && i < vals.Length; i++) vals[i] = vars[i] == null ? 0 : vars[i].getValue();
        }
    }
}
