/*
 * Event data for a request: the requested CTN, an optional error response, and the async
 * connection that BaseService fills in before raising CollectConnectionEvent.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using lanmeVo.WebServices.Common_Response;

namespace telneLia.WebServices
{
    public class RequestEventArgs: EventArgs
    {
        public CommonResponse ErrorResponse { get; set; }
        public String RequestedCTN = string.Empty;
        public IAsyncResult AsyncConnection { get; set; }

        public RequestEventArgs(String CTN)
        {
            RequestedCTN = CTN;
        }
    }
}
