namespace Alrovia.UI
{
    /// <summary>
    /// The URIs of the application's pages.
    /// </summary>
    public static class PageUri
    {
        public const string LandingPage = "/Pages/LandingPage.xaml";
    }
}
