// Stands in for the phone's Microsoft.Phone.Maps.Controls.MapAnimationKind (Microsoft.Phone.Maps.dll).
namespace Microsoft.Phone.Maps.Controls
{
    public enum MapAnimationKind
    {
        None = 0,
        Linear = 1,
        Parabolic = 2
    }
}
