namespace Drive.Pages.Interfaces
{
    public interface INavigationPage
    {
    }
}
