// Stands in for the phone's System.Windows.Input.ManipulationStartedEventArgs (Silverlight).
namespace System.Windows.Input
{
    public sealed class ManipulationStartedEventArgs : RoutedEventArgs
    {
        public ManipulationStartedEventArgs() { }

        public ManipulationStartedEventArgs(UIElement container, Point origin)
        {
            ManipulationContainer = container;
            ManipulationOrigin = origin;
        }

        public bool Handled { get; set; }
        public UIElement ManipulationContainer { get; set; }
        public Point ManipulationOrigin { get; private set; }
        public void Complete() { }
    }
}
