using Drive.Services;
using Drive.Services.Interfaces;

namespace Drive
{
    /// <summary>
    /// The app's service locator: the services and the engine's factory, set once when the app starts
    /// (ApplicationService.Initialize).
    /// </summary>
    public static class ApplicationContext
    {
        public static IServiceFactory Services { get; set; }

        public static NmaaFactory Nmaa { get; set; }
    }
}
