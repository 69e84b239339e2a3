// Stands in for the phone's System.Windows.Media.TileBrush (Silverlight).
namespace System.Windows.Media
{
    public abstract class TileBrush : Brush
    {
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register("Stretch", typeof(Stretch), typeof(TileBrush), new PropertyMetadata(Stretch.Fill));
        public static readonly DependencyProperty AlignmentXProperty = DependencyProperty.Register("AlignmentX", typeof(AlignmentX), typeof(TileBrush), new PropertyMetadata(AlignmentX.Center));
        public static readonly DependencyProperty AlignmentYProperty = DependencyProperty.Register("AlignmentY", typeof(AlignmentY), typeof(TileBrush), new PropertyMetadata(AlignmentY.Center));

        protected TileBrush() { }

        public Stretch Stretch { get { return (Stretch)GetValue(StretchProperty); } set { SetValue(StretchProperty, value); } }
        public AlignmentX AlignmentX { get { return (AlignmentX)GetValue(AlignmentXProperty); } set { SetValue(AlignmentXProperty, value); } }
        public AlignmentY AlignmentY { get { return (AlignmentY)GetValue(AlignmentYProperty); } set { SetValue(AlignmentYProperty, value); } }
    }
}
