/*
 * Turns three subscription intents into SOAP requests and hands each server reply back to the
 * caller as an intent. onCreate reads the endpoint and registers the service for the actions.
 * onReceiveIntent stores the action and the caller's callback in fields, reloads the SOAP
 * templates through loadSoapInfo, fills template placeholders and sends the packet through
 * makeRequest. The connection then calls GotResponse, which parses the reply according to the
 * stored action and posts the result intent to the UI dispatcher. Because the action and callback
 * live in single fields, each reply is parsed and delivered using whichever request was received
 * last.
 */
using com.quavizo.MelvoBex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Serialization;
using com.tortatra.app;
using com.tortatra.basis;
using com.tortatra.service;
using com.tortatra.service.impl;
using com.tortatra.soap;
using com.tortatra.soap.exception;
using com.tortatra.soap.soapclasses;
using com.tortatra.soap.transport;
using com.tortatra.utils;
using System.Windows;
using System.IO.IsolatedStorage;
using System.IO.Compression;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Windows.Threading;
using com.quavizo.app;

namespace com.quavizo
{
    public class SubscribeServiceManager : BAbstractServiceComponent, IIntentReceiver, IIntentResponder
    {
        // Logs TAG
        private const string TAG = "SubscribeServiceManager - ";

        /// <summary>
        /// Appended to an action name to form the matching response name; for example
        /// ACTION_GET_TERMS_AND_CONDITIONS + ".response" gives RESPONSE_GET_TERMS_AND_CONDITIONS.
        /// </summary>
        private const string RESPONSE_POSTFIX = ".response";

        /*-----------------------------BEGIN Actions ---------------------------*/

        public static readonly string ACTION_IS_VALID_SUBSCRIBER = BAppConfig.INTENT + "app.service.SubscribeServiceManager.actionisValidSubscriber";

        public const string METHOD_IS_VALID_SUBSCRIBER = "isValidSubscriber";

        public static readonly string ACTION_INITIATE_SUBSCRIBER = BAppConfig.INTENT + "app.service.SubscribeServiceManager.actioninitiateSubscriber";

        public const string METHOD_INITIATE_SUBSCRIBER = "initiateSubscriber";

        public static readonly string ACTION_GET_TERMS_AND_CONDITIONS = BAppConfig.INTENT + "app.service.SubscribeServiceManager.actiongetTermsAndConditions";

        public const string METHOD_GET_TERMS_AND_CONDITIONS = "getTermsAndConditions";

        public static readonly string ACTION_CANCEL_PROVISIONING = BAppConfig.INTENT + "app.service.SubscribeServiceManager.actioncancelProvisioning";

        public const string METHOD_CANCEL_PROVISIONING = "cancelProvisioning";

        public static readonly string SUBSCRIBER_VERSIONID = BAppConfig.INTENT + "app.service.SubscribeServiceManager.action" + SUBSCRIBER_VERSIONID;

        /*-----------------------------END Actions ---------------------------*/

        /*-----------------------------BEGIN Rsponse - errors codes ---------------------------*/

        /**
         * ERRORCODE when the number is inactive
         */
        public const string ERROR_INACTIVE = "10401";

        /**
         * prepaid sim
         * */
        public const string ERROR_PREPAID = "10402";

        /**
         * cru error
         * */
        public const string ERROR_CRU = "152";

        /// <summary>
        /// Used as both fault code and status in the generic fault intent that GotResponse sends
        /// when no specific result intent was built or when parsing threw.
        /// </summary>
        public const string ERROR_OTHER = "10450";

        /*-----------------------------END Rsponse - errors codes ---------------------------*/

        /*-----------------------------BEGIN Responses ---------------------------*/

        public static readonly string RESPONSE_IS_VALID_SUBSCRIBER = ACTION_IS_VALID_SUBSCRIBER + RESPONSE_POSTFIX;
        public static readonly string RESPONSE_INITIATE_SUBSCRIBER = ACTION_INITIATE_SUBSCRIBER + RESPONSE_POSTFIX;
        public static readonly string RESPONSE_GET_TERMS_AND_CONDITIONS = ACTION_GET_TERMS_AND_CONDITIONS + RESPONSE_POSTFIX;


        public static readonly string VALIDSUB = "true";
        public static readonly string INVALIDSUB = "false";

        /// <summary>
        /// Action names of the error intents. Unlike the RESPONSE_ names above, they are fixed
        /// strings, so a caller tells errors from results by the intent action rather than by the
        /// request it made.
        /// </summary>
        public static readonly string RESPONSE_SOAP_FAULT_EXCEPTION = "FaultResponse.response";
        public static readonly string RESPONSE_EXCEPTION = "Exception.response";
        public static readonly string RESPONSE_EXCEPTION_ERROR_CODE = "ExceptionErrorCode.response";

        /// <summary>
        /// Key under which the caller places its System.Action&lt;Intent, Exception&gt; callback in
        /// the request intent. onReceiveIntent casts the value directly, so a value of another type
        /// throws InvalidCastException.
        /// </summary>
        public static readonly string CALLBACK_ACTION = "callback_action";

        public static readonly string RESPONSE_GET_TERMS_AND_CONDITIONS_OBJECT = "TermsObject";
        public static readonly string RESPONSE_GET_TERMS_AND_CONDITIONS_VERSIONID = "VersionID";
        public static readonly string RESPONSE_GET_TERMS_AND_CONDITIONS_LANG = "Lang";
        public static readonly string RESPONSE_GET_TERMS_AND_CONDITIONS_TEXT = "Text";

        /// <summary>
        /// Key of the extra that carries the HttpStatusCode read after an initiateSubscriber reply,
        /// not a value parsed from the reply body.
        /// </summary>
        public static readonly string RESPONSE_INITIATE_SUBSCRIBER_STATUS = "InitiateSubStatus";

        public static readonly string RESPONSE_IS_VALID_SUBSCRIBER_RESULT = "ValidSubResult";

        /// <summary>
        /// Keys filled from FaultResponse. The generic error intent uses the same keys, with
        /// ERROR_OTHER as code and status and empty strings for the message and the fault string.
        /// </summary>
        public static readonly string RESPONSE_SOAPFAULT_FAULTCODE = "faultcode";
        public static readonly string RESPONSE_SOAPFAULT_FAULTSTRING = "faultstring";
        public static readonly string RESPONSE_SOAPFAULT_FAULTDETAIL = "detail";
        public static readonly string RESPONSE_SOAPFAULT_FAULTSTATUS = "status";
        public static readonly string RESPONSE_SOAPFAULT_FAULTMESSAGE = "message";

        /*-----------------------------END Responses ---------------------------*/

        /*-----------------------------BEGIN Parameters ---------------------------*/

        public const string PARAMETER_URL = "soap_url";
        /// <summary>
        /// Set from configuration in onCreate, then overwritten on each request by loadSoapInfo
        /// when the debug sync configuration names one of its known environments.
        /// </summary>
        private string mSoapUrl;

        public const string PARAMETER_NAMESPACE = "soap_namespace";
        private string mSoapNamespace;

        /*-----------------------------END Parameters ---------------------------*/

        /**
         * Define the file path of the soap API messages.
         * */
        public static readonly string SOAPCALL_FILEPATH = "soap/xml/SOAPCalls.xml";

        protected internal PhoneStateManager.PhoneStateShareObject mPhoneStateShareObject;

        protected internal Context mContext;

        /// <summary>
        /// Becomes true once registerContentObserver has run; unregisterContentObserver unregisters
        /// only when it is set.
        /// </summary>
        protected internal Boolean mRegistered;

        /// <summary>
        /// Raw text of the SOAP call definitions resource, reread and reparsed on every request by
        /// loadSoapInfo.
        /// </summary>
        protected internal string mSoapCallsData;

        /// <summary>
        /// Soap packet parser for connection calls.
        /// </summary>
        protected internal SoapPacketConstructor mSoapPacketConstructor;

        /// <summary>
        /// Call back that is called when soap response is got.
        /// </summary>
        protected internal Action<string, Exception> mResponseGotAction;

        /// <summary>
        /// Soap connection object for communication with server.
        /// </summary>
        protected internal BSoapHttpConnection mCallManager;

        /// <summary>
        /// Action of the request last received. GotResponse compares it with the ACTION_ constants
        /// to choose the parser, so a new intent that arrives before the reply changes how that
        /// reply is parsed.
        /// </summary>
        protected internal string mRequstedMethod;

        /// <summary>
        /// Holds response packet intent.
        /// </summary>
        protected internal Intent mOutIntent;

        /// <summary>
        /// Call back of the caller that receives the response intent.
        /// </summary>
        private System.Action<Intent, Exception> mCallBackAction;

        public override ShareObject ShareObject
        {
            get
            {
                return (mPhoneStateShareObject);
            }
        }

        /// <summary>
        /// Always true, whether or not onStart has run.
        /// </summary>
        public override bool Started
        {
            get
            {
                return true;
            }
        }

        public override void onCreate(IServiceManager serviceManager, ServiceParserConfig.TServiceParameters a_ConfigParams,
                Dictionary<string, ShareObject> a_ShareObjects)
        {
            // gets
            mContext = (Context) serviceManager.getContext();

            // Registration needs mContext, so it must follow the assignment above. Intents can
            // arrive from this point on, before the URL and namespace below are read.
            registerContentObserver();

            CyraRel appConfig = new CyraRel();

            // Loading parameters
            mSoapUrl = a_ConfigParams.getString(PARAMETER_URL);
            mSoapNamespace = a_ConfigParams.getString(PARAMETER_NAMESPACE);
        }

        public override void onStart(object a_BundleParams) { }

        public override void onDestroy()
        {
            unregisterContentObserver();
        }

        public override void onUpgrade(int a_OldVersion, int a_NewVersion)
        {
            // nothing to do
        }

        public override object onBind(object a_Intent)
        {
            return (null);
        }

        /// <summary>
        /// Builds and sends the SOAP request for one incoming action. The action and callback are
        /// saved in fields first because GotResponse runs later and needs both. loadSoapInfo must
        /// come before packet building because it sets up the packet constructor, the response
        /// handler and the URL used below.
        /// </summary>
        public void onReceiveIntent(Intent a_Intent)
        {
            // Stays empty if the action matches none of the three branches, and the empty string
            // is then passed to the connection as the request body.
            string soapPacket = "";
            mRequstedMethod = a_Intent.getAction();

            // get callback action
            Object objectCallbackAction;
            // TryGetValue leaves objectCallbackAction null when the key is missing, and the cast
            // accepts null, so the callback field is then null.
            a_Intent.Parameters.TryGetValue(CALLBACK_ACTION, out objectCallbackAction);
            mCallBackAction = (System.Action <Intent, Exception>) objectCallbackAction;

            loadSoapInfo();

            // getTermsAndConditions method.
            if (a_Intent.getAction().Equals((ACTION_GET_TERMS_AND_CONDITIONS)))
            {
                soapPacket = mSoapPacketConstructor.GetRequestPacket(SoapPacketConstructor.RequestTag.SOAP_TERMSANDCONDITIONSREQ);
                // Refreshes the device language before it is read. A DisplayLanguage that contains
                // the lowercase text "spanish" (string.Contains is case sensitive) selects
                // SPANISH; any other value selects ENGLISH.
                DeviceLanguage.CurrentPhoneLanguage();
                if(DeviceLanguage.DisplayLanguage.Contains("spanish"))
                {
                    Log.d(TAG, "Spanish");
                    // Replace swaps every occurrence of the KEY_LANGUAGE placeholder in the
                    // template text.
                    soapPacket = soapPacket.Replace("KEY_LANGUAGE", "SPANISH");
                }
                else
                {
                    Log.d(TAG, "English");
                    soapPacket = soapPacket.Replace("KEY_LANGUAGE", "ENGLISH");
                }
            }

            // initiateSubscriber method.
            if (a_Intent.getAction().Equals((ACTION_INITIATE_SUBSCRIBER)))
            {
                soapPacket = mSoapPacketConstructor.GetRequestPacket(SoapPacketConstructor.RequestTag.SOAP_INITIATESUBSCRIBERREQ);
                Object versionid = null;
                // With no version id supplied, the KEY_VERSIONID placeholder stays in the packet.
                // Otherwise its ToString form is used; for example, a value of 2.1 turns
                // KEY_VERSIONID into "2.1".
                a_Intent.Parameters.TryGetValue(SUBSCRIBER_VERSIONID, out versionid);
                if(versionid != null)
                {
                    soapPacket = soapPacket.Replace("KEY_VERSIONID", versionid.ToString());
                }
            }

            // IsValidSubscriber method.
            if (a_Intent.getAction().Equals((ACTION_IS_VALID_SUBSCRIBER)))
            {
                soapPacket = mSoapPacketConstructor.GetRequestPacket(SoapPacketConstructor.RequestTag.SOAP_ISVALIDSUBSCBERSREQ);
            }

            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP_SRV", TAG + " Send soap request to : " + mSoapUrl);
            }
            // Soap request send to server
            mCallManager = new BSoapHttpConnection(mSoapUrl, soapPacket, this.mResponseGotAction, null);
            makeRequest();
        }

        public int onRespondIntent(Intent a_InIntent, Intent a_OutIntent)
        {
            return (0);
        }

        /// <summary>
        /// Registers the service as receiver and responder for the subscription intents.
        /// </summary>
        protected internal virtual void registerContentObserver()
        {
            // register for isValidSubscriber action
            var intentFilter = new IntentFilter(ACTION_IS_VALID_SUBSCRIBER);
            intentFilter.AddAction(ACTION_INITIATE_SUBSCRIBER);
            intentFilter.AddAction(ACTION_GET_TERMS_AND_CONDITIONS);

            // register service as intent receiver and responder
            mContext.registerIntentReceiver(this, intentFilter);
            mContext.registerIntentResponder(this, RESPONSE_GET_TERMS_AND_CONDITIONS);
            mContext.registerIntentResponder(this, RESPONSE_INITIATE_SUBSCRIBER);
            mContext.registerIntentResponder(this, RESPONSE_IS_VALID_SUBSCRIBER);

            mRegistered = true;
        }

        /// <summary>
        /// Unregister for intent receiver.
        /// </summary>
        private void unregisterContentObserver()
        {
            if (mRegistered)
            {
                mContext.unregisterIntentReceiver(this);
                mContext.unregisterIntentReceiver(this, ACTION_GET_TERMS_AND_CONDITIONS);
                mContext.unregisterIntentReceiver(this, ACTION_INITIATE_SUBSCRIBER);
                mContext.unregisterIntentReceiver(this, ACTION_IS_VALID_SUBSCRIBER);
            }
        }

        /// <summary>
        /// Sends the prepared soap request when a non wifi network is connected,
        /// otherwise reports an error code to the caller.
        /// </summary>
        private void makeRequest()
        {
            // if a non wifi network is connected then begins the request or
            // reports the network error
            Boolean isWifiNetwork = PhoneStateManager.isWifiNetWork(mContext);
            // The request is sent only on a connected network that is not Wi-Fi. On Wi-Fi the
            // callback gets a RESPONSE_EXCEPTION intent with code 8217; with no connection it gets
            // code 8218. Both go out synchronously on the calling thread with a null exception,
            // unlike replies, which go through the dispatcher.
            if (PhoneStateManager.isNetworkConnected(mContext))
            {
                if (!isWifiNetwork)
                {
                    // The reply arrives later through mResponseGotAction, which is GotResponse.
                    mCallManager.SendRequest();
                }
                else
                {
                    mCallBackAction(new Intent(RESPONSE_EXCEPTION).putExtra(RESPONSE_EXCEPTION_ERROR_CODE, 8217), null);
                }

            }
            else
            {
                mCallBackAction(new Intent(RESPONSE_EXCEPTION).putExtra(RESPONSE_EXCEPTION_ERROR_CODE, 8218), null);
            }
        }

        #region [ Load SOAP calls info to prepare SOAP calls.]

        /// <summary>
        /// Load SOAP calls info to prepare the SOAP calls, file path is soap/xml/SOAPCalls.xml
        /// </summary>
        private void loadSoapInfo()
        {
            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP_SRV", TAG + " loadSoapCallsData");
            }

            try
            {
                // load soap calls definition data
                StreamResourceInfo info = System.Windows.Application.GetResourceStream(new Uri(SOAPCALL_FILEPATH, UriKind.Relative));
                StreamReader stream = new StreamReader(info.Stream);
                mSoapCallsData = stream.ReadToEnd();
                // The packet constructor is a shared Instance, and each request sets its input
                // data and calls ParseRequestData on it again.
                mSoapPacketConstructor = SoapPacketConstructor.Instance;
                mSoapPacketConstructor.DataToParse = mSoapCallsData;
                mSoapPacketConstructor.ParseRequestData();
                // The connection created in onReceiveIntent takes this delegate, so it has to be
                // assigned before that point.
                mResponseGotAction = new Action<string, Exception>(GotResponse);
                // added for SOAP change for env setting BEGIN
                var syncConfig = DebugSettingsManager.getCurrSyncConfig();
                // A value that matches no case, null included, leaves mSoapUrl as it was, whether
                // it came from configuration or from an earlier request. For example, "prod"
                // switches the URL to getProdSoapUrl.
                switch (syncConfig)
                {
                    case "qa":
                        mSoapUrl = DebugSettingsManager.getQASoapUrl();
                        break;
                    case "prod":
                        mSoapUrl = DebugSettingsManager.getProdSoapUrl();
                        break;
                    case "preprod":
                        mSoapUrl = DebugSettingsManager.getPreProdSoapUrl();
                        break;
                    case "manual":
                        mSoapUrl = DebugSettingsManager.getManualSoapUrl();
                        break;
                    case "iot":
                        mSoapUrl = DebugSettingsManager.getIOTSoapUrl();
                        break;
                }
                // added for SOAP change for env setting END
            }
            catch (ArgumentException argex)
            {
                // Failures are only logged. Fields assigned before the failure keep their new
                // values, later ones keep their earlier values (null on the first call), and
                // onReceiveIntent continues either way.
                Log.e("PHONEBACKUP_SRV", TAG + "loadSoapCallsData : not able to parse", argex);
            }
            catch (Exception ex)
            {
                Log.e("PHONEBACKUP_SRV", TAG + "loadSoapCallsData : not able to parse", ex);
            }
        }
        #endregion

        #region [ GOT RESPONSE BLOCK]

        /// <summary>
        /// Get soap server url.
        /// </summary>
        /// <returns></returns>
        private String getSoapServerUrl()
        {
            // Returns mSoapUrl unchanged and logs it, in debug builds, only when it is non-null.
            if (mSoapUrl != null)
            {
                if (BAppConfig.DEBUG)
                {
                    Log.d(TAG + " getSyncAppStatusURL" + mSoapUrl);
                }
            }
            return mSoapUrl;
        }

        private string getSoapServerUrlWifi()
        {
            string url_wifi = null;
            if (TextUtils.isEmpty(mSoapUrl))
                url_wifi = mSoapUrl;
            else
                url_wifi = mSoapUrl;

            if (url_wifi != null)
            {
                if (BAppConfig.DEBUG)
                {
                    Log.d(TAG + "getSyncAppStatusUrlWifi " + mSoapUrl);
                }
            }

            return url_wifi;
        }

        /// <summary>
        /// Gets response from the server and parse and broadcast intents for all call
        /// backs.
        /// </summary>
        /// <param name="op"> response from the server in xml format </param>
        /// <param name="ex"> all executions in communications are returned in this exception handler
        ///          if any. </param>
        private void GotResponse(string op, Exception ex)
        {
            // outIntent stays null when the parser returns no object for the stored action; the
            // dispatched block then substitutes the generic fault.
            Intent outIntent = null;
            SoapParser soapParser = null;
                
            // Parsing happens only when the connection reported no exception; otherwise the else
            // branch forwards the exception alone.
            if (null == ex)
            {
                try
                {
                    soapParser = new SoapParser(op);

                    // Faults are checked before the stored action, so a fault reply to any of the
                    // requests produces RESPONSE_SOAP_FAULT_EXCEPTION.
                    if (soapParser.IsFaultResponse())
                    {
                        FaultResponse faultResponse = soapParser.ParseFaultResponse();
                        // added for v4.7 CR204908, <SOAP-FAULT> tag is not present
                        // when server exception is thrown to user
                        if (faultResponse == null)
                        {
                            // A second parse attempt for fault replies the first parser returns
                            // nothing for; if both return null, outIntent stays null.
                            faultResponse = soapParser.ParseFaultResponseAlgo2();
                        }
                        // added for  v4.7 CR204908
                        if (faultResponse != null)
                        {
                            outIntent = new Intent(RESPONSE_SOAP_FAULT_EXCEPTION);
                            outIntent.putExtra(RESPONSE_SOAPFAULT_FAULTCODE, faultResponse.FaultCode);
                            outIntent.putExtra(RESPONSE_SOAPFAULT_FAULTMESSAGE, faultResponse.Message);
                            outIntent.putExtra(RESPONSE_SOAPFAULT_FAULTSTATUS, faultResponse.Status);
                            outIntent.putExtra(RESPONSE_SOAPFAULT_FAULTSTRING, faultResponse.FaultString);
                        }

                    }
                    else if (mRequstedMethod.Equals((ACTION_GET_TERMS_AND_CONDITIONS)))
                    {
                        TermsAndConditions term = soapParser.ParseTermsAndConditionResponse();
                        if (term != null)
                        {
                            outIntent = new Intent(RESPONSE_GET_TERMS_AND_CONDITIONS);
                            outIntent.putExtra(RESPONSE_GET_TERMS_AND_CONDITIONS_LANG, term.Lang);
                            outIntent.putExtra(RESPONSE_GET_TERMS_AND_CONDITIONS_VERSIONID, term.VersionID);
                            outIntent.putExtra(RESPONSE_GET_TERMS_AND_CONDITIONS_TEXT, term.Text);
                        }
                    }
                    else if (mRequstedMethod.Equals((ACTION_INITIATE_SUBSCRIBER)))
                    {
                        // The status extra is the HttpStatusCode from a static field of
                        // BSoapHttpConnection. An exception thrown by ParseInitiateSubscriber ends
                        // in the catch block below.
                        HttpStatusCode _statusCode = BSoapHttpConnection._statusCode;
                        soapParser.ParseInitiateSubscriber();
                        outIntent = new Intent(RESPONSE_INITIATE_SUBSCRIBER);
                        // Unlike the other results, this intent is created without a null check,
                        // so a non-fault initiateSubscriber reply never falls back to the generic
                        // fault.
                        outIntent.putExtra(RESPONSE_INITIATE_SUBSCRIBER_STATUS, _statusCode);


                    }
                    else if (mRequstedMethod.Equals((ACTION_IS_VALID_SUBSCRIBER)))
                    {
                        ValidSubscriber result = soapParser.ParseIsValidSubscriberResponse();
                        if (result != null)
                        {
                            outIntent = new Intent(RESPONSE_IS_VALID_SUBSCRIBER);
                            outIntent.putExtra(RESPONSE_IS_VALID_SUBSCRIBER_RESULT, result.Result);
                        }
                    }

                    // Delivery is queued on the UI thread through the dispatcher, so the callback
                    // runs there whatever thread called this handler; BeginInvoke returns at once.
                    Dispatcher dispatcher = Deployment.Current.Dispatcher;
                    dispatcher.BeginInvoke(() =>
                    {
                        if (outIntent != null)
                        {
                            mCallBackAction(outIntent, ex);
                        }
                        else
                        {
                            // For example, if ParseIsValidSubscriberResponse returns null, the
                            // caller gets RESPONSE_SOAP_FAULT_EXCEPTION with faultcode 10450,
                            // status 10450 and an empty message and fault string. ex is always
                            // null here because this branch runs only when ex was null.
                            outIntent = new Intent(RESPONSE_SOAP_FAULT_EXCEPTION);
                            outIntent.putExtra(RESPONSE_SOAPFAULT_FAULTCODE, ERROR_OTHER);
                            outIntent.putExtra(RESPONSE_SOAPFAULT_FAULTMESSAGE, "");
                            outIntent.putExtra(RESPONSE_SOAPFAULT_FAULTSTATUS, ERROR_OTHER);
                            outIntent.putExtra(RESPONSE_SOAPFAULT_FAULTSTRING, "");
                            mCallBackAction(outIntent, ex);
                        }
                    });
                }
                catch (Exception)
                {
                    // exception in parsing so returning exception message to the
                    // caller.
                    Dispatcher dispatcher = Deployment.Current.Dispatcher;
                    // Any exception from parsing or from building the intent yields the same
                    // generic fault as the null case; the caught exception is not passed on, and
                    // the ex handed to the callback is null.
                    dispatcher.BeginInvoke(() =>
                    {
                        outIntent = new Intent(RESPONSE_SOAP_FAULT_EXCEPTION);
                        outIntent.putExtra(RESPONSE_SOAPFAULT_FAULTCODE, ERROR_OTHER);
                        outIntent.putExtra(RESPONSE_SOAPFAULT_FAULTMESSAGE, "");
                        outIntent.putExtra(RESPONSE_SOAPFAULT_FAULTSTATUS, ERROR_OTHER);
                        outIntent.putExtra(RESPONSE_SOAPFAULT_FAULTSTRING, "");
                        mCallBackAction(outIntent, ex);
                    });
                }

            }
            else
            {
                Dispatcher dispatcher = Deployment.Current.Dispatcher;
                dispatcher.BeginInvoke(() =>
                {
                    // On a transport error the callback receives a null intent, so callers must
                    // check the exception before reading the intent.
                    mCallBackAction(null, ex);
                });
            }
        }
        #endregion
    }
}
