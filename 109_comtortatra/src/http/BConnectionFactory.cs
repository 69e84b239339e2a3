/*
 * Creates BHttpConnection objects with initConnection already called, so callers get a ready
 * connection. Cookie removal is forwarded to BHttpConnection's static method.
 */
using com.tortatra.basis;
namespace com.tortatra.http
{
    public class BConnectionFactory
    {
        public static BHttpConnection createConnection (com.tortatra.basis.Context aContext, byte[] a_Buffer, ITransportParams a_HttpParams)
        {
            BHttpConnection lConnection = new BHttpConnection(aContext, a_Buffer, a_HttpParams);
            lConnection.initConnection();
            return lConnection;
        }

        /**
         * Removes any cookies from any previous sessions.
         * 
         * @param aContext
         *            the context.
         */
        public static void removeAllCookies(Context aContext)
        {
            BHttpConnection.removeAllCookies(aContext);
        }
    }
}
