/*
 * Supplies the fixed endpoint for ad requests and the service locator given at construction.
 * BaseUri builds a new Uri on every read.
 */
namespace velneNex.Umbrella.Utilities.Ads.Providers
{
    using Microsoft.Practices.ServiceLocation;
    using velneNex.Umbrella.Web.Query;
    using System;

    public class AdMarvelRepository : IRepository, IServiceLocatorProvider
    {
        public AdMarvelRepository(IServiceLocator locator)
        {
            ServiceLocator = locator;
        }

        public Uri BaseUri
        {
            get
            {
                return new Uri("http://ads.admarvel.com/fam/postGetAd.php");
            }
        }

        public IServiceLocator ServiceLocator
        {
            get;
            private set;
        }
    }
}
