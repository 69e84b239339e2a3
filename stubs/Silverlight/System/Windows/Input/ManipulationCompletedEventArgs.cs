// Stands in for the phone's System.Windows.Input.ManipulationCompletedEventArgs (Silverlight).
namespace System.Windows.Input
{
    public sealed class ManipulationCompletedEventArgs : RoutedEventArgs
    {
        public ManipulationCompletedEventArgs() : this(null, new Point(), new ManipulationDelta(), new ManipulationVelocities()) { }

        public ManipulationCompletedEventArgs(UIElement container, Point origin, ManipulationDelta total, ManipulationVelocities finalVelocities)
        {
            ManipulationContainer = container;
            ManipulationOrigin = origin;
            TotalManipulation = total;
            FinalVelocities = finalVelocities;
        }

        public bool Handled { get; set; }
        public UIElement ManipulationContainer { get; private set; }
        public Point ManipulationOrigin { get; private set; }
        public ManipulationDelta TotalManipulation { get; private set; }
        public ManipulationVelocities FinalVelocities { get; private set; }
        public bool IsInertial { get; private set; }
    }
}
