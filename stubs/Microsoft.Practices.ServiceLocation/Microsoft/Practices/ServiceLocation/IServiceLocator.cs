// Stands in for the old Microsoft.Practices.ServiceLocation.IServiceLocator: the CommonServiceLocator package's interface under the old namespace.
namespace Microsoft.Practices.ServiceLocation
{
    public interface IServiceLocator : CommonServiceLocator.IServiceLocator
    {
    }
}
