/*
 * Runs the radio app's launch sequence as a state machine: Proceed moves LaunchState one step
 * along a fixed order, then Activate runs the action for the new state. The order is EULA,
 * data-usage warning, connect, parse, upgrade alert, subscription alert, announcement alert, then
 * location. Steps that show an alert queue it on the root frame's dispatcher and return, and the
 * flow resumes only when a button or close handler calls Proceed. Accept and decline choices
 * persist through PropertiesManager, and parseLaunchData sets the subscription level that a
 * one-second trial timer later counts down against.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Xml.Linq;
using Platform;
using Microsoft.Phone.Tasks;
using System.Threading;
using BaseRadioControllers.Controller;
using System.Diagnostics;
using Mirovia.Controller.Alerts;
using Mirovia.Radio;
using Microsoft.Phone.Info;

namespace ZensaVex.Controller
{
	enum MDN_RESULT
	{
		SUCCESS = 0,
		NO_MDN = 1,
		SMS_FAIL = 2
	}

    public class IXNOTIARadioLaunchDataController : BaseRadioLaunchDataController
    {
        private const string DISMISSEDDATAWARNING_KEY = "mirovia.radio.launchdatacontroller.dismisseddatawarning";
        /// <summary>
        /// Key under which the accepted flag is written to PhoneApplicationService state; Init
        /// reads it back with a default of false.
        /// </summary>
        private const string ACCEPTEDDATAWARNING_KEY = "mirovia.radio.launchdatacontroller.accepteddatawarning";

        /// <summary>
        /// Mirrors the "Don't show again" checkbox of the data warning; it is reset each time that
        /// prompt is built and read only by AcceptDataWarning.
        /// </summary>
        private bool mDontShowAgainChecked = false;

		// IXNOTIA Trial support
		internal int TrialOverDueTime
		{
			get
			{
				return trialoverduetime;
			}
			set
			{
				trialoverduetime = value;
			}
		}
        /// <summary>
        /// The private setter writes both the field and the application state, so every change made
        /// here is also restored by Init.
        /// </summary>
        internal bool AcceptedDataWarning 
        {
            get
            {
            
                return mAcceptedDataWarning;
            }
            private set
            {
                mAcceptedDataWarning = value;
                
                PhoneApplicationService.Current.State[ACCEPTEDDATAWARNING_KEY] = value;
            }
        }

	    /// <summary>
	    /// Created disabled in Init and only started by StartTrialTimer; its callback runs on a
	    /// thread-pool thread, which is why UI work in the callback goes through the dispatcher.
	    /// </summary>
	    private System.Threading.Timer TrialTimer;
        private bool mAcceptedDataWarning = false;
		/// <summary>
		/// Starts at Timeout.Infinite, which is -1.
		/// </summary>
		int trialoverduetime = Timeout.Infinite;

		/// <summary>
		/// Called from the constructor; base.Init runs first, and AccessInfo is then replaced with
		/// this app's type. A due time of Timeout.Infinite means the timer never fires until
		/// StartTrialTimer changes it.
		/// </summary>
		protected override void Init()
		{
			base.Init();
			AccessInfo = new IXNOTIAAccessInfo();
 
			TrialTimer = new Timer(TrialOver_TimerCallback, null, Timeout.Infinite, Timeout.Infinite);

            mAcceptedDataWarning = Platform.Platform.TryGetValue<bool>(PhoneApplicationService.Current.State, ACCEPTEDDATAWARNING_KEY, false);
			
		}
        public IXNOTIARadioLaunchDataController()
            : base()
        {
            Init();
            // Init has already run, so these assignments replace whatever the base set for the
            // image length and offset names.
            IMAGE_LENGTH = "X_MIROVIA_IMAGE_LENGTH";
            IMAGE_OFFSET = "X_MIROVIA_IMAGE_OFFSET";
        }

        /// <summary>
        /// True whenever the warning has not been accepted, including when it was never shown.
        /// </summary>
        public override bool DeclinedDataWarning()
        {
            return !AcceptedDataWarning;

        }             	        

#region DataWarning
        /// <summary>
        /// The stored "DONTSHOWDATAWARNING" flag skips the prompt, but the flow only continues by
        /// itself while IsCheckingSubscription is set. Note that a decline stores the key with
        /// false, which is treated as not set, so the prompt is shown again.
        /// </summary>
        private void CheckForDataWarningGetLaunchData()
        {
            LaunchState = LaunchStates.CheckForDataWarningGetLaunchData;

            // The stored value passes unless it is a boxed false: AcceptDataWarning stores the int
            // 1, and false.Equals(1) is false, so the negation lets it through.
            if (PropertiesManager.ContainsProperty("DONTSHOWDATAWARNING") && !false.Equals(PropertiesManager.GetProperty("DONTSHOWDATAWARNING")))
            {
                AcceptedDataWarning = true;
                BaseRadioApplication.getInstance();

                if (IsCheckingSubscription)
                {
                    // Setting DataWarningAccepted first makes Proceed advance to Connect, so
                    // getLaunchData runs without any prompt.
                    LaunchState = LaunchStates.DataWarningAccepted;
                    Proceed();
                }
            }
            else
            {
                LaunchState = LaunchStates.CheckForDataWarningGetLaunchData;

                Dispatcher dp = BaseRadioApplication.getInstance().RootFrame.Dispatcher;
                // The alert is built on the UI thread through the root frame's dispatcher; this
                // method returns at once, and the flow continues only from AcceptDataWarning or
                // DeclineDataWarning.
                dp.BeginInvoke(() =>
                {
                    EventAlert ea = new EventAlert();
                    ea.LeftButtonText = "Accept";
                    ea.RightButtonText = "Decline";
                    ea.CheckBoxText = "Don't show again";
                    ea.Message = PropertiesManager.GetProperty("DataWarningText") as string;
                    ea.Title = "Warning";

                    // Add event handlers to process the button clicks and checkbox states
                    ea.LeftButton += AcceptDataWarning;
                    ea.RightButton += DeclineDataWarning;
                    ea.CheckBoxChecked += CheckDontShowAgain;
                    ea.CheckBoxUnchecked += UncheckDontShowAgain;

                    // Cleared for every new prompt so a tick from an earlier prompt cannot carry
                    // over.
                    mDontShowAgainChecked = false;

                    BaseRadioApplication.DisplayAlert(ea);

                });
            }
            
        }

        /// <summary>
        /// Hides the current alert and shows one with no button handlers, leaving the user no way
        /// to move the launch forward.
        /// </summary>
        public void DisplayDataWarningExit()
        {
            // In this case, Display cannot receive user options and should not display a button array with no handlers...
            BaseRadioApplication.HideAlert();

            AcceptedDataWarning = false;
            BaseRadioApplication.DisplayAlert(
                 new Alert
                 {
                     LeftButtonHandler = null,
                     RightButtonHandler = null,
                     Message = PropertiesManager.GetProperty("DeclineDataText") as string,
                     Title = "VALDARIX Radio Unavailable"
                 }
            );

        }



        protected void DeclineDataWarning(object sender, EventArgs e)
        {
            DisplayDataWarningExit();

            // Exit has no case in Activate or Proceed, so the launch stops here.
            LaunchState = LaunchStates.Exit;

            // Removing and then storing false makes CheckForDataWarningGetLaunchData show the
            // prompt again on the next launch.
            PropertiesManager.RemoveProperty("DONTSHOWDATAWARNING");
            PropertiesManager.SetProperty("DONTSHOWDATAWARNING", false);
            PropertiesManager.SetProperty("DATAWARNINGUNAVAILABLE", true);

            AcceptedDataWarning = false;
        }


        /// <summary>
        /// LaunchState is still CheckForDataWarningGetLaunchData here, so Proceed moves to
        /// DataWarningAccepted, Activate calls Proceed again, and the state reaches Connect, which
        /// calls getLaunchData.
        /// </summary>
        private void AcceptDataWarning(object sender, EventArgs e)
        {
            BaseRadioApplication.HideAlert();

            AcceptedDataWarning = true;
            if (mDontShowAgainChecked)
            {
                // User wants to accept cellular data radio access from this point forward
                PropertiesManager.SetProperty("DONTSHOWDATAWARNING", 1);
            }
            else
            {
                // Remove the property.  This will force us to prompt the user again the next time we are launched.
                PropertiesManager.RemoveProperty("DONTSHOWDATAWARNING");
            }
            Proceed();
            return;

        }

        
#endregion 

#region EULA

        /// <summary>
        /// The EULA is skipped only when DONTSHOWEULA exists (with any value) and the application's
        /// launch controller reports IsCheckingSubscription; otherwise it is shown.
        /// </summary>
        private void CheckForEulaGetLaunchData()
        {
            LaunchState = LaunchStates.CheckForEulaGetLaunchData;

            // Check if user already accepted EULA
            if (PropertiesManager.ContainsProperty("DONTSHOWEULA") && BaseRadioApplication.GetLaunchDataController().IsCheckingSubscription)
            {
                // EULA has been accepted
                LaunchState = LaunchStates.EulaAccepted;
                // Proceed moves from EulaAccepted to CheckForDataWarningGetLaunchData, and
                // Activate then runs the data-warning check.
                Proceed();
            }
            else
            {
                //Display EULA screen as to not cause a "screen pop"
                Dispatcher dp = BaseRadioApplication.getInstance().RootFrame.Dispatcher;
                // Queued on the UI thread; the flow waits for AcceptEula or DeclineEula.
                dp.BeginInvoke(() =>
                                   { 
                                       EventAlert ea = new EventAlert();
                                       ea.LeftButtonText = "Accept";
                                       ea.RightButtonText = "Decline";
                                       ea.Message = PropertiesManager.GetProperty("EulaText") as string;
                                       ea.Title = "End User License Agreement";
                                       
                                       // Add event handlers to process the button clicks and checkbox states
                                       ea.LeftButton += AcceptEula;
                                       ea.RightButton += DeclineEula;

                                       BaseRadioApplication.DisplayAlert(ea);
                                   });
            }
        }

        private void AcceptEula(object sender, EventArgs e)
        {
            // EULA was accepted, flag user that they can interact with instantly the next time they use app
            PropertiesManager.SetProperty("DONTSHOWEULA", true);
            BaseRadioApplication.HideAlert();
            // LaunchState is still CheckForEulaGetLaunchData, so Proceed goes to EulaAccepted, and
            // Activate then proceeds again to the data warning.
            Proceed();
        }

        private void DeclineEula(object sender, EventArgs e)
        {
            // Proceed is not called, so the launch stays stopped behind the exit alert, and the
            // EULA is shown again next launch.
            PropertiesManager.RemoveProperty("DONTSHOWEULA");
            DisplayEulaWarningExit();
        }

        /// <summary>
        /// Shows an alert with null handlers, so it offers no way to continue.
        /// </summary>
        internal void DisplayEulaWarningExit()
        {
            BaseRadioApplication.HideAlert();
            BaseRadioApplication.DisplayAlert(
                 new Alert
                 {
                     LeftButtonHandler = null,
                     RightButtonHandler = null,
                     Message = PropertiesManager.GetProperty("DeclineEulaText") as string,
                     Title = "VALDARIX Radio Unavailable"
                 }
            );
        }
        #endregion

        private void CheckDontShowAgain(object sender, EventArgs e)
        {
            mDontShowAgainChecked = true;
        }

        private void UncheckDontShowAgain(object sender, EventArgs e)
        {
            mDontShowAgainChecked = false;
        }

#region Proceed / Activate
        /// <summary>
        /// Runs the action for the current state; states with no case here, such as Exit, do
        /// nothing, which ends the flow.
        /// </summary>
        public override void Activate()
        {
            switch (LaunchState)
            {
                case LaunchStates.ConnectError:
                    // Frame 0 is Activate itself, so the error reports this class's name and
                    // "Activate" as its source.
                    StackFrame frm = new StackTrace().GetFrame(0);
                    BaseRadioApplication.DisplayError(
                        "Unable to contact VALDARIX Radio servers. Please check signal strength on wifi and cellular networks. Additionally, ensure that your handset does not have the Airplane Mode setting enabled.\n\rCode: " + mErrorCode, false, frm.GetMethod().DeclaringType.Name, frm.GetMethod().Name, "Connection Error");
                    break;

                case LaunchStates.Init:
                    Proceed();
                    break;

                case LaunchStates.Connect:
                    getLaunchData();
                    break;

                case LaunchStates.EulaAccepted:
                    Proceed();
                    break;
                case LaunchStates.CheckForEulaGetLaunchData:
                    CheckForEulaGetLaunchData();
                    break;

                case LaunchStates.DataWarningAccepted:
                    LaunchState = LaunchStates.DataWarningAccepted;
                    Proceed();
                    break;

                case LaunchStates.CheckForDataWarningGetLaunchData:
                    CheckForDataWarningGetLaunchData();
                    break;

                case LaunchStates.BeginParse:
                    BeginParse();
                    break;
                case LaunchStates.GetLocation:
                    // Control leaves this class here; the comment in Proceed marks the launch as
                    // continuing once the location comes back.
                    BaseRadioApplication.getLocation();
                    break;
                case LaunchStates.DisplayAnnoucementAndUpsellAlert:
                    DisplayGeneralAlert();
                    break;

                case LaunchStates.DisplayUpgradeAlert:
                    DisplayUpgradeAlert();
                    break;
                case LaunchStates.DisplaySubscriptionAlert:
                    DisplaySubscriptionAlert();
                    break;
            }

        }

        /// <summary>
        /// With bActivate false, the state advances but its action is not run, leaving the flow
        /// parked on the next state.
        /// </summary>
        protected override void Proceed(bool bActivate = true)
        {
            // Display universal Radio busy overlay
            if (Platform.Platform.MiroViaID == null)
            {
                BaseRadioApplication.DisplayBusy();
            }

            // Each case moves to the following state. For a state with no case, such as
            // ConnectError or Exit, LaunchState stays the same, so Activate repeats it:
            // ConnectError shows its error again, and Exit does nothing.
            switch (LaunchState)
            {
                case LaunchStates.Init:
                    LaunchState = LaunchStates.CheckForEulaGetLaunchData;
                    break;
                
                case LaunchStates.CheckForEulaGetLaunchData:
                    LaunchState = LaunchStates.EulaAccepted;
                    break;

                case LaunchStates.EulaAccepted:
                    LaunchState = LaunchStates.CheckForDataWarningGetLaunchData;
                    break;

                case LaunchStates.CheckForDataWarningGetLaunchData:
                    LaunchState = LaunchStates.DataWarningAccepted;
                    break;

                case LaunchStates.DataWarningAccepted:
                    LaunchState = LaunchStates.Connect;
                    break;

                case LaunchStates.Connect:
                    LaunchState = LaunchStates.BeginParse;
                    break;

                case LaunchStates.BeginParse:
                    LaunchState = LaunchStates.DisplayUpgradeAlert;
                    break;

                case LaunchStates.DisplayUpgradeAlert:
                    LaunchState = LaunchStates.DisplaySubscriptionAlert;
                    break;

                case LaunchStates.DisplaySubscriptionAlert:
                    LaunchState = LaunchStates.DisplayAnnoucementAndUpsellAlert;
                    break;

                // Display generic alert and then LocateForNewStation
                case LaunchStates.DisplayAnnoucementAndUpsellAlert:
                    LaunchState = LaunchStates.GetLocation;
                    break;

                // Launch from location returned
                case LaunchStates.GetLocation:
                    LaunchState = LaunchStates.Exit;
                    break;
            }

            if (bActivate)
            {
                Activate();
            }
        }
#endregion

        protected override void parseLaunchData(XElement xe)
        {
            // Setting BeginParse first means the next Proceed moves on to DisplayUpgradeAlert.
            LaunchState = LaunchStates.BeginParse;
            // For VALDARIX Radio Direct users that are on trial, make them freemium after the trial length expires.
            int length;
            // A missing, non-string or non-numeric trial_period ends up as 0, and 0 skips the
            // stored-time check.
            try
            {
                length = System.Int32.Parse(Platform.PropertiesManager.GetProperty("trial_period") as string);
            }
            catch
            {
                length = 0;
            }
            bool bTrialTimeLeft = true;
            if (length > 0)
            {
                if (Platform.PropertiesManager.ContainsProperty("TrialTimeLeft"))
                {
                    // TrialTimeLeft is stored as an int by StopTrialTimer. Example: trial_period
                    // "7" with TrialTimeLeft 0 clears bTrialTimeLeft, so a TRIALALERT response
                    // leaves access DENIED.
                    int trialTimeLeft = (int)Platform.PropertiesManager.GetProperty("TrialTimeLeft");
                    if (trialTimeLeft < 1)
                    {
                        bTrialTimeLeft = false;
                    }
                }
            }
            // DENIED is the default; TRIALALERT is checked before SUBSCRIBED, so when both
            // elements are present the trial branch wins. Base parsing runs only after this level
            // is set.
            AccessInfo.Basic = SUBSCRIPTION_STATE.DENIED;
            if (xe.Element("TRIALALERT") != null)
            {
                if (bTrialTimeLeft)
                    AccessInfo.Basic = SUBSCRIPTION_STATE.TRIAL;
            }
            else if (xe.Element("SUBSCRIBED") != null)
            {
                AccessInfo.Basic = SUBSCRIPTION_STATE.SUBSCRIBED;
            }
            base.parseLaunchData(xe);
        }




        /// <summary>
        /// When the alert is shown, Proceed is called only when it closes, so the flow waits for
        /// the user; otherwise Proceed is called straight away.
        /// </summary>
        private void DisplaySubscriptionAlert()
        {
            LaunchState = LaunchStates.DisplaySubscriptionAlert;

            // The alert is shown for every level except SUBSCRIBED, and AccessInfo.IsBaseTrial()
            // is passed along to build it.
            if (AccessInfo.Basic != SUBSCRIPTION_STATE.SUBSCRIBED)
            {
                Dispatcher dp = BaseRadioApplication.getInstance().RootFrame.Dispatcher;
                dp.BeginInvoke(() =>
                   {
                       Mirovia.Radio.UserControls.PopUp pop = BaseRadioApplication.DisplayAlert(BaseRadioApplication.getInstance().GetNewSubscriptionAlert(AccessInfo.IsBaseTrial()));
                       pop.Closed += x_SubscriptionAlertClosed;
                   }
                );
            }
            else
            {
                Proceed();
            }
        }

        /// <summary>
        /// Hides the busy overlay shown by Proceed, then advances from DisplaySubscriptionAlert to
        /// the announcement alert.
        /// </summary>
        private void x_SubscriptionAlertClosed(object sender, EventArgs e)
        {
            BaseRadioApplication.HideBusy();
            Proceed();
        }

        protected override void Upgrade(object sender, RoutedEventArgs e)
        {
            BaseRadioApplication.HideAlert();
            BaseRadioApplication.HideBusy();
            // The state is advanced without running it, so the launch flow is left parked while
            // the store or browser opens.
            Proceed(false);
            if (mServerUpgradeUrl != null)
            {
                if (mServerUpgradeUrl.StartsWith("market", StringComparison.CurrentCultureIgnoreCase))
                {
                    String marketPrefix = "market://";
                    String contentIdentifier = null;
                    if (marketPrefix.Length < mServerUpgradeUrl.Length)
                    {
                        contentIdentifier = mServerUpgradeUrl.Substring(marketPrefix.Length);
                    }
                    MarketplaceDetailTask detailTask = new MarketplaceDetailTask();
                    detailTask.ContentIdentifier = contentIdentifier;
                    detailTask.Show();
                }
                else
                {
                    WebBrowserTask b = new WebBrowserTask();
                    b.URL = mServerUpgradeUrl;
                    b.Show();
                }
            }
        }

        /// <summary>
        /// Runs once per second on a timer thread. A subscriber stops the timer, which saves the
        /// remaining time. Otherwise one tick is subtracted, so a count of 3 reaches 0 on the third
        /// tick and ends the trial.
        /// </summary>
        private void TrialOver_TimerCallback(Object stateInfo)
        {
            if(AccessInfo.Basic == SUBSCRIPTION_STATE.SUBSCRIBED)
            {
                StopTrialTimer(); // If user subscribes, then we shut down the timer abruptly
                return;
            }

            TrialOverDueTime--;
            if (TrialOverDueTime <= 0)
            {
                  // What if user already on premium? Dont do this.
                StopTrialTimer();
            
                if (AccessInfo.Basic != SUBSCRIPTION_STATE.SUBSCRIBED)
                {
                    // Access is denied at once, and the player stop, back navigation and
                    // subscription alert then run on the UI thread.
                    AccessInfo.Basic = SUBSCRIPTION_STATE.DENIED;

                    Dispatcher dp = BaseRadioApplication.getInstance().RootFrame.Dispatcher;
                    dp.BeginInvoke(() =>
                    {
                        BaseRadioApplication.getPlayerController().Stop();
                        BaseRadioApplication.NavigateBack();
                        BaseRadioApplication.DisplayAlert(BaseRadioApplication.getInstance().GetNewSubscriptionAlert(false));
                    });
                }
            }
        }

        /// <summary>
        /// Saving the count first lets parseLaunchData find TrialTimeLeft on the next launch, where
        /// a value below 1 means no trial time is left. The timer is only disabled and not
        /// disposed, so StartTrialTimer can resume it.
        /// </summary>
        internal void StopTrialTimer()
        {
            // Preserve state
            PropertiesManager.SetProperty("TrialTimeLeft", TrialOverDueTime);

            // Stop timer
            TrialTimer.Change(Timeout.Infinite, Timeout.Infinite); // disable the timer
        }

        /// <summary>
        /// The first tick comes after one second and then once every second, and each tick removes
        /// one unit from TrialOverDueTime.
        /// </summary>
        internal void StartTrialTimer()
        {
            // Start timer with 1sec repeat
            TrialTimer.Change(1000, 1000);
        }


    } // End IXNOTIARadioLaunchDataController
}
