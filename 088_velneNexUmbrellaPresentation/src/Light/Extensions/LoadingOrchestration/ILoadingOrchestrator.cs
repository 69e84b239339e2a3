/*
 * Disposable orchestrator giving, per view name, a bool stream of whether that view may load.
 */
namespace velneNex.Umbrella.Presentation.Light.Extensions.LoadingOrchestration
{
    using System;

    public interface ILoadingOrchestrator : IDisposable
    {
        IObservable<bool> ObserveCanLoad(string viewName);
    }
}
