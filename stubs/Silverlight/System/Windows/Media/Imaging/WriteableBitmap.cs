// Stands in for the phone's System.Windows.Media.Imaging.WriteableBitmap (Silverlight): a bitmap of premultiplied
// ARGB ints in Pixels. Rendering an element draws nothing here: only the size is taken, and the text that the
// element's tree shows, which goes with the bitmap when it is saved (RenderedText): by SaveJpeg, or as a PNG that the
// app's own encoder writes from the bitmap's pixels into the isolated store. A render into pixels that the app took and
// cleared (all of them 0) starts the text afresh.
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows.Media;
using PhoneHostRuntime;

namespace System.Windows.Media.Imaging
{
    public sealed class WriteableBitmap : BitmapSource
    {
        private int[] pixels;

        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            if (pixelWidth < 0 || pixelHeight < 0) throw new ArgumentOutOfRangeException("pixelWidth");
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            pixels = new int[pixelWidth * pixelHeight];
        }

        public WriteableBitmap(BitmapSource source)
        {
            if (source == null) throw new ArgumentNullException("source");
            PixelWidth = source.PixelWidth;
            PixelHeight = source.PixelHeight;
            WriteableBitmap other = source as WriteableBitmap;
            pixels = other != null ? (int[])other.pixels.Clone() : new int[PixelWidth * PixelHeight];
        }

        public WriteableBitmap(UIElement element, Transform transform)
        {
            FrameworkElement fe = element as FrameworkElement;
            PixelWidth = fe != null ? (int)Math.Max(0, fe.ActualWidth) : 0;
            PixelHeight = fe != null ? (int)Math.Max(0, fe.ActualHeight) : 0;
            pixels = new int[PixelWidth * PixelHeight];
            Render(element, transform);
        }

        /// <summary>The texts of the elements rendered into the bitmap, joined by " | "; null when none.</summary>
        internal string RenderedText { get; private set; }

        // The bitmap whose pixels this thread read last, when text was rendered into it.
        [ThreadStatic] private static WriteableBitmap pixelsRead;
        private bool pixelsTaken;

        public int[] Pixels { get { pixelsRead = RenderedText != null ? this : null; pixelsTaken = true; return pixels; } }

        /// <summary>Records the rendered text with the image file written from the bitmap (isostore:/... for a file of the isolated store).</summary>
        internal void ReportText(string file)
        {
            string store = IsolatedStorageFile.Root + Path.DirectorySeparatorChar;
            string name = file.StartsWith(store) ? "isostore:/" + file.Substring(store.Length).Replace('\\', '/') : file;
            HostRecords.Add("image", name + " shows \"" + RenderedText + "\"");
        }

        /// <summary>A PNG file written after this thread read a bitmap's pixels was encoded from them: it shows the bitmap's text.</summary>
        internal static void ReportEncoded(string file)
        {
            WriteableBitmap source = pixelsRead;
            if (source == null || !File.ReadAllBytes(file).Take(4).SequenceEqual(new byte[] { 137, 80, 78, 71 })) return;
            pixelsRead = null;
            source.ReportText(file);
        }

        public override void SetSource(System.IO.Stream streamSource)
        {
            base.SetSource(streamSource);
            pixels = new int[PixelWidth * PixelHeight];
        }

        /// <summary>For the image stand-ins (LoadJpeg): gives the bitmap a new size and its pixels.</summary>
        public void ReplacePixels(int pixelWidth, int pixelHeight, int[] newPixels)
        {
            if (newPixels == null || newPixels.Length != pixelWidth * pixelHeight) throw new ArgumentException("The pixels do not match the size.");
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            pixels = newPixels;
        }

        public void Invalidate() { }

        public void Render(UIElement element, Transform transform)
        {
            string text = string.Join(" | ", Texts(element));
            if (pixelsTaken && Array.TrueForAll(pixels, p => p == 0)) RenderedText = null;
            pixelsTaken = false;
            if (text.Length > 0) RenderedText = RenderedText == null ? text : RenderedText + " | " + text;
        }

        private static System.Collections.Generic.IEnumerable<string> Texts(UIElement element)
        {
            if (element == null || element.Visibility == Visibility.Collapsed) yield break;
            System.Windows.Controls.TextBlock block = element as System.Windows.Controls.TextBlock;
            if (block != null && !string.IsNullOrEmpty(block.Text)) yield return block.Text;
            foreach (UIElement child in element.TreeChildren)
                foreach (string text in Texts(child)) yield return text;
        }
    }
}
