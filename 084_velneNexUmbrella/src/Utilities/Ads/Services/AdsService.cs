/*
 * Shares one periodic ad feed among any number of subscribers. The first subscription starts a
 * timer that fetches an ad after one second and then every refresh delay. Failed fetches and ads
 * of disallowed types are dropped, and the rest go into a replay subject that keeps the latest ad
 * for new subscribers. When the last subscriber leaves, the timer stops, but the subject and its
 * last ad remain.
 */
namespace velneNex.Umbrella.Utilities.Ads.Services
{
    using velneNex.Umbrella.Concurrency;
    using velneNex.Umbrella.Extensions;
    using velneNex.Umbrella.Utilities.Core.Ads;
    using velneNex.Umbrella.Utilities.Core.Ads.Entity;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;

    public class AdsService : IAdsService, IDisposable
    {
        private readonly IAdsProvider _provider;
        private readonly ISchedulers _schedulers;
        private readonly TimeSpan _refreshDelay;
        private readonly List<AdType> _allowAdTypes;

        private readonly object _gate = new object();
        private ReplaySubject<AdDefinition> _adsSubject;
        private IDisposable _refreshSubscription;
        private int _subscribers;

        public AdsService(IAdsProvider provider, ISchedulers schedulers, TimeSpan refreshDelay, params AdType[] allowAdTypes)
        {
            _provider = provider;
            _schedulers = schedulers;
            _refreshDelay = refreshDelay;
            // When no types are given, Error ads and any type other than Literal, Image and Web
            // are filtered out.
            _allowAdTypes = allowAdTypes.None() ?
                new List<AdType> { AdType.Literal, AdType.Image, AdType.Web }
                : allowAdTypes.ToList();

            _adsSubject = new ReplaySubject<AdDefinition>(1, _schedulers.ThreadPool);
        }

        private void Start()
        {
            lock (_gate)
            {
                if (_subscribers == 0)
                {
                    _refreshSubscription = Observable
                        .Timer(TimeSpan.FromSeconds(1), _refreshDelay, _schedulers.ThreadPool)
                        .SelectMany(_ => _provider.GetAd().OnErrorResumeNext(Observable.Empty<AdDefinition>()))
                        .Where(ad => _allowAdTypes.Contains(ad.Type))
                        .Subscribe(_adsSubject);
                }
                _subscribers++;
            }
        }

        private void Stop()
        {
            lock (_gate)
            {
                // For example, two subscribers give a count of 2. The first to leave drops it to 1
                // and the timer keeps running; the second brings it to 0 and stops the timer.
                _subscribers--;
                if (_subscribers == 0)
                {
                    _refreshSubscription.SafeDispose();
                    _refreshSubscription = null;
                }
            }
        }

        public IObservable<AdDefinition> GetAds()
        {
            return _adsSubject
                .DoOnSubscribe(() => Start())
                .Finally(() => Stop());
        }

        public void Dispose()
        {
            _adsSubject.SafeDispose();
            _adsSubject = null;
            _refreshSubscription.SafeDispose();
            _refreshSubscription = null;
        }
    }
}
