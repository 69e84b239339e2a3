// Stands in for the phone's native VoiceActivationRuntime.AudioController: the training recordings. There is no
// microphone here: a take started is at once complete (the user has said the phrase), and kept under its index in
// the engine's state file (see VoiceState); the verifier gives each take the next confidence that the state file
// lists (100 when none). Playing a recording back completes at once too.
using System;
using System.Collections.Generic;
using PhoneHostRuntime;

namespace VoiceActivationRuntime
{
    public sealed class AudioController
    {
        private static readonly AudioController instance = new AudioController();

        private AudioController()
        {
        }

        public static AudioController Instance
        {
            get { return instance; }
        }

        public event Action<RecordingCompletedEventArgs> RecordingCompleted;

        public event Action<RecordingVerifiedEventArgs> RecordingVerified;

        public int[] GetRecordings()
        {
            return VoiceState.Numbers("Recordings").ToArray();
        }

        public bool StartRecording(int index)
        {
            List<int> recordings = VoiceState.Numbers("Recordings");
            if (!recordings.Contains(index)) recordings.Add(index);
            VoiceState.SetNumbers("Recordings", recordings);
            HostRecords.Add("voice", "recording " + index + " taken");
            Complete();
            return true;
        }

        public void EnableTraining()
        {
        }

        public void StopRecording()
        {
        }

        public void VerifyRecording(int index)
        {
            List<int> confidences = VoiceState.Numbers("Confidence");
            int confidence = confidences.Count == 0 ? 100 : confidences[Math.Min(VoiceState.Verified, confidences.Count - 1)];
            VoiceState.Verified++;
            Action<RecordingVerifiedEventArgs> handler = RecordingVerified;
            if (handler != null)
                handler(new RecordingVerifiedEventArgs(GetRecordings().Length > 0 ? RecordingStatus.Success : RecordingStatus.Failure, confidence));
        }

        public void DiscardRecording(int index)
        {
            DeleteRecording(index);
        }

        public void DeleteRecording(int index)
        {
            List<int> recordings = VoiceState.Numbers("Recordings");
            if (recordings.Remove(index))
                VoiceState.SetNumbers("Recordings", recordings);
        }

        public void PlayRecording(int index)
        {
            HostRecords.Add("voice", "recording " + index + " played");
            Complete();
        }

        private void Complete()
        {
            Action<RecordingCompletedEventArgs> handler = RecordingCompleted;
            if (handler != null)
                handler(new RecordingCompletedEventArgs(RecordingStatus.Success));
        }
    }
}
