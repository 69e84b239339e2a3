// Stands in for the phone's System.Windows.Media.Imaging.DecodePixelType (Silverlight).
namespace System.Windows.Media.Imaging
{
    public enum DecodePixelType
    {
        Physical,
        Logical
    }
}
