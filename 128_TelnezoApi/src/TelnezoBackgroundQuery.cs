using System;
using System.IO;
using System.Threading.Tasks;
using Telnezo.Api.Model;

namespace Telnezo.Api
{
    /// <summary>
    /// A query sent while the app may be in the background: it runs apart from the caller and raises Completed with
    /// the response's body.
    /// </summary>
    public class TelnezoBackgroundQuery
    {
        private readonly TelnezoQuery query;

        public TelnezoBackgroundQuery(Operation operation)
        {
            query = new TelnezoQuery(operation);
        }

        public event EventHandler<DownloadTransferCompletedEventArgs> Completed;

        public void SetPostValue(object value)
        {
            if (value != null)
            {
                query.SetPostValue(value);
            }
        }

        public void Send()
        {
            Task.Run(async () =>
            {
                Stream stream = await query.GetAsync(null);
                var completed = Completed;
                if (completed != null)
                {
                    completed(this, new DownloadTransferCompletedEventArgs(stream));
                }
            });
        }
    }

    public class DownloadTransferCompletedEventArgs : EventArgs
    {
        public DownloadTransferCompletedEventArgs(Stream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; private set; }
    }
}
