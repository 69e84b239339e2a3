namespace Telnezo.Messages
{
    /// <summary>How far the upload of a video file (by its file name) has gone.</summary>
    public class ProgressUploadMessage
    {
        public ProgressUploadMessage(string id, ulong current, ulong maximum)
        {
            Id = id;
            Content = new ProgressUploadContent { Current = current, Maximun = maximum };
        }

        public string Id { get; private set; }

        public ProgressUploadContent Content { get; private set; }
    }

    public class ProgressUploadContent
    {
        public ulong Current { get; set; }
        public ulong Maximun { get; set; }
    }
}
