// Stands in for the phone's native field-test bridge: the kind of 3G radio the modem has.
namespace Nokia.FTD
{
    public enum Ftd3GType
    {
        Ftd3GTypeNone = 0,
        Ftd3GTypeWCDMA = 1
    }
}
