namespace Drive.Controls.Interfaces
{
    public enum RoutePlannerPlanningState
    {
        DestinationBrowser,
        ReverseGeoCodingPosition
    }
}
