// Stand-in for the phone's Windows.UI.Xaml.Media.Transform (Windows Runtime XAML).
namespace Windows.UI.Xaml.Media
{
    public class Transform : DependencyObject
    {
    }
}
