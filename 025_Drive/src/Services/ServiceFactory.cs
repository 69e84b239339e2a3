namespace Drive.Services
{
    public class ServiceFactory
    {
    }
}
