using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.Controls.Toolkit;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Microsoft.Phone.Controls;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Navigation;
using ContextMenu = Drive.Controls.Toolkit.ContextMenu;
using GestureEventArgs = System.Windows.Input.GestureEventArgs;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page FavoritesPage as its callers see it.
    /// </summary>
    public interface IFavoritesPage : Drive.FrameworkExtensions.IPage
    {
        event EventHandler<GestureEventArgs> FavoriteIconTap;
        event EventHandler<GestureEventArgs> FavoriteDescriptionTap;
        event EventHandler<RoutedEventArgs> RenameClicked;
        event EventHandler<RoutedEventArgs> DeleteClicked;
        event EventHandler<RoutedEventArgs> PinToStartClicked;
        event EventHandler<RoutedEventArgs> MenuOpened;
        void UpdateScrollButtons();
        void SaveStateTo(IDictionary<String, Object> state);
        void LoadStateFrom(IDictionary<String, Object> state);
        void SetUIState(FavoritesPageUIState uiState, int favoritesCount = 0);
            event EventHandler<System.ComponentModel.CancelEventArgs> BackKeyPress;
        event EventHandler SyncButtonClicked;
        IEnumerable<Destination> ItemsSource { set; }
        void ShowDialog(Dialog dialog, int autoCloseTimeMS = 0);
    }
}
