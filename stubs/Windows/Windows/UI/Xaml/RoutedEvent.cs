// Stand-in for the phone's Windows.UI.Xaml.RoutedEvent (Windows Runtime XAML): names an event for AddHandler.
namespace Windows.UI.Xaml
{
    public sealed class RoutedEvent
    {
        internal RoutedEvent(string name)
        {
            Name = name;
        }

        internal string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
