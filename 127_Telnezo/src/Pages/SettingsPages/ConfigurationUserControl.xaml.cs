/*
 * Settings user control that takes a ConfigurationViewModel from its data context, copies the
 * profile name into the text field once, and pushes every later edit back. Tap and click handlers
 * run the clear-name, change-avatar and reset-avatar commands, but only when CanExecute allows.
 * Key handlers on the password fields mark the view model dirty on any key. On Enter they move
 * focus from old password to new password to repeat password, and then back to the control itself.
 */
using System;
using Telnezo.ViewModels;
using GoogleAnalytics;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using Telnezo.Common.ViewModels;

namespace Telnezo.Pages.SettingsPages
{
    public partial class ConfigurationUserControl : UserControl
    {
        private ConfigurationViewModel viewModel;

        public ConfigurationUserControl()
        {
            InitializeComponent();

            viewModel = DataContext as ConfigurationViewModel;
            profileNameField.Text = viewModel.ProfileName;
        }

        private void ClearProfileNameTapped(object sender, EventArgs e)
        {
            // Reads DataContext again instead of using the field, so a context replaced after
            // construction is the one used here.
            var viewModel = DataContext as ConfigurationViewModel;
            if (viewModel != null && viewModel.ClearProfileNameCommand.CanExecute(null))
                viewModel.ClearProfileNameCommand.Execute(null);

        }

        private void ChangeAvatarClick(object sender, RoutedEventArgs e)
        {
            if (viewModel != null && viewModel.ChangeAvatarCommand.CanExecute(null))
                viewModel.ChangeAvatarCommand.Execute(null);
        }

        private void ResetAvatarClick(object sender, RoutedEventArgs e)
        {
            if (viewModel != null && viewModel.ResetAvatarCommand.CanExecute(null))
                viewModel.ResetAvatarCommand.Execute(null);
        }

        private void OnUserNameKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Moving focus to the control takes it off the text field; marking the key handled
                // stops any further processing of Enter.
                Focus();
                e.Handled = true;
            }
        }

        private void OnOldPasswordKeyDown(object sender, KeyEventArgs e)
        {
            // Any key press, Enter included, marks the settings dirty before the Enter check.
            viewModel.Dirty = true;
            if (e.Key == Key.Enter)
            {
                passwordField.Focus();
                e.Handled = true;
            }
        }

        private void OnPasswordKeyDown(object sender, KeyEventArgs e)
        {
            viewModel.Dirty = true;
            if (e.Key == Key.Enter)
            {
                repeatPasswordField.Focus();
                e.Handled = true;
            }
        }

        private void OnRepeatPasswordKeyDown(object sender, KeyEventArgs e)
        {
            viewModel.Dirty = true;
            if (e.Key == Key.Enter)
            {
                Focus();
                e.Handled = true;
            }
        }

        private void OpenAvatarMenu_Click(object sender, RoutedEventArgs e)
        {
            // Opens the menu only when it is closed; tapping while it is open leaves it open.
            if (AvatarContextMenu.IsOpen == false)
                AvatarContextMenu.IsOpen = true;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Copies the field's text into the view model on each change, keeping ProfileName in
            // step with the box.
            viewModel.ProfileName = profileNameField.Text;
        }
    }
}
