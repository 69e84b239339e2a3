/*
 * Configures a Subscription alert whose text and buttons depend on the launch data state and on a
 * trial flag. A launch error takes priority and offers only Close. Otherwise a trial message or a
 * no-subscription message pairs a Subscribe button on the left with Close on the right. Subscribe
 * opens the buy page with the trial flag in its query string and then hides the alert.
 */
using Mirovia.Radio.Pages;
using Mirovia.Radio;
using System.Windows;
using Platform;
using System.Windows.Controls;
using System;
namespace Mirovia.Controller.Alerts
{
    public class SubscriptionAlert : Alert
    {
        public SubscriptionAlert()
        {
            Init(false);
        }

        public SubscriptionAlert(bool isTrial)
        {
            Init(isTrial);
        }

        protected bool mIsTrial;

        private void Init(bool isTrial)
        {
            mIsTrial = isTrial;
            this.AlertType = "Subscription";

            BaseRadioControllers.Controller.BaseRadioLaunchDataController launchController = BaseRadioApplication.GetLaunchDataController();

            // This check comes before the trial flag, so an authentication error replaces the
            // trial message even when isTrial is true.
            if (launchController.LaunchState == BaseRadioControllers.Controller.BaseRadioLaunchDataController.LaunchStates.ERROR)
            {
                Message = PropertiesManager.GetProperty("AuthenticateErrorText") as string;
                Title = "Authentication Error";
                RightButtonText = null;
                RightButtonHandler = null;
                LeftButtonHandler = Close;
                LeftButtonText = "Close";
            }
            else if (mIsTrial)
            {
                Message = PropertiesManager.GetProperty("TrialSubscriptionAlertText") as string;
                Title = PropertiesManager.GetProperty("TrialSubscriptionAlertTitle") as string;
                RightButtonText = "Close";
                RightButtonHandler = Close;
                LeftButtonHandler = Subscribe;
                LeftButtonText = "Subscribe";
            }
            else
            {
                Message = PropertiesManager.GetProperty("NoSubscriptionAlertText") as string;
                Title = "No Valid Subscription";
                RightButtonText = "Close";
                RightButtonHandler = Close;
                LeftButtonHandler = Subscribe;
                LeftButtonText = "Subscribe";
            }
        }

        /// <summary>
        /// Virtual, so a derived alert can change what Subscribe does and still reach
        /// BasePathSubscribe.
        /// </summary>
        protected virtual void Subscribe(object sender, RoutedEventArgs args)
        {
            BasePathSubscribe();
        }

        protected void BasePathSubscribe()
        {
            // Example: a trial alert yields a relative URI ending in BuyPage.xaml?trial=1 and a
            // non-trial one ends in trial=0; invariant culture keeps the number formatting fixed.
            int isTrial = mIsTrial ? 1 : 0;
            String subscriptionPageUri = String.Format(System.Globalization.CultureInfo.InvariantCulture, "/BaseRadioControllers;component/Pages/BuyPage.xaml?trial={0}", isTrial);
            BaseRadioApplication.DisplayPage(new Uri(subscriptionPageUri, UriKind.Relative));
            BaseRadioApplication.HideAlert();
        }
    }
}
