/*
 * Shows a view model as a message or dialog and reports how it ended. Register maps a view-model
 * type to a view factory, and ShowAsync looks that factory up. ShowAsync builds the view on the
 * dispatcher scheduler, hands it to a display strategy, and gives the view model a fresh
 * controller. It then merges the controller's Complete and Cancel signals with the strategy's exit
 * into one MessagingResult stream. The two subjects publish each view model as it is shown and
 * closed, so other code can react through ObserveShown and ObserveClosed.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;
using velneNex.Umbrella.Presentation.Light;
using velneNex.Umbrella.Services.Messaging;

namespace velneNex.Umbrella.Views.Messaging
{
    public class AsyncMessagingService : IAsyncMessagingService, IDisposable
    {
        private readonly Func<FrameworkElement, IAsyncMessaginServiceDisplayStrategy> _displayStrategyFactory;
        private readonly Func<FrameworkElement, IView> _viewModelViewFactory;
        private readonly IScheduler _dispatcherScheduler;
        private readonly IScheduler _backgroundScheduler;

        /// <summary>
        /// Keyed by the exact static view-model type passed to Register, so a view registered for a
        /// base type is not found for a derived generic argument.
        /// </summary>
        private readonly IDictionary<Type, Func<FrameworkElement>> _regiteredTypes =
            new Dictionary<Type, Func<FrameworkElement>>();

        private readonly Subject<IMessagingViewModel> _shownViewModel =
            new Subject<IMessagingViewModel>();

        private readonly Subject<IMessagingViewModel> _closedViewModel =
            new Subject<IMessagingViewModel>();

        public AsyncMessagingService(
            Func<FrameworkElement, IAsyncMessaginServiceDisplayStrategy> displayStrategyFactory,
            Func<FrameworkElement, IView> viewModelViewFactory,
            IScheduler dispatcherScheduler,
            IScheduler backgroundScheduler)
        {
            _displayStrategyFactory = displayStrategyFactory;
            _viewModelViewFactory = viewModelViewFactory;

            _dispatcherScheduler = dispatcherScheduler;
            _backgroundScheduler = backgroundScheduler;
        }

        /// <summary>
        /// A null predicate matches every view model; the view model itself is dropped and only a
        /// Unit signal is emitted.
        /// </summary>
        public IObservable<Unit> ObserveShown(Func<IMessagingViewModel, bool> predicate = null)
        {
            return _shownViewModel
                .Where(vm => predicate == null || predicate(vm))
                .SelectUnit();
        }

        public IObservable<Unit> ObserveClosed(Func<IMessagingViewModel, bool> predicate = null)
        {
            return _closedViewModel
                .Where(vm => predicate == null || predicate(vm))
                .SelectUnit();
        }

        public IAsyncValue<MessagingResult> ShowAsync<TViewModel>(
            TViewModel vm) where TViewModel : IMessagingViewModel
        {
            // Guards against a null argument, since any non-null TViewModel already implements the
            // interface.
            var viewModel = vm as IMessagingViewModel;
            if (viewModel == null)
            {
                return Observable.Throw<MessagingResult>(new ArgumentNullException("vm",
                    "ViewModel must not be null, and must implement IMessagingViewModel")).AsAsyncValue();
            }
            var viewModelType = typeof (TViewModel);

            var viewFactory =
                _regiteredTypes.GetValueOrDefault(viewModelType);

            // With no registration the call logs an error and returns an empty value on the
            // background scheduler, so no result is ever produced.
            if (viewFactory == null)
            {
                this.Log().ErrorFormat("MESSAGING: Cannot find view type for {0}", viewModelType);
                return AsyncValue.Empty<MessagingResult>(_backgroundScheduler);
            }

            // Creating the view and setting its DataContext are wrapped together so both run later
            // on the dispatcher scheduler, as the view must be touched there.
            Func<FrameworkElement> createView = () =>
            {
                var view = viewFactory();
                view.DataContext = viewModel;
                return view;
            };

            // The view is built on the dispatcher, and the rest of the chain moves to the
            // background scheduler.
            var viewFactoryObs =
                AsyncValue.DeferredStart(createView, _dispatcherScheduler)
                    .ObserveOn(_backgroundScheduler);


            return viewFactoryObs
                .SelectMany(
                    view =>
                    {
                        var strategy = _displayStrategyFactory(view);
                        // Each show gets its own controller, so Complete or Cancel on one dialog
                        // cannot end another.
                        var controller = new MessagingController();

                        viewModel.Controller = controller;

                        // Only view models deriving from ViewModelBase receive an IView wrapper
                        // around the created view.
                        viewModel.Maybe<ViewModelBase>(vmb => { vmb.View = _viewModelViewFactory(view); });

                        // Complete maps to Ok, while an explicit Cancel and the strategy's own
                        // exit both map to Cancel.
                        var dialogResults = new[]
                        {
                            controller.CompleteSubject.Select(_ => MessagingResult.Ok),
                            controller.CancelSubject.Select(_ => MessagingResult.Cancel),
                            strategy
                                .ShowAndWaitForExit()
                                .DoOnSubscribe(() => _shownViewModel.OnNext(viewModel))
                                .Select(_ => MessagingResult.Cancel)
                                .Finally(() => _closedViewModel.OnNext(viewModel))
                        };

                        return dialogResults
                            .Merge(_backgroundScheduler)
                            .Finally(
                                () =>
                                {
                                    // Cleanup goes back to the dispatcher scheduler because the
                                    // view's DataContext belongs to the UI thread.
                                    _dispatcherScheduler.Schedule(() =>
                                    {
                                        // The DataContext is cleared only if it still holds this
                                        // view model, so a view that was rebound meanwhile keeps
                                        // its new context.
                                        if (viewModel.Equals(view.DataContext))
                                        {
                                            view.DataContext = null;
                                        }
                                    });
                                });
                    })
                .AsAsyncValue();
        }

        public AsyncMessagingService Register<TViewModel, TView>(
            Func<TView> viewFactory) where TViewModel : IMessagingViewModel where TView : FrameworkElement
        {
            var viewModelType = typeof (TViewModel);
            this.Log().InfoFormat("Register view for view model of type {0}", viewModelType);
            // A second registration for the same view-model type replaces the first, and the
            // method returns the service so calls can be chained.
            _regiteredTypes[viewModelType] = () => viewFactory();
            return this;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~AsyncMessagingService()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            _shownViewModel.Dispose();
            _closedViewModel.Dispose();
        }
    }

    public static class AsyncMessagingServiceExtensions
    {
        public static AsyncMessagingService Register<TViewModel, TView>(this AsyncMessagingService service)
            where TViewModel : IMessagingViewModel where TView : FrameworkElement
        {
            // The view type needs a public parameterless constructor, and each show gets a new
            // instance.
            service.Register<TViewModel, TView>(Activator.CreateInstance<TView>);
            return service;
        }
    }
}
