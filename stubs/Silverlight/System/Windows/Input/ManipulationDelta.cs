// Stands in for the phone's System.Windows.Input.ManipulationDelta (Silverlight).
namespace System.Windows.Input
{
    public sealed class ManipulationDelta
    {
        public ManipulationDelta() { Scale = new Point(1, 1); }

        public ManipulationDelta(Point translation, Point scale)
        {
            Translation = translation;
            Scale = scale;
        }

        public Point Translation { get; private set; }
        public Point Scale { get; private set; }
    }
}
