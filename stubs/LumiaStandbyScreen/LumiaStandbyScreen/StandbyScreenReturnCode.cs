// Stands in for the phone's native LumiaStandbyScreen.StandbyScreenReturnCode: the service's call results.
namespace LumiaStandbyScreen
{
    public enum StandbyScreenReturnCode
    {
        Okay,
        InternalError
    }
}
