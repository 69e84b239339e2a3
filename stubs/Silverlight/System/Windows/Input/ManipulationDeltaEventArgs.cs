// Stands in for the phone's System.Windows.Input.ManipulationDeltaEventArgs (Silverlight).
namespace System.Windows.Input
{
    public sealed class ManipulationDeltaEventArgs : RoutedEventArgs
    {
        public ManipulationDeltaEventArgs() : this(null, new Point(), new ManipulationDelta(), new ManipulationDelta()) { }

        public ManipulationDeltaEventArgs(UIElement container, Point origin, ManipulationDelta delta, ManipulationDelta cumulative)
        {
            ManipulationContainer = container;
            ManipulationOrigin = origin;
            DeltaManipulation = delta;
            CumulativeManipulation = cumulative;
            Velocities = new ManipulationVelocities();
        }

        public bool Handled { get; set; }
        public UIElement ManipulationContainer { get; private set; }
        public Point ManipulationOrigin { get; private set; }
        public ManipulationDelta DeltaManipulation { get; private set; }
        public ManipulationDelta CumulativeManipulation { get; private set; }
        public ManipulationVelocities Velocities { get; private set; }
        public bool IsInertial { get; private set; }

        /// <summary>The two fingers' points when the manipulation is a pinch; null for one finger.</summary>
        public PinchManipulation PinchManipulation { get; set; }
        public void Complete() { }
    }
}
