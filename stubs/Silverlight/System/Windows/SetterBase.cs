// Stands in for the phone's System.Windows.SetterBase (Silverlight).
namespace System.Windows
{
    public abstract class SetterBase : DependencyObject
    {
        internal SetterBase() { }

        public bool IsSealed { get; internal set; }
    }
}
