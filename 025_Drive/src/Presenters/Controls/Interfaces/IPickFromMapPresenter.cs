using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.Controls.Interfaces;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Model;
using Drive.Presenters.Controls;
using Drive.Services.Interfaces;
using Drive.Utils;
using Microsoft.Phone.Maps.Controls;
using Nokia.NMAA;
using Nokia.NMAA.Controls;
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Navigation;
using DispatcherTimer = System.Windows.Threading.DispatcherTimer;

namespace Drive.Presenters.Controls.Interfaces
{
    /// <summary>
    /// The object PickFromMapPresenter as its callers see it.
    /// </summary>
    public interface IPickFromMapPresenter
    {
        event EventHandler<PickFromMapEventArgs> PickedFromMap;
        Action RoutePlannerPreRouteCalculation { get; set; }
        bool IsActive { get; }
        void LoadNonPickedDestination(Destination newDestination);
        void StartListeningPickFromMap();
        void StopListeningPickFromMap();
        void Terminate();
        void NavigatedToPage(IDictionary<string, object> state, NavigationEventArgs args, bool comingFromTombstoning, bool isNewPageInstance);
        void NavigatedFromPage();
        void HandleGoBackRoutine(Action CannotGoBackAction);
        void Reset(bool preserveMapRoute = false);
            event EventHandler Reseted;
        Action<IMapRoute> RoutePlannerCustomNavigationPageLaunch { get; set; }
        void AttachFavoriteIconsPresenter(IFavoriteIconsPresenter presenter);
    }
}
