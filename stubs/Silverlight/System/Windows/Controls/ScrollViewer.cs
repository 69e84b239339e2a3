// Stands in for the phone's System.Windows.Controls.ScrollViewer (Silverlight): a content control with scroll offsets
// kept as plain values (nothing is laid out, so the extent is what the host set, else zero).
namespace System.Windows.Controls
{
    public sealed class ScrollViewer : ContentControl
    {
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty = DependencyProperty.RegisterAttached("HorizontalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(ScrollViewer), new PropertyMetadata(ScrollBarVisibility.Disabled));
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = DependencyProperty.RegisterAttached("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(ScrollViewer), new PropertyMetadata(ScrollBarVisibility.Visible));
        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(ScrollViewer), new PropertyMetadata(0.0));
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(ScrollViewer), new PropertyMetadata(0.0));
        public static readonly DependencyProperty ExtentWidthProperty = DependencyProperty.Register("ExtentWidth", typeof(double), typeof(ScrollViewer), new PropertyMetadata(0.0));
        public static readonly DependencyProperty ExtentHeightProperty = DependencyProperty.Register("ExtentHeight", typeof(double), typeof(ScrollViewer), new PropertyMetadata(0.0));
        public static readonly DependencyProperty ViewportWidthProperty = DependencyProperty.Register("ViewportWidth", typeof(double), typeof(ScrollViewer), new PropertyMetadata(0.0));
        public static readonly DependencyProperty ViewportHeightProperty = DependencyProperty.Register("ViewportHeight", typeof(double), typeof(ScrollViewer), new PropertyMetadata(0.0));

        public ScrollViewer() { }

        public ScrollBarVisibility HorizontalScrollBarVisibility { get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); } set { SetValue(HorizontalScrollBarVisibilityProperty, value); } }
        public ScrollBarVisibility VerticalScrollBarVisibility { get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); } set { SetValue(VerticalScrollBarVisibilityProperty, value); } }
        public double HorizontalOffset { get { return (double)GetValue(HorizontalOffsetProperty); } }
        public double VerticalOffset { get { return (double)GetValue(VerticalOffsetProperty); } }
        public double ExtentWidth { get { return (double)GetValue(ExtentWidthProperty); } }
        public double ExtentHeight { get { return (double)GetValue(ExtentHeightProperty); } }
        public double ViewportWidth { get { return (double)GetValue(ViewportWidthProperty); } }
        public double ViewportHeight { get { return (double)GetValue(ViewportHeightProperty); } }
        public double ScrollableWidth { get { return System.Math.Max(0, ExtentWidth - ViewportWidth); } }
        public double ScrollableHeight { get { return System.Math.Max(0, ExtentHeight - ViewportHeight); } }

        public void ScrollToHorizontalOffset(double offset) { SetValue(HorizontalOffsetProperty, System.Math.Max(0, System.Math.Min(offset, ScrollableWidth))); }
        public void ScrollToVerticalOffset(double offset) { SetValue(VerticalOffsetProperty, System.Math.Max(0, System.Math.Min(offset, ScrollableHeight))); }

        /// <summary>The host's way to give the scroller its content and viewport sizes.</summary>
        public void SetExtent(double extentWidth, double extentHeight, double viewportWidth, double viewportHeight)
        {
            SetValue(ExtentWidthProperty, extentWidth);
            SetValue(ExtentHeightProperty, extentHeight);
            SetValue(ViewportWidthProperty, viewportWidth);
            SetValue(ViewportHeightProperty, viewportHeight);
        }

        public static ScrollBarVisibility GetHorizontalScrollBarVisibility(DependencyObject element) { return (ScrollBarVisibility)element.GetValue(HorizontalScrollBarVisibilityProperty); }
        public static void SetHorizontalScrollBarVisibility(DependencyObject element, ScrollBarVisibility value) { element.SetValue(HorizontalScrollBarVisibilityProperty, value); }
        public static ScrollBarVisibility GetVerticalScrollBarVisibility(DependencyObject element) { return (ScrollBarVisibility)element.GetValue(VerticalScrollBarVisibilityProperty); }
        public static void SetVerticalScrollBarVisibility(DependencyObject element, ScrollBarVisibility value) { element.SetValue(VerticalScrollBarVisibilityProperty, value); }
    }
}
