// Stands in for the phone's System.Windows.StartupEventHandler (Silverlight).
namespace System.Windows
{
    public delegate void StartupEventHandler(object sender, StartupEventArgs e);
}
