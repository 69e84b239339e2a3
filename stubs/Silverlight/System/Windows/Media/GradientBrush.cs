// Stands in for the phone's System.Windows.Media.GradientBrush (Silverlight).
namespace System.Windows.Media
{
    public abstract class GradientBrush : Brush
    {
        private GradientStopCollection gradientStops = new GradientStopCollection();

        protected GradientBrush() { }

        public GradientStopCollection GradientStops { get { return gradientStops; } set { gradientStops = value; } }
    }
}
