using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace telneLia.Model
{
    /// <summary>
    /// The purpose of this class is to create request for Simplified Login WS.
    /// </summary>
    public class SimplifiedLoginWSRequest
    {
        public Dictionary<string, string> CommonData { get; set; }
        public string UserId { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Newtonsoft.Json calls ShouldSerialize methods, so exactly one credential is sent: the
        /// password only when there is no token, and the token whenever one is set.
        /// </summary>
        public bool ShouldSerializePassword() { return this.AuthenticationToken == null; }
        public string AuthenticationToken { get; set; }
        /// <summary>
        /// An empty token string is still sent, and when a token is set the password is left out.
        /// </summary>
        public bool ShouldSerializeAuthenticationToken() { return this.AuthenticationToken != null; }
        /// <summary>
        /// These flags are strings, not bools, so they are sent as whatever text the caller sets.
        /// </summary>
        public string AuthenticationTokenRequired { get; set; }
        public string WebTokenRequired { get; set; }
    }
    /// <summary>
    /// The purpose of this class is to have response from Simplified Login WS.
    /// </summary>
    public class SimplifiedLoginWSResponse
    {
        public SimplifiedLoginWSResponseResult Result { get; set; }
        public SimplifiedLoginWSResponseCommonData CommonData { get; set; }
        public Boolean AuthenticatedSuccessfully { get; set; }
        public string AuthenticationToken { get; set; }
        public string WebToken { get; set; }
        public string LoginID { get; set; }
        public string LoginType { get; set; }
        public string EToken { get; set; }
        public Boolean RequiredInterstitial {get;set;}
    }
    /// <summary>
    /// The purpose of this class is to have response(error) from Simplified Login WS, contains the error structure information.
    /// </summary>
    public class SimplifiedLoginWSResponseError
    {
        /// <summary>
        /// This error form exists because the error reply carries Result.Messages as a single
        /// object, while the success reply uses a list.
        /// </summary>
        public SimplifiedLoginWSResponseResultError Result { get; set; }
        public SimplifiedLoginWSResponseCommonData CommonData { get; set; }
        public Boolean AuthenticatedSuccessfully { get; set; }
        public string AuthenticationToken { get; set; }
        public string WebToken { get; set; }
        public string LoginID { get; set; }
        public string LoginType { get; set; }
        public string EToken { get; set; }
        public Boolean RequiredInterstitial { get; set; }
    }
    /// <summary>
    /// The purpose is this class is to have Common Data structure which is common across all Web Service Response.
    /// </summary>
    public class SimplifiedLoginWSResponseCommonData
    {
        public string ServerId { get; set; }
        public string TimeStamp { get; set; }
    }
    /// <summary>
    /// The purpose of this class is to have outer structure of Simplified Login WS Response (Root)
    /// </summary>
    public class AuthentResponse
    {
        /// <summary>
        /// The root object wraps everything under an AuthenticationResponse property.
        /// </summary>
        public SimplifiedLoginWSResponse AuthenticationResponse { get; set; }
    }
    /// <summary>
    /// The purpose of this class is to have outer structure of Simplified Login WS Response (Root) for Error Scenario.
    /// </summary>
    public class AuthentResponseError
    {
        /// <summary>
        /// The same root as AuthentResponse, used when the reply is in the error shape.
        /// </summary>
        public SimplifiedLoginWSResponseError AuthenticationResponse { get; set; }
    }
    /// <summary>
    /// The purpose is this class is to have Error structure for Simplified Login WS Response (Inner-Most Level's Peer)
    /// </summary>
    public class SimplifiedLoginWSResponseMsg      
    {
        public string Type { get; set; }
        public string DeveloperCode { get; set; }
        public string DisplayCode { get; set; }
        public string EnglishLongMessage { get; set; }
        public string EnglishShortMessage { get; set; }
        public string SpanishShortMessage { get; set; }
        public string SpanishLongMessage { get; set; }
    }
    /// <summary>
    /// The purpose is this class is to have Error structure for Simplified Login WS Response (Inner-Most Level)
    /// </summary>
    public class SimplifiedLoginWSResponseResult
    {
        /// <summary>
        /// A list in the success form; compare SimplifiedLoginWSResponseResultError.
        /// </summary>
        public List<SimplifiedLoginWSResponseMsg> Messages;
        public string Status { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
    }
    /// <summary>
    /// The purpose is this class is to have Error structure for Simplified Login WS Response (Inner-Most Level) for Error Scenario
    /// </summary>
    public class SimplifiedLoginWSResponseResultError
    {
        public SimplifiedLoginWSResponseMsg Messages;
        public string Status { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        
    }
}
