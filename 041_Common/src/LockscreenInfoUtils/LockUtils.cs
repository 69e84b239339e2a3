using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LockscreenInfoUtils
{
    /// <summary>
    /// Draws the lock-screen info (a title and two lines of content) into the glance screen's graphic.
    /// </summary>
    public static class LockUtils
    {
        private const double HeaderFontSize = 24;
        private const double ContentFontSize = 20;

        /// <summary>
        /// The graphic is maxWidth x maxHeight: the title on top (twice as large where isHeaderX2), the content lines
        /// below it, in white, on a transparent background.
        /// </summary>
        public static WriteableBitmap CreateLockImage(bool isHeaderX2, bool useSystemGraphic, uint maxWidth, uint maxHeight,
            string title, string content1, string content2)
        {
            StackPanel panel = new StackPanel { Width = maxWidth, Height = maxHeight };
            panel.Children.Add(Line(title, isHeaderX2 ? 2 * HeaderFontSize : HeaderFontSize));
            panel.Children.Add(Line(content1, ContentFontSize));
            panel.Children.Add(Line(content2, ContentFontSize));
            panel.Measure(new Size(maxWidth, maxHeight));
            panel.Arrange(new Rect(0, 0, maxWidth, maxHeight));

            WriteableBitmap image = new WriteableBitmap((int)maxWidth, (int)maxHeight);
            image.Render(panel, null);
            image.Invalidate();
            return image;
        }

        private static TextBlock Line(string text, double fontSize)
        {
            return new TextBlock
            {
                Text = text ?? "",
                FontSize = fontSize,
                Foreground = new SolidColorBrush(Colors.White),
                TextWrapping = TextWrapping.NoWrap,
                Visibility = string.IsNullOrWhiteSpace(text) ? Visibility.Collapsed : Visibility.Visible
            };
        }
    }
}
