// Stand-in for the phone's Windows.UI.Xaml.DependencyPropertyChangedEventArgs (Windows Runtime XAML).
namespace Windows.UI.Xaml
{
    public sealed class DependencyPropertyChangedEventArgs
    {
        internal DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue)
        {
            Property = property;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public DependencyProperty Property { get; private set; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }
}
