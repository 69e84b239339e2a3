// Stand-in for the phone's Windows.UI.Xaml.Style (Windows Runtime XAML): a named look; nothing is drawn here.
namespace Windows.UI.Xaml
{
    public sealed class Style : DependencyObject
    {
        public global::System.Type TargetType { get; set; }
    }
}
