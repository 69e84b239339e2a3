namespace Drive.Utils
{
    public class AsyncHelper
    {
    }
}
