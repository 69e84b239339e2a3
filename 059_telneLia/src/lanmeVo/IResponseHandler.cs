/*
 * Callback contract a service request reports to: a success, an error the server reported, or a
 * network failure.
 */
using lanmeVo.WebServices.Common_Response;

namespace lanmeVo
{
    public interface IResponseHandler
    {
        void responseCall(CommonResponse commonResponseObj);
        void responseError(CommonResponse commonResponseObj);
        void NetworkError(ResponseDetail errorResposneDetail);
    }
}
