/*
 * Keeps the view model's current loading orchestrator in its volatile store under a fixed key, and
 * provides a gate that follows the orchestrator's can-load signal for the view model's name. Reads
 * and writes go through the store's lock. The gate's subscriptions live until it is disposed
 * through IDisposable.
 */
using System.Collections.Generic;
using System.Reactive.Disposables;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
using System;

namespace velneNex.Umbrella.Presentation.Light.Extensions.LoadingOrchestration
{
    internal static class LoadingOrchestrationViewModelExtensions
    {
        internal const string LoadingOrchestratorFactoryKey = "LoadingOrchestrator.Instance";

        public static ILoadingOrchestrator GetOrchestrator(this ViewModelBase viewModel)
        {
            IViewModelExtensionSource source = viewModel;

            // The as cast yields null when nothing is stored under the key or the stored value is
            // not an ILoadingOrchestrator.
            return source.VolatileStore.Lock.Read(d => d.GetValueOrDefault(LoadingOrchestratorFactoryKey)) as
                ILoadingOrchestrator;
        }

        internal static void SetOrchestrator(this ViewModelBase viewModel, ILoadingOrchestrator orchestrator)
        {
            IViewModelExtensionSource source = viewModel;

            source.VolatileStore.Lock.Write(d => d[LoadingOrchestratorFactoryKey] = orchestrator);
        }
    }

    internal class LoadingOrchestratorInitializationGate : BasicInitializationGate, IDisposable
    {
        private ViewModelBase _viewModel;
        private CompositeDisposable _subscriptions = new CompositeDisposable();

        internal LoadingOrchestratorInitializationGate(ViewModelBase viewModel)
        {
            _viewModel = viewModel;
        }

        public void Initialize(ILoadingOrchestrator orchestrator)
        {
            // The name falls back to ViewName.NotSpecified when it has no value. A true value
            // opens the gate and a false one closes it. After an error the failure is logged and
            // the gate keeps its last state. Each call adds another subscription.
            orchestrator.ObserveCanLoad(_viewModel.Name.HasValue() ? _viewModel.Name : ViewName.NotSpecified)
                .Subscribe(canLoad =>
                {
                    if (canLoad)
                    {
                        Open();
                    }
                    else
                    {
                        Close();
                    }
                },
                    e =>
                    {
                        this.Log<LoadingOrchestratorInitializationGate>().Error("Failed to observe orcherstrator");
                    })
                .DisposeWith(_subscriptions);
        }

        /// <summary>
        /// The method is reachable only through IDisposable and disposes every subscription added
        /// by Initialize.
        /// </summary>
        void IDisposable.Dispose()
        {
            _subscriptions.Dispose();
        }
    }

    public class ViewName
    {
        public const string Any = "*";

        public static string NotSpecified = "";
    }
}
