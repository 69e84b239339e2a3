// Stands in for the phone's System.Windows.IApplicationService (Silverlight): a service the application starts and stops.
namespace System.Windows
{
    public interface IApplicationService
    {
        void StartService(ApplicationServiceContext context);
        void StopService();
    }
}
