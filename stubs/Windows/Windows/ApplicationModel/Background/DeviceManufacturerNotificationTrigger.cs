// Stand-in for the phone's Windows.ApplicationModel.Background.DeviceManufacturerNotificationTrigger (Windows Runtime).
namespace Windows.ApplicationModel.Background
{
    public sealed class DeviceManufacturerNotificationTrigger : IBackgroundTrigger
    {
        public DeviceManufacturerNotificationTrigger(string triggerQualifier, bool oneShot)
        {
            TriggerQualifier = triggerQualifier;
            OneShot = oneShot;
        }

        public string TriggerQualifier { get; private set; }

        public bool OneShot { get; private set; }

        public override string ToString()
        {
            return "device manufacturer notification '" + TriggerQualifier + "'";
        }
    }
}
