/*
 * Handles the reply to a logout request by ending the local session through App.sessionLogout on
 * success, on a server error and on a network failure alike.
 */
namespace telneLia.WebServices
{
    using lanmeVo;
    using lanmeVo.WebServices.Common_Response;
    using System.Windows;

    public class LogoutHandler : IResponseHandler
    {
        public void responseCall(CommonResponse passedCRObj)
        {
            lanmeVoDebug.WriteLine("LogoutHandler -> responseCall : ");
            (Application.Current as App).sessionLogout();
        }

        public void responseError(CommonResponse commonResponseObj)
        {
            lanmeVoDebug.WriteLine("LogoutHandler -> responseError : ");
            (Application.Current as App).sessionLogout();
        }

        /// <summary>
        /// The name and signature match the NetworkError method that BaseService finds by
        /// reflection.
        /// </summary>
        public void NetworkError(ResponseDetail errorResponseDetail)
        {
            lanmeVoDebug.WriteLine("LogoutHandler -> NetworkError : ");
            (Application.Current as App).sessionLogout();
        }
    }
}
