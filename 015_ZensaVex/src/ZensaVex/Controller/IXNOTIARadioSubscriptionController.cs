/*
 * Sends the subscription request and reads its reply. MakeSubscriptionConnection replaces any
 * earlier web client, attaches the optional phone-number and already-subscribed headers, and
 * starts an asynchronous read. Parse then decodes a two-byte status code from the reply. On 200 it
 * marks the launch data as subscribed, and it saves the code in the phone's application state. The
 * stored mLastResult also decides whether the SMS and data-usage reminder texts are returned.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using BaseRadioControllers.Controller;
using Microsoft.Phone.Shell;
using Mirovia.Radio;
using Platform;
using Log = Logger.Log;

namespace ZensaVex.Controller
{
    public class IXNOTIARadioSubscriptionController: BaseRadioSubscriptionController
    {
        /// <summary>
        /// Each of these is sent as a request header only when it is non-empty, or true in the case
        /// of AlreadySub.
        /// </summary>
        internal string SubscriberMDNID { get; set; }
        internal string BillingMDN { get; set; }

        internal bool AlreadySub { get; set; }

        public IXNOTIARadioSubscriptionController()
            : base(false)
        {
        }

        protected override void Parse(OpenReadCompletedEventArgs e)
        {
            Stream stream = e.Result;
            mLastResult = 0;
            // With fewer than two bytes, no status is read: mLastResult stays 0, the busy
            // indicator is not hidden here, and completion is still raised with 0.
            if (stream.Length > 1)
            {
                Log.Logger.Log("Parse Sub Response");
                int resultbyte1 = stream.ReadByte();
                int resultbyte2 = stream.ReadByte();
                // The first two bytes form a big-endian code. For example, bytes 0x00 and 0xC8
                // give (0 << 8) | 200 = 200, which counts as success.
                int result = (resultbyte1 << 8) | (resultbyte2);
                // Any bytes after the code are decoded as UTF-8 and only logged. They do not
                // affect the result.
                int imageSize = (int)(stream.Length - stream.Position);
                if (imageSize > 0)
                {
                    Log.Logger.Log("Creating new " + imageSize + " length buffer");
                    byte[] imgBuff = new byte[imageSize];
                    stream.Read(imgBuff, 0, imageSize);
                    UTF8Encoding Encoder = new UTF8Encoding();
                    string ResultString = Encoder.GetString(imgBuff, 0, imgBuff.Length);
                    Log.Logger.Log("ResultString " + ResultString);
                }
                Log.Logger.Log("B1:" + resultbyte1 + " b2:" + resultbyte2 + " result:" + result);
                if (result == 200)
                {
                    IXNOTIARadioLaunchDataController controller = BaseRadioApplication.GetLaunchDataController() as IXNOTIARadioLaunchDataController;
                    controller.SetSubscription(SUBSCRIPTION_STATE.SUBSCRIBED);
                }
                mLastResult = result;
                // Saving the code in PhoneApplicationService state keeps it available if the app
                // is deactivated and restored.
                PhoneApplicationService.Current.State["mirovia.radio.controller.mspotradiosubscriptioncontroller.lastresult"] = mLastResult;
                BaseRadioApplication.HideBusy();
            }
            ThrowSubscriptionCompleted(mLastResult, mLastMessage);
        }

        protected override void MakeSubscriptionConnection()
        {
            // The previous client is cancelled if busy and then disposed, so an earlier request's
            // completion handler cannot report into a new attempt.
            if (mWebClient != null)
            {
                if (mWebClient.IsBusy)
                {
                    mWebClient.CancelAsync();
                }
                mWebClient.Dispose();
                mWebClient = null;
            }
            if (mSubscriptionUrl != null)
            {
                mWebClient = Platform.Platform.getWebClient();
                if (!string.IsNullOrEmpty(SubscriberMDNID))
                {
                    mWebClient.Headers["X_MIROVIA_SUBSCRIBER_MDN_ID"] = SubscriberMDNID;
                }
                if (!string.IsNullOrEmpty(BillingMDN))
                {
                    mWebClient.Headers["X_MIROVIA_BILLING_MDN"] = BillingMDN;
                }
                if (AlreadySub)
                {
                    mWebClient.Headers["X_MIROVIA_ALREADY_HAS_SUBSCRIPTION"] = "true";
                }
                if (mWebClient != null)
                {
                    mWebClient.OpenReadCompleted += new OpenReadCompletedEventHandler(mWebClient_OpenReadCompleted);
                    mWebClient.AllowReadStreamBuffering = true;
                    State = SubscriptionStates.SUBSCRIBING;
                    // The current tick count is appended as a query string so each request URL is
                    // different and a cached reply is not reused.
                    mWebClient.OpenReadAsync(new Uri(mSubscriptionUrl + "?" + HttpUtility.HtmlEncode(DateTime.Now.Ticks.ToString())));
                    BaseRadioApplication.DisplayBusy();
                }
                else
                {

                    System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                    System.Diagnostics.StackFrame sf = st.GetFrame(0);
                    // The error report names the current method, taken from stack frame 0, as its
                    // source.
                    BaseRadioApplication.DisplayError(PropertiesManager.GetProperty("DetailSubscriptionErrorText") as string, true, sf.GetMethod().DeclaringType.Name, sf.GetMethod().Name, null);
                }

            }
            else
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                System.Diagnostics.StackFrame sf = st.GetFrame(0);
                BaseRadioApplication.DisplayError(PropertiesManager.GetProperty("DetailSubscriptionErrorText") as string, true, sf.GetMethod().DeclaringType.Name, sf.GetMethod().Name, null);
            }
        }

        public override string GetBuyPageSubscribeText()
        {
            // Joins three property texts with blank lines between them. A missing property shows
            // up as an empty section.
            return (PropertiesManager.GetProperty("BuyPageSubscribeText") as string) + "\n\n"
                + PropertiesManager.GetProperty("AboutText") + "\n\n"
                + PropertiesManager.GetProperty("BuyPagePriceText");
        }

        public override string getSMSInstructions()
        {
            // The reminders are returned only after a subscription attempt whose stored result is
            // -1. Any other result gives empty strings.
            if (mLastResult == -1)
            {
                return PropertiesManager.GetProperty("SMSReminder2") as string;
            }
            return string.Empty;
        }
        public override string getDataReminder()
        {
            if (mLastResult == -1)
            {
                return PropertiesManager.GetProperty("DataUsageReminder") as string;
            }
            return string.Empty;
        }
    }
}
