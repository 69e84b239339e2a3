/*
 * Drives navigation in a Windows Phone frame by page keys, each registered against a URI string,
 * and tracks where the user has been in a NavigationHistory. A request builds a NavigationRequest
 * from the registered URI, optionally passes it through a request mapper, then goes to
 * InternalNavigateTo. That method either walks back through the frame when the target is already
 * in the history, or pushes a new page. The frame's Navigating and Navigated events are turned
 * into typed arguments carrying page keys, then published through both events and observables. The
 * _navigationHelper snapshot taken on Navigating is read on the following Navigated, and the
 * _unwrapping flag blocks new requests while a multi-step back walk runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Patterns;
using NavigationMode = System.Windows.Navigation.NavigationMode;

namespace velneNex.Umbrella.Presentation.Navigation
{
    public class NavigationController<TPage> : Injectable, INavigationController<TPage>, IPersistableState, IDisposable
    {
        private readonly PhoneApplicationFrame _rootFrame;
        private NavigationHelper _navigationHelper;
        /// <summary>
        /// Page key to registered URI string. FindPageByUri matches these as ordinal prefixes of a
        /// frame URI.
        /// </summary>
        private Dictionary<TPage, string> _pages = new Dictionary<TPage, string>();
        private readonly NavigationHistory _history;
        /// <summary>
        /// True while InternalNavigateTo is walking back several entries; NavigateTo ignores
        /// requests while it is set.
        /// </summary>
        private bool _unwrapping;
        private INavigationControllerRequestMapper<TPage> _requestMapper;
        /// <summary>
        /// Strategy used by every NavigateTo overload that takes no BackStrategy.
        /// </summary>
        private readonly BackStrategy _defaultBackStrategy;

        private readonly Subject<NavigatingToEventArgs<TPage>> _observeNavigatingSubject;
        private readonly IObservable<NavigatingToEventArgs<TPage>> _observeNavigatingObservable;
        private readonly Subject<NavigatedToEventArgs<TPage>> _observeNavigatedSubject;
        private readonly IObservable<NavigatedToEventArgs<TPage>> _observeNavigatedObservable;

        /// <summary>
        /// Events given an empty handler can be invoked without a null check; NavigatedTo has none
        /// and is checked before it is raised.
        /// </summary>
        public event EventHandler<EventArgs> Navigating = (s, e) => { };
        /// <summary>Raised when a new Uri has been navigated to.</summary>
        public event EventHandler<NavigatedToEventArgs<TPage>> NavigatedTo;
        public event EventHandler<EventArgs> Navigated = (s, e) => { };
        public event EventHandler<EventArgs> NavigationFailed = (s, e) => { };
        public event EventHandler<EventArgs> FragmentNavigation = (s, e) => { };
        public event EventHandler<EventArgs> NavigationStopped = (s, e) => { };

        private readonly CompositeDisposable _subscriptions = new CompositeDisposable();

        public NavigationController(
            PhoneApplicationFrame rootFrame,
            IScheduler dispatcher,
            INavigationControllerRequestMapper<TPage> mapper = null,
            BackStrategy defaultBackStrategy = BackStrategy.PageAndState)
        {
            _rootFrame = rootFrame;
            _rootFrame.DataContext = null;
            _history = new NavigationHistory(rootFrame);

            Scheduler = dispatcher;
            _requestMapper = mapper;
            _defaultBackStrategy = defaultBackStrategy;

            // DisposeWith ties both subjects to _subscriptions, so Dispose releases them.
            _observeNavigatingSubject = new Subject<NavigatingToEventArgs<TPage>>().DisposeWith(_subscriptions);
            _observeNavigatedSubject = new Subject<NavigatedToEventArgs<TPage>>().DisposeWith(_subscriptions);

            // Consumers see the subjects through Safe, given a handler that logs errors raised in
            // navigating or navigated subscriptions.
            _observeNavigatingObservable = _observeNavigatingSubject.Safe((k, o, e) => this.Log().Error("An error occured in a navigating subscription", e));
            _observeNavigatedObservable = _observeNavigatedSubject.Safe((k, o, e) => this.Log().Error("An error occured in a navigated subscription", e));

            RegisterNavigationEvents();
        }

        public IEnumerable<PageRegistration<TPage>> Registrations
        {
            // Copied into an array, so later Register calls do not change a list already returned.
            get { return _pages.Select(p => new PageRegistration<TPage>(p.Key, p.Value)).ToArray(); }
        }

        /// <summary>
        /// Gets the current item.
        /// </summary>
        /// <returns>The current item or null.</returns>
        public NavigationRequest CurrentRequest
        {
            get { return History.Current; }
        }

        /// <summary>
        /// Gets the previous item.
        /// </summary>
        /// <returns>The previous item or null.</returns>
        public NavigationRequest PreviousRequest
        {
            get { return History.Previous; }
        }

        /// <summary>
        /// Gets the history.
        /// </summary>
        public NavigationHistory History
        {
            get { return _history; }
        }

        public IObservable<Unit> AsPageLeftHistory(NavigationRequest navigationRequest)
        {
            // On the first NavigatedTo after which no history item has this request's page name,
            // emits one Unit and completes. Nothing is checked at subscribe time, only on later
            // navigations.
            return Observable.FromEventPattern<NavigatedToEventArgs<TPage>>(h => NavigatedTo += h, h => NavigatedTo -= h)
                             .Where(_=>History.Items.None(i=>i.PageName == navigationRequest.PageName))
                             .Take(1)
                             .Select(_ => ReactiveX.Unit());
        }

        public IObservable<Unit> AsPageLeftHistory(TPage page)
        {
            // Same as the request overload, but resolves the page's registered URI on every
            // NavigatedTo. An unregistered page makes the _pages lookup throw.
            return Observable.FromEventPattern<NavigatedToEventArgs<TPage>>(h => NavigatedTo += h, h => NavigatedTo -= h)
                             .Where(_ => History.Items.None(i => i.PageName == NavigationRequest.FromUri(_pages[page]).PageName ))
                             .Take(1)
                             .Select(_ => ReactiveX.Unit());
        }

        public IScheduler Scheduler
        {
            get; 
            private set;
        }

        public void Register(TPage name, string pageUri)
        {
            // Dictionary.Add, so registering the same key twice throws ArgumentException.
            _pages.Add(name, pageUri);
        }

        public void RemovePrevious()
        {
            // RemoveBackEntry returns null when the back stack is empty; the history is trimmed
            // only when a frame entry was actually removed, keeping the two in step.
            var result = _rootFrame.RemoveBackEntry();
            if (result != null)
            {
                _history.RemovePrevious();
            }
        }

        public IAsyncValue<bool> RemovePreviousAsync()
        {
            // Same removal as RemovePrevious, run through AsyncValue.DeferredStart on Scheduler,
            // yielding whether an entry was removed.
            return AsyncValue.DeferredStart(() =>
            {
                var result = _rootFrame.RemoveBackEntry() != null;
                if (result)
                {
                    _history.RemovePrevious();
                }
                return result;
            }, Scheduler);
        }

        public void NavigateTo(Uri uri)
        {
            NavigateTo(uri, null);
        }

        public void NavigateTo(TPage name, object entity, params KeyValuePair<string, string>[] parameters)
        {
            NavigateTo(name, _defaultBackStrategy, entity, parameters);
        }

        public void NavigateTo(Uri uri, object entity, params KeyValuePair<string, string>[] parameters)
        {
            // Resolves the URI to a page key on the scheduler. Parameters from the URI's query
            // come before the extra ones. A URI matching no registration resolves to
            // default(TPage).
            Scheduler.Schedule(() =>
            {
                var request = NavigationRequest.FromUri(uri);
                var page = FindPageByUri(uri);

                NavigateTo(page, _defaultBackStrategy, entity, uri.GetParameters().Concat(parameters).ToArray());
            });
        }

        // Important notes for string comparisons in this class:
        //  1) Uri must not be used because comparisons are *very* bad (long stories)
        //  2) Any one string should be converted into NavigationRequest to normalize it (spaces, characters, etc.)

        public void NavigateTo(TPage name, BackStrategy backStrategy, object entity, params KeyValuePair<string, string>[] parameters)
        {
            // Requests raised by intermediate pages during a back walk are dropped here.
            if (_unwrapping)
            {
                return;
            }

            string pageUri;
            if (_pages.TryGetValue(name, out pageUri))
            {
                var targetPageRequest = CreateNavigationRequest(name, entity, parameters);
                if (_requestMapper != null)
                {
                    // The mapper may substitute another request. Navigation starts only when the
                    // mapped value arrives.
                    var mappingValue = _requestMapper.MapRequestAsync(this, targetPageRequest);

                    mappingValue.Subscribe(target => InternalNavigateTo(backStrategy, target));
                }
                else
                {
                    InternalNavigateTo(backStrategy, targetPageRequest);
                }
            }
            else
            {
                // Only keys added through Register can be navigated to.
                throw new Exception("Navigation failed to {0}".InvariantCultureFormat(name));
            }
        }

        private string GetCompareNameForStrategy(NavigationRequest request, BackStrategy strategy)
        {
            // Produces the string used to find a request in the history. Page compares page names
            // only. PageAndState appends each parameter as key+value joined by ", ", so params
            // id=5 and tab=2 add "id5, tab2". Full and any other value throw, and
            // InternalNavigateTo never calls this for Full.
            switch (strategy)
            {
                case BackStrategy.Page:
                    return request.PageName;
                case BackStrategy.PageAndState:
                    var stateString = string.Join(", ", request.Parameters.Select(p => p.Key + p.Value).ToArray());
                    return request.PageName + stateString;
                default:
                    throw new ArgumentOutOfRangeException("request");
            }
        }

        void InternalNavigateTo(BackStrategy backStrategy, NavigationRequest targetPageRequest)
        {
            // Index counted from the newest history entry: 0 is the current page, 1 the previous
            // one, -1 not found or Full. Example: history [A, B, C, D] with target B reverses to
            // [D, C, B, A], so the index is 2.
            var unwrapIndex = backStrategy == BackStrategy.Full ? -1 : History.Items.Select(req => GetCompareNameForStrategy(req, backStrategy)).Reverse().IndexOf(GetCompareNameForStrategy(targetPageRequest, backStrategy));
            // Target is two or more entries back: step back through the frame instead of pushing a
            // duplicate.
            if (unwrapIndex > 1)
            {
                Scheduler.Schedule(() =>
                {
                    try
                    {
                        // Set before the first GoBack so that pages shown during the walk cannot
                        // start their own navigation.
                        _unwrapping = true;

                        var originalOpacity = _rootFrame.Opacity;
                        // Hides the frame so intermediate pages are not visible. The opacity is
                        // restored only after the final page has been navigated to.
                        _rootFrame.Opacity = 0;
                        // Subscribed before the first GoBack at the end of this block. Each
                        // Navigated event goes back again until unwrapIndex - 1 events are seen,
                        // for unwrapIndex back steps in all. With index 2: GoBack to C, the event
                        // at C goes back to B, and Take completes.
                        RootNavigatedEvents
                            .Do(e => _rootFrame.GoBack())
                            .Take(unwrapIndex - 1)
                            .Finally(() =>
                            {
                                _unwrapping = false;
                                // The navigation still pending after the last Do step, arriving at
                                // the target, restores the saved opacity.
                                RootNavigatedEvents
                                    .Take(1)
                                    .Subscribe(e => _rootFrame.Opacity = originalOpacity);
                            })
                            .Subscribe();
                        _rootFrame.GoBack();
                    }
                    catch
                    {
                        // If starting the unwind fails, the flag is cleared here; otherwise the
                        // Finally above clears it once all steps complete.
                        _unwrapping = false;
                        throw;
                    }
                });
            }
            else if (unwrapIndex == 1)
            {
                // Target is the previous entry, so one frame back step reaches it.
                Scheduler.Schedule(() => _rootFrame.GoBack());
            }
            else
            {
                // only go if its different from current request
                var current = History.Items.LastOrDefault();
                // Index 0 or -1 ends up here; the request is skipped if it equals the current item
                // apart from its fragment.
                if (current == null || targetPageRequest.CompareWithoutFragment(current) != 0)
                {
                    // Recorded in the history before the scheduled frame navigation begins.
                    _history.AddPendingRequest(targetPageRequest);
                    Scheduler.Schedule(() => _rootFrame.Navigate(targetPageRequest.AsUri()));
                }
            }
        }

        public NavigationRequest CreateNavigationRequest(TPage name, params KeyValuePair<string, string>[] parameters)
        {
            return CreateNavigationRequest(name, null, parameters);
        }

        public NavigationRequest CreateNavigationRequest(TPage name, object entity, params KeyValuePair<string, string>[] parameters)
        {
            string pageUri;
            if (_pages.TryGetValue(name, out pageUri))
            {
                // Starts from the registered URI, appends the given parameters, and attaches the
                // entity only when one is supplied.
                var request = NavigationRequest.FromUri(pageUri);
                request.Parameters.AddRange(parameters);
                if (entity != null)
                {
                    request.SetEntity(entity);
                }
                return request;
            }

            throw new Exception("Navigation fetch request failed to {0}".InvariantCultureFormat(name));
        }

        private IObservable<EventPattern<NavigationEventArgs>> RootNavigatedEvents
        {
            get
            {
                // Each subscription attaches its own handler to the frame's Navigated event and
                // removes it on unsubscribe or completion, as the back walk relies on.
                return Observable.FromEventPattern<NavigatedEventHandler, NavigationEventArgs>(h => new NavigatedEventHandler(h), h => _rootFrame.Navigated += h, h => _rootFrame.Navigated -= h);
            }
        }

        /// <summary>The source of Navigating events for async event methods.</summary>
        public IObservable<NavigatingToEventArgs<TPage>> ObserveNavigating
        {
            get { return _observeNavigatingObservable; }
        }

        /// <summary>The source of Navigated events for async event methods.</summary>
        public IObservable<NavigatedToEventArgs<TPage>> ObserveNavigated
        {
            get { return _observeNavigatedObservable; }
        }

        /// <summary>
        /// Scheduled on Scheduler rather than run on the calling thread.
        /// </summary>
        public void GoBack()
        {
            Scheduler.Schedule(() => _rootFrame.GoBack());
        }

        public IAsyncValue<Unit> GoBackAsync()
        {
            return AsyncValue.DeferredStart(() =>
            {
                // Runs on Scheduler via DeferredStart; the value completes with Unit once GoBack
                // has been called.
                _rootFrame.GoBack();
                return ReactiveX.Unit();
            }, Scheduler);
        }

        private void RegisterNavigationEvents()
        {
            // Navigating and Navigated go through handlers that add page keys; the other three
            // frame events are forwarded with the frame's own arguments.
            _rootFrame.Navigating += (s, e) => OnFrameNavigating(s, e);
            _rootFrame.Navigated += (s, e) => OnFrameNavigated(s, e);
            _rootFrame.NavigationFailed += (s, e) => NavigationFailed(s, e);
            _rootFrame.FragmentNavigation += (s, e) => FragmentNavigation(s, e);
            _rootFrame.NavigationStopped += (s, e) => NavigationStopped(s, e);
        }

        private void OnFrameNavigating(object s, NavigatingCancelEventArgs e)
        {
            // Snapshot of where the frame is and where it is headed, read again in
            // OnFrameNavigated to find the page being left.
            _navigationHelper = new NavigationHelper
            {
                CurrentUri = _rootFrame.CurrentSource,
                NavigationMode = e.NavigationMode,
                TargetUri = e.Uri
            };

            var current = FindPageByUri(_navigationHelper.CurrentUri);
            var target = FindPageByUri(_navigationHelper.TargetUri);

            var navigatingArgs = new NavigatingToEventArgs<TPage>(e, current, target);

            // Subject subscribers are notified before Navigating handlers.
            _observeNavigatingSubject.OnNext(navigatingArgs);
            Navigating(s, e);
        }

        private void OnFrameNavigated(object s, NavigationEventArgs navigationEventArgs)
        {
            // Navigated is raised before the typed arguments are built; the subject and
            // NavigatedTo follow.
            Navigated(this, navigationEventArgs);

            // The origin page comes from the snapshot taken on Navigating, not from the event. If
            // no snapshot exists, SelectOrDefault is given the event's own mode as the fallback.
            var current = _navigationHelper.SelectOrDefault(h => FindPageByUri(h.CurrentUri));
            var target = FindPageByUri(navigationEventArgs.Uri);

            var navigatedArgs = new NavigatedToEventArgs<TPage>(navigationEventArgs, _navigationHelper.SelectOrDefault(h => h.NavigationMode, navigationEventArgs.NavigationMode), target, current,null);

            _observeNavigatedSubject.OnNext(navigatedArgs);

            if (NavigatedTo != null)
            {
                NavigatedTo(this, navigatedArgs);
            }
        }

        /// <summary>
        /// Gets the page associated with the given uri.
        /// </summary>
        /// <param name="uri"></param>
        /// <returns>The enum page associated with the given page uri.</returns>
        public TPage FindPageByUri(Uri uri)
        {
            if (uri == null)
            {
                return default(TPage);
            }

            // The frame's UriMapper is applied first when one is set. A page matches when the
            // mapped URI starts with its registered string, compared ordinally:
            // "/Views/Main.xaml?id=3" matches "/Views/Main.xaml". No match gives default(TPage);
            // more than one makes SingleOrDefault throw.
            var mappedUri = _rootFrame.UriMapper.SelectOrDefault(mapper => mapper.MapUri(uri), uri);
            var page = _pages
                .Where(p => mappedUri.ToString().StartsWith(p.Value, StringComparison.Ordinal))
                .Select(p => p.Key)
                .SingleOrDefault();

            return page;
        }

        #region NavigationHelper

        /// <summary>
        /// Holds one navigation's source, target and mode between Navigating and Navigated.
        /// </summary>
        internal class NavigationHelper
        {
            public Uri TargetUri { get; set; }

            public Uri CurrentUri { get; set; }

            public System.Windows.Navigation.NavigationMode NavigationMode { get; set; }
        }

        #endregion

        #region IPersistableState

        /// <summary>
        /// Fixed key for this controller's persisted state.
        /// </summary>
        public string Id
        {
            get { return "NavigationHistory"; }
        }

        public object SaveState()
        {
            return History.SaveState();
        }

        public void LoadState(object state)
        {
            // A null state leaves the current history unchanged.
            if (state != null)
            {
                History.LoadState(state);
            }
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            // Disposes the two subjects that were added to this container in the constructor.
            _subscriptions.Dispose();
        }

        #endregion
    }
}
