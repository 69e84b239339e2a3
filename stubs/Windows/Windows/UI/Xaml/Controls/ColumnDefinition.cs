// Stand-in for the phone's Windows.UI.Xaml.Controls.ColumnDefinition (Windows Runtime XAML).
namespace Windows.UI.Xaml.Controls
{
    public sealed class ColumnDefinition : DependencyObject
    {
        public ColumnDefinition()
        {
            Width = new GridLength(1, GridUnitType.Star);
        }

        public GridLength Width { get; set; }
    }
}
