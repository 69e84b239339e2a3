// Stands in for the old Microsoft.Practices.ServiceLocation.ServiceLocator: hands on to CommonServiceLocator.ServiceLocator.
namespace Microsoft.Practices.ServiceLocation
{
    public static class ServiceLocator
    {
        public static IServiceLocator Current
        {
            get { return (IServiceLocator)CommonServiceLocator.ServiceLocator.Current; }
        }

        public static void SetLocatorProvider(ServiceLocatorProvider newProvider)
        {
            CommonServiceLocator.ServiceLocator.SetLocatorProvider(() => newProvider());
        }
    }
}
