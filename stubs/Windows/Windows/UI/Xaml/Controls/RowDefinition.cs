// Stand-in for the phone's Windows.UI.Xaml.Controls.RowDefinition (Windows Runtime XAML).
namespace Windows.UI.Xaml.Controls
{
    public sealed class RowDefinition : DependencyObject
    {
        public RowDefinition()
        {
            Height = new GridLength(1, GridUnitType.Star);
        }

        public GridLength Height { get; set; }
    }
}
