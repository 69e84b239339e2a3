// Stands in for the phone's System.Windows.Automation.Provider.IInvokeProvider (Silverlight). (The parts name the
// namespace in using directives.)
namespace System.Windows.Automation.Provider
{
    public interface IInvokeProvider
    {
        void Invoke();
    }
}
