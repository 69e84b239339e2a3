// Stands in for the phone's System.Windows.Controls.ColumnDefinitionCollection (Silverlight).
namespace System.Windows.Controls
{
    public sealed class ColumnDefinitionCollection : PresentationFrameworkCollection<ColumnDefinition>
    {
        internal ColumnDefinitionCollection() { }
    }
}
