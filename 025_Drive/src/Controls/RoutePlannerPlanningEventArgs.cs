namespace Drive.Controls
{
    public class RoutePlannerPlanningEventArgs
    {
    }
}
