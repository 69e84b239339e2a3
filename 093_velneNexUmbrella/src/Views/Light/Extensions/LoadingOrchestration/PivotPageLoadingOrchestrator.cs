namespace velneNex.Umbrella.Views.Light.Extensions.LoadingOrchestration {
  using System;
  using System.Windows.Controls;
  using Microsoft.Phone.Controls;
  using velneNex.Umbrella.Extensions;
  using velneNex.Umbrella.Presentation.Light;
  using velneNex.Umbrella.Presentation.Light.Extensions.LoadingOrchestration;
  using velneNex.Umbrella.Views.Extensions;
  using System.Reactive.Concurrency;
  using System.Reactive.Linq;

  public class PivotPageLoadingOrchestrator : PageLoadingOrchestratorBase {
    private readonly Pivot _pivot;

    /// <summary>
    /// Unlike panorama, only one item ahead is prepared, after a one-second delay.
    /// </summary>
    public PivotPageLoadingOrchestrator(IView view, Pivot Pivot) 
      : base(view)
    {
      _pivot = Pivot;

      // Observe SelectedIndex changes
      Observable.FromEventPattern<SelectionChangedEventHandler, SelectionChangedEventArgs>(
          h => Pivot.SelectionChanged += h, h => Pivot.SelectionChanged -= h, DispatcherScheduler.Current)
        .StartWith(() => new System.Reactive.EventPattern<SelectionChangedEventArgs>(_pivot, new SelectionChangedEventArgs(new object[] {}, new[] { _pivot.SelectedItem })), DispatcherScheduler.Current)
        .SubscribeToElement(
          Pivot, 
          args => OnSelectedPivotItemChanged(),
          exc => this.Log().Error("Listening to selected pivot item", exc));
    
      // On page load, $NotSpecified is now approved
      view.Loaded.Subscribe(_ => SetCanLoad(ViewName.NotSpecified, true)).DisposeWith(Subscriptions);
    }

    private void OnSelectedPivotItemChanged()
    {
      OnSelectedIndexChanged(_pivot.SelectedIndex);
    }

    private void OnSelectedIndexChanged(int selectedIndex)
    {
      for (var i = 0; i < _pivot.Items.Count; i++)
      {
        // Get current pivot item
        var currentItem = (PivotItem)_pivot.Items[i];

        // If the pivot item is currently displayed, can load.
        // We also setup the next future item to can load after a delay so that it is ready when it becomes visible
        var canLoad = (i == selectedIndex) || (i == selectedIndex + 1);
        TimeSpan? delay = null;
        if (i == selectedIndex + 1)
        {
          delay = TimeSpan.FromSeconds(1);
        }

        // Communicate can load state
        SetCanLoad(currentItem.Name, canLoad, delay);
      }
    }
  }
}
