/*
 * Page navigation keyed by a page identifier type TPage: pages are registered against URI strings
 * and then reached by URI or by identifier, with an entity and string key-value parameters.
 * Progress is exposed both as observables and as events. History is handled through asynchronous
 * back and remove-previous calls and the current and previous NavigationRequest.
 */
namespace velneNex.Umbrella.Presentation.Navigation
{
    using System;
    using System.Collections.Generic;

    public interface INavigationController<TPage>
    {
        void Register(TPage name, string pageUri);

        IEnumerable<PageRegistration<TPage>> Registrations { get; }

        void NavigateTo(Uri uri);

        /// <summary>
        /// With params, parameters may be left out or given as separate KeyValuePair arguments;
        /// left out, the array is empty.
        /// </summary>
        void NavigateTo(Uri uri, object entity, params KeyValuePair<string, string>[] parameters);

        void NavigateTo(TPage name, object entity, params KeyValuePair<string, string>[] parameters);

        /// <summary>
        /// Only this overload takes a BackStrategy.
        /// </summary>
        void NavigateTo(TPage name, BackStrategy backStrategy, object entity, params KeyValuePair<string, string>[] parameters);

        IObservable<NavigatingToEventArgs<TPage>> ObserveNavigating { get; }

        IObservable<NavigatedToEventArgs<TPage>> ObserveNavigated { get; }

        [Obsolete("Use GoBackAsync", false)]
        void GoBack();

        [Obsolete("Use RemovePreviousAsync", false)]
        void RemovePrevious();

        /// <summary>
        /// Returns an IAsyncValue of Unit, while RemovePreviousAsync returns an IAsyncValue of
        /// bool.
        /// </summary>
        IAsyncValue<System.Reactive.Unit> GoBackAsync();

        IAsyncValue<bool> RemovePreviousAsync();

        NavigationRequest CurrentRequest { get; }

        NavigationRequest PreviousRequest { get; }

        /// <summary>
        /// One overload names the history entry by request and the other by page identifier; both
        /// return a Unit stream.
        /// </summary>
        IObservable<System.Reactive.Unit> AsPageLeftHistory(NavigationRequest navigationRequest);

        IObservable<System.Reactive.Unit> AsPageLeftHistory(TPage page);

        /// <summary>
        /// The overload without an entity takes only the page and parameters.
        /// </summary>
        NavigationRequest CreateNavigationRequest(TPage name, params KeyValuePair<string, string>[] parameters);

        NavigationRequest CreateNavigationRequest(TPage name, object entity, params KeyValuePair<string, string>[] parameters);

        [Obsolete("Use ObserveNavigated")]
        event EventHandler<NavigatedToEventArgs<TPage>> NavigatedTo;

        [Obsolete("Use ObserveNavigating")]
        event EventHandler<EventArgs> Navigating;

        [Obsolete("Use ObserveNavigated")]
        event EventHandler<EventArgs> Navigated;

        event EventHandler<EventArgs> NavigationFailed;

        event EventHandler<EventArgs> FragmentNavigation;

        event EventHandler<EventArgs> NavigationStopped;
    }
}
