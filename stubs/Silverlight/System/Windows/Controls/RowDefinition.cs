// Stands in for the phone's System.Windows.Controls.RowDefinition (Silverlight).
namespace System.Windows.Controls
{
    public sealed class RowDefinition : DependencyObject
    {
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(GridLength), typeof(RowDefinition), new PropertyMetadata(new GridLength(1.0, GridUnitType.Star)));
        public static readonly DependencyProperty MinHeightProperty = DependencyProperty.Register("MinHeight", typeof(double), typeof(RowDefinition), new PropertyMetadata(0.0));
        public static readonly DependencyProperty MaxHeightProperty = DependencyProperty.Register("MaxHeight", typeof(double), typeof(RowDefinition), new PropertyMetadata(double.PositiveInfinity));

        public GridLength Height { get { return (GridLength)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }
        public double MinHeight { get { return (double)GetValue(MinHeightProperty); } set { SetValue(MinHeightProperty, value); } }
        public double MaxHeight { get { return (double)GetValue(MaxHeightProperty); } set { SetValue(MaxHeightProperty, value); } }
        public double ActualHeight { get { return Height.IsAbsolute ? Height.Value : 0.0; } }
    }
}
