/*
 * Declares the sender-and-args handler signatures for the events raised when a text API call or a
 * binary API call completes.
 */
using Raldavan.Common.Serialization;

namespace Raldavan.Common.REST
{
    public delegate void APICallCompletedEventHandler(object sender, APICallCompletedEventArgs e);
    public delegate void BinaryAPICallCompletedEventHandler(object sender, BinaryAPICallCompletedEventArgs e); 
}
