/*
 * Presenter contract for a route optimization page, with one argument-free handler for each of the
 * economic, fastest and shortest route choices.
 */
using Microsoft.Phone.Controls;

namespace Drive.Presenters.Pages.Interfaces
{
    public interface IRouteOptimizationPagePresenter
    {
        void OnEconomicCheck();
        void OnFastestCheck();
        void OnShortestCheck();
    }
}
