/*
 * Lets the user pick how often a password prompt appears, using a list picker whose positions line
 * up with Constants.PasswordPrompt. The constructor selects the index stored in AccountManager.
 * ListPickerSelectionChanged then saves a new choice to local storage for the current user name,
 * but only when it differs from the stored value. The Change Password row opens a separate page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using LLDataManager;
using CyvoTro;
using RenraVel;

namespace FamilyMap.UI
{
    public partial class PasswordSetting : PhoneApplicationPage
    {
        private int passwordPromptIndex = -1;
       
        public PasswordSetting()
        {
            InitializeComponent();
            int oldPasswordPromptIndex = AccountManager.Instance.GetPasswordPromptTime();
            listPicker.SelectionChanged += this.ListPickerSelectionChanged;
            // The handler is attached before this assignment, so it may fire here, but the picked
            // index equals the stored value, so nothing is saved.
            listPicker.SelectedIndex = oldPasswordPromptIndex;
        }



        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);       
        }

        private void ListPickerSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var picker = sender as ListPicker;
            passwordPromptIndex = picker.SelectedIndex;
            if (passwordPromptIndex != AccountManager.Instance.GetPasswordPromptTime())
            {
                RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.SETTING_CHANGED.ToString(), "", ATTFM_WP8_GAEvents.PASSWORD_PROMPT.ToString());
                // The list position is cast directly to the enum, so the picker items must stay in
                // the enum's order.
                Constants.PasswordPrompt passwordPrompt = (Constants.PasswordPrompt)passwordPromptIndex;
                LocalStorageManager.GetLocalStorage().SetPasswordPromptType(passwordPrompt, AccountManager.Instance.UserName);
                if(passwordPrompt == Constants.PasswordPrompt.Never)
                {
                    // Choosing Never also stamps the last login time with the current time.
                    LocalStorageManager.GetLocalStorage().SetLastLoginTime(DateTime.Now);
                }
            }
        }



        private void ChangePasswordTapped(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/CoreUI/Settings/ChangePassword.xaml",UriKind.Relative));
        }



    }
}
