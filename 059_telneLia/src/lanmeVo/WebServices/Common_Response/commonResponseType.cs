/*
 * Response outcomes: not found, success, failure, and success that also carries an alert.
 */
using lanmeVo.Serialization;


namespace lanmeVo.WebServices.Common_Response
{
    public enum commonResponseType
    {
        commonResponseTypeNotFound,
        commonResponseTypeSuccess,
        commonResponseTypeFailure,
        commonResponseTypeSuccessAlert
    }
}
