// Stands in for the phone's System.Windows.Controls.VirtualizingStackPanel (Silverlight).
namespace System.Windows.Controls
{
    public class VirtualizingStackPanel : VirtualizingPanel
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(VirtualizingStackPanel), new PropertyMetadata(Orientation.Vertical));
        public static readonly DependencyProperty VirtualizationModeProperty = DependencyProperty.RegisterAttached("VirtualizationMode", typeof(VirtualizationMode), typeof(VirtualizingStackPanel), new PropertyMetadata(VirtualizationMode.Standard));

        public Orientation Orientation { get { return (Orientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }

        public static VirtualizationMode GetVirtualizationMode(DependencyObject element) { return (VirtualizationMode)element.GetValue(VirtualizationModeProperty); }
        public static void SetVirtualizationMode(DependencyObject element, VirtualizationMode value) { element.SetValue(VirtualizationModeProperty, value); }
    }
}
