using Telnezo.Api.Model;

namespace Telnezo.Messages
{
    /// <summary>An uploaded video's movie is ready.</summary>
    public class UploadCompletedMessage
    {
        public UploadCompletedMessage(Cut cut)
        {
            Cut = cut;
        }

        public Cut Cut { get; private set; }
    }
}
