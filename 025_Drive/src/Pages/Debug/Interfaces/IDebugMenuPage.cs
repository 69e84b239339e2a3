namespace Drive.Pages.Debug.Interfaces
{
    public interface IDebugMenuPage
    {
    }
}
