using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.Controls.Interfaces;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Model;
using Drive.Presenters;
using Drive.Presenters.CommonActions;
using Drive.Services;
using Drive.Utils;
using System;
using System.Device.Location;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page MyCarLocationPage as its callers see it.
    /// </summary>
    public interface IMyCarLocationPage : Drive.FrameworkExtensions.IPage
    {
        string Address { set; }
        Panel RootPanel { get; }
        bool IsPinnedToStart { set; }
        IRichMap Map { get; }
        PanoramaDrawer PanoramaDrawer { get; }
        event RoutedEventHandler PointMeThereItemClick;
        event RoutedEventHandler DetailsItemClick;
        event RoutedEventHandler ShareItemClick;
        event RoutedEventHandler PinToStartItemClick;
        event EventHandler MapViewportReady;
        void ShowNormalUI();
        void ShowSavingCarLocationUI();
        void SetDistanceToMyCarLocation(double meters);
        void ShowProgressBar();
        void HideProgressBar();
        void SlideInPanoramaDrawer();
        void SlideOutPanoramaDrawer();
        void UpdateMapViewport(double animationDuration = 0);
            MyCarLocationPanoramaDrawerModel MyCarLocationData { get; }
        event RoutedEventHandler GetDirectionsItemClick;
        void ShowDisabledUI();
    }
}
