namespace Drive.Entities
{
    public class Destination
    {
    }
}
