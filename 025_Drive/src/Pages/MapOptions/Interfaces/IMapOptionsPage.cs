using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Drive.Utils;
using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;

namespace Drive.Pages.MapOptions.Interfaces
{
    /// <summary>
    /// The page MapOptionsPage as its callers see it.
    /// </summary>
    public interface IMapOptionsPage : Drive.FrameworkExtensions.IPage
    {
        event RoutedEventHandler ManageMapsClick;
        event RoutedEventHandler TrafficFlowsClick;
        event RoutedEventHandler LandmarksClick;
        event RoutedEventHandler MapColorsClick;
        event RoutedEventHandler MapOrientationClick;
        event RoutedEventHandler FavoritesOnMapClick;
        event RoutedEventHandler AutoZoomClick;
        event RoutedEventHandler PoiCategoriesClick;
        bool IsOpeningManageMaps { get; set; }
        void SetLandmarksCheckBox(bool isChecked, string subtitle);
        void SetMapColorsItem(string subtitle, ImageSource bitmapImage);
        void SetMapOrientationItem(string subtitle, ImageSource bitmapImage);
        void SetFavoritesOnMapCheckBox(bool isChecked, string subtitle);
        void SetTrafficFlowsItemSubtitle(string subtitle);
        void SetAutoZoomCheckBox(bool isChecked, string subtitle);
        void SetPoiCategoriesItem(string subtitle);
        void SetLandmarksCheckBoxVisible(bool visible);
        void SetPoiCategoryItemVisible(bool visible);
        void ShowGoOnlineDialog(Action action);
    }
}
