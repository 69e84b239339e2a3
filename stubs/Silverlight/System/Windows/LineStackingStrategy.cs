// Stands in for the phone's System.Windows.LineStackingStrategy (Silverlight).
namespace System.Windows
{
    public enum LineStackingStrategy
    {
        MaxHeight,
        BlockLineHeight
    }
}
