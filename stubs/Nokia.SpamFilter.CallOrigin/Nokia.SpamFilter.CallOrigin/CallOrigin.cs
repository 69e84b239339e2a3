// Stands in for Nokia.SpamFilter.CallOrigin.CallOrigin, the phone's call annotation: from Start to Stop the screen of
// each incoming call (see Nokia.SpamFilter.PhoneCall.PhoneCalls) asks RequestCallAnnotation for the number's
// annotation, which it shows beside the number; LogInfoHandler gets the component's log lines.
using Nokia.SpamFilter.PhoneCall;

namespace Nokia.SpamFilter.CallOrigin
{
    public delegate string CallAnnotationHandler(string phoneNumber);

    public delegate void LogInfoEventHandler(string log);

    public sealed class CallOrigin
    {
        public event CallAnnotationHandler RequestCallAnnotation;
        public event LogInfoEventHandler LogInfoHandler;

        public void Start()
        {
            PhoneCalls.Annotate(Annotation);
            Log("CallOrigin: started");
        }

        public void Stop()
        {
            PhoneCalls.Stop(null, Annotation);
            Log("CallOrigin: stopped");
        }

        private string Annotation(string phoneNumber)
        {
            CallAnnotationHandler handler = RequestCallAnnotation;
            return handler != null ? handler(phoneNumber) : string.Empty;
        }

        private void Log(string line)
        {
            LogInfoEventHandler handler = LogInfoHandler;
            if (handler != null) handler(line);
        }
    }
}
