// Stand-in for the phone's Windows.UI.Xaml.Controls.ICommandBarElement (Windows Runtime XAML).
namespace Windows.UI.Xaml.Controls
{
    public interface ICommandBarElement
    {
        bool IsCompact { get; set; }
    }
}
