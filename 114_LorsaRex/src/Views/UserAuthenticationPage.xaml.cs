/*
 * Collects a 6-digit lock code through masked key entry and checks it by writing it to the first
 * item of bridge group 40 and reading the operation result. Key presses build the real digits in
 * gEnteredPasscode, while the text box only shows asterisks; OnNavigatedTo clears both. On success
 * the "action" query parameter picks the next page, and failed or malformed attempts show a red
 * message. The attempt count is static, so it outlives page instances, and hitting the limit calls
 * RebootDevice.
 */
using System;
using System.Windows;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Text.RegularExpressions;
using LorsaRex.Runtime;

namespace LorsaRex.Views
{
    public partial class UserAuthenticationPage : PhoneApplicationPage
    {
        private const Int32 LOCK_CODE_LENGTH = 6;
        /// <summary>
        /// With a limit of 2, a failing second counted attempt reboots through DisplayError, and
        /// any third attempt reboots before checking.
        /// </summary>
        private const Int32 gMaxAttemptCnt = 2;
        private const string gPasswordChar = "*";
        /// <summary>
        /// Static, so every instance of this page shares the count for the life of the process;
        /// only a valid code resets it.
        /// </summary>
        private static Int32 gAttemptCnt = 0;
        private String gEnteredPasscode = "";

        public UserAuthenticationPage()
        {
            InitializeComponent();
        }

        private async void BtnPwdOk_Click(object sender, RoutedEventArgs e)
        {
            // Disabled while the bridge calls are awaited, to block overlapping taps; it is
            // re-enabled at the end and in DisplayError.
            BtnPwdOk.IsEnabled = false;
            String passcode = gEnteredPasscode;
            // Counted before the length check, so a wrong-length entry also uses up an attempt.
            gAttemptCnt++;

            if (passcode != null && passcode.Length == LOCK_CODE_LENGTH)
            {
                bool isPasscodeValid = false;
                bool connectionFailed = false;

                // Trace: attempt 1 gives count 1 and is checked; attempt 2 gives count 2, is
                // checked, and reboots on failure; attempt 3 gives count 3 and goes straight to
                // RebootDevice.
                if (gAttemptCnt <= gMaxAttemptCnt)
                {
                    try
                    {
                        LorsaRexCellularBridge sd = LorsaRexCellularBridge.GetInstance();
                        // The bridge calls run in order: load groups, look up group 40, load its
                        // items, write the code, then read the result.
                        await sd.GetGroupsAsync();

                        LorsaRexGroup sftdGrp = sd.GroupFromId(40); // User Auth Group
                        await sd.GetItemsAsync(sftdGrp, false);

                        if (sftdGrp.Items != null)
                        {
                            // The code goes into the first item and is flagged modified before
                            // SetGroupAsync sends the group.
                            LorsaRexItem ifw = sftdGrp.Items[0];
                            ifw.Value = passcode;
                            ifw.IsValueModified = true;
                            await sd.SetGroupAsync(sftdGrp);

                            int result = sd.GetOperationResult();

                            // Only a zero result counts as accepted; any other value is treated as
                            // a wrong code.
                            if (result == 0)
                            {
                                isPasscodeValid = true;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                        // Kept apart from a wrong code so only one message shows; this
                        // DisplayError call can still reboot if the count equals the limit.
                        connectionFailed = true;
                        DisplayError("Connection failed, Retry after sometime");
                    }

                    if (isPasscodeValid)
                    {
                        gAttemptCnt = 0;
                        // The actions EditPage, rtn and Diag map to pages; any other value, or no
                        // action, leaves the user on this page.
                        if (this.NavigationContext.QueryString.ContainsKey("action"))
                        {
                            string action = "";
                            action = this.NavigationContext.QueryString["action"];
                            string target = "";
                            if (action.Equals("EditPage"))
                            {
                                target = "/CyreLia;component/Views/ReadPage.xaml?group=data&editable=true";
                            }
                            if (action.Equals("rtn"))
                            {
                                target = "/CyreLia;component/Views/RtnPage.xaml";
                            }
                            if (action.Equals("Diag"))
                            {
                                target = "/CyreLia;component/Views/DiagPage.xaml";
                            }
                            if (!target.Equals(""))
                            {
                                NavigationService.Navigate(new Uri(target, UriKind.Relative));
                            }
                        }
                    }
                    else if (!connectionFailed)
                    {
                        DisplayError("Incorrect Lock code entered.\nPlease try again.");
                    }
                }
                else
                {
                    RebootDevice();
                }
            }
            else
            {
                DisplayError("Lock code should be 6 digits.\nPlease try again.");
            }
            BtnPwdOk.IsEnabled = true;
        }

        private void DisplayError(String errMsg)
        {
            // Shows the message in red italics; when the count equals the limit it reboots, and
            // re-enabling the button covers calls made mid-check.
            TxtBlockLabel.Text = errMsg;
            TxtBlockLabel.FontStyle = FontStyles.Italic;
            TxtBlockLabel.FontStretch = FontStretches.Condensed;
            SolidColorBrush redBrush = new SolidColorBrush();
            redBrush.Color = Colors.Red;
            TxtBlockLabel.Foreground = redBrush;

            if (gAttemptCnt == gMaxAttemptCnt)
            {
                RebootDevice();
            }
            BtnPwdOk.IsEnabled = true;
        }

        private void RebootDevice()
        {
            // Asks the bridge to reboot, then navigates to the wait page with action=SCRTN.
            LorsaRexCellularBridge sd = LorsaRexCellularBridge.GetInstance();
            sd.SystemReboot();
            string target = "/CyreLia;component/Views/ResetWaitPage.xaml?action=SCRTN";
            NavigationService.Navigate(new Uri(target, UriKind.Relative));
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Each arrival starts with an empty entry and the prompt in white, replacing any red
            // error colour.
            TxtBlockPwdBox.Text = "";
            gEnteredPasscode = "";
            TxtBlockLabel.Text = "Please enter 6 digit lock code :";
            SolidColorBrush whiteBrush = new SolidColorBrush();
            whiteBrush.Color = Colors.White;
            TxtBlockLabel.Foreground = whiteBrush;
            // If the last back-stack entry contains the launcher main page path, one back entry is
            // removed.
            if (NavigationService.CanGoBack)
            {
                string previousPageUri = NavigationService.BackStack.Last().Source.OriginalString;
                string launcherMainPageUri = "/Launcher;component/MainPage.xaml";
                if (previousPageUri != null && previousPageUri.Contains(launcherMainPageUri))
                {
                    NavigationService.RemoveBackEntry();
                }
            }

        }

        private void PasswordTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            String enteredPassCode = gEnteredPasscode;
            gEnteredPasscode = GetNewPasscode(enteredPassCode, e);
            // Each digit becomes one asterisk, so "123" shows as "***"; the caret is then moved
            // after the last one.
            String maskedText = Regex.Replace(gEnteredPasscode, ".", gPasswordChar);
            TxtBlockPwdBox.Text = maskedText;
            TxtBlockPwdBox.SelectionStart = TxtBlockPwdBox.Text.Length;
        }

        /// <summary>
        /// Digits append while the code is under 6 characters and are ignored after that; Back
        /// drops the last character; other keys leave the code unchanged.
        /// </summary>
        private String GetNewPasscode(String oldPasscode, KeyEventArgs keyEventArgs)
        {
            String newPasscode = string.Empty;

            switch (keyEventArgs.Key)
            {
                case Key.D0:
                case Key.D1:
                case Key.D2:
                case Key.D3:
                case Key.D4:
                case Key.D5:
                case Key.D6:
                case Key.D7:
                case Key.D8:
                case Key.D9:
                    if (oldPasscode.Length < LOCK_CODE_LENGTH)
                    {
                        // Subtracting 48 turns the digit key code into its value, e.g. code 53
                        // appends 5.
                        newPasscode = oldPasscode + (keyEventArgs.PlatformKeyCode - 48);
                    }
                    else
                    {
                        newPasscode = oldPasscode;
                    }
                    break;
                case Key.Back:
                    // Back on an empty code returns string.Empty.
                    if (oldPasscode.Length > 0)
                    {
                        newPasscode = (oldPasscode).Substring(0, oldPasscode.Length - 1);
                    }
                    break;
                default:
                    newPasscode = oldPasscode;
                    break;
            }
            return newPasscode;
        }
    }
}
