namespace Drive.Utils
{
    public class AnalyticsHelper
    {
    }
}
