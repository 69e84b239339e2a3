// Stands in for the standby screen SDK's LockScreenSnapshot: the detailed texts that the lock screen shows.
namespace NokiaStandbyScreen
{
    public struct LockScreenSnapshot
    {
        public string[] DetailedTexts;
    }
}
