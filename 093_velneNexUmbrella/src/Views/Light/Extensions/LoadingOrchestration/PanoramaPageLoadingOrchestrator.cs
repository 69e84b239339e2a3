namespace velneNex.Umbrella.Views.Light.Extensions.LoadingOrchestration
{
  using Microsoft.Phone.Controls;
  using velneNex.Umbrella.Extensions;
  using velneNex.Umbrella.Presentation.Light;
  using velneNex.Umbrella.Presentation.Light.Extensions.LoadingOrchestration;
  using velneNex.Umbrella.Views.Extensions;
  using System;
  using System.Windows.Controls;
  using System.Reactive.Concurrency;
  using System.Reactive.Linq;

  /// <summary>
  /// Lets the selected panorama item load now, the next one after one second and the one after that
  /// after three seconds.
  /// </summary>
  public class PanoramaPageLoadingOrchestrator : PageLoadingOrchestratorBase
  {
    public PanoramaPageLoadingOrchestrator(IView view, Panorama panorama) 
      : base(view)
    {
      _panorama = panorama;

      // Observe SelectedIndex changes
      Observable.FromEventPattern<SelectionChangedEventArgs>(
          h => panorama.SelectionChanged += h, h => panorama.SelectionChanged -= h, DispatcherScheduler.Current)
        .StartWith(() => new System.Reactive.EventPattern<SelectionChangedEventArgs>(_panorama, new SelectionChangedEventArgs(new object[] { }, new[] { _panorama.SelectedItem })), DispatcherScheduler.Current)
        .SubscribeToElement(
          panorama, 
          args => OnSelectedPanoramaItemChanged(),
          exc => this.Log().Error("Listening to selected pano item", exc));

      // On page load, $NotSpecified is now approved
      view.Loaded.Subscribe(_ => SetCanLoad(ViewName.NotSpecified, true)).DisposeWith(Subscriptions);
    }

    private void OnSelectedPanoramaItemChanged()
    {
      OnSelectedIndexChanged(_panorama.SelectedIndex);
    }

    private void OnSelectedIndexChanged(int selectedIndex)
    {
      // Every item is re-evaluated on each change, so items that fall out of the window are reset
      // to false.
      for (var i = 0; i < _panorama.Items.Count; i++)
      {
        // Get current panorama item
        var currentItem = (PanoramaItem)_panorama.Items[i];

        // If the panorama item is currently displayed, can load.
        // We also setup two adjacent future items to can load so that they are ready when they become visible
        var canLoad = (i == selectedIndex) || (i == selectedIndex + 1) || (i == selectedIndex + 2);
        TimeSpan? delay = null;
        if (i == selectedIndex + 1)
        {
          delay = TimeSpan.FromSeconds(1);
        }
        else if (i == selectedIndex + 2)
        {
          delay = TimeSpan.FromSeconds(3);
        }

        // Communicate can load state
        SetCanLoad(currentItem.Name, canLoad, delay);
      }
    }

    private readonly Panorama _panorama;
  }
}
