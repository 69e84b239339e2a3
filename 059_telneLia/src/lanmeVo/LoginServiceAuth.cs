/*
 * Logs a user in by posting one JSON body that chains two server resources, a prefetch call and an
 * authenticate call, and turns the reply into state on the shared client and app objects.
 * CustomizeRequest builds the body and sets the client cookie. GetURLRequest opens the POST with
 * that cookie plus session cookies taken from the app, and starts the async request-stream write.
 * ValidateResponse parses the reply into the serializedResponse field, calls ParseReceiveData on
 * it, stores tokens and login type on success, and hands the result to the delegate.
 * ClearConnection can abort the request once the request-stream callback has stored its async
 * result.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using lanmeVo.DataType_Classes;
using System.Security.Cryptography;
using lanmeVo.WebServices.Common_Response;
using lanmeVo.WebServices.Specific_Services;
using Newtonsoft.Json;
using Microsoft.Phone.Shell;
using lanmeVo.Strings;
using lanmeVo.Resources;
using lanmeVo.WebServices;
using lanmeVo.Types;
using System.Windows.Controls.Primitives;
using lanmeVo.Common_Classes;

namespace lanmeVo
{
    /// <summary>
    /// Login request whose public serializedResponse field keeps the last parsed reply in the
    /// success shape, whichever shape the server actually sent.
    /// </summary>
    public class LoginServiceAuth : BaseService<IResponseHandler>
    {
        /// <summary>
        /// Set only in GetRequestStreamCallback, so ClearConnection has nothing to abort until that
        /// callback has run.
        /// </summary>
        IAsyncResult asynchResult;
        public telneLia.Model.SimplifiedLoginWSResponse serializedResponse ;
        public telneLia.Model.SimplifiedLoginWSResponseMsg serializedResponseMsg;

        /// <summary>
        /// WebServiceName is the path that GetURLRequest appends to webServiceURL.WEB_SERVICE_URL.
        /// </summary>
        public LoginServiceAuth(webServiceClient webServ) : base(webServ) { WebServiceName = "/best/resources/unauth/common/concurrent/resource/invoke"; }
        
        /// <summary>
        /// Returns the JSON body as a string built by concatenation. It also sets
        /// webServiceClientObject.cookies, which GetURLRequest copies into its cookie container.
        /// </summary>
        public override String CustomizeRequest()
        {
            // set lanmeVo cookie
            webServiceClientObject.cookies = new Cookie("lanmeVo", "12345");

            string lUserId = null;
            string lToken = null;
            string lPassword = null;
            // A remembered login on the app takes priority over the ID on the client object. In
            // both branches the chosen ID is also copied to loginIdCTN.
            if (((telneLia.App)Application.Current).currentLogin != null)
            {
                lUserId = ((telneLia.App)Application.Current).currentLogin.UserName;
                ((telneLia.App)Application.Current).loginIdCTN = ((telneLia.App)Application.Current).currentLogin.UserName;
                // An empty client password means token login, and the body then carries
                // AuthenticationToken instead of Password. The password is read from the client
                // object in both branches, so a typed password overrides a stored token; it must
                // not be null here.
                if (webServiceClientObject.password.Length == 0)
                    lToken = ((telneLia.App)Application.Current).currentLogin.LoginToken;
                else
                    lPassword = webServiceClientObject.password;
            }
            else
            {
                lUserId = webServiceClientObject.loginID;
                ((telneLia.App)Application.Current).loginIdCTN = webServiceClientObject.loginID;
                if (webServiceClientObject.password.Length == 0)
                    lToken = webServiceClientObject.loginToken;
                else
                    lPassword = webServiceClientObject.password;
            }
            // The body is an object with a ResourceRequestDetails array of two entries, an async
            // prefetch for the user and a synchronous authenticate call asking for web and
            // authentication tokens, followed by a top-level CommonData.
            string preSLReq = "";
            preSLReq = "{";
            preSLReq += "\"ResourceRequestDetails\":[{";
            preSLReq += "\"Async\":\"true\",";
            preSLReq += "\"ResourceInput\":{";
            preSLReq += "\"CommonData\":{";
            preSLReq += "\"AppVersion\":\"" + webServiceURL.APP_VERSION + "\",";
            preSLReq += "\"AppName\":\"Win-LANMEVO\"},";
            preSLReq += "\"UserId\":\"" + lUserId + "\"},";
            preSLReq += "\"URI\":\"unauth/login/prefetch/invoke\"},";
            preSLReq += "{\"Async\":\"false\",";
            preSLReq += "\"ResourceInput\":{";
            preSLReq += "\"WebTokenRequired\":\"true\",";
            preSLReq += "\"UserId\":\"" + lUserId + "\",";
            preSLReq += "\"CommonData\":{";
            preSLReq += "\"AppVersion\":\"" + webServiceURL.APP_VERSION + "\",";
            preSLReq += "\"AppName\":\"Win-LANMEVO\"},";
            preSLReq += "\"AuthenticationTokenRequired\":\"true\",";

            // Backslashes are escaped before quotes so that the backslashes added for quotes are
            // not doubled again; e.g. the password ab"c is written as ab\"c. The token is inserted
            // as is.
            if (lPassword != null)
                preSLReq += "\"Password\":\"" + lPassword.Replace("\\", "\\\\").Replace("\"", "\\\"");
            else
                preSLReq += "\"AuthenticationToken\":\"" + lToken;

            // Closes the password or token string and the ResourceInput object together, so both
            // branches above leave the value's closing quote to this line.
            preSLReq += "\"},";
            preSLReq += "\"URI\":\"unauth/login/authenticate/user\"}],";
            preSLReq += "\"CommonData\":{\"AppVersion\":\"" + webServiceURL.APP_VERSION + "\",\"AppName\":\"Win-LANMEVO\"}";
            preSLReq += "}";
            lanmeVoDebug.WriteLine(
                "LoginServiceAuth -> SLReq prepared for user " + lUserId);

            return preSLReq;
        }

        /// <summary>
        /// Creates the POST and attaches these cookies: the one set in CustomizeRequest, dss_stack
        /// and BESTSESSIONID from the app, and acsil=y right after a mobile registration login.
        /// </summary>
        protected override void GetURLRequest()
        {

            string fURL = webServiceURL.WEB_SERVICE_URL + WebServiceName;
            lanmeVoDebug.WriteLine("BaseService -> GetURLRequest : Server URL {0}", fURL);

            try
            {
                this.httpWebRequest = (HttpWebRequest)WebRequest.Create(fURL);
                this.httpWebRequest.Method = "POST";
                this.httpWebRequest.Accept = "application/json";
                this.httpWebRequest.ContentType = "application/json";
                //ADD Request Header
                this.httpWebRequest.Headers["Pragma"] = "no-cache";
                this.httpWebRequest.Headers["Cache-Control"] = "no-cache=set-cookie";
                this.httpWebRequest.Headers["Expires"] = "-1";
                this.httpWebRequest.Headers["X-Requested-By"] = "LANMEVO";

                // A new container for each request, so only the cookies added below are sent.
                this.httpWebRequest.CookieContainer = new CookieContainer();
                this.httpWebRequest.CookieContainer.Add(new Uri(fURL),
                        new Cookie(webServiceClientObject.cookies.Name, webServiceClientObject.cookies.Value));
                this.httpWebRequest.CookieContainer.Add(new Uri(fURL),
                        new Cookie("dss_stack", ((telneLia.App)Application.Current).dssStack));
                this.httpWebRequest.CookieContainer.Add(new Uri(fURL),
                        new Cookie("BESTSESSIONID", ((telneLia.App)Application.Current).sessionId));
                lanmeVoDebug.WriteLine(
                    "dss_stack value: " + ((telneLia.App)Application.Current).dssStack);
                lanmeVoDebug.WriteLine(
                    "BESTSESSIONID value" + (String.IsNullOrEmpty(((telneLia.App)Application.Current).sessionId) ? " missing" : " set"));
                // The flag is cleared as soon as it is used, so only the first login request after
                // mobile registration carries acsil.
                if (((telneLia.App)Application.Current).hasLogginFromMobileRegister == true)
                {
                    this.httpWebRequest.CookieContainer.Add(new Uri(fURL),
                            new Cookie("acsil", "y"));
                    ((telneLia.App)Application.Current).hasLogginFromMobileRegister = false;
                }

                // Writing the body continues in GetRequestStreamCallback. The request itself is
                // passed as the async state, and ClearConnection later casts it back to abort.
                this.httpWebRequest.BeginGetRequestStream(new AsyncCallback(GetRequestStreamCallback), httpWebRequest);
            }
            catch (Exception e)
            {
                // Errors while creating the request are only logged, and no delegate method is
                // called from here.
                lanmeVoDebug.WriteLine("BaseService -> GetURLRequest : error " + e.ToString());
            }
        }

        protected override void GetRequestStreamCallback(IAsyncResult asynchronousResult)
        {
            lanmeVoDebug.WriteLine("LoginServiceAuth -> GetRequestStreamCallback : ");

            // Stored before the base call continues the flow, so ClearConnection can reach the
            // HttpWebRequest through AsyncState.
            asynchResult = asynchronousResult;

            base.GetRequestStreamCallback(asynchronousResult);
        }
        /// <summary>
        /// Tries the success shape first. If it fails to deserialize, tries the error shape and
        /// copies it into a SimplifiedLoginWSResponse, so later code sees one type. If both fail,
        /// the delegate is told through NetworkErrorCall.
        /// </summary>
        protected override void ValidateResponse(string responseString)
        {
            telneLia.Model.AuthentResponse authentResponse;
            telneLia.Model.AuthentResponseError authentResponseError;
            telneLia.Model.SimplifiedLoginWSResponseError simplifiedLoginWSResponseError;

            try
            {
                // A response without the AuthenticationResponse wrapper is parsed as the flat
                // shape below.
                authentResponse = JsonConvert.DeserializeObject<telneLia.Model.AuthentResponse>(responseString);


                if (authentResponse.AuthenticationResponse == null)
                {
                    serializedResponse = JsonConvert.DeserializeObject<telneLia.Model.SimplifiedLoginWSResponse>(responseString);
                }
                else
                {
                    // After either branch, the token and server ID are copied to the app. A null
                    // CommonData here throws, which sends control to the error-shape path below.
                    serializedResponse = authentResponse.AuthenticationResponse;
                }
                ((telneLia.App)Application.Current).webTokenCTN = serializedResponse.AuthenticationToken;
                ((telneLia.App)Application.Current).serverIdCTN = serializedResponse.CommonData.ServerId;
            }
            catch (Exception)
            {
                try
                {

                    // In the error shape, Result.Messages is a single message rather than a list.
                    // A reply shaped this way can make the success-shape parse above fail.
                    authentResponseError = JsonConvert.DeserializeObject<telneLia.Model.AuthentResponseError>(responseString);
                    simplifiedLoginWSResponseError = new telneLia.Model.SimplifiedLoginWSResponseError();

                    if (authentResponseError.AuthenticationResponse == null)
                    {
                        simplifiedLoginWSResponseError = JsonConvert.DeserializeObject<telneLia.Model.SimplifiedLoginWSResponseError>(responseString);
                    }
                    else
                    {
                        simplifiedLoginWSResponseError = authentResponseError.AuthenticationResponse;
                    }
                    // Copies each error-shape field into a new success-shape object so that
                    // ParseReceiveData and the checks below see one type. The single message
                    // becomes a one-item list, and Messages stays null when it is absent.
                    serializedResponse = new telneLia.Model.SimplifiedLoginWSResponse();
                    serializedResponse.Result = new telneLia.Model.SimplifiedLoginWSResponseResult();
                    serializedResponse.Result.Status = simplifiedLoginWSResponseError.Result.Status;
                    serializedResponse.Result.Code = simplifiedLoginWSResponseError.Result.Code;
                    serializedResponse.Result.Description = simplifiedLoginWSResponseError.Result.Description;
                    if (simplifiedLoginWSResponseError.Result.Messages != null)
                    {
                        serializedResponse.Result.Messages = new List<telneLia.Model.SimplifiedLoginWSResponseMsg>();
                        serializedResponse.Result.Messages.Add(simplifiedLoginWSResponseError.Result.Messages);
                    }
                    serializedResponse.CommonData = new telneLia.Model.SimplifiedLoginWSResponseCommonData();
                    serializedResponse.CommonData.ServerId = simplifiedLoginWSResponseError.CommonData.ServerId;
                    serializedResponse.CommonData.TimeStamp = simplifiedLoginWSResponseError.CommonData.TimeStamp;
                    serializedResponse.AuthenticatedSuccessfully = simplifiedLoginWSResponseError.AuthenticatedSuccessfully;
                    serializedResponse.AuthenticationToken = simplifiedLoginWSResponseError.AuthenticationToken;
                    serializedResponse.WebToken = simplifiedLoginWSResponseError.WebToken;
                    serializedResponse.LoginID = simplifiedLoginWSResponseError.LoginID;
                    serializedResponse.LoginType = simplifiedLoginWSResponseError.LoginType;
                    serializedResponse.EToken = simplifiedLoginWSResponseError.EToken;
                    serializedResponse.RequiredInterstitial = simplifiedLoginWSResponseError.RequiredInterstitial;
                }
                catch (Exception e)
                {
                    lanmeVoDebug.WriteLine("LoginServiceAuth -> GetResponseCallback : JSON parser error : {0}", e.ToString());
                    // When neither shape parses, NetworkErrorCall replaces the normal reply, and
                    // the return skips the responseCall below.
                    NetworkErrorCall();
                    return;
                }
            }

            // Must run after serializedResponse is set, because ParseReceiveData reads it and may
            // change the app's upgradeMessageType.
            CommonResponse fCommonResponse = ParseReceiveData();

            // An EToken counts as a login even when AuthenticatedSuccessfully is not true. Both
            // cases store the tokens and server ID on the client.
            if (serializedResponse.AuthenticatedSuccessfully == true || serializedResponse.EToken != null)
            {
                webServiceClientObject.loginToken = serializedResponse.AuthenticationToken;
                webServiceClientObject.authToken = serializedResponse.WebToken;
                webServiceClientObject.serverID = serializedResponse.CommonData.ServerId;

                // The login type comes from the server only when no remembered login exists. For
                // example, "UVERSE" picks the "U-verse" entry, and any other or null value falls
                // back to "Wireless". Each lookup takes index 0, so the named type must exist in
                // LoginsVM.
                if (((telneLia.App)Application.Current).currentLogin == null)
                {
                    switch (serializedResponse.LoginType)
                    {
                        case "MOBILE":
                            webServiceClientObject.loginType = telneLia.App.LoginsVM.FindLoginTypeByName("Wireless")[0];
                            break;
                        case "UVERSE":
                            webServiceClientObject.loginType = telneLia.App.LoginsVM.FindLoginTypeByName("U-verse")[0];
                            break;
                        case "TELCO":
                            webServiceClientObject.loginType = telneLia.App.LoginsVM.FindLoginTypeByName("Wireline")[0];
                            break;
                        case "SLID":
                            webServiceClientObject.loginType = telneLia.App.LoginsVM.FindLoginTypeByName("SLID")[0];
                            break;
                        default:
                            webServiceClientObject.loginType = telneLia.App.LoginsVM.FindLoginTypeByName("Wireless")[0];
                            break;
                    }
                    lanmeVoDebug.WriteLine("LoginServiceAuth -> ValidateResponse : login type : " + webServiceClientObject.loginType.Name
                                                                                 + " original :" + serializedResponse.LoginType + ":");
                }
                // An EToken overrides any type chosen above with GoPhone and replaces loginToken,
                // including when a remembered login skipped the switch.
                if (serializedResponse.EToken != null)
                {
                    webServiceClientObject.loginType = telneLia.App.LoginsVM.FindLoginTypeByName("GoPhone")[0];
                    webServiceClientObject.loginToken = serializedResponse.EToken;

                    if (webServiceClientObject.IsSavePassword == true)
                    {
                        ((telneLia.App)Application.Current).savePasswordSelected = true;
                    }
                }

                // Login ID data is written only on this success path; failed logins go straight to
                // the delegate.
                ApplicationInfo.WriteLoginID(webServiceClientObject);
            }
            // call delegate
            Type tClassType = callDelegateObject.GetType();
            // The delegate is called by reflection on a public method named responseCall, which
            // its type must define. Successful and failed replies both arrive through this call.
            tClassType.GetMethod("responseCall").Invoke(callDelegateObject, new object[] { fCommonResponse });
        }
        /// <summary>
        /// Scans every message for the upgrade display codes: RESLGN0107 sets SOFT_BLOCK and
        /// RESLGN0108 sets HARD_BLOCK. A later matching message wins over an earlier one, and other
        /// codes leave upgradeMessageType unchanged.
        /// </summary>
        protected override CommonResponse ParseReceiveData()
        {
            if (serializedResponse.Result.Messages != null)
            {
                for (int i = 0; i < serializedResponse.Result.Messages.Count; i++)
                {
                    if (serializedResponse.Result.Messages[i].DisplayCode != null)
                    {
                        if (serializedResponse.Result.Messages[i].DisplayCode.Equals("RESLGN0107"))
                        {
                            ((telneLia.App)Application.Current).upgradeMessageType = telneLia.App.UpgrageMessageType.SOFT_BLOCK;
                        }
                        else if (serializedResponse.Result.Messages[i].DisplayCode.Equals("RESLGN0108"))
                        {
                            ((telneLia.App)Application.Current).upgradeMessageType = telneLia.App.UpgrageMessageType.HARD_BLOCK;
                        }
                    }
                }
            }

            return CommonResponse.ExtractCommonResponse(serializedResponse );
        }
        /// <summary>
        /// Aborts the in-flight request through the stored async state. Before the request-stream
        /// callback has run, there is nothing to abort.
        /// </summary>
        public void ClearConnection()
        {
            if (asynchResult != null)
            {
                HttpWebRequest request = (HttpWebRequest)asynchResult.AsyncState;
                request.Abort();
            }
        }
    }
}
