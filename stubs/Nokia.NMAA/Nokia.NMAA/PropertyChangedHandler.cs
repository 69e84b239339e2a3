// Stands in for the native map, routing, guidance and voice engine Nokia.NMAA.
namespace Nokia.NMAA
{
    public delegate void PropertyChangedHandler(string propertyName);
}
