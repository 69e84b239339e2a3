// Stands in for the phone's System.Windows.Data.UpdateSourceTrigger (Silverlight).
namespace System.Windows.Data
{
    public enum UpdateSourceTrigger
    {
        Default = 0,
        PropertyChanged = 1,
        Explicit = 3
    }
}
