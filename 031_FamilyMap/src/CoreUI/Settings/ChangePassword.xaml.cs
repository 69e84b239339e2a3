/*
 * Checks a change-password form as the user types and sends the change to AccountManager. The
 * three password boxes share one PasswordChanged handler that sets error texts and border colours
 * and then decides whether the save button is enabled; PasswordBox_LostFocus shows the errors that
 * typing does not. On save the page subscribes to AccountManager's success and failure callbacks.
 * Whichever one fires unsubscribes both and restores the button and progress on the UI thread,
 * then either stores the new credential and goes back or marks the error.
 */
using Microsoft.Phone.Controls;
using FamilyMap.Resources;
using Microsoft.Phone.Shell;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Tasks;
using FamilyMap.CoreUI.Settings;
using LLDataManager;
using CyvoTro;
using DALVERO;
using System.Windows.Input;
using RenraVel;

namespace FamilyMap.UI
{
    public partial class ChangePassword : PhoneApplicationPage
    {
        // Constructor
        public ChangePassword()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles all three boxes. The branch is picked by comparing sender with each box, and the
        /// final step always recomputes the save button state, whichever box changed.
        /// </summary>
        private void PasswordBoxPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (sender == pb_oldPassword)
            {
                txt_oldPassError.Visibility = Visibility.Collapsed;
                br_old_password.BorderBrush = Constant.ColorDefault;
            }
            else if (sender == pb_newPassword)
            {
                // An error already shown for the new password is cleared only once the password
                // becomes valid (correct border) or is emptied (default border). A non-empty
                // invalid value keeps the error.
                if (txt_newPassError.Visibility == Visibility.Visible)
                {
                    if (Util.IsValidPassword(pb_newPassword.Password, 6))
                    {
                        txt_newPassError.Visibility = Visibility.Collapsed;
                        br_new_password.BorderBrush = Constant.ColorCorrect;
                    }
                    else if (pb_newPassword.Password.Length == 0)
                    {
                        txt_newPassError.Visibility = Visibility.Collapsed;
                        br_new_password.BorderBrush = Constant.ColorDefault;
                    }
                }
                else
                {
                    // With no error shown, typing never raises one. An invalid non-empty value
                    // only keeps the default border, and the error text appears in
                    // PasswordBox_LostFocus.
                    if (Util.IsValidPassword(pb_newPassword.Password, 6))
                    {
                        txt_newPassError.Visibility = Visibility.Collapsed;
                        br_new_password.BorderBrush = Constant.ColorCorrect;
                    }
                    else if (pb_newPassword.Password.Length > 0)
                    {
                        txt_newPassError.Visibility = Visibility.Collapsed;
                        br_new_password.BorderBrush = Constant.ColorDefault;
                    }
                }

                // Editing the new password re-checks a confirmation already typed, so changing
                // "abc123" to "abc1234" turns a matching confirmation red again.
                if (pb_confirmedNewPassword.Password.Length > 0)
                {
                    if (pb_newPassword.Password != pb_confirmedNewPassword.Password)
                    {
                        txt_confirmPassError.Visibility = Visibility.Visible;
                        br_confirm_password.BorderBrush = Constant.ColorError;
                        txt_confirmPassError.Text = R.GetResourceString("password_not_same");
                    }
                    else if (pb_confirmedNewPassword.Password == pb_newPassword.Password)
                    {
                        txt_confirmPassError.Visibility = Visibility.Collapsed;
                        br_confirm_password.BorderBrush = Constant.ColorCorrect;
                    }
                }
            }
            else if (sender == pb_confirmedNewPassword)
            {
                // An empty confirmation resets to neutral. A confirmation shorter than the new
                // password is judged only once it reaches that length: with new "secret1", typing
                // "sec" stays neutral, while "secret2" is flagged as different.
                if (pb_confirmedNewPassword.Password.Length == 0)
                {
                    txt_confirmPassError.Visibility = Visibility.Collapsed;
                    br_confirm_password.BorderBrush = Constant.ColorDefault;
                }
                else if (pb_confirmedNewPassword.Password.Length >= pb_newPassword.Password.Length)
                {
                    if (pb_confirmedNewPassword.Password == pb_newPassword.Password)
                    {
                        txt_confirmPassError.Visibility = Visibility.Collapsed;
                        br_confirm_password.BorderBrush = Constant.ColorCorrect;
                    }
                    else
                    {
                        txt_confirmPassError.Visibility = Visibility.Visible;
                        br_confirm_password.BorderBrush = Constant.ColorError;
                        txt_confirmPassError.Text = R.GetResourceString("password_not_same");
                    }
                }
                else if (txt_confirmPassError.Visibility == Visibility.Collapsed)
                {
                    // If a mismatch error is already shown while the confirmation is shortened,
                    // the error stays until the lengths allow a new comparison.
                    br_confirm_password.BorderBrush = Constant.ColorDefault;
                }
            }

            // Save is enabled only when the old password is non-empty, the new one passes
            // Util.IsValidPassword with 6, and the confirmation equals it exactly.
            if (pb_oldPassword.Password.Length > 0 && Util.IsValidPassword(pb_newPassword.Password, 6)
                && pb_confirmedNewPassword.Password == pb_newPassword.Password)
            {
                EnableButton(true);
            }
            else
            {
                EnableButton(false);
            }
        }

        private void ChangePassword_Click(object sender, EventArgs e)
        {
            // The button stays disabled and the progress stays shown until
            // RemoveChangePasswordDelegates runs after either callback, so a second submit cannot
            // start meanwhile.
            EnableButton(false);
            Focus();
            progress_user_control.ShowProgress(true);
            RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.Setting.ToString(), "", ATTFM_WP8_GAEvents.ClickOnSave.ToString());
            // Both handlers are added before ChangePassword is called, so a result reported at
            // once is not missed.
            AccountManager.Instance.aSuccessCallback += ChangePasswordSuccess;
            AccountManager.Instance.aFailedWithExceptionCallback += ChangePasswordFailed;
            AccountManager.Instance.ChangePassword(pb_oldPassword.Password, pb_newPassword.Password);
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            NavigationService.GoBack();
        }


        private void PasswordBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter moves focus from the old password to the new one, then to the confirmation,
            // then to the page itself.
            if (e.Key == Key.Enter)
            {
                if (sender == pb_oldPassword)
                {
                    pb_newPassword.Focus();
                }
                else if (sender == pb_newPassword)
                {
                    pb_confirmedNewPassword.Focus();
                }
                else if (sender == pb_confirmedNewPassword)
                {
                    this.Focus();
                }
            }
        }

        private void PasswordBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (pb_newPassword == sender)
            {
                if (pb_newPassword.Password.Length > 0 && !Util.IsValidPassword(pb_newPassword.Password, 6))
                {
                    txt_newPassError.Visibility = Visibility.Visible;
                    txt_newPassError.Text = R.GetResourceString("invalid_password_text");
                    br_new_password.BorderBrush = Constant.ColorError;
                }
            }
            else if (pb_confirmedNewPassword == sender)
            {
                if (pb_confirmedNewPassword.Password.Length > 0 && pb_newPassword.Password != pb_confirmedNewPassword.Password)
                {
                    txt_confirmPassError.Visibility = Visibility.Visible;
                    br_confirm_password.BorderBrush = Constant.ColorError;
                    txt_confirmPassError.Text = R.GetResourceString("password_not_same");
                }
            }
            // Leaving any password box hides extraGrid, which txt_GotFocus shows.
            extraGrid.Visibility = Visibility.Collapsed;
        }

        private void EnableButton(bool isEnable)
        {
            // Assumes the save button is the first application bar button.
            var button = (ApplicationBarIconButton)ApplicationBar.Buttons[0];
            button.IsEnabled = isEnable;
        }

        private void ChangePasswordFailed(Exception ee)
        {
            RemoveChangePasswordDelegates();
            // Only this exact exception message marks the old password field as wrong. Any other
            // failure goes to the titled error popup.
            if (ee.Message.Equals("AuthenticationException$BadCredentials"))
            {
                string title = R.GetErrorTitle("AuthenticationException_BadPassword_Title");
                string msg = R.GetErrorContent("AuthenticationException_BadCredentials");

                // The field error and the message box are queued together on the dispatcher, so
                // the old password field is marked before the message appears.
                Dispatcher.BeginInvoke(()=>{txt_oldPassError.Text = R.GetResourceString("invalid_password_text");
                txt_oldPassError.Visibility = Visibility.Visible;
                br_old_password.BorderBrush = Constant.ColorError;
                MessageBox.Show(msg,title,MessageBoxButton.OK);});
            }
            else
            {
                Dispatcher.BeginInvoke(new ShowErrorPopup(IXNOTIAUtils.ShowErrorPopupWithTitle),ee);
            }
        }

        private void ChangePasswordSuccess()
        {
            RemoveChangePasswordDelegates();
            Dispatcher.BeginInvoke(()=>{
            string msg = R.GetErrorContent("PasswordChangedSucessfully");
            MessageBox.Show(msg);
            // The saved credential pairs the account's UserName with the new password read from
            // the box. Navigation back happens only after the modal message box is closed.
            TPhoneNumberPasswordAuthCredential newCredential = new TPhoneNumberPasswordAuthCredential();
            newCredential.phoneNumber = AccountManager.Instance.UserName;
            newCredential.password = pb_newPassword.Password;
            //save to local
            LocalStorageManager.GetLocalStorage().SetAccountCredential(newCredential);
            NavigationService.GoBack();});
        }

        /// <summary>
        /// Runs first in both result handlers. It unsubscribes both so a later AccountManager
        /// result does not reach this page, and queues hiding the progress and re-enabling the save
        /// button.
        /// </summary>
        private void RemoveChangePasswordDelegates()
        {
            Dispatcher.BeginInvoke(() =>
            {
                progress_user_control.ShowProgress(false);
                EnableButton(true);
            });
            AccountManager.Instance.aSuccessCallback -= ChangePasswordSuccess;
            AccountManager.Instance.aFailedWithExceptionCallback -= ChangePasswordFailed;
        }

        private void txt_GotFocus(object sender, RoutedEventArgs e)
        {
            // Shown while a field has focus and hidden again in PasswordBox_LostFocus.
            extraGrid.Visibility = Visibility.Visible;
        }

     
     
    }
}
