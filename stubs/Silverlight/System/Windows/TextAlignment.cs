// Stands in for the phone's System.Windows.TextAlignment (Silverlight).
namespace System.Windows
{
    public enum TextAlignment
    {
        Center = 0,
        Left = 1,
        Right = 2,
        Justify = 3
    }
}
