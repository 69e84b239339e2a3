namespace Drive.Converters
{
    public class DistanceConverter
    {
    }
}
