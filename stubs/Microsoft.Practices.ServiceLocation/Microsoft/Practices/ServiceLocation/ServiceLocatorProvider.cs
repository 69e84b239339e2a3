// Stands in for the old Microsoft.Practices.ServiceLocation.ServiceLocatorProvider delegate.
namespace Microsoft.Practices.ServiceLocation
{
    public delegate IServiceLocator ServiceLocatorProvider();
}
