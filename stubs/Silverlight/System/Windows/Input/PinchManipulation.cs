// Stands in for the phone's System.Windows.Input.PinchManipulation: a two-finger manipulation's start and now.
namespace System.Windows.Input
{
    public class PinchManipulation
    {
        public PinchManipulation(PinchContactPoints original, PinchContactPoints current)
        {
            Original = original;
            Current = current;
        }

        public PinchContactPoints Original { get; private set; }
        public PinchContactPoints Current { get; private set; }

        /// <summary>How much the fingers' distance grew since the start.</summary>
        public double CumulativeScale
        {
            get
            {
                double start = Distance(Original), now = Distance(Current);
                return start > 0 ? now / start : 1.0;
            }
        }

        public double DeltaScale { get { return CumulativeScale; } }

        private static double Distance(PinchContactPoints p)
        {
            double dx = p.SecondaryContact.X - p.PrimaryContact.X, dy = p.SecondaryContact.Y - p.PrimaryContact.Y;
            return System.Math.Sqrt(dx * dx + dy * dy);
        }
    }
}
