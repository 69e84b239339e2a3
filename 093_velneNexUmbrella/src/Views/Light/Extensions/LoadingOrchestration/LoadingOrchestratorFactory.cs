/*
 * Picks a loading orchestrator for a phone page by looking at its visual tree. The first child of
 * the page's first visual child decides whether a panorama, pivot or simple orchestrator is built,
 * and any view that is not a PhonePageView is rejected with an InvalidOperationException.
 */
namespace velneNex.Umbrella.Views.Light.Extensions.LoadingOrchestration {
  using System;
  using Microsoft.Phone.Controls;
  using Microsoft.Phone.Shell;
  using velneNex.Umbrella.Extensions;
  using velneNex.Umbrella.Presentation.Light;
  using velneNex.Umbrella.Presentation.Light.Extensions.LoadingOrchestration;
  using velneNex.Umbrella.Views.Extensions;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media;

  /// <summary>
  /// Factory class that can create an <see cref="ILoadingOrchestrator"/> per view.
  /// </summary>
  public class LoadingOrchestratorFactory : ILoadingOrchestratorFactory
  {
    /// <summary>
    /// Get the loading orchestrator for the specified view.
    /// </summary>
    public ILoadingOrchestrator GetLoadingOrchestrator(IView view)
    {
      // Hook View
      var pageView = view as PhonePageView;
      // Only a PhonePageView exposes the PhonePage whose visual tree is inspected below.
      if (pageView == null)
      {
        throw new InvalidOperationException("View should be of type {0}".InvariantCultureFormat(typeof(PhonePageView)));
      }
      
      var page = pageView.PhonePage;
      // The page's first visual child is treated as the layout root; if that root has no children,
      // the simple orchestrator is returned.
      var root = (DependencyObject)VisualTreeHelper.GetChild(page, 0);
      if (VisualTreeHelper.GetChildrenCount(root) == 0)
      {
        return new SimplePageLoadingOrchestrator(view, page);
      }

      // Only the root's first child is checked, so a Panorama or Pivot nested deeper or placed
      // after another element gets the simple orchestrator.
      var pivotAsElement = (FrameworkElement)VisualTreeHelper.GetChild(root, 0);
      var panorama = pivotAsElement as Panorama;
      ILoadingOrchestrator orchestrator;
      if (panorama != null)
      {
        orchestrator = new PanoramaPageLoadingOrchestrator(view, panorama);
      }
      else
      {
        var pivot = pivotAsElement as Pivot;
        if (pivot != null)
        {
          orchestrator = new PivotPageLoadingOrchestrator(view, pivot);
        }
        else
        {
          orchestrator = new SimplePageLoadingOrchestrator(view, page);
        }
      }
      
      return orchestrator;
    }
  }
}
