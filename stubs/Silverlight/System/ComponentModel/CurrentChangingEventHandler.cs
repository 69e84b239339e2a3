// Stands in for the phone's System.ComponentModel.CurrentChangingEventHandler (Silverlight's System.Windows.dll).
namespace System.ComponentModel
{
    public delegate void CurrentChangingEventHandler(object sender, CurrentChangingEventArgs e);
}
