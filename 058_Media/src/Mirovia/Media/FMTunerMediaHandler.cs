using System;
using System.Globalization;
using Microsoft.Devices.Radio;

namespace Mirovia.Media
{
    public sealed class FMTunerMediaHandler : IMediaHandler
    {

        /// <summary>
        /// Holds the FMRadio singleton. Every handler instance drives the same device.
        /// </summary>
        private FMRadio myRadio = FMRadio.Instance;

        public FMTunerMediaHandler() : base() { }

        //Private Constants
        private const double SIGNALTHRESHHOLD = 0.25;
        // The FM broadcast band in MHz, over every region the radio tunes.
        private const double BANDLOW = 76.0;
        private const double BANDHIGH = 108.0;

        ~FMTunerMediaHandler()
        {
        }

        //FMTuner is really only around so that the singleton stays in existence.
        //Should the singleton ever get destroyed, say secondary control, or
        //PowerMode (which actually doesn't destroy, just mutes)

        //Public Properties
        public double Frequency
        {
            get
            {
                return myRadio.Frequency;
            }
            set
            {
                myRadio.Frequency = value;
                // Raised as "FMTunerFrequency", so bindings must watch that name, not "Frequency".
                OnPropertyChanged("FMTunerFrequency");
            }
        }
        public double SignalStrength { get { return myRadio.SignalStrength; } }
        public bool IsPlaying
        {
            get
            {
                // Only the On power mode counts as playing.
                if (myRadio.PowerMode != RadioPowerMode.On)
                    return false;

                return true;
            }
        }

        //Override the base MediaHandler function to seek and set the return value
        // based on the values oralccessed within the function
        // This is not time critical.
        public override ErrorStates PlayCurrent()
        {
            try
            {
                // The radio is powered and its region set before the frequency is applied, so
                // tuning happens within that region's band.
                myRadio.PowerMode = RadioPowerMode.On;
                myRadio.CurrentRegion = RadioRegion.Japan;

                //Currenly we're always at the specified URI so this shouldn't be harmful
                Frequency = double.Parse(mUri.Host.Replace('_', '.'), CultureInfo.InvariantCulture);
            }
            catch (RadioDisabledException) { return ErrorStates.GENERAL; }
            catch (FormatException) { return ErrorStates.BADURI; }
            catch (OverflowException) { return ErrorStates.BADURI; }
            catch (Exception) { throw; }

            return ErrorStates.SUCCESS;
        }

        //Override the base MediaHandler function to stop and set the return value
        // based on the values oralccessed within the function This is not time critical.
        public override ErrorStates Stop()
        {
            myRadio.PowerMode = RadioPowerMode.Off;

            return ErrorStates.SUCCESS;
        }

        public ErrorStates Seek(DIAL Direction)
        {
            // Steps one unit at a time until the signal reaches SIGNALTHRESHHOLD. With no station
            // before the band's edge it stops on the last frequency in the band and returns GENERAL.
            do
            {
                double next = Frequency + (Direction == DIAL.FORWARD ? 1 : -1);
                if (next < BANDLOW || next > BANDHIGH)
                    return ErrorStates.GENERAL;
                Scan(Direction);
            } while (SignalStrength < SIGNALTHRESHHOLD);

            return ErrorStates.SUCCESS;
        }

        public ErrorStates Scan(DIAL Direction)
        {
            // FORWARD adds 1, for example 82.5 becomes 83.5. Any other value subtracts 1.
            Frequency = Frequency + (Direction == DIAL.FORWARD ? 1 : -1);

            return ErrorStates.SUCCESS;
        }

        public override ErrorStates Buffer()
        {
            // Because this throws, the base Play(Uri) and Buffer(Uri) store the address and then
            // throw. Use PlayCurrent for tuning.
            throw new NotSupportedException();
        }

        public override void registerEvents()
        {
            throw new NotSupportedException();
        }

        public override void unregisterEvents()
        {
            throw new NotSupportedException();
        }

        public override bool getMuted()
        {
            throw new NotSupportedException();
        }

        public override void setMuted(bool muteValue)
        {
            throw new NotSupportedException();
        }
    }
}
