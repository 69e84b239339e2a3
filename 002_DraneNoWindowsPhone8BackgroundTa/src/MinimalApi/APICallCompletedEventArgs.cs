/*
 * Two plain result holders for a web call, one carrying a text payload and one a byte array, each
 * alongside a WebException property.
 */
using System.Net;
using DraneNo.WindowsPhone8.Model.Models;


namespace DraneNo.WindowsPhone8.BackgroundTask.MinimalApi
{
    public class APICallCompletedEventArgs
    {
        public string Result { get; set; }

        public WebException Exception { get; set; }
    }

    public class BinaryAPICallCompletedEventArgs
    {
        public byte[] Result { get; set; }

        public WebException Exception { get; set; }
    }
}
