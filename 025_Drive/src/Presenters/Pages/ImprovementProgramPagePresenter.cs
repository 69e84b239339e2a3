/*
 * Keeps the user's analytics choice as a pending value while the improvement program page is open.
 * The choice is committed to app settings only when the user leaves with Back. Any other
 * navigation away saves the pending value into page state, so a return after tombstoning restores
 * the unsaved choice. Setup stores the page and services, attaches handlers and sets the title to
 * the product name in left-to-right flow. The more-info link opens directly when online, or
 * through a go-online dialog otherwise.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Navigation;
using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Drive.Services;
using Drive.Services.Interfaces;
using Drive.Utils;
using Microsoft.Phone.Controls;

namespace Drive.Presenters.Pages
{
  public class ImprovementProgramPagePresenter : ApplicationPagePresenter
  {
    private IImprovementProgramPage improvementProgramPage;

    private IAppSettingsService appSettings;

    private IAnalyticsService analytics;

    /// <summary>
    /// The pending choice shown on the page. It can differ from appSettings.AnalyticsEnabled until
    /// it is committed on Back.
    /// </summary>
    private bool analyticsEnabled;

    public override void Setup(IPage page)
    {
      improvementProgramPage = (IImprovementProgramPage)page;
      appSettings = ApplicationContext.Services.AppSettings;
      analytics = ApplicationContext.Services.Analytics;
      improvementProgramPage.OrientationChanged += new EventHandler<OrientationChangedEventArgs>(OnPageOrientationChanged);
      improvementProgramPage.NavigatedTo += new EventHandler<NavigationEventArgs>(OnPageNavigatedTo);
      improvementProgramPage.NavigatedFrom += new EventHandler<NavigationEventArgs>(OnPageNavigatedFrom);
      improvementProgramPage.MoreInfoLinkTap += new EventHandler<System.Windows.Input.GestureEventArgs>(OnMoreInfoLinkTapped);
      improvementProgramPage.AnalyticsToggleSwitchClick += new EventHandler<RoutedEventArgs>(OnAnalyticsToggleSwitchClicked);
      improvementProgramPage.PageScrollableContainer.Title = ApplicationService.ProductNameCapital;
      improvementProgramPage.PageScrollableContainer.TitleFlowDirection = FlowDirection.LeftToRight;
    }

    private void OnPageNavigatedTo(object sender, NavigationEventArgs e)
    {
      IDictionary<string, object> pageState = improvementProgramPage.PageState;
      // Any saved entry is taken to mean OnPageNavigatedFrom saved the checkbox value; otherwise
      // the stored setting is the starting value.
      if (pageState.Count > 0)
      {
        analyticsEnabled = (bool)pageState["AnalyticsCheckBox.IsChecked"];
      }
      else
      {
        analyticsEnabled = appSettings.AnalyticsEnabled;
      }
      improvementProgramPage.AnalyticsEnabled = analyticsEnabled;
      // The container's saved state is restored only after tombstoning.
      if (improvementProgramPage.ComingBackFromTombstoning)
      {
        improvementProgramPage.PageScrollableContainer.LoadStateFrom(pageState);
      }
    }

    private void OnPageNavigatedFrom(object sender, NavigationEventArgs e)
    {
      IDictionary<string, object> strs = improvementProgramPage.PageState;
      // Any navigation other than Back means the page may be returned to, so the choice is kept
      // uncommitted in page state.
      if (e.NavigationMode != NavigationMode.Back)
      {
        strs["AnalyticsCheckBox.IsChecked"] = analyticsEnabled;
      }
      else if (appSettings.AnalyticsEnabled != analyticsEnabled)
      {
        // When enabling, the setting is changed before logging; when disabling, logging comes
        // before the change. Both events are therefore logged while the setting is true, and an
        // unchanged choice logs nothing.
        if (analyticsEnabled)
        {
          appSettings.AnalyticsEnabled = true;
          analytics.LogEvent("Analytics enabled");
        }
        else
        {
          analytics.LogEvent("Analytics disabled");
          appSettings.AnalyticsEnabled = false;
        }
      }
      // Runs for every navigation away, Back included.
      improvementProgramPage.PageScrollableContainer.SaveStateTo(strs);
    }

    private void OnPageOrientationChanged(object sender, OrientationChangedEventArgs e)
    {
      improvementProgramPage.PageScrollableContainer.Orientation = e.Orientation;
    }

    private void OnAnalyticsToggleSwitchClicked(object sender, RoutedEventArgs e)
    {
      // The toggle's own state becomes the pending choice; nothing is written to settings here.
      analyticsEnabled = improvementProgramPage.AnalyticsEnabled;
      improvementProgramPage.AnalyticsEnabled = analyticsEnabled;
    }

    public void OnMoreInfoLinkTapped(object sender, System.Windows.Input.GestureEventArgs e)
    {
      bool online = appSettings.Online;
      Uri uri = new Uri("http://privacy.example/privacy/services/product-improvement", UriKind.Absolute);
      if (online)
      {
        FwUtils.OpenExternalLink(uri);
        return;
      }
      // When offline, the link opens only if the dialog invokes the callback.
      ShowGoOnlineDialog(uri);
    }

    private void ShowGoOnlineDialog(Uri uri)
    {
      improvementProgramPage.ShowGoOnlineDialog(() => FwUtils.OpenExternalLink(uri));
    }
  }
}
