/*
 * Holds the ResponseDetail entries parsed from a login-style reply and answers status questions
 * about them. ExtractCommonResponse builds one entry per message. When there are no messages it
 * builds a single entry without a message. failed, handleSessionError and hasSuccessAlert look
 * only at the first entry. ResponseAtIndex returns a default entry when the index is past the end.
 */
namespace lanmeVo.WebServices.Common_Response
{
	using telneLia.Model;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	public class CommonResponse
	{
        /// <summary>
        /// List order follows the reply's message order, and index 0 decides every status check.
        /// </summary>
        public List<ResponseDetail> responseDetailList;

		public CommonResponse()
        {
            responseDetailList = new List<ResponseDetail>();
        }

		/// <summary>
		/// Each entry shares the reply's status and code; for example, three messages give three
		/// entries, each built with the reply description and its own message, while zero messages
		/// give one entry with no description or message.
		/// </summary>
		public static CommonResponse ExtractCommonResponse(SimplifiedLoginWSResponse response)
		{
			CommonResponse objCommonResponse = new CommonResponse();

			if (response.Result.Messages != null)
			{
				if (response.Result.Messages.Count > 0)
				{
					for (int index = 0; index < response.Result.Messages.Count; index++)
					{
						objCommonResponse.responseDetailList.Add(ResponseDetail.ExtractCommonResponse(response.Result.Status, response.Result.Code, response.Result.Description, response.Result.Messages[index]));
					}
				}
				else
				{
					objCommonResponse.responseDetailList.Add(ResponseDetail.ExtractCommonResponse(response.Result.Status, response.Result.Code, null, null));
				}
			}
			else
			{
                objCommonResponse.responseDetailList.Add(ResponseDetail.ExtractCommonResponse(response.Result.Status, response.Result.Code, null, null));
			}

			if (objCommonResponse.responseDetailList.Count == 0)
				objCommonResponse.responseDetailList.Add(ResponseDetail.ExtractDefaultResponse());

			return objCommonResponse;
		}

        /// <summary>
        /// An empty list counts as not failed, while a default entry, whose type is NotFound,
        /// counts as failed.
        /// </summary>
        public bool failed()
        {
            if (responseDetailList.Count == 0)
                return false;
            ResponseDetail commonResponse = responseDetailList.ElementAt(0);
            commonResponseType responseType = commonResponse.responseType;
            return (responseType == commonResponseType.commonResponseTypeNotFound || responseType == commonResponseType.commonResponseTypeFailure);
        }

        /// <summary>
        /// Returns true only when the first entry is a Failure and its code is W003 or one of W009
        /// to W013.
        /// </summary>
        public bool handleSessionError()
        {
            if (responseDetailList.Count() == 0)
                return false;
            ResponseDetail commonResponse = responseDetailList.ElementAt(0);
            if (commonResponse.responseType != commonResponseType.commonResponseTypeFailure)
                return false;
            String code = commonResponse.code;
            if (requirefullLogout(code))
                return true;
            return false;
        }

        /// <summary>
        /// A null code never requires a full logout; codes from ExtractCommonResponse fall back to the reply code,
        /// which may be null.
        /// </summary>
        private bool requirefullLogout(String code)
        {
            if (code == null)
                return false;
            return (code.Equals("W003") ||
                code.Equals("W009") ||
                code.Equals("W010") ||
                code.Equals("W011") ||
                code.Equals("W012") ||
                code.Equals("W013"));
        }

        public bool hasSuccessAlert()
        {
            if (responseDetailList.Count == 0)
                return false;
            ResponseDetail commonResponse = responseDetailList.ElementAt(0);
            return (commonResponse.responseType == commonResponseType.commonResponseTypeSuccessAlert);
        }

        /// <summary>
        /// An index at or past Count returns a fresh default entry instead of throwing.
        /// </summary>
        public ResponseDetail ResponseAtIndex(int index)
        {
            if (index < responseDetailList.Count)
            {
                return responseDetailList.ElementAt(index);
            }
            return ResponseDetail.ExtractDefaultResponse();
        }
    }
}
