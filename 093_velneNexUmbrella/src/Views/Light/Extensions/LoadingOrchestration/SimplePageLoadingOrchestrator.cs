/*
 * Orchestrator for plain pages: once the view has loaded, it allows loading for "*" in a single
 * call and registers that subscription with the base class's Subscriptions.
 */
namespace velneNex.Umbrella.Views.Light.Extensions.LoadingOrchestration {
  using System;
  using Microsoft.Phone.Controls;
  using velneNex.Umbrella.Extensions;
  using velneNex.Umbrella.Presentation.Light;
  using velneNex.Umbrella.Presentation.Light.Extensions.LoadingOrchestration;

  public class SimplePageLoadingOrchestrator : PageLoadingOrchestratorBase {
    public SimplePageLoadingOrchestrator(IView view, PhoneApplicationPage page)
      : base(view) {
      view.Loaded.Subscribe(_ => SetCanLoad("*", true)).DisposeWith(Subscriptions);
    }
  }
}
