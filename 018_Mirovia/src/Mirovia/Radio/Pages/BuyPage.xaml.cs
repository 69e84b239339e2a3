/*
 * Page for buying a subscription through the shared subscription controller. On arrival it
 * activates the controller and fills the description and buttons from it. The left button starts
 * the purchase. When the controller reports completion, the page redraws its buttons, and a failed
 * result first rewires the left button so it leads home instead of buying again. The right button
 * cancels by navigating back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using BaseRadioControllers.Controller;
using Microsoft.Phone.Tasks;

namespace Mirovia.Radio.Pages
{
    public partial class BuyPage : PhoneApplicationPage
    {
        private BaseRadioSubscriptionController mSubController;

        public BuyPage()
        {
            InitializeComponent();
            mSubController = BaseRadioApplication.GetSubscriptionController();
            mSubController.SubscriptionCompleted += new EventHandler<SubscriptionCompletedArgs>(mSubController_SubscriptionCompleted);

            LButton.Click += LButton_Click;
            RButton.Click += RButton_Click;
            // Hidden until reload decides whether a second button is needed.
            RButton.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Only e.Result of 200 counts as success. Any other value switches the left button to its
        /// fallback handler before the buttons are redrawn.
        /// </summary>
        void mSubController_SubscriptionCompleted(object sender, SubscriptionCompletedArgs e)
        {
            // anything but a 200 means the buy failed
            if (e.Result != 200)
            {
                // Removing the buy handler before adding the fallback keeps a single click from
                // both buying and going home.
                LButton.Click -= LButton_Click;
                LButton.Click += LButton_Click2;
            }
            // have to reload the alert to update it's text
            reload();
        }

        void LButton_Click(object sender, RoutedEventArgs e)
        {
            if (mSubController != null)
            {
                Logger.Log.Logger.Log("Clicked Buy");
                // Completion is handled by mSubController_SubscriptionCompleted, which is
                // subscribed in the constructor.
                mSubController.onSubscription(true);
            }
            else
            {
                throw new NullReferenceException();
            }
        }

        void LButton_Click2(object sender, RoutedEventArgs e)
        {

            BaseRadioApplication.BackToHome();
        }
        void RButton_Click(object sender, RoutedEventArgs e)
        {
            BaseRadioApplication.NavigateBack();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // When NavigateHome returns true, the page skips activation and redraw entirely.
            if (BaseRadioApplication.NavigateHome())
                return;
            if (mSubController != null)
            {
                mSubController.Activate();
            }
            reload();
        }

        /// <summary>
        /// Picks between two layouts. When the controller supplies button text, that text and
        /// "Cancel" sit side by side, one grid column each. When the text is null, a single "OK"
        /// button spans both columns and the right button is hidden.
        /// </summary>
        private void reload()
        {
            string action = null;
            if (mSubController != null)
            {
                action = mSubController.getBuyButtonText();
                BuyDescription.Text = mSubController.getSubscriptionDescription();
            }
           
            if (action != null)
            {
                LButton.Content = action;
                RButton.Content = "Cancel";
                Grid.SetColumnSpan(LButton, 1);
                Grid.SetColumnSpan(RButton, 1);
                LButton.Visibility = System.Windows.Visibility.Visible;
                RButton.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // The OK button keeps whichever click handler is attached at the time, so after a
                // failed buy it returns home.
                LButton.Content = "OK";
                Grid.SetColumnSpan(LButton, 2);
                LButton.Visibility = System.Windows.Visibility.Visible;
                RButton.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void BuyPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Hides the alert and lets the back navigation go ahead.
            BaseRadioApplication.HideAlert();
            e.Cancel = false;
        }
    }
}
