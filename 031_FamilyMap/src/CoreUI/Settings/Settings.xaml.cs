/*
 * Shows the account settings page. The page displays the email, time zone and family names, and
 * routes taps to other settings pages or to the browser. Email and time zone edits are sent to the
 * AccountManager singleton. The page adds its own handlers to that singleton's shared success,
 * failure and completion events before each request, and removes them when the request completes.
 * UI updates are marshalled back through the Dispatcher. Logout clears every manager singleton,
 * opens the login page and empties the back stack.
 */
using FamilyMap.Resources;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Tasks;
using System.IO.IsolatedStorage;
using LLDataManager;
using DALVERO;
using CyvoTro;
using RenraVel;

namespace FamilyMap.UI
{
    public partial class Settings : PhoneApplicationPage
    {
        /// <summary>
        /// Holds the last confirmed email. A rejected change reverts the display to it, and it is
        /// updated only after the server reports success.
        /// </summary>
        private string previousEmail;
        /// <summary>
        /// Holds the last confirmed time zone, so picking the same zone again sends no request.
        /// </summary>
        private string previousTimeZone;

        public Settings()
        {
            this.InitializeComponent();


            previousEmail = AccountManager.Instance.GetEmail();
            txt_Email.Text = previousEmail;

            previousTimeZone = AccountManager.Instance.GetTimeZone();
            txt_timeZone.Text = previousTimeZone;

        }

        private void CancelAccountTapped(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/CoreUI/Settings/CancelAccount.xaml", UriKind.Relative));
        }

        private void LogoutTapped(object sender, System.Windows.Input.GestureEventArgs e)
        {
           
            // Cached state is cleared before navigating, so the login page starts without data
            // from the old session.
            ClearCacheData();
            NavigationService.Navigate(new Uri("/CoreUI/LoginScreen/LoginPage.xaml?autologin=false", UriKind.Relative));

            //Remove all Back Navigation after logout
            while (NavigationService.RemoveBackEntry() != null);

        }

        /// <summary>
        /// Resets the session token and calls ClearInstance on each manager singleton. The
        /// logged-out flag is written last, after the storage manager itself was cleared.
        /// </summary>
        private void ClearCacheData()
        {
            AccountManager.Instance.sessionToken = null;
            AssetsManager.Instance.ClearInstance();
            AssetsLocatingManager.Instance.ClearInstance();
            AccountManager.Instance.ClearInstance();
            EventManager.Instance.ClearInstance();
            GeocodeManager.Instance.ClearInstance();
            HistoryManager.Instance.ClearInstance();
            LandmarkManager.Instance.ClearInstance();
            LocalStorageManager.Instance.ClearInstance();
            SchedulerManager.Instance.ClearInstance();
            LLFinderAPI.NetworkManager.Instance.ClearInstance();
            MetaDataManager.Instance.ClearInstance();

            LocalStorageManager.GetLocalStorage().SetIsLoggedOut(true);
        }

        private void MyEmailTapped(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // The text box starts with the confirmed email. It is built in code because it becomes
            // the content of the dismissable prompt.
            TextBox emailTextBox = new TextBox()
            {
                Height = 80,
                Width = 460,
                Text = previousEmail,
                BorderThickness = new Thickness(0),
                HorizontalAlignment = HorizontalAlignment.Center
            };
            // Validating on every keystroke keeps the OK button disabled while the text is not a
            // valid email.
            emailTextBox.TextChanged += EmailTextBoxTextChanged;

            //Adding Dismiss-able prompt which gives textBox as popup content
            CustomMessageBox popUp = new CustomMessageBox
            {
                Caption = R.GetResourceString("MyEmail"),
                Content = emailTextBox,
                LeftButtonContent = R.GetResourceString("positive_btn_txt"),
                RightButtonContent = R.GetResourceString("cancel_txt"),
                IsFullScreen = false,
                
            };
            popUp.Dismissed += MessageBoxDismissed;
            // Storing the popup in the box's Tag lets EmailTextBoxTextChanged reach the popup's OK
            // button from the sender alone.
            emailTextBox.Tag = popUp;
            popUp.Show();

          
        }

        /// <summary>
        /// Enables the popup's left button only while CyvoTro.Util.isEmail accepts the text. Both
        /// the sender and its Tag are type-checked, so any other sender is ignored.
        /// </summary>
        private void EmailTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox emailTextBox = sender as TextBox;
            if (emailTextBox != null)
            {
                CustomMessageBox tempCustomMessageBox = emailTextBox.Tag as CustomMessageBox;
                if (tempCustomMessageBox != null)
                {
                    if (CyvoTro.Util.isEmail(emailTextBox.Text))
                    {
                        tempCustomMessageBox.IsLeftButtonEnabled = true;
                    }
                    else
                    {
                        tempCustomMessageBox.IsLeftButtonEnabled = false;
                    }
                }
            }
        }

        private void MessageBoxDismissed(object sender, DismissedEventArgs e)
        {
            CustomMessageBox currentCustomMessageBox = sender as CustomMessageBox;
            if (currentCustomMessageBox != null && e.Result == CustomMessageBoxResult.LeftButton)
            {
                TextBox emailTextBox = currentCustomMessageBox.Content as TextBox;

                if (!emailTextBox.Text.Equals(previousEmail, StringComparison.OrdinalIgnoreCase) && emailTextBox != null)
                {
                    if (CyvoTro.Util.isEmail(emailTextBox.Text))
                    {
                        txt_Email.Text = emailTextBox.Text;
                        ChangeEmail(emailTextBox.Text);
                    }
                }
            }
        }

        private void MyFamilyTapped(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/CoreUI/Settings/MyFamily.xaml", UriKind.Relative));
        }

        private void PasswordSettingsTapped(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/CoreUI/Settings/PasswordSetting.xaml", UriKind.Relative));
        }

        private void PrivacyPolicyTapped(object sender, System.Windows.Input.GestureEventArgs e)
        {

            WebBrowserTask webBrowserTask = new WebBrowserTask();
            webBrowserTask.Uri = new Uri(R.GetResourceString("PrivacyPolicyUrl"));
            webBrowserTask.Show();
        }

        private void TermsOfServiceTapped(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/CoreUI/Settings/TOS.xaml", UriKind.Relative));
        }

        private void TimeZoneTapped(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // The menu is taken from the tapped StackPanel and is opened only while its Parent is
            // null.
            ContextMenu contextMenu = ContextMenuService.GetContextMenu(sender as StackPanel);
            if (contextMenu.Parent == null)
            {
                contextMenu.IsOpen = true; 
            }
        }


        /// <summary>
        /// The menu item's Header text is used as the new zone. The comparison here is
        /// case-sensitive, unlike the email comparison.
        /// </summary>
        private void MenuItemClick(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            String newTimeZone = menuItem.Header as string;
            if (!newTimeZone.Equals(previousTimeZone))
            {
                txt_timeZone.Text = newTimeZone;

                RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.SETTING_CHANGED.ToString(), "", ATTFM_WP8_GAEvents.TIMEZONE.ToString());

                ChangeTimeZone(newTimeZone);
            }
        }

        /// <summary>
        /// The three handlers are added to the singleton's shared events right before the request.
        /// ChangeTimeZoneCompleted removes them, so later AccountManager requests from other pages
        /// do not reach these handlers.
        /// </summary>
        private void ChangeTimeZone(String timeZone)
        {
            AccountManager.Instance.aSuccessCallback += ChangeTimeZoneSuccessfull;
            AccountManager.Instance.aFailedWithExceptionCallback += ChangeTimeZoneFailed;
            AccountManager.Instance.requestCompletedCallback += ChangeTimeZoneCompleted;
            AccountManager.Instance.ChangeTimeZone(timeZone);
        }

        private void ChangeTimeZoneFailed(Exception ee)
        {
            // The failure callback may come off the UI thread, so the error popup is posted
            // through the Dispatcher.
            base.Dispatcher.BeginInvoke(new ShowErrorPopup(IXNOTIAUtils.ShowErrorPopupWithTitle), ee);
        }
       
        private void ChangeTimeZoneSuccessfull()
        {
            Dispatcher.BeginInvoke(() =>
            {
                // Only a successful request moves the confirmed value and stores the zone locally.
                // The shown text was already set optimistically in MenuItemClick.
                previousTimeZone = txt_timeZone.Text;
                AccountManager.Instance.SetTimeZone(txt_timeZone.Text);
            });
        }
        
        private void ChangeTimeZoneCompleted()
        {
            AccountManager.Instance.aSuccessCallback -= ChangeTimeZoneSuccessfull;
            AccountManager.Instance.aFailedWithExceptionCallback -= ChangeTimeZoneFailed;
            AccountManager.Instance.requestCompletedCallback -= ChangeTimeZoneCompleted;
        }

        /// <summary>
        /// Uses the same add-then-remove handler pattern as ChangeTimeZone, on the same shared
        /// AccountManager events.
        /// </summary>
        private void ChangeEmail(String email)
        {
            RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.SETTING_CHANGED.ToString(), "", ATTFM_WP8_GAEvents.EMAIL.ToString());

            AccountManager.Instance.aSuccessCallback += ChangeEmailSuccessfull;
            AccountManager.Instance.aFailedWithExceptionCallback += ChangeEmailFailed;
            AccountManager.Instance.requestCompletedCallback += ChangeEmailCompleted;
            AccountManager.Instance.ChangeAccountEmail(email);
        }
        
        private void ChangeEmailSuccessfull()
        {
            // Success removes two handlers at once, and ChangeEmailCompleted removes all three.
            // Removing a handler that is already gone has no effect on a C# event.
            AccountManager.Instance.aSuccessCallback -= ChangeEmailSuccessfull;
            AccountManager.Instance.aFailedWithExceptionCallback -= ChangeEmailFailed;

            Dispatcher.BeginInvoke(() =>
            {
                previousEmail = txt_Email.Text;
                AccountManager.Instance.SetEmail(previousEmail);
            });
           
        }

        private void ChangeEmailFailed(Exception ee)
        {
            // The display is reverted to the last confirmed email on the UI thread before the
            // error is shown.
            Dispatcher.BeginInvoke(() =>
            {
                txt_Email.Text = previousEmail;
                IXNOTIAUtils.ShowErrorPopupWithTitle(ee);
            });
            
        }
        
        private void ChangeEmailCompleted()
        {
            AccountManager.Instance.aFailedWithExceptionCallback -= ChangeEmailFailed;
            AccountManager.Instance.aSuccessCallback -= ChangeEmailSuccessfull;
            AccountManager.Instance.requestCompletedCallback -= ChangeEmailCompleted;
        }
       
        /// <summary>
        /// Runs on every arrival, including returns from sub-pages, so values changed elsewhere are
        /// shown again. Each field is made visible only when its text is not empty.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            txt_Email.Text = AccountManager.Instance.GetEmail();
            if (txt_Email.Text != "")
            {
                txt_Email.Visibility = Visibility.Visible;
            }

            txt_timeZone.Text = AccountManager.Instance.GetTimeZone();
            if (txt_timeZone.Text != "")
            {
                txt_timeZone.Visibility = Visibility.Visible;
            }

            // Filling family member list
            String familyList = null;
            // Builds a comma-separated list from Util.SplitName for each asset whose Name is not
            // null. For example, results "Ann" and "Bob" give "Ann, Bob".
            for (int i = 0; i < AssetsManager.Instance.AssetListModel.Items.Count; i++)
            {
                ItemViewModel viewModels = AssetsManager.Instance.AssetListModel.Items[i];
                if (viewModels.Name != null)
                {
                    if (familyList == null)
                    {
                        familyList = Util.SplitName(viewModels.Name);
                    }
                    else
                    {
                        familyList = familyList + ", " + Util.SplitName(viewModels.Name);
                    }
                }
            }
            if (familyList != "")
            {
                txt_names.Text = familyList;
                txt_names.Visibility = Visibility.Visible;
            }
        }
    }
}
