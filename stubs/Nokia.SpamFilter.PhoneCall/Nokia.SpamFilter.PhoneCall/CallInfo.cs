// Stands in for the native Nokia.SpamFilter.PhoneCall component's call facts: a call's id, number and direction.
// (Its 8.0 and 8.1 versions spell the directions differently; both spellings are the same values.)
namespace Nokia.SpamFilter.PhoneCall
{
    public enum CallDirection
    {
        INCOMING,
        OUTGOING,
        Incoming = INCOMING,
        Outgoing = OUTGOING
    }

    public sealed class CallInfo
    {
        public int CallId { get; set; }
        public string PhoneNumber { get; set; }
        public CallDirection CallDirection { get; set; }
    }

    public delegate void CallEventHandler(CallInfo callInfo);
}
