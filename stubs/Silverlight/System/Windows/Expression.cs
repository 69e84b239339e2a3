// Stands in for the phone's System.Windows.Expression (Silverlight).
namespace System.Windows
{
    public abstract class Expression
    {
        internal Expression() { }
    }
}
