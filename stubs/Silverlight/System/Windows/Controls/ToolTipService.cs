// Stands in for the phone's System.Windows.Controls.ToolTipService (Silverlight): an element's tool tip, kept.
namespace System.Windows.Controls
{
    public static class ToolTipService
    {
        public static readonly DependencyProperty ToolTipProperty = DependencyProperty.RegisterAttached("ToolTip", typeof(object), typeof(ToolTipService), new PropertyMetadata(null));

        public static object GetToolTip(DependencyObject element) { return element.GetValue(ToolTipProperty); }
        public static void SetToolTip(DependencyObject element, object value) { element.SetValue(ToolTipProperty, value); }
    }
}
