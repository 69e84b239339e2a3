/*
 * Holds one entry of a parsed reply: the codes, the title, the description and the response type.
 * The constructor defaults to NotFound with empty strings. ExtractCommonResponse maps the reply
 * status to a type. For any type other than Success, it fills the text fields from the reply
 * description and from the message, picking Spanish or English short text by the current culture.
 */
namespace lanmeVo.WebServices.Common_Response
{
    using telneLia.Model;
	using System;
	using System.Globalization;

	public class ResponseDetail
	{
        public String code;
        public String developerCode;
        public String title;
        public String description;
        /// <summary>
        /// Left as NotFound only for entries built by the constructor; ExtractCommonResponse always
        /// sets another type.
        /// </summary>
        public commonResponseType responseType;

		public ResponseDetail()
		{
            this.responseType = commonResponseType.commonResponseTypeNotFound;
            this.code = "";
			this.title = "";
			this.developerCode = "";
			this.description = "";
		}

		public static ResponseDetail ExtractDefaultResponse()
		{
            ResponseDetail objResposeDetail = new ResponseDetail();
			return objResposeDetail;
		}

		/// <summary>
		/// Matching is case-sensitive: only "SUCCESS" and "SuccessAlert" avoid Failure, and
		/// "FAILURE", "INVALID_INPUT", any other string and null all map to Failure.
		/// </summary>
		public static ResponseDetail ExtractCommonResponse(String status, String code, String description, SimplifiedLoginWSResponseMsg message)
		{
			ResponseDetail objResposeDetail = new ResponseDetail();

			//Assigning type for the Response
            switch (status)
            {
                case "SUCCESS":
                    objResposeDetail.responseType = commonResponseType.commonResponseTypeSuccess;
                    break;

                case "FAILURE":
                    objResposeDetail.responseType = commonResponseType.commonResponseTypeFailure;
                    break;
                case "INVALID_INPUT":
                    objResposeDetail.responseType = commonResponseType.commonResponseTypeFailure;
                    break;
                case "SuccessAlert":
                    objResposeDetail.responseType = commonResponseType.commonResponseTypeSuccessAlert;
                    break;

                default:
                    objResposeDetail.responseType = commonResponseType.commonResponseTypeFailure;
                    break;
            }

			// SuccessAlert counts as non-success here, so its text fields are filled like a
			// failure's.
			if (objResposeDetail.responseType != commonResponseType.commonResponseTypeSuccess)
			{
				objResposeDetail.title = description;
                // A single space is kept when the culture's short message is missing or empty; the
                // other language is never used instead, so an es-MX culture with only English text
                // gets " ".
                objResposeDetail.description = " ";

                // Any culture name beginning with "es", in any case, selects Spanish.
                if (CultureInfo.CurrentCulture.Name.StartsWith("es", StringComparison.OrdinalIgnoreCase))
                {
                    if (message != null && message.SpanishShortMessage != null && message.SpanishShortMessage.Length > 0)
                    {

                        objResposeDetail.description = message.SpanishShortMessage;
                    }
                }
                else
                {
                    if (message != null && message.EnglishShortMessage != null && message.EnglishShortMessage.Length > 0)
                    {

                        objResposeDetail.description = message.EnglishShortMessage;
                    }
                }


                // Only null is checked, so an empty DisplayCode still replaces the reply code;
                // DeveloperCode follows the same rule on the next line.
                if (message != null && message.DisplayCode != null)
                    objResposeDetail.code = message.DisplayCode;
                else
                    objResposeDetail.code = code;

                if (message != null && message.DeveloperCode != null)
                    objResposeDetail.developerCode = message.DeveloperCode;
                else
                    objResposeDetail.developerCode = code;
            }
            else
            {
                // A successful entry always ends with all four text fields empty.
                objResposeDetail.code = "";
                objResposeDetail.title = "";
                objResposeDetail.description = "";
                objResposeDetail.developerCode = "";
            }

			return objResposeDetail;
		}
	}
}
