namespace Drive.Controls.Interfaces
{
    public interface IAdvancedDashboard
    {
    }
}
