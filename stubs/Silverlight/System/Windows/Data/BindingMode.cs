// Stands in for the phone's System.Windows.Data.BindingMode (Silverlight).
namespace System.Windows.Data
{
    public enum BindingMode
    {
        OneWay = 1,
        OneTime = 2,
        TwoWay = 3
    }
}
