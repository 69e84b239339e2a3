/*
 * Subscription alert whose link leads to the phone-number entry page and whose Subscribe action
 * becomes a server billing-type check. Subscribe creates a new billing-type controller, hooks
 * SendComplete to its result event, shows the busy indicator and submits. SendComplete hides the
 * busy indicator and, only when the call succeeded, chooses what happens next from the
 * controller's numeric Result.
 */
using System;
using System.Windows;
using Mirovia.Radio.Pages;
using System.Net.NetworkInformation;
using Platform;
using ZensaVex.Controller;
using Mirovia.Radio;
using System.Globalization;

namespace ZensaVex.Controller.Alerts
{
    public class IXNOTIASubscriptionAlert : Mirovia.Controller.Alerts.SubscriptionAlert
    {

        /// <summary>
        /// Replaced on every Subscribe call and read back in SendComplete, so it always refers to
        /// the most recently created controller.
        /// </summary>
        IXNOTIABillingTypeController billingtype;

        public IXNOTIASubscriptionAlert(bool IsTrial)
            : base(IsTrial)
        {
            // The base class calls SubLnkClickHandler when its link is tapped. Here the link opens
            // the phone-number entry page and then dismisses this alert.
            this.SubLnkClickHandler = GoToEnterMDN;
        }

        private void GoToEnterMDN(object sender, RoutedEventArgs args)
        {
            BaseRadioApplication.DisplayPage(new Uri("/ZensaVex;component/Pages/EnterMDNPage.xaml", UriKind.Relative));
            BaseRadioApplication.HideAlert();
        }

        protected override void Subscribe(object sender, RoutedEventArgs args)
        {
            billingtype = new IXNOTIABillingTypeController();
            billingtype.WebAPIResultEvent += new WebAPIResultDelegate(this.SendComplete);
            BaseRadioApplication.DisplayBusy();
            billingtype.SubmitToServer();
        }

        private void SendComplete(WEBAPI_RESULT result)
        {
            BaseRadioApplication.HideBusy();

            string uriString = string.Empty;
            if (result == WEBAPI_RESULT.SUCCESS)
            {
                // 201 hands control to the base subscription path. 202 and 203 both choose the
                // fetch-failure page. 204, 611 and every unlisted code leave uriString empty, so
                // no navigation happens and the alert stays up.
                switch (billingtype.Result)
                {
                    case 201:
                        BasePathSubscribe();
                        break;
                    case 202:
                        uriString = String.Format(CultureInfo.InvariantCulture,
                            "/ZensaVex;component/Pages/GetMDNFailPage.xaml");
                        break;
                    case 203:
                        uriString = String.Format(CultureInfo.InvariantCulture,
                            "/ZensaVex;component/Pages/GetMDNFailPage.xaml");
                        break;
                    case 204:
                        break;
                    case 611:
                        break;
                }

                // Navigating and hiding the alert happen together, and only when a case picked a
                // page. A result other than SUCCESS skips this block entirely.
                if (!string.IsNullOrEmpty(uriString))
                {
                    BaseRadioApplication.DisplayPage(new Uri(uriString, UriKind.Relative));
                    BaseRadioApplication.HideAlert();
                }
            }

        }
    }
}
