namespace Drive.Pages.Interfaces
{
    public interface ISpeedLimitSettingsPage
    {
    }
}
