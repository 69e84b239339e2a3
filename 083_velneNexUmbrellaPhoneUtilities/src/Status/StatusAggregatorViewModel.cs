/*
 * Tracks busy and locating state across many progress sources and turns their errors into
 * rate-limited message boxes. Sources arrive through AddProgressSource, or automatically from the
 * command and view-model streams hooked up in Register. Each source gets a ProgressSourceObserver
 * that adds itself to, or removes itself from, two lock-guarded sets, and IsBusy and IsLocating
 * are then set on the dispatcher. Every source error goes into one shared subject, where only the
 * first error of each time window is handled, using text from the rules set by AddBehavior.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.NetworkInformation;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;

using Microsoft.Practices.ServiceLocation;

using velneNex.Umbrella;
using velneNex.Umbrella.Client.Commands;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;
using velneNex.Umbrella.Presentation.Light;
using velneNex.Umbrella.Presentation.Light.Extensions;
using velneNex.Umbrella.Services.Contract.Diagnostics;
using velneNex.Umbrella.Services.Messaging;
using velneNex.Umbrella.Binding;
using System.Windows;
using velneNex.Umbrella.Presentation.Light.Extensions.AVVM.Paging;


namespace velneNex.Umbrella.Phone.Utilities.Status
{
    public class StatusAggregatorViewModel : Bindable, IStatusAggregator
    {
        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        [Obsolete("Use AddBehavior with builder.GenericMessageBoxOnError()")]
        public string GenericErrorMessage { get; set; }

        [Obsolete("Use AddBehavior with builder.GenericMessageBoxOnError()")]
        public string GenericErrorTitle { get; set; }

        /// <summary>
        /// Fallback text for when no error action returns a message. The handler shows a new
        /// ErrorMessageText copied from it, so the shown text and this instance stay separate
        /// objects.
        /// </summary>
        public ErrorMessageText GenericErrorText { get; set; }
        public string NoNetworkErrorMessage { get; set; }
        public string NoNetworkErrorTitle { get; set; }
        
        /// <summary>
        /// Null until AddBehavior runs. While it is null, every error that arrives with the network
        /// up is only logged, with no message box and no _onError call.
        /// </summary>
        private ICollection<Func<Exception, ErrorMessageText>> ErrorActions { get; set; }
        private ICollection<Type> NoMessageBoxExceptions { get; set; }

        /// <summary>
        /// Each dictionary is used as a set keyed by observer, and its values are always null. A
        /// source is in _busyList while its last state was DisplayBusy.
        /// </summary>
        private readonly Dictionary<ProgressSourceObserver, object> _busyList = new Dictionary<ProgressSourceObserver, object>();
        private readonly Dictionary<ProgressSourceObserver, object> _locatingList = new Dictionary<ProgressSourceObserver, object>();

        private bool _isBusy;


        [global::Umbrella.Obfuscation(Exclude = true)]
        public bool IsBusy
        {
            get { return _isBusy; }
            private set { SetValue(() => IsBusy, ref _isBusy, value); }
        }

        private string _activeWebRequestsCounter;
        public string ActiveWebRequestsCounter
        {
            get { return _activeWebRequestsCounter; }
            private set { SetValue(() => ActiveWebRequestsCounter, ref _activeWebRequestsCounter, value); }
        }

        private string _totalWebRequestsCounter;
        public string TotalWebRequestsCounter
        {
            get { return _totalWebRequestsCounter; }
            private set { SetValue(() => TotalWebRequestsCounter, ref _totalWebRequestsCounter, value); }
        }

        private string _requestsExceptionsCounter;
        public string WebExceptions
        {
            get { return _requestsExceptionsCounter; }
            private set { SetValue(() => WebExceptions, ref _requestsExceptionsCounter, value); }
        }






        private bool _isLocating;

        [global::Umbrella.Obfuscation(Exclude = true)]
        public bool IsLocating
        {
            get { return _isLocating; }
            private set { SetValue(() => IsLocating, ref _isLocating, value); }
        }



        private readonly IMessagingService _messagingService;
        /// <summary>
        /// Single subject that every registered progress source pushes its errors into. It is also
        /// exposed unchanged through Errors.
        /// </summary>
        private ISubject<Exception> _errors = new Subject<Exception>();
        private IDisposable _errorsSubscription;
        private readonly Action<Exception> _onError;
        /// <summary>
        /// Length of each error window: of all errors arriving within one window, only the first is
        /// handled. AddBehavior overwrites this value with the builder's setting.
        /// </summary>
        private TimeSpan _defaultErrorDisplayWindow = TimeSpan.FromSeconds(45);

        private readonly IPerformanceCountersService _performanceCounters;

        public StatusAggregatorViewModel(Action<Exception> onError, IMessagingService messagingService, IPerformanceCountersService performanceCounters)
        {
            _messagingService = messagingService;
            _performanceCounters = performanceCounters;

            _onError = onError;

            GenericErrorMessage = Status.Presentation.StatusAggregatorResources.GenericErrorMessage; // Fall back for backward compat (internals that reset GenericErrorMessage)
            GenericErrorTitle = Status.Presentation.StatusAggregatorResources.GenericErrorTitle; // Fall back for backward compat (internals that reset GenericErrorTitle)
            // Built once from the two obsolete properties. Setting them later does not change
            // GenericErrorText.
            GenericErrorText = new ErrorMessageText { Title = GenericErrorTitle, Message = GenericErrorMessage };
            
            NoNetworkErrorMessage = Status.Presentation.StatusAggregatorResources.NoNetworkErrorMessage;
            NoNetworkErrorTitle = Status.Presentation.StatusAggregatorResources.NoNetworkErrorTitle;

            // The error pipeline is subscribed before Register hooks up sources, because a Subject
            // does not replay values and earlier errors would be lost.
            SubscribeToErrors();
            SubscribeToDiagnostics();

            Register();
        }

        private void SubscribeToDiagnostics()
        {
            // Each counter updates a status label on the UI thread, and only while counters are
            // enabled. For example, a count of 3 active requests sets ActiveWebRequestsCounter to
            // "AWR:3 ".
            _performanceCounters
                .ObserveCounter("Http.Requests.Active")
                .Where(_ => _performanceCounters.IsEnabled)
                .ObserveOnDispatcher()
                .Subscribe(c => ActiveWebRequestsCounter = "AWR:" + c + " ");

            _performanceCounters
                .ObserveCounter("Http.Requests.Total")
                .Where(_ => _performanceCounters.IsEnabled)
                .ObserveOnDispatcher()
                .Subscribe(c => TotalWebRequestsCounter = "TWR:" + c + " ");

            _performanceCounters
                .ObserveCounter("Http.Requests.Exceptions")
                .Where(_ => _performanceCounters.IsEnabled)
                .ObserveOnDispatcher()
                .Subscribe(c => WebExceptions = "WRE:" + c + " ");
        }

        private void SubscribeToErrors()
        {
            // Dropping the old subscription lets AddBehavior re-run this method with a new window
            // length without showing each error twice.
            if (_errorsSubscription != null)
            {
                _errorsSubscription.Dispose();
                _errorsSubscription = null;
            }

            // Window cuts the stream into back-to-back windows starting at subscription, and
            // Take(1) keeps the first error of each. With 45 seconds and errors at 0s, 10s and
            // 50s, only the errors at 0s and 50s are handled.
            _errorsSubscription = _errors
                    .Window(_defaultErrorDisplayWindow)
                    .SelectMany(exceptions => exceptions.Take(1))
                    .ObserveOnDispatcher() // In case the observer is in the background we need to make sure the MessageBox appears on the UI Thread.
                    .Subscribe( ex =>
                    {
                        // With no network available, the exception type and all configured rules
                        // are ignored.
                        if (NetworkInterface.GetIsNetworkAvailable())
                        {
                            var noMsg = ex as WebException;
                            // A WebException whose request was cancelled is marked as not needing
                            // a message box.
                            bool noMessageAvailable = noMsg.SelectOrDefault(w => w.Status == WebExceptionStatus.RequestCanceled, false);

                            if (ErrorActions != null)
                            {
                                // Once behaviors are configured, this result replaces the
                                // cancellation check, so only the ignore list decides. An
                                // exception is ignored if its type is, or derives from, any listed
                                // type.
                                noMessageAvailable = NoMessageBoxExceptions.Any(ignoredEx => ignoredEx.IsAssignableFrom(ex.GetType()));
                            }

                            if (noMessageAvailable == false && ErrorActions != null)
                            {
                                // The first non-null rule result wins, in the collection's
                                // enumeration order. If no rule matches, a fresh copy of
                                // GenericErrorText is used.
                                var errorText = ErrorActions
                                    .Select(action => action(ex))
                                    .Where(result => result != null)
                                    .FirstOrDefault()
                                    .SelectOrDefault(result => result, new ErrorMessageText { Title = GenericErrorText.Title, Message = GenericErrorText.Message });

                                _messagingService.Show(errorText.Message, errorText.Title, MessageBoxButton.OK);

                                // _onError runs only after a message box has been shown, never for
                                // ignored or logged-only errors.
                                if (_onError != null)
                                    _onError(ex);
                            }
                            else
                            {
                                _log.Error(ex);
                            }
                        }
                        else
                        {
                            // This shows the no-network text and does not log or call _onError.
                            _messagingService.Show(NoNetworkErrorMessage, NoNetworkErrorTitle, MessageBoxButton.OK);
                        }
                    });
        }

        public void AddBehavior(Func<IStatusAggregatorBuilder, IStatusAggregatorBuilder> vmFactory)
        {
            IStatusAggregatorBuilder builder = new Presentation.StatusAggregatorBuilder();
            builder = vmFactory(builder);

            // Each call replaces the rules, ignore list and window outright, so a second
            // AddBehavior discards what an earlier call set.
            this.ErrorActions = builder.ErrorActions;
            this._defaultErrorDisplayWindow = builder.DefaultErrorDisplayWindow;
            this.NoMessageBoxExceptions = builder.NoMessageBoxExceptions;
            builder.GenericMessage.Maybe(m => this.GenericErrorText = m);
            
            this.SubscribeToErrors();
        }

        public void AddProgressSource(IProgressSource source)
        {
            var progressSourceObserver = new ProgressSourceObserver(this, source);

            source.StateChanged.Subscribe(progressSourceObserver);
            // Both an error value and a failed Errors stream first reset the source to None,
            // clearing any busy or locating state it held, and then forward the exception to the
            // shared subject.
            source.Errors.Subscribe(
                ex =>
                {
                    progressSourceObserver.OnNext(ProgressState.None);
                    _errors.OnNext(ex);
                },
                ex =>
                {
                    progressSourceObserver.OnNext(ProgressState.None);
                    _errors.OnNext(ex);
                });
        }

        public IObservable<ProgressState> StateChanged
        {
            // Lets this aggregator act as a progress source itself: each IsBusy change becomes
            // DisplayBusy or None.
            get { return this.ObserveProperty("IsBusy").Select(_ => IsBusy ? ProgressState.DisplayBusy : ProgressState.None); }
        }

        public IObservable<Exception> Errors
        {
            get { return _errors; }
        }

        public void Dispose()
        {
            // Completing the subject ends the error-display subscription. Nothing else is released
            // here.
            _errors.OnCompleted();
        }

        private void Register()
        {
            // Every command, async value view model and paged view model announced through these
            // extension streams is wrapped in a decorator and registered as a progress source,
            // with no explicit AddProgressSource call.
            CommandProvider2Extension
                .CreatedProviders
                .SelectMany(a => a.NewRegisteredCommands)
                .Subscribe(a => RegisterAggregator(a));

            AsyncValueViewModelExtension
                .CreatedProviders
                .SelectMany(a => a.RegisteredViewModels)
                .Subscribe(a => RegisterAggregator(a));

            AsyncValueViewModelPagingExtensions
                .NewPagedViewModels
                .Subscribe(a => RegisterAggregator(a));
        }

        private void RegisterAggregator(IAsyncPagingCollectionView view)
        {
            var progressSourceDecorator = new PagedViewModelProgressSourceDecorator(view);

            AddProgressSource(progressSourceDecorator);
        }

        private void RegisterAggregator(IAsyncValueViewModel avvm)
        {
            var progressSourceDecorator = new AsyncValueViewModelProgressSourceDecorator(avvm, ProgressState.DisplayBusy);

            AddProgressSource(progressSourceDecorator);
        }

        private void RegisterAggregator(IAsyncCommand2 command)
        {
            var progressSourceDecorator = new CommandProgressSourceDecorator(command);

            AddProgressSource(progressSourceDecorator);
        }

        void RemoveFromBusyList(ProgressSourceObserver progressSourceObserver)
        {
            lock (this)
            {
                // ProgressSourceObserver calls this for every state other than DisplayBusy, so
                // this early exit skips scheduling an update when nothing is busy.
                if (!_busyList.Any() && !IsBusy)
                    return;

                _busyList.Remove(progressSourceObserver);

                // The result is worked out inside the lock, and the scheduled action uses that
                // value. Example: with two busy sources, removing one keeps IsBusy true, and
                // removing the second sets it false.
                var isBusy = _busyList.Any();
                DispatcherScheduler.Instance.Schedule(() => IsBusy = isBusy);
            }
        }

        void AddToBusyList(ProgressSourceObserver progressSourceObserver)
        {
            lock (this)
            {
                // A source that reports DisplayBusy again while already listed causes no extra
                // dispatcher work.
                if (_busyList.ContainsKey(progressSourceObserver))
                    return;

                _busyList.Add(progressSourceObserver, null);

                DispatcherScheduler.Instance.Schedule(() => IsBusy = true);
            }
        }

        void RemoveFromLocatingList(ProgressSourceObserver progressSourceObserver)
        {
            lock (this)
            {
                // Same steps as RemoveFromBusyList, applied to the locating set and IsLocating.
                if (!_locatingList.Any() && !IsLocating)
                    return;

                _locatingList.Remove(progressSourceObserver);
                var isLocating = _locatingList.Any();

                DispatcherScheduler.Instance.Schedule(() => IsLocating = isLocating);
            }
        }

        void AddToLocatingList(ProgressSourceObserver progressSourceObserver)
        {
            lock (this)
            {
                if (_locatingList.ContainsKey(progressSourceObserver))
                    return;

                _locatingList.Add(progressSourceObserver, null);

                DispatcherScheduler.Instance.Schedule(() => IsLocating = true);
            }
        }

        /// <summary>
        /// One observer per registered source. Its identity is the key in both sets, so each source
        /// counts at most once towards busy or locating.
        /// </summary>
        private class ProgressSourceObserver : IObserver<ProgressState>
        {
            private readonly StatusAggregatorViewModel _parent;

            public ProgressSourceObserver(StatusAggregatorViewModel parent, IProgressSource source)
            {
                _parent = parent;
            }

            public void OnNext(ProgressState value)
            {
                // Every state updates both sets. DisplayBusy removes the source from the locating
                // set, DisplayLocating removes it from the busy set, and any other state removes
                // it from both.
                if (value == ProgressState.DisplayBusy)
                    _parent.AddToBusyList(this);
                else
                    _parent.RemoveFromBusyList(this);

                if (value == ProgressState.DisplayLocating)
                    _parent.AddToLocatingList(this);
                else
                    _parent.RemoveFromLocatingList(this);
            }

            /// <summary>
            /// A failed or finished state stream is treated as None, so a source that ends cannot
            /// leave the indicators on.
            /// </summary>
            public void OnError(Exception exception)
            {
                OnCompleted();
            }

            public void OnCompleted()
            {
                OnNext(ProgressState.None);
            }
        }
    }
}
