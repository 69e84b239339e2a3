using System.Windows;

namespace Drive.Controls.Interfaces
{
    /// <summary>
    /// An image button as its presenter sees it.
    /// </summary>
    public interface ISimpleImageButton
    {
        event RoutedEventHandler Click;
        bool IsDayMode { get; set; }
        bool IsEnabled { get; set; }
        Visibility Visibility { get; set; }
    }
}
