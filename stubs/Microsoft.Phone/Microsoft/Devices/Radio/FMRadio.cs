// Stands in for the phone's Microsoft.Devices.Radio.FMRadio (Microsoft.Phone.dll): a tuner with no signal
// that keeps its power mode, region and frequency.
namespace Microsoft.Devices.Radio
{
    public sealed class FMRadio
    {
        private static readonly FMRadio instance = new FMRadio();

        private FMRadio()
        {
            PowerMode = RadioPowerMode.Off;
            CurrentRegion = RadioRegion.UnitedStates;
            Frequency = 87.5;
        }

        public static FMRadio Instance
        {
            get { return instance; }
        }

        public RadioPowerMode PowerMode { get; set; }

        public RadioRegion CurrentRegion { get; set; }

        public double Frequency { get; set; }

        public double SignalStrength
        {
            get { return 0.0; }
        }
    }
}
