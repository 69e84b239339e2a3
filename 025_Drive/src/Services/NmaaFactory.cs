namespace Drive.Services
{
    public class NmaaFactory
    {
    }
}
