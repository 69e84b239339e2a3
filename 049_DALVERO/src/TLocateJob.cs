using System;
using System.Linq;

namespace DALVERO
{
    /// <summary>
    /// A locate job has three concrete forms that differ only in the type of result: success data,
    /// an error, or a placeholder while pending. success has meaning only once completed is true.
    /// </summary>
    public  abstract class TLocateJob
    {
        //Asset ID associated with the locate job.
        public long assetId { get; set; }

        //True when request has completed sucessfully or in error. False if job result is not yet available.
        public Boolean completed { get; set; }

        //Globally unique ID for the give locate job.
        public byte[] jobId { get; set; }

        //True if device successfully returned location, false if an error was returned.
        public Boolean success { get; set; }

        

        //to make constructor protected in subclasses.
        protected TLocateJob()
        {
        }
        

    }

    public class TLocateJobSuccess : TLocateJob
    {
        /**
         * Location returned from device or caches.
         */
        public TLocateData result { get; set; }

        public override String ToString() {
            // jobId must not be null here, and the array is printed through its own ToString, not
            // byte by byte.
            return "[TLocateJobSuccess] assetId=" + assetId + ", completed=" + completed + ", jobId=" + jobId.ToString() + ", result=" + result + ", success=" + success;
        }
    }

    public class TLocateJobFailure : TLocateJob
    {
        /**
         * Error returned by locating service.
         */
        public TLocateError result { get; set; }

        public override String ToString() {
            return "[TLocateJobFailure] assetId=" + assetId + ", completed=" + completed + ", jobId=" + jobId.ToString() + ", result=" + result + ", success=" + success;
        }
    }

    public class TLocateJobPending : TLocateJob
    {
        public Object result { get; set; }

        public override String ToString() {
            return "[TLocateJobPending] assetId=" + assetId + ", completed=" + completed + ", jobId=" + jobId.ToString() + ", result=" + result + ", success=" + success;
        }
    }
}
