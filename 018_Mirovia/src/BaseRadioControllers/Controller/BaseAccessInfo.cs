using Microsoft.Phone.Tasks;
using Platform;
using Microsoft.Phone.Info;
using System.Windows;
using BaseRadioControllers.Controller;

namespace BaseRadioControllers.Controller {
    /// <summary>
    /// Subscription status values. DENIED is the default before any status is stored.
    /// </summary>
    public enum SUBSCRIPTION_STATE {
        DENIED,
        SUBSCRIBED,
        TRIAL
    }

    /// <summary>
    /// Public delegate accepting no parameters and returning no value. For use as the type of events executed
    /// when a particular activity completes.
    /// </summary>
    public delegate void DelegateComplete();

    /// <summary>
    /// Public delegate accepting no parameters and returning no value. For use as the type of events executed
    /// whenever the launch state changes.
    /// </summary>
    public delegate void DelegateLaunchStateChanged();
    
    public abstract class BaseAccessInfo {

        private const string BASESUB_KEY = "mirovia.radio.accessinfo.basesub";

        private SUBSCRIPTION_STATE basic;

        protected BaseAccessInfo ()
        {
            // Falls back to DENIED when the session state has no saved value, so a fresh launch
            // never grants access until the status is set again.
            basic = Platform.Platform.TryGetValue ( Microsoft.Phone.Shell.PhoneApplicationService.Current.State, BASESUB_KEY, SUBSCRIPTION_STATE.DENIED );
        }

        public SUBSCRIPTION_STATE Basic
        {
            get
            {
                return basic;
            }

            set
            {
                basic = value;
                // Writes through to the session state on every set, so the value read back in the
                // constructor after the app is suspended and resumed matches the last one
                // assigned.
                Microsoft.Phone.Shell.PhoneApplicationService.Current.State [ BASESUB_KEY ] = value;
            }
        }

        public bool IsBaseTrial ()
        {
            return Basic == SUBSCRIPTION_STATE.TRIAL;
        }

    }



}
