/*
 * Sends data-carrying requests with the PUT method.
 */
using Ixnotia.Locker.Interfaces;

namespace Ixnotia.Locker.Api
{
    public abstract class PutOperation : SendDataOperation
    {
        protected PutOperation(Endpoints endpoint, ISession session = null) : base(endpoint, session) { }
        protected override void DecorateRequest()
        {
            base.DecorateRequest();
            // Set after the base call, so PUT wins over any method the base assigns.
            Request.Method = "PUT";
        }
    }
}
