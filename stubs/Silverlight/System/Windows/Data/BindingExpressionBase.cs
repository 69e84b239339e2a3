// Stands in for the phone's System.Windows.Data.BindingExpressionBase (Silverlight).
namespace System.Windows.Data
{
    public abstract class BindingExpressionBase : Expression
    {
        internal BindingExpressionBase() { }
    }
}
