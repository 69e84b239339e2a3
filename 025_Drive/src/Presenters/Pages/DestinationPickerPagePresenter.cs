/*
 * Wires up the destination picker page. Each of the four entry taps navigates to its own page,
 * orientation changes are passed to the scrollable container, and every arrival checks the recents
 * storage. Setup must run before any of these events fire, since it stores the page and attaches
 * every handler.
 */
using System;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Threading;
using Drive.Common.Assets.i18n;
using Drive.Services;
using Drive.Services.Interfaces;
using Drive.Utils;
using Microsoft.Phone.Controls;

namespace Drive.Presenters.Pages
{
  public class DestinationPickerPagePresenter : ApplicationPagePresenter
  {
    private IDestinationPickerPage destinationPickerPage;

    public override void Setup(IPage page)
    {
      destinationPickerPage = (IDestinationPickerPage)page;
      destinationPickerPage.NavigatedTo += new EventHandler<NavigationEventArgs>(OnNavigatedTo);
      destinationPickerPage.OrientationChanged += new EventHandler<OrientationChangedEventArgs>(OnOrientationChanged);
      destinationPickerPage.SearchItemTapped += new EventHandler<EventArgs>(OnSearchItemTapped);
      destinationPickerPage.FavoritesItemTapped += new EventHandler<EventArgs>(OnFavoritesItemTapped);
      destinationPickerPage.RecentsItemTapped += new EventHandler<EventArgs>(OnRecentsItemTapped);
      destinationPickerPage.FromMapItemTapped += new EventHandler<EventArgs>(OnFromMapItemTapped);
    }

    private void OnNavigatedTo(object sender, NavigationEventArgs e)
    {
      // Checked on every navigation to the page, so the Recents entry is disabled whenever the
      // recents storage is empty at that moment. This presenter has no call that enables it again.
      if (ApplicationContext.Services.RecentsStorage.IsEmpty())
      {
        destinationPickerPage.DisableRecentsItem();
      }
    }

    private void OnOrientationChanged(object sender, OrientationChangedEventArgs e)
    {
      // Keeps the scrollable container's layout in step with the page's orientation.
      destinationPickerPage.PageScrollableContainer.Orientation = e.Orientation;
    }

    private void OnSearchItemTapped(object sender, EventArgs e)
    {
      NavigationHelper.Navigate("/Pages/SearchPage.xaml");
    }

    private void OnFavoritesItemTapped(object sender, EventArgs e)
    {
      NavigationHelper.Navigate("/Pages/FavoritesPage.xaml");
    }

    private void OnRecentsItemTapped(object sender, EventArgs e)
    {
      NavigationHelper.Navigate("/Pages/RecentsPage.xaml");
    }

    private void OnFromMapItemTapped(object sender, EventArgs e)
    {
      NavigationHelper.Navigate("/Pages/PickFromMapPage.xaml");
    }
  }
}
