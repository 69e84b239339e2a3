/*
 * Makes GetDataStreamToSend abstract again, so each concrete subclass must supply its own data
 * stream.
 */
using Ixnotia.Locker.Interfaces;
using System.IO;
namespace Ixnotia.Locker.Api
{
    public abstract class SendDataOperation : Operation
    {
        protected abstract override Stream GetDataStreamToSend();
        protected SendDataOperation(Endpoints endpoint, ISession session = null) : base(endpoint, session) { }
    }
}
