using System;

namespace Alrovia.Foundation.Network
{
    /// <summary>
    /// The end of a request: the response's body (Responsed) or the error (Failed).
    /// </summary>
    public class NetworkRequestEventArgs : EventArgs
    {
        public byte[] Result { get; set; }
        public Error Error { get; set; }
    }
}
