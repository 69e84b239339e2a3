using System;
using System.Reactive.Concurrency;
using System.Windows.Threading;
using Microsoft.Practices.ServiceLocation;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Patterns.IoC;
using velneNex.Umbrella.Web.Query;

namespace Tests
{
    /// <summary>What an Umbrella app sets up at start: the default scheduler, its schedulers and query builders, its container as the service locator.</summary>
    internal static class UmbrellaApp
    {
        public static Container Start()
        {
            DispatcherLoop.Current.AttachToCurrentThread();
            Schedulers.Provider = new DefaultSchedulersProvider(Scheduler.Default);
            var container = new Container();
#pragma warning disable 618
            container.Register<ISchedulers>(new GenericSchedulers(e => { throw new InvalidOperationException("Scheduled work failed", e); }));
#pragma warning restore 618
            container.Register<IQueryBuilderFactory>(c => new QueryBuilderFactory(c, Scheduler.Default));
            ServiceLocator.SetLocatorProvider(() => container);
            return container;
        }
    }
}
