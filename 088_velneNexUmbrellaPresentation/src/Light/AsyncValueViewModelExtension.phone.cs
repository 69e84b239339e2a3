/*
 * Provides per-view-model providers of async value view models and ties each provider to the
 * view's load state. AsyncValueViewModelProvider asks the view model's extension lookup for a
 * provider and passes BuildProvider as the factory. BuildProvider sets default schedulers, waits
 * for a view, then registers a load/unload gate, disposes the provider with the view model and
 * publishes it on CreatedProviders. The DeclareAsyncValueViewModel overloads attach a named
 * property whose value comes from the provider's Get. AddSource wraps one async value view model
 * in a decorator that adds a second source.
 */
using System.Reactive.Subjects;
using System;
using velneNex.Umbrella.Patterns;
using velneNex.Umbrella.Concurrency;
using System.Reactive.Linq;
using System.Reactive;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Presentation.Light.Extensions;
using velneNex.Umbrella.Presentation.Light.Extensions.DynamicProperties;

namespace velneNex.Umbrella.Presentation.Light
{
    public static class AsyncValueViewModelExtension
    {
        /// <summary>
        /// One static subject is shared by all view models, and each built provider is pushed into
        /// it; as an Rx Subject it does not replay, so subscribers see only providers created after
        /// they subscribe.
        /// </summary>
        private static Subject<AsyncValueViewModelProvider> _createdProviders = new Subject<AsyncValueViewModelProvider>();

        public static IObservable<AsyncValueViewModelProvider> CreatedProviders { get { return _createdProviders; } }

        public static AsyncValueViewModelProvider AsyncValueViewModelProvider(this ViewModelBase viewModel)
        {
            // The lambda defers BuildProvider, so the factory runs only when FindOrCreateExtension
            // invokes it.
            return ((IViewModelExtensionProvider)viewModel).FindOrCreateExtension(() => BuildProvider(viewModel));
        }

        public static void DeclareAsyncValueViewModel<TValue>(this ViewModelBase viewModel, string name, Func<IAsyncValueViewModelBuilder<TValue, TValue>, IAsyncValueViewModelBuilder<TValue, TValue>> build) where TValue : class
        {
            viewModel.Build(vmb => vmb
                .Properties(pb => pb
                    .Attach(name, () => viewModel.AsyncValueViewModelProvider().Get<TValue>(name, build)))
                );
        }

        public static void DeclareAsyncValueViewModel<TValue>(this ViewModelBase viewModel, Func<IDynamicProperty> dynamicProperty, Func<IAsyncValueViewModelBuilder<TValue, TValue>, IAsyncValueViewModelBuilder<TValue, TValue>> build) where TValue : class
        {
            viewModel.Build(vmb => vmb
                .Properties(pb =>
                {
                    // The dynamicProperty delegate is invoked inside the properties callback, so
                    // the name is read when that callback runs rather than at this call.
                    var name = dynamicProperty().Name;

                    return pb
                        .Attach(name, () => viewModel.AsyncValueViewModelProvider().Get<TValue>(name, build));
                }));
        }

        private static AsyncValueViewModelProvider BuildProvider(ViewModelBase viewModel)
        {
            var provider = new AsyncValueViewModelProvider(viewModel);
            provider.DefaultSchedulers = viewModel.ServiceLocator.GetInstance<ISchedulers>();

            // StartWith emits "View" if a view is already set, so an existing view also triggers
            // the gate, and Take(1) limits this subscription to a single RegisterGate call.
            viewModel.ObserveProperty("View")
                .StartWith(viewModel.View != null ? "View" : null)
                .Trim()
                .Take(1)
                .Subscribe(_ => RegisterGate(provider, viewModel))
                .DisposeWith(viewModel.Subscriptions);

            // Disposing the view model's Subscriptions disposes the provider with it.
            provider.DisposeWith(viewModel.Subscriptions);

            // The provider is published only after its schedulers, gate subscription and disposal
            // are set up.
            _createdProviders.OnNext(provider);

            return provider;
        }

        private static void RegisterGate(AsyncValueViewModelProvider provider, ViewModelBase viewModel)
        {
            // This guard keeps a provider to one gate even if RegisterGate is reached again.
            if (provider.Gate != null)
                return;

            var gate = new BasicInitializationGate();

            provider.Gate = gate;

            // A named view model listens to load events of the element with that name, and an
            // unnamed one uses the whole view's Loaded and Unloaded.
            var hasName = !viewModel.Name.IsNullOrEmpty();

            var loaded = hasName ? viewModel.View.GetLoadedForElementName(viewModel.Name) : viewModel.View.Loaded;

            var unloaded = hasName ? viewModel.View.GetUnLoadedForElementName(viewModel.Name) : viewModel.View.Unloaded;

            // Loading opens the gate and unloading closes it, so it can toggle many times over the
            // view's life.
            loaded
                .Subscribe(_ => gate.Open())
                .DisposeWith(viewModel.Subscriptions);

            unloaded
                .Subscribe(_ => gate.Close())
                .DisposeWith(viewModel.Subscriptions);
        }

        public static IAsyncValueViewModel<TResult> AddSource<TSource1, TSource2, TResult>(this IAsyncValueViewModel<TSource1> innerAvvm
            , string name
            ,  Func<IAsyncValue<TSource2>> source
            , Func<TSource1, TSource2, TResult> toResult
            , Func<TResult, bool> emptyPredicate = null)
        {
            // The decorator receives the name, the inner model, the second source factory, the
            // combiner and the optional empty predicate unchanged.
            return new AsyncValueViewModelSourceDecorator<TSource1, TSource2, TResult>(name, innerAvvm, source, toResult, emptyPredicate);
        }
    }
}
