namespace Drive.Services
{
    public class RoutingArgs
    {
    }
}
