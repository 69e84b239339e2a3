using com.prirovel.client.luaj;
using Microsoft.Phone.Controls;

namespace dorledex
{
    /// <summary>
    /// A page that asks the script for data: request is the script's callback for it, and the
    /// script's answer (headers and body) comes back through OnResponse.
    /// </summary>
    public class ElranexPage : PhoneApplicationPage
    {
        public SysClosureCallback request;

        public object[] ResponseHeaders { get; private set; }
        public string ResponseBody { get; private set; }

        public virtual void OnResponse(object[] headers, string body)
        {
            ResponseHeaders = headers;
            ResponseBody = body;
        }
    }
}
