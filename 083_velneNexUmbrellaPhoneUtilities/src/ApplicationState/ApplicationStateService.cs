/*
 * Turns application activation and deactivation into two observable streams. Callers push a signal
 * with SetActivated or SetDeactivated, and each current subscriber to Activated or Deactivated
 * receives one Unit per call.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Subjects;

using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Services.Contract.ApplicationState;

namespace velneNex.Umbrella.Phone.Utilities.ApplicationState
{
    public class ApplicationStateService : IApplicationStateService
    {
        private readonly Subject<Unit> _activated = new Subject<Unit>();
        private readonly Subject<Unit> _deactivated = new Subject<Unit>();
        private readonly CompositeDisposable _subscriptions = new CompositeDisposable();

        public ApplicationStateService()
        {
            // Both subjects go into the composite, so a single Dispose call releases them
            // together.
            _activated.DisposeWith(_subscriptions);
            _deactivated.DisposeWith(_subscriptions);
        }

        public IObservable<Unit> Activated
        {
            get { return _activated; }
        }

        public IObservable<Unit> Deactivated
        {
            get { return _deactivated; }
        }

        public void SetActivated()
        {
            // Subjects are hot, so subscribers see only signals sent after they subscribe.
            _activated.OnNext(Unit.Default);
        }

        public void SetDeactivated()
        {
            _deactivated.OnNext(Unit.Default);
        }

        public void Dispose()
        {
            _subscriptions.Dispose();
        }

    }
}
