namespace Drive.Controls.Interfaces
{
    public enum MyRouteDashboardItemSize
    {
        Small,
        Normal,
        Large
    }
}
