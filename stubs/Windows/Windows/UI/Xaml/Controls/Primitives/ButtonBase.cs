// Stand-in for the phone's Windows.UI.Xaml.Controls.Primitives.ButtonBase (Windows Runtime XAML): Click is
// raised by a tap (the host calls OnClick).
namespace Windows.UI.Xaml.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public bool IsPressed { get; protected set; }

        public event RoutedEventHandler Click;

        public void OnClick()
        {
            if (!IsEnabled) return;
            RoutedEventHandler handler = Click;
            if (handler != null) handler(this, new RoutedEventArgs { OriginalSource = this });
        }
    }
}
