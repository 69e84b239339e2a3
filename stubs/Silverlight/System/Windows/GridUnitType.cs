// Stands in for the phone's System.Windows.GridUnitType (Silverlight).
namespace System.Windows
{
    public enum GridUnitType
    {
        Auto,
        Pixel,
        Star
    }
}
