/*
 * Backs the debug menu page with several kinds of control: toggles that read and write static
 * DebugConfig flags directly, and a sign-in/out switch tied to noaService events. It also provides
 * actions that delete the saved MCC, clear favorites, dump the guidance route to isolated storage
 * and open other debug pages. The constructor seeds the page's signed-in flag and saved MCC and
 * subscribes to service events. Those subscriptions are released when the page leaves the
 * navigation journal. The page's signed-in flag changes only from the service callbacks, not when
 * SingInOut is called.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;
using System.Windows;
using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Drive.NoA;
using Drive.Pages.Debug.Interfaces;
using Drive.Pages.Interfaces;
using Drive.Services;
using Drive.Services.Interfaces;
using Drive.Utils;
using Microsoft.Phone.Controls;
using Nokia.NMAA;
using DebugConfig = Drive.Utils.DebugConfig;
using NavigationMode = System.Windows.Navigation.NavigationMode;

namespace Drive.Presenters.Pages
{
  public class DebugMenuPagePresenter : Interfaces.IDebugMenuPagePresenter
  {
    private INoAService noaService;

    private IDebugMenuPage debugMenuPage;

    private IMccStorage mccStorage;

    private IFavoritesService favorites;

    /// <summary>
    /// Each flag property keeps no copy of its value. Reads and writes go straight to DebugConfig,
    /// so the page always shows the current shared value.
    /// </summary>
    public bool ShowReroutingDebugInfo
    {
      get
      {
        return DebugConfig.ShowReroutingDebugInfo;
      }
      set
      {
        DebugConfig.ShowReroutingDebugInfo = value;
      }
    }

    public bool NMAALoggingEnabled
    {
      get
      {
        return DebugConfig.NMAALoggingEnabled;
      }
      set
      {
        DebugConfig.NMAALoggingEnabled = value;
      }
    }

    public bool ShowReferencePositionIcon
    {
      get
      {
        return DebugConfig.ShowReferencePositionIcon;
      }
      set
      {
        DebugConfig.ShowReferencePositionIcon = value;
      }
    }

    public bool MapMatcherLogging
    {
      get
      {
        return DebugConfig.MapMatcherLogging;
      }
      set
      {
        DebugConfig.MapMatcherLogging = value;
      }
    }

    public bool PageCounterEnabled
    {
      get
      {
        return DebugConfig.PageCounterEnabled;
      }
      set
      {
        DebugConfig.PageCounterEnabled = value;
      }
    }

    public bool SimulateRemainingChargePercent
    {
      get
      {
        return DebugConfig.SimulateRemainingChargePercent;
      }
      set
      {
        DebugConfig.SimulateRemainingChargePercent = value;
      }
    }

    public bool MyRouteForceBackupCatalogEnabled
    {
      get
      {
        return DebugConfig.MyRouteForceBackupCatalogEnabled;
      }
      set
      {
        DebugConfig.MyRouteForceBackupCatalogEnabled = value;
        var myRouteAvailability = ApplicationContext.Services.MyRouteAvailability;
      }
    }

    public DebugMenuPagePresenter(IDebugMenuPage page)
    {
      debugMenuPage = page;
      noaService = ApplicationContext.Services.NoAService;
      mccStorage = ApplicationContext.Services.MccStorage;
      favorites = ApplicationContext.Services.FavoritesService;
      debugMenuPage.IsSignedIn = noaService.IsSignedIn;
      debugMenuPage.NavigatedTo += new EventHandler<System.Windows.Navigation.NavigationEventArgs>(OnNavigatedTo);
      noaService.SignInSucceeded += new SignInSucceededResponseHandler(OnSignInSucceeded);
      noaService.SignOutResponseEvent += new Nokia.Noa.Sdk.Interface.SignOutResponseHandler(OnSignOut);
      // Hooking journal removal lets the presenter drop its service handlers once the page can no
      // longer be navigated back to.
      ApplicationPage applicationPage = page as ApplicationPage;
      applicationPage.RemovedFromJournal += new EventHandler<System.Windows.Navigation.JournalEntryRemovedEventArgs>(OnRemovedFromJournal);
      debugMenuPage.SavedMcc = mccStorage.Mcc;
    }

    private void OnNavigatedTo(object sender, System.Windows.Navigation.NavigationEventArgs e)
    {
      // Only a back navigation reapplies the dark theme; the first arrival does not.
      if (e.NavigationMode == NavigationMode.Back)
      {
        FwUtils.AddDarkTheme();
      }
    }

    private void OnRemovedFromJournal(object sender, System.Windows.Navigation.JournalEntryRemovedEventArgs e)
    {
      // Removal matches the handlers added in the constructor by target and method, so these new
      // delegate instances detach them.
      noaService.SignInSucceeded -= new SignInSucceededResponseHandler(OnSignInSucceeded);
      noaService.SignOutResponseEvent -= new Nokia.Noa.Sdk.Interface.SignOutResponseHandler(OnSignOut);
    }

    private void OnSignOut(Nokia.Noa.Sdk.ErrorStatus error)
    {
      // Only status 600 clears the signed-in flag; any other status leaves the page showing signed
      // in.
      if ((int)error == 600)
      {
        debugMenuPage.IsSignedIn = false;
      }
    }

    private void OnSignInSucceeded(Nokia.Noa.Sdk.Interface.IAccount account)
    {
      debugMenuPage.IsSignedIn = true;
    }

    /// <summary>
    /// Picks the action from the service's current state. The page flag changes later, through
    /// OnSignInSucceeded or OnSignOut.
    /// </summary>
    public void SingInOut()
    {
      if (noaService.IsSignedIn)
      {
        noaService.SignOut();
        return;
      }
      noaService.SignIn(false, false);
    }

    public void DeleteSavedMcc()
    {
      mccStorage.DeleteSavedMcc();
      // The page is refreshed with whatever Mcc the storage reports after the deletion, and then
      // the whole application is terminated.
      debugMenuPage.SavedMcc = mccStorage.Mcc;
      System.Windows.Application.Current.Terminate();
    }

    public void DeleteAllFavorites()
    {
      favorites.RemoveAll();
    }

    public void OnOrientationChanged(OrientationChangedEventArgs e)
    {
      debugMenuPage.PageScrollableContainer.Orientation = e.Orientation;
    }

    public void NavigateToAssemblyInfoPage()
    {
      NavigationHelper.Navigate("/Pages/Debug/AssemblyInfoPage.xaml");
    }

    public void NavigateToDaylightInfoPage()
    {
      NavigationHelper.Navigate("/Pages/Debug/DaylightInfoPage.xaml");
    }

    public void NavigateToGPSSimulatorPage()
    {
      NavigationHelper.Navigate("/Pages/Debug/GPSSimulatorPage.xaml");
    }

    public void NavigateToIsolatedStorageBrowserPage()
    {
      NavigationHelper.Navigate("/Pages/Debug/IsolatedStorageBrowserPage.xaml");
    }

    public void DumpGuidanceRouteData()
    {
      IRoute route = ApplicationContext.Services.Guidance.RouteToFinalDestination;
      string text;
      if (route != null)
      {
        StringBuilder stringBuilder = new StringBuilder("Route data:\n");
        // DateTime.Now.Ticks makes each dump name distinct between calls, and FileMode.Create
        // would overwrite an existing file of the same name.
        string fileName = "Route data " + DateTime.Now.Ticks + ".txt";
        stringBuilder.AppendLine("Distance: " + route.Length);
        stringBuilder.AppendLine("Duration: " + route.Duration);
        stringBuilder.AppendLine("Maneuvers:");
        int maneuverIndex = 0;
        // Maneuvers are numbered from 0 in enumeration order, giving lines such as "Maneuver 0:
        // [Icon id: ...], [latlon: lat, lon]".
        foreach (IManeuver current in route.Maneuvers)
        {
          stringBuilder.AppendLine("Maneuver " + maneuverIndex++ + ": [Icon id: " + current.IconId + "], [latlon: " + current.GeoCoordinates.Latitude + ", " + current.GeoCoordinates.Longitude + "]");
        }
        IsolatedStorageFile userStoreForApplication = IsolatedStorageFile.GetUserStoreForApplication();
        using (StreamWriter streamWriter = new StreamWriter(new IsolatedStorageFileStream(fileName, FileMode.Create, FileAccess.Write, userStoreForApplication)))
        {
          streamWriter.Write(stringBuilder.ToString());
          streamWriter.Close();
        }
        text = "Route info dumped to " + fileName;
      }
      else
      {
        text = "No route to dump.";
      }
      // The message box appears in both cases, naming the file or saying there was no route.
      MessageBox.Show(text);
    }

    public void NavigateToDrawerMenuAnimationOptionsPage()
    {
      NavigationHelper.Navigate("/Pages/Debug/DrawerMenuAnimationOptionsPage.xaml");
    }
  }
}
