// The ads service (084) over the AdMarvel network: shows the next ads of a site as the phone's ad control
// would, one every refresh; "no ad" when none comes for 10 s (an unknown site or partner gets only error ads, which
// the service leaves out). Start the network, then point the example at it:
//   dotnet run --project stubs/AdMarvelServer -- examples/Umbrella/ads.xml 5400
//   HTTP_PROXY=http://127.0.0.1:5400 dotnet run --project examples/Umbrella -- videos p-1 3
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Threading;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Patterns.IoC;
using velneNex.Umbrella.Utilities.Ads.Providers;
using velneNex.Umbrella.Utilities.Ads.Services;
using velneNex.Umbrella.Utilities.Core.Ads.Entity;
using velneNex.Umbrella.Web.Query;

namespace Umbrella.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: Umbrella.Example <site id> <partner id> [count]");
                return 2;
            }
            DispatcherLoop.Current.AttachToCurrentThread();
            Schedulers.Provider = new DefaultSchedulersProvider(Scheduler.Default);
            var container = new Container();
#pragma warning disable 618
            container.Register<ISchedulers>(new GenericSchedulers(e => Console.Error.WriteLine(e)));
#pragma warning restore 618
            container.Register<IQueryBuilderFactory>(c => new QueryBuilderFactory(c, Scheduler.Default));

            var provider = new AdMarvelProvider(new AdMarvelRepository(container), args[0], args[1], "1.0");
            using (var ads = new AdsService(provider, container.Resolve<ISchedulers>(), TimeSpan.FromSeconds(2)))
            {
                try
                {
                    foreach (var ad in ads.GetAds().Take(args.Length > 2 ? int.Parse(args[2]) : 3).Timeout(TimeSpan.FromSeconds(10)).ToEnumerable())
                    {
                        Console.WriteLine("{0}: {1} -> {2}", ad.Type, ad.Type == AdType.Image ? ad.Image.AlternateText : ad.Type == AdType.Xhtml ? ad.Content : ad.LiteralContent, ad.ClickUrl);
                    }
                }
                catch (TimeoutException)
                {
                    Console.WriteLine("no ad");
                }
            }
            return 0;
        }
    }
}
