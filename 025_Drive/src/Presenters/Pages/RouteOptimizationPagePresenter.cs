using Drive.Pages.Interfaces;
using Drive.Presenters.Pages.Interfaces;
using Drive.Services.Interfaces;
using Nokia.NMAA;

namespace Drive.Presenters.Pages
{
    /// <summary>
    /// The route type setting: fastest, shortest or economic (optimized).
    /// </summary>
    public class RouteOptimizationPagePresenter : IRouteOptimizationPagePresenter
    {
        private readonly IRouteOptimizationPage page;
        private readonly IRouteSettingsService routeSettings;

        public RouteOptimizationPagePresenter(IRouteOptimizationPage page)
        {
            this.page = page;
            routeSettings = ApplicationContext.Services.RouteSettings;
            switch (routeSettings.RouteType)
            {
                case TRouteType.rtShortest: page.CheckShortestItem(); break;
                case TRouteType.rtOptimized: page.CheckEconomicItem(); break;
                default: page.CheckFastestItem(); break;
            }
        }

        public void OnEconomicCheck()
        {
            routeSettings.RouteType = TRouteType.rtOptimized;
        }

        public void OnFastestCheck()
        {
            routeSettings.RouteType = TRouteType.rtFastest;
        }

        public void OnShortestCheck()
        {
            routeSettings.RouteType = TRouteType.rtShortest;
        }
    }
}
