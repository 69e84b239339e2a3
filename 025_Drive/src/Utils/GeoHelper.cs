namespace Drive.Utils
{
    public class GeoHelper
    {
    }
}
