namespace Drive.Controls
{
    public class RoutePlannerPanel
    {
    }
}
