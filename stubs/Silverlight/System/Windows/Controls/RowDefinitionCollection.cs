// Stands in for the phone's System.Windows.Controls.RowDefinitionCollection (Silverlight).
namespace System.Windows.Controls
{
    public sealed class RowDefinitionCollection : PresentationFrameworkCollection<RowDefinition>
    {
        internal RowDefinitionCollection() { }
    }
}
