using System;
using System.IO;
using System.Net;
using System.Threading;



namespace com.tortatra.http
{
    /// <summary>
    /// Shared between send and its static callbacks through AsyncState, and reused for every
    /// request on a connection.
    /// </summary>
    public class RequestState : IDisposable
    {

        public byte[] requestData;			 // Holds the user's message, which we will send to the responding server.
        public byte[] responseData;
        /// <summary>
        /// Count of bytes filled in responseData and the value send returns; send resets it to 0
        /// after each request.
        /// </summary>
        public int responseDataOffset;        // current offset of response data
        public HttpWebRequest request;          // Holds the object that will be used to communicate with the server.
        public HttpWebResponse response;
        public Stream streamResponse;         // Hold the content of the server response
        public string exceptionError;


        public ManualResetEvent allDone;            // Responsible for managing the responses.
        public ManualResetEvent readDone;           // Responsible for managing the responses.

        public RequestState()
        {
            request = null;
            requestData = null;
            streamResponse = null;
            responseData = null;
            responseDataOffset = 0;
            exceptionError = null;
            // Both start unsignalled, so waiters block until a callback or closeHttpConnection
            // sets them.
            allDone = new ManualResetEvent(false);
            readDone = new ManualResetEvent(false);

        }

        ~RequestState()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                requestData = null;
                responseData = null;
                request = null;
            }

            // Also runs on the finalizer path, so the response and stream are closed without
            // Dispose.
            if (response != null)
            {
                response.Close();
                response.Dispose();
                response = null;
            }

            if (streamResponse != null)
            {
                streamResponse.Close();
                streamResponse.Dispose();
                streamResponse = null;
            }

            if (allDone != null)
            {
                allDone.Dispose();
                allDone = null;
            }

            if (readDone != null)
            {
                readDone.Dispose();
                readDone = null;
            }
        }

    };
}
