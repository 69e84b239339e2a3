// Stand-in for the phone's Windows.Phone.Speech.Synthesis.SpeechSynthesizer (Windows Runtime): there is no
// speaker here, so what would be spoken is recorded for the host to print.
using System;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Phone.Speech.Synthesis
{
    public sealed class SpeechSynthesizer : global::System.IDisposable
    {
        public IAsyncAction SpeakTextAsync(string content)
        {
            global::PhoneHostRuntime.WindowsRecords.Add("Speech", content);
            return Task.CompletedTask.AsAsyncAction();
        }

        public void Dispose()
        {
        }
    }
}
