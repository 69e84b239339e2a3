// Stands in for the phone's System.Windows.RoutedEvent (Silverlight): names an element's event for AddHandler.
namespace System.Windows
{
    public sealed class RoutedEvent
    {
        internal RoutedEvent(string name) { Name = name; }

        /// <summary>The name of the element's CLR event this routed event is raised through.</summary>
        internal string Name { get; private set; }

        public override string ToString() { return Name; }
    }
}
