/*
 * Keeps the current culture by pushing each requested culture through a subject that swaps
 * unsupported cultures for the registry's nearest supported one. The result is stored and applied
 * to the calling thread's culture and UI culture. The constructor wires this pipeline before
 * seeding it with the UI culture, so Current holds a value from the start. CultureInfos replays
 * that value to each new subscriber, and disposal ends the pipeline subscription.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Microsoft.Practices.ServiceLocation;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Presentation.Localization
{
    public class CultureProvider : ICultureProvider, IDisposable
    {
        /// <summary>
        /// A plain Subject runs its subscriber synchronously inside OnNext, so only the culture of
        /// the thread that sets Current changes.
        /// </summary>
        private readonly ISubject<CultureInfoDecorator> cultureInfos = new Subject<CultureInfoDecorator>();
        private CultureInfoDecorator current;

        private CompositeDisposable _subscriptions;

        public CultureProvider(IServiceLocator serviceLocator, ISupportedCulturesRegistry supportedCultures)
        {
            SupportedCultures = supportedCultures;
            ServiceLocator = serviceLocator;

            CultureInfoDecorator c = new CultureInfoDecorator(System.Globalization.CultureInfo.CurrentUICulture);

            // This subscription must exist before the push at the end of the constructor, because
            // a Subject does not replay and current would otherwise stay null.
            cultureInfos
                .Select(culture =>
                {
                    return SupportedCultures.IsSupported(culture) ? culture : SupportedCultures.GetNearest(culture);
                })
                .Subscribe(cid =>
                {
                    current = cid;
                    Thread.CurrentThread.CurrentCulture = cid.CultureInfo;
                    Thread.CurrentThread.CurrentUICulture = cid.CultureInfo;
                }, (err) =>
                {
                    Debugger.Break();
                })
                .DisposeWith(Subscriptions);

            cultureInfos.OnNext(c);
            // Set after the seed push so the starting culture counts as auto-selected; the Current
            // setter clears it.
            IsCurrentAutoSelected = true;
        }

        public IServiceLocator ServiceLocator { get; private set; }

        public ISupportedCulturesRegistry SupportedCultures { get; private set; }

        public bool IsCurrentAutoSelected { get; private set; }

        /// <summary>
        /// Gets or sets the current CultureInfo that you are working with.
        /// </summary>
        public CultureInfoDecorator Current
        {
            get { return current; }
            set
            {
                IsCurrentAutoSelected = false;
                // Current is read back after mapping, so setting an unsupported culture leaves
                // Current holding the GetNearest result rather than value.
                cultureInfos.OnNext(value);
            }
        }

        /// <summary>
        /// The starting value is whatever Current holds when this property is read, and it starts
        /// as the supported culture nearest to the UI culture at construction.
        /// </summary>
        public IObservable<CultureInfoDecorator> CultureInfos { get { return Observable.StartWith<CultureInfoDecorator>(cultureInfos, Concurrency.Schedulers.Default, current); } }

        protected CompositeDisposable Subscriptions
        {
            get
            {
                return Lazy.Get(ref _subscriptions, () => new CompositeDisposable());
            }
        }

        #region IDisposable Members

        ~CultureProvider()
        {
            Dispose(false);
        }

        public void Dispose() //from IDisposable
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is not consulted; finalizer and Dispose run the same cleanup.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            _subscriptions.SafeDispose();
            _subscriptions = null;
        }

        #endregion
    }
}
