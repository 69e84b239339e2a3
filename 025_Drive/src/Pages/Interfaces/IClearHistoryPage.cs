namespace Drive.Pages.Interfaces
{
    public interface IClearHistoryPage
    {
    }
}
