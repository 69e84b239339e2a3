/*
 * Shows an Alert in a popup: setAlert binds the alert as DataContext and wires its button,
 * checkbox and sub-link handlers, collapsing the controls that have none. Setting IsOpen to true
 * plays the show animation and opens the popup, while false only starts the hide animation; the
 * popup closes when that completes, which raises Closed. A link clicked in the message starts a
 * phone call to the number in its action.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Tasks;
using Mirovia.Controller.Alerts;

namespace Mirovia.Radio.UserControls
{
    public partial class PopUp
    {
        public event EventHandler<EventArgs> Closed;

        public bool IsOpen
        {

            // Reflects the inner popup, so it stays true until the hide animation has completed.
            get { return MessagePopup.IsOpen; }
            set
            {
                if (value)
                {
                    // Opening hides the application's busy overlay and applies the frame's current
                    // orientation before the animation starts.
                    BaseRadioApplication.HideBusy();
                    InitOrientation();
                    SwivelShow.Begin();
                    MessagePopup.IsOpen = true;
                }
                else
                {
                    SwivelHide.Begin();
                }
            }
        }

        public PopUp()
        {
            // A failure during initialization is logged and swallowed, so the control can exist
            // without its close and link handlers.
            try
            {
                InitializeComponent();
                MessagePopup.Closed += MessagePopup_Closed;
                MessageBox.LinkClick += MessageBox_LinkClick;
            }
            catch(Exception e)
            {
                Logger.Log.Logger.Log("Popup exception: " + e.Message);
            }
        }

        // this is the place for getting phone number where highlighted link is clicked - it sents the event to builtin Phone.
        private void MessageBox_LinkClick(object sender, EvvaTo.Windows.LinkClickEventArgs e)
        {
            // A null or empty action starts no call.
            if (!string.IsNullOrEmpty(e.Action))
            {
                var phoneCallTask = new PhoneCallTask {PhoneNumber = e.Action};
                phoneCallTask.Show();
            }
        }

        private void MessagePopup_Closed(object sender, EventArgs e)
        {
            if (Closed != null)
            {
                Closed(this, e);
            }
        }

        // set the popup box according to the text in alert
        public void setAlert(Alert aAlert)
        {
            // These flags record which buttons got a handler and select the grid layout below; a
            // null alert leaves the popup unchanged. Handlers are attached with += and not
            // detached here.
            bool bLeftButtonPressHandlerSet = false, bRightButtonPressHandlerSet = false;
            if (aAlert != null)
            {
                DataContext = aAlert;
                if (aAlert.RightButtonHandler != null)
                {
                    RCmd.Click += aAlert.RightButtonHandler;
                    bRightButtonPressHandlerSet=true;
                }
                else
                {
                    RCmd.Visibility = Visibility.Collapsed; 
                    bRightButtonPressHandlerSet = false;
                }
                
                if (aAlert.LeftButtonHandler != null)
                {
                    LCmd.Click += aAlert.LeftButtonHandler;
                    bLeftButtonPressHandlerSet = true;
                }
                else
                {
                    bLeftButtonPressHandlerSet = false;
                    LCmd.Visibility = Visibility.Collapsed;
                }
                // Both buttons sit side by side in columns 0 and 1; a single one spans two
                // columns. For example, with only a left handler LCmd goes to column 0 with span 2
                // and RCmd is collapsed.
                if (bLeftButtonPressHandlerSet && bRightButtonPressHandlerSet != false)
                {
                    Grid.SetColumn(LCmd, 0);
                    Grid.SetColumn(RCmd, 1);
                    Grid.SetColumnSpan(LCmd, 1);
                    Grid.SetColumnSpan(RCmd, 1);
                }
                else if (bLeftButtonPressHandlerSet)
                {
                    Grid.SetColumn(LCmd, 0);
                    Grid.SetColumnSpan(LCmd, 2);
                }
                else if (bRightButtonPressHandlerSet)
                {
                    Grid.SetColumn(RCmd, 1);
                    Grid.SetColumnSpan(RCmd, 2);
                }
                // CheckBoxText is read without a null check; any non-empty text shows the
                // checkbox.
                if (aAlert.CheckBoxText.Length > 0)
                {
                    checkbox.Visibility = Visibility.Visible;
                    if (aAlert.CheckBoxCheckedHandler != null)
                    {
                        checkbox.Checked += aAlert.CheckBoxCheckedHandler;
                    }
                    if (aAlert.CheckBoxUncheckedHandler != null)
                    {
                        checkbox.Unchecked += aAlert.CheckBoxUncheckedHandler;
                    }
                }
                else
                {
                    checkbox.Visibility = Visibility.Collapsed;
                }
                if (aAlert.SubLnkClickHandler != null)
                {
                    HasSubPnl.Visibility = Visibility.Visible;
                    HasSubLnk.Click += aAlert.SubLnkClickHandler;
                }
                else
                {
                    HasSubPnl.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void SwivelHide_Completed(object sender, EventArgs e)
        {
            // Closing happens only here, after the hide animation, and the resulting
            // MessagePopup.Closed raises this control's Closed event.
            MessagePopup.IsOpen = false;
        }
        
        public void InitOrientation()
        {
            // The orientation's enum name is used directly as the visual state name and applied
            // without transition.
            var state = BaseRadioApplication.getInstance().RootFrame.Orientation.ToString();
            VisualStateManager.GoToState(this, state, false);
        }
    }
}
