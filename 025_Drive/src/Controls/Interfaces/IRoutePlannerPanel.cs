namespace Drive.Controls.Interfaces
{
    public interface IRoutePlannerPanel
    {
    }
}
