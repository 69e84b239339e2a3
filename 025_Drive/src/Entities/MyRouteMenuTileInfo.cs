namespace Drive.Entities
{
    public class MyRouteMenuTileInfo
    {
    }
}
