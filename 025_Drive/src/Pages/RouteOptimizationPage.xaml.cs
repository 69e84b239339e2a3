/*
 * Code-behind for the route optimization page, which hands itself to a new presenter and then only
 * relays. Clicks on the fastest, shortest and economic items go to the presenter, and the
 * presenter calls back through the Check methods to set which item shows as checked.
 */
using System.Windows;
using Drive.Controls;
using Drive.FrameworkExtensions;
using Drive.Presenters.Pages.Interfaces;
using Microsoft.Phone.Controls;

namespace Drive.Pages
{
    public partial class RouteOptimizationPage : ApplicationPage, Interfaces.IRouteOptimizationPage
    {
        #region fields

        IRouteOptimizationPagePresenter presenter;

        #endregion

        #region ctors

        public RouteOptimizationPage()
        {
            InitializeComponent();

            // InitializeComponent runs first so the named items already exist when the presenter
            // receives this page.
            presenter = new Presenters.Pages.RouteOptimizationPagePresenter(this);
        }

        #endregion

        #region IRouteOptimizationPage Members

        /// <summary>
        /// Gives the presenter the page's scroll container through the page interface.
        /// </summary>
        public ScrollableContainer PageScrollableContainer
        {
            get { return ScrollableContainer; }
        }

        #endregion

        /// <summary>
        /// The presenter uses these three methods to show the current choice without reaching into
        /// the XAML controls itself.
        /// </summary>
        public void CheckFastestItem()
        {
            FastestItem.IsChecked = true;
        }

        public void CheckShortestItem()
        {
            ShortestItem.IsChecked = true;
        }

        public void CheckEconomicItem()
        {
            EconomicItem.IsChecked = true;
        }

        private void OnFastestClick(object sender, RoutedEventArgs e)
        {
            presenter.OnFastestCheck();
        }

        private void OnShortestClick(object sender, RoutedEventArgs e)
        {
            presenter.OnShortestCheck();
        }

        private void OnEconomicClick(object sender, RoutedEventArgs e)
        {
            presenter.OnEconomicCheck();
        }
    }
}
