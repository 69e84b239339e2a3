/*
 * Base for operations that send a DELETE as a POST, naming the real verb in the
 * X-HTTP-Method-Override header.
 */
using Ixnotia.Locker.Interfaces;

namespace Ixnotia.Locker.Api
{
    public abstract class PostDeleteOperation : Operation
    {
        protected PostDeleteOperation(Endpoints endpoint, ISession session = null) 
            : base (endpoint, session)
        {   
        }
 
        protected override void DecorateRequest()
        {
            // Runs first, so the method, header and content type set below replace any the base
            // set.
            base.DecorateRequest();
            Request.Method = "POST";
			Request.Headers["X-HTTP-Method-Override"] = "DELETE";
			Request.ContentType = "application/xml";
		}		
	}
}
