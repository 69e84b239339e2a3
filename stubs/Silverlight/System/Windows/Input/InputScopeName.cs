// Stands in for the phone's System.Windows.Input.InputScopeName (Silverlight).
namespace System.Windows.Input
{
    public sealed class InputScopeName : DependencyObject
    {
        public InputScopeName() { }

        public InputScopeName(InputScopeNameValue nameValue) { NameValue = nameValue; }

        public InputScopeNameValue NameValue { get; set; }
    }
}
