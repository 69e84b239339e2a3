/*
 * Sets up loading orchestration for one view model. Fluent extension methods record settings on a
 * single builder that is cached in the view model's volatile store. Build is registered as a build
 * dependency of the parent builder and runs later. For each value of the view stream, Build asks
 * the factory for an orchestrator, stores it on the view model and then runs every queued handler
 * with it. Work queued through Configuration, such as the async-value gate or creation observers,
 * therefore runs only once an orchestrator exists. Without a factory, Build only logs a warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Presentation.Light.Extensions.DynamicProperties;

namespace velneNex.Umbrella.Presentation.Light.Extensions.LoadingOrchestration
{
    internal class LoadingOrchestrationBuilder : ILoadingOrchestrationBuilderInternal, ILoadingOrchestrationBuilder
    {
        private IViewModelBuilder _viewModelBuilder;

        public LoadingOrchestrationBuilder(IViewModelBuilder viewModelBuilder)
        {
            _viewModelBuilder = viewModelBuilder;
            // Starts empty. Configuration adds handlers before Build runs, and Build runs them
            // once for each orchestrator.
            OrchestratorHandlers = new List<Action<ILoadingOrchestrator>>();
        }

        public IViewModelBuilder ParentBuilder
        {
            get { return _viewModelBuilder; }
        }

        public IList<Action<ILoadingOrchestrator>> OrchestratorHandlers { get; set; }

        public ILoadingOrchestratorFactory FactoryInstance { get; set; }

        public bool ViewModelCreationOrchestrationEnabled { get; set; }

        public bool AsyncValueViewModelOrchestrationEnabled { get; set; }

        public bool DataBindingOrchestrationEnabled { get; set; }

        internal void Build()
        {
            IViewModelExtensionSource viewModel = _viewModelBuilder.Owner;

            // Without a factory nothing is subscribed, so queued handlers never run and
            // GetOrchestrator keeps returning null.
            if (FactoryInstance == null)
            {
                this
                    .Log<LoadingOrchestrationBuilder>()
                    .Warn("No orchestration factory defined, orchestration will be disabled");
                return;
            }

            // Each orchestrator is disposed with the owner's subscriptions. SetOrchestrator runs
            // before the handlers, so a handler that calls GetOrchestrator already sees the new
            // instance.
            viewModel.ObserveView()
                .AsAsyncValue()
                .Select(_ => FactoryInstance.GetLoadingOrchestrator(_viewModelBuilder.Owner.View)
                    .DisposeWith(_viewModelBuilder.Owner.Subscriptions))
                .Do(orchestrator => _viewModelBuilder.Owner.SetOrchestrator(orchestrator))
                .Do(orchestrator =>
                {
                    // Handlers run in the order they were added through Configuration.
                    foreach (var handler in OrchestratorHandlers)
                    {
                        handler(orchestrator);
                    }
                })
                .Subscribe()
                .DisposeWith(_viewModelBuilder.Owner.Subscriptions);
        }
    }

    public static class LoadingOrchestrationBuilderExtensions
    {
        public static ILoadingOrchestrationBuilder OrchestratorFactory(this ILoadingOrchestrationBuilder builder,
            ILoadingOrchestratorFactory factory)
        {
            builder.Internal().FactoryInstance = factory;
            return builder;
        }

        public static ILoadingOrchestrationBuilder EnableViewModelCreationOrchestration(
            this ILoadingOrchestrationBuilder builder, bool enabled)
        {
            builder.Internal().ViewModelCreationOrchestrationEnabled = enabled;
            return builder;
        }

        public static ILoadingOrchestrationBuilder EnableDataBindingOrchestration(
            this ILoadingOrchestrationBuilder builder,
            bool enabled)
        {
            var b = builder.Internal();
            b.DataBindingOrchestrationEnabled = enabled;

            if (enabled)
            {
                // Enabling also turns on view-loading behaviour for the dynamic properties.
                // Passing false only clears the flag and does not remove behaviour that was added
                // earlier.
                builder.ParentBuilder.Properties(_ => _.EnableViewLoadingBehavior());
            }

            return builder;
        }

        private static IObservable<Unit> CreateViewLoadedProvider(this ILoadingOrchestrationBuilder builder, string viewName)
        {
            // Fails fast if Build has not yet stored an orchestrator, so this must be called only
            // after an orchestrator has been produced.
            var orchestrator = builder.ParentBuilder.Owner.GetOrchestrator();

            if (orchestrator == null)
            {
                throw new InvalidOperationException("Orchestrator has not been set");
            }

            var view = builder.ParentBuilder.Owner.View;

            if (view == null)
            {
                throw new InvalidOperationException("View has not been set");
            }

            // Each Loaded event starts an inner subscription to the can-load signal for the name,
            // or for ViewName.NotSpecified when the name has no value. Only true values pass, and
            // each becomes a Unit. SelectMany merges the inner subscriptions, so those from
            // earlier loads stay subscribed.
            return view.Loaded.SelectMany(orchestrator.ObserveCanLoad(viewName.HasValue() ? viewName : ViewName.NotSpecified)
                    .WhereTrue()
                    .SelectValueUnit());
        }

        public static ILoadingOrchestrationBuilder EnableAsyncValueViewModelOrchestration(
            this ILoadingOrchestrationBuilder builder, bool enabled)
        {
            var internalBuilder = builder.Internal();

            // The setting only goes one way: disabling after enabling throws. Enabling again
            // reaches ConfigureAsyncValueViewModelGate a second time and builds a new gate.
            if (!enabled && internalBuilder.AsyncValueViewModelOrchestrationEnabled)
            {
                throw new InvalidOperationException(
                    "Unable to disable async value view model orchestration once it is enabled");
            }

            internalBuilder.AsyncValueViewModelOrchestrationEnabled = enabled;

            if (enabled)
            {
                ConfigureAsyncValueViewModelGate(builder);
            }

            return builder;
        }

        private static void ConfigureAsyncValueViewModelGate(ILoadingOrchestrationBuilder builder)
        {
            var viewModelBase = builder.ParentBuilder.Owner;
            var gate = new LoadingOrchestratorInitializationGate(viewModelBase);

            // If an orchestrator already exists the gate starts now. Otherwise its start is queued
            // as a handler that Build runs when an orchestrator arrives.
            var orchestrator = viewModelBase.GetOrchestrator();

            if (orchestrator != null)
            {
                gate.Initialize(orchestrator);
            }
            else
            {
                builder.Internal().Configuration(o => { gate.Initialize(o); });
            }

            viewModelBase.AsyncValueViewModelProvider().Gate = gate;
        }

        /// <summary>
        /// The properties of the view model wait, each time the view loads, until the orchestrator
        /// lets the view they are bound to load.
        /// </summary>
        internal static IDynamicPropertiesViewModelBuilder EnableViewLoadingBehavior(this IDynamicPropertiesViewModelBuilder builder)
        {
            ILoadingOrchestrationBuilder orchestration = null;
            // LoadingOrchestration calls the selector synchronously, so orchestration is set
            // before the next line. CreateViewLoadedProvider is deferred until the provider is
            // asked for a view name.
            builder.ParentBuilder.LoadingOrchestration(o => orchestration = o);
            return builder.ConfigureViewLoadedProvider(viewName => orchestration.CreateViewLoadedProvider(viewName));
        }

        internal static ILoadingOrchestrationBuilderInternal Internal(this ILoadingOrchestrationBuilder builder)
        {
            // The cast throws InvalidCastException for any builder that does not implement the
            // internal interface.
            return (ILoadingOrchestrationBuilderInternal)builder;
        }

        internal static ILoadingOrchestrationBuilderInternal Configuration(
            this ILoadingOrchestrationBuilderInternal builder, Action<ILoadingOrchestrator> orchestratorHandler)
        {
            builder.OrchestratorHandlers.Add(orchestratorHandler);
            return builder;
        }

        internal static ILoadingOrchestrationBuilderInternal AddBuildViewModelObserver(this ILoadingOrchestrationBuilderInternal builder, string viewName, IObserver<Unit> observer)
        {
            // The flag is read when this is called, so EnableViewModelCreationOrchestration must
            // be set before observers are added.
            if (builder.ViewModelCreationOrchestrationEnabled)
            {
                builder.Internal().Configuration(orchestrator =>
                    orchestrator.ObserveCanLoad(viewName)
                    .Where(isLoaded => isLoaded)
                        .SelectValueUnit()
                        .Subscribe(observer));

            }
            else
            {
                // Without creation orchestration, the observer gets a Unit right away on
                // Schedulers.Default instead of waiting on the orchestrator.
                AsyncValue.Return(Unit.Default, Schedulers.Default).Subscribe(observer);
            }
            return builder;
        }
    }

    public static class LoadingOrchestrationBuilderViewModelExtensions
    {
        public static IViewModelBuilder LoadingOrchestration(this IViewModelBuilder builder,
            Func<ILoadingOrchestrationBuilder, ILoadingOrchestrationBuilder> selector)
        {
            // The same builder is returned on every call for one view model, so repeated
            // configuration calls add up on one instance.
            var childrenBuilder = GetChildrenBuilder(builder);

            selector(childrenBuilder);
            return builder;
        }

        private static LoadingOrchestrationBuilder GetChildrenBuilder(IViewModelBuilder parentBuilder)
        {
            IViewModelExtensionSource viewModel = parentBuilder.Owner;

            // The factory runs only on the first lookup, which means Build is registered as a
            // build dependency just once per view model.
            return (LoadingOrchestrationBuilder)viewModel.VolatileStore.FindOrCreate(LoadingOrchestrationBuilderKey, () =>
            {
                var newBuilder = new LoadingOrchestrationBuilder(parentBuilder);
                parentBuilder.RegisterBuildDependency(() => newBuilder.Build());
                return newBuilder;
            });
        }

        private static string LoadingOrchestrationBuilderKey = "LoadingOrchestrationBuilderKey.Instance";
    }
}
