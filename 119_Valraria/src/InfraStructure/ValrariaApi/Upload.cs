/*
 * Builds request URLs for the video upload calls: quota lookup, ticket request, chunk
 * verification, upload completion and ticket check. Each method fills a fresh dictionary with
 * api_method, the format entry and any ticket or filename values. It then returns the string from
 * BuildRequestUrl.GetRequestUrl with OAuthMessageType.Other and GET. Unlike most album and video
 * builders, none of these methods take a fail flag or validate input, so null or empty values go
 * into the dictionary unchanged.
 */
using System.Collections.Generic;
using Valraria.Constants;
using Valraria.InfraStructure.Utilities;
using Valraria.InfraStructure.Utilities.Enum;

namespace Valraria.InfraStructure.ValrariaApi
{
    public class Upload
    {
        #region Constants
        private const string getQuotaMethod = "valraria.videos.upload.getQuota";
        private const string getTicketMethod = "valraria.videos.upload.getTicket";
        private const string getVerifyMethod = "valraria.videos.upload.verifyChunks";
        private const string getCompleteUploadMethod = "valraria.videos.upload.complete";
        private const string getCheckTicketMethod = "valraria.videos.upload.checkTicket";
        #endregion

        /// <summary>
        /// Takes no arguments, so its URL differs from GetTicketUrl's only in api_method.
        /// </summary>
        public static string GetQuotaUrl()
        {
            var paramVariables = new Dictionary<string, string>()
            {
                {"api_method",getQuotaMethod},
                {"format={0}",GlobalConstants.ResponseFormatContentType}
            };
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        public static string GetTicketUrl()
        {
            var paramVariables = new Dictionary<string, string>()
            {
                {"api_method",getTicketMethod},
                {"format={0}",GlobalConstants.ResponseFormatContentType}
            };
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        /// <summary>
        /// The caller's ticketId is placed under ticket_id. VerifyChunksUrl and CheckTicketUrl
        /// build the same entries apart from api_method.
        /// </summary>
        public static string VerifyChunksUrl(string ticketId)
        {
            var paramVariables = new Dictionary<string, string>()
            {
                {"api_method",getVerifyMethod},
                {"format={0}",GlobalConstants.ResponseFormatContentType},
                {"ticket_id={0}",ticketId}
            };
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        /// <summary>
        /// Adds filename alongside ticket_id; both are passed through as given, including null.
        /// </summary>
        public static string CompleteUploadUrl(string ticketId, string filename)
        {
            var paramVariables = new Dictionary<string, string>()
            {
                {"api_method",getCompleteUploadMethod},
                {"format={0}",GlobalConstants.ResponseFormatContentType},
                {"ticket_id={0}",ticketId},
                {"filename={0}",filename}
            };
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }

        public static string CheckTicketUrl(string ticketId)
        {
            var paramVariables = new Dictionary<string, string>()
            {
                {"api_method",getCheckTicketMethod},
                {"format={0}",GlobalConstants.ResponseFormatContentType},
                {"ticket_id={0}",ticketId}
            };
            return BuildRequestUrl.GetRequestUrl(paramVariables, OAuthMessageType.Other, "GET");
        }
    }
}
