// Stands in for the phone's Microsoft.Phone.Maps.Controls.MapCartographicMode (Microsoft.Phone.Maps.dll).
namespace Microsoft.Phone.Maps.Controls
{
    public enum MapCartographicMode
    {
        Road = 0,
        Aerial = 1,
        Hybrid = 2,
        Terrain = 3
    }
}
