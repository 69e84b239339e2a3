// Stands in for the phone's System.Windows.Controls.TextChangedEventHandler (Silverlight).
namespace System.Windows.Controls
{
    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);
}
