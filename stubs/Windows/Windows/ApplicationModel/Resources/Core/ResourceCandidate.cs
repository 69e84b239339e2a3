// Stand-in for the phone's Windows.ApplicationModel.Resources.Core.ResourceCandidate (Windows Runtime).
namespace Windows.ApplicationModel.Resources.Core
{
    public sealed class ResourceCandidate
    {
        internal ResourceCandidate(string value)
        {
            ValueAsString = value;
        }

        public string ValueAsString { get; private set; }
    }
}
