/*
 * Tracks a radio subscription attempt through NONE, SUBSCRIBING, COMPLETE and ERROR, and keeps
 * that state and the last result code in the phone application state. A page recreated after
 * deactivation picks both up again in the constructor. Subclasses supply
 * MakeSubscriptionConnection and Parse, and the shared mWebClient completion handler reports
 * errors and hands the response to Parse. Activate resumes an attempt that was in progress,
 * onSubscription either navigates back after a success or starts a connection, and onCancel stops
 * the client and marks the attempt complete. The text getters map the last result code to buy page
 * strings, and ThrowSubscriptionCompleted notifies listeners.
 */
using System;
using System.Windows ;
using Platform;
using System.Net;
using Logger.Log;
using System.Diagnostics;
using Mirovia.Radio;
using Microsoft.Phone.Shell;
using System.Reflection;
using Mirovia.Radio.Pages;

namespace BaseRadioControllers.Controller
{
    /// <summary>
    /// Event data holding the result code and message that ThrowSubscriptionCompleted passes to
    /// SubscriptionCompleted handlers.
    /// </summary>
    public class SubscriptionCompletedArgs : System.EventArgs
    {
        public int Result;
        public string Message;

        public SubscriptionCompletedArgs(int ResultCode, string ResultMessage)
        {
            Result = ResultCode;
            Message = ResultMessage;
        }
    }

    public abstract class BaseRadioSubscriptionController
    {
        // Save state across grey outs
        protected const string LASTRESULT_KEY = "mirovia.radio.controller.mspotradiosubscriptioncontroller.lastresult";
        protected const string STATE_KEY = "mirovia.radio.controller.mspotradiosubscriptioncontroller.state";

        public enum SubscriptionStates
        {
            NONE,
            SUBSCRIBING,
            COMPLETE,
            ERROR
        }

        /// <summary>
        /// SUBSCRIBE_NONE means no result has been recorded yet; it is the default read from stored
        /// state, and the text getters treat it as the not-yet-tried case.
        /// </summary>
        public const int SUBSCRIBE_NONE = -1;
        public const int SUBSCRIBE_SUCCEED = 200;
        public const int SUBSCRIBE_FAIL = 600;
        public const int SUBSCRIBE_DELAY = 602;

        /// <summary>
        /// Constructor
        /// </summary>
        public BaseRadioSubscriptionController(bool bIsMandatory=false)
        {
            mIsMandatory = bIsMandatory;

            // Reads into the field rather than through the State property, so loading the saved
            // values does not write them back; missing keys fall back to SUBSCRIBE_NONE and NONE.
            mLastResult = BaseRadioApplication.TryGetValue<int>(PhoneApplicationService.Current.State, LASTRESULT_KEY, SUBSCRIBE_NONE);
            mState = BaseRadioApplication.TryGetValue<SubscriptionStates>(PhoneApplicationService.Current.State, STATE_KEY, SubscriptionStates.NONE);
   
            string RadioServerUrl = Platform.Platform.RadioServerUrl;

            string BillingApiPath = PropertiesManager.GetProperty("radio_billing_api_path") as string;

            // The billing URL is built only when both parts are present, joined by plain
            // concatenation; otherwise mSubscriptionUrl stays null and only a log line records it.
            if (RadioServerUrl != null && BillingApiPath != null)
            {
                mSubscriptionUrl = RadioServerUrl + BillingApiPath;
               Logger.Log.Logger.Log( "Billing url is" + mSubscriptionUrl);
            }
            else
            {
                Logger.Log.Logger.Log("Billing URLS are not set properly in the Resource Library");
            }

        }

        ~BaseRadioSubscriptionController()
        {
            if (mWebClient != null)
            {
                mWebClient.Dispose();
                mWebClient = null;
            }
        }

        public SubscriptionStates State
        {
            get { return mState; }
            // Writing through this setter also stores the value in application state, so it
            // survives deactivation and is restored by the constructor.
            set 
            { 
                mState = value;
                PhoneApplicationService.Current.State[STATE_KEY] = value;
            }
        }

        /// <summary>
        /// Called when the owning page becomes active again: a SUBSCRIBING state means an attempt
        /// was underway, so the connection is made again, and an ERROR state shows the error with
        /// the current type and method names taken from the stack frame.
        /// </summary>
        public void Activate()
        {
            // Unsubscribed: we should be back from subscription attempt. Parse the results
            switch (State)
            {
                case SubscriptionStates.SUBSCRIBING:
                    MakeSubscriptionConnection();

                    break;


                // Hopefully this doesn't happen. It's a recoverable error, display a proper
                // notification AND present a function option for the User
                case SubscriptionStates.ERROR:
                    StackFrame stackframe = new StackTrace().GetFrame(0);
                    BaseRadioApplication.DisplayError("Subscription Error", true, stackframe.GetMethod().DeclaringType.Name, stackframe.GetMethod().Name);
                    break;
                case SubscriptionStates.COMPLETE:
                case SubscriptionStates.NONE:
                default:
                    break;
            }
        }

        protected abstract void MakeSubscriptionConnection();

        /// <summary>
        /// After a recorded success this only leaves the page, and only when allowGoBack is true;
        /// any other last result, including SUBSCRIBE_NONE, starts a new connection.
        /// </summary>
        public void onSubscription(bool allowGoBack = true)
        {
            if (mLastResult == SUBSCRIBE_SUCCEED)
            {
                if (allowGoBack)
                {
                    BaseRadioApplication.NavigateBack();
                }
            }
            else
            {
                MakeSubscriptionConnection();
            }
        }

        /// <summary>
        /// A failed request, or one cancelled by timeout, sets ERROR and shows the error text. A
        /// cancellation without a timeout returns early because onCancel has already set the state.
        /// Parse still runs after the error branch, since that branch does not return.
        /// </summary>
        protected void mWebClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            if (e.Error != null || ((e.Cancelled) && (mWebClient.IsTimedOut)))
            {
                State = SubscriptionStates.ERROR;
                StackFrame stackframe = new StackTrace().GetFrame(0);
                BaseRadioApplication.DisplayError(PropertiesManager.GetProperty("SubscriptionErrorText") as string, true, stackframe.GetMethod().DeclaringType.Name, stackframe.GetMethod().Name);
            }

            if ((e.Cancelled) && (!mWebClient.IsTimedOut))
            {
                /* We cancelled the operation, the Cancel callback should take care of this case */
                return;
            }

            Logger.Log.Logger.Log("Got Stream");
            Parse(e);
        }

        protected virtual void Parse(OpenReadCompletedEventArgs e)
        {
            throw new Exception("##TODO This version of parse is not implemented");
        }

        /// <summary>
        /// Cancels any pending request and sets COMPLETE at once; the completion handler then
        /// returns early for a cancellation that is not flagged as timed out.
        /// </summary>
        public void onCancel()
        {
            if (mWebClient != null)
            {
                mWebClient.CancelAsync();
            }            

            State = SubscriptionStates.COMPLETE;
            Logger.Log.Logger.Log("Canceled trying to subscribe");

            if (mIsMandatory)
            {
                Logger.Log.Logger.Log("Is Mandatory should exit");
            }
        }

        // Based on some usual and odd conditions, return text description of the subscription status
        public string getSubscriptionDescription()
        {
            // Example: SUBSCRIBE_DELAY gives BuyPageDelayText, while SUBSCRIBE_FAIL or any other
            // code besides SUBSCRIBE_SUCCEED and SUBSCRIBE_NONE gives BuyPageFailText.
            if (mLastResult != SUBSCRIBE_NONE)
            {
                if (mLastResult == SUBSCRIBE_SUCCEED)
                {
                    string succeedText = PropertiesManager.GetProperty("BuyPageSuccessText") as string;
                    return succeedText;
                }
                else if (mLastResult == SUBSCRIBE_DELAY)
                {
                    string delayText = PropertiesManager.GetProperty("BuyPageDelayText") as string;
                    return delayText;
                }
                else
                {
                    string failText = PropertiesManager.GetProperty("BuyPageFailText") as string;
                    return failText;
                }
            }
            else
            {
                return GetBuyPageSubscribeText();
            }
           
        }

        public string getBuyButtonText()
        {
            // The buy button gets text only before any result is recorded; once any result exists
            // this returns null.
            if (mLastResult != SUBSCRIBE_NONE)
            {
                return null;
            }
            else
            {
                return "Subscribe";
            }
        }

        public string getCancelButtonText()
        {
            return null;
        }

        protected void ThrowSubscriptionCompleted(int result, string message)
        {
            // COMPLETE is set only when at least one handler is attached, so with no subscribers
            // the state is left unchanged.
            if (SubscriptionCompleted != null)
            {
                State = SubscriptionStates.COMPLETE;
                SubscriptionCompleted(this, new SubscriptionCompletedArgs(result, message));
            }
        }

        public event EventHandler<SubscriptionCompletedArgs> SubscriptionCompleted;

        public bool isMandatory
        {
            get { return mIsMandatory; }
            set { mIsMandatory = value; }
        }

        public virtual string getSMSInstructions()
        {
            return string.Empty;
        }

        public virtual string getDataReminder()
        {
            return string.Empty;
        }
      

        public virtual string GetBuyPageSubscribeText()
        {
            return "";
        }

        private bool mIsMandatory = false;

        /// <summary>
        /// Used by onCancel and the completion handler, and disposed by the finalizer.
        /// </summary>
        protected Platform.MiroviaWebClient mWebClient = null;

        protected string mSubscriptionUrl = null;

        /// <summary>
        /// The last result code, loaded from application state in the constructor and compared
        /// against the SUBSCRIBE_ constants.
        /// </summary>
        protected int mLastResult;

        protected string mLastMessage;

        SubscriptionStates mState;



    }
}
