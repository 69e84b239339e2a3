namespace Drive.Services
{
    public class ReverseGeoCodeResult
    {
    }
}
