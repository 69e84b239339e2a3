namespace Drive.Pages.Interfaces.FTU
{
    public interface IWelcomePage
    {
    }
}
