/*
 * Declares recording control through Record, Stop and a settable RecordState.
 */
using Telnezo.ViewModels;

namespace Telnezo.Services.Recording
{
    public interface IRecordingService
    {
        void Record();

        RecordState State { get; set; }

        void Stop();
    }
}
