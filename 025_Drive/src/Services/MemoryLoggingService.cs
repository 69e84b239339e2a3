namespace Drive.Services
{
    public class MemoryLoggingService
    {
    }
}
