// Stands in for the phone's System.Windows.IApplicationLifetimeAware (Silverlight).
namespace System.Windows
{
    public interface IApplicationLifetimeAware
    {
        void Starting();
        void Started();
        void Exiting();
        void Exited();
    }
}
