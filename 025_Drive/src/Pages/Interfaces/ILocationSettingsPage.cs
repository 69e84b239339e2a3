namespace Drive.Pages.Interfaces
{
    public interface ILocationSettingsPage
    {
    }
}
