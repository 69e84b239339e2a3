// Stands in for the phone's System.Windows.Setter (Silverlight).
namespace System.Windows
{
    public sealed class Setter : SetterBase
    {
        public Setter() { }

        public Setter(DependencyProperty property, object value)
        {
            Property = property;
            Value = value;
        }

        public DependencyProperty Property { get; set; }
        public object Value { get; set; }
    }
}
