/*
 * Reset password page whose check button stays disabled until the username box holds
 * non-whitespace text. Each keystroke pushes the text to the bound view model and updates the
 * button. Tapping the button, or pressing Enter with a non-blank username, moves focus to the page
 * and then runs the view model's reset command.
 */
using System;
using System.Windows.Controls;
using GoogleAnalytics;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Telnezo.Common.ViewModels;
using Telnezo.Resources;

namespace Telnezo.Pages
{
    public partial class ResetPasswordPage : PageBasedView
    {
        #region private properties

        private ApplicationBarIconButton resetButton;
        private ResetPageViewModel viewModel;

        #endregion

        #region constructor

        public ResetPasswordPage()
        {
            this.InitializeComponent();

            this.viewModel = this.DataContext as ResetPageViewModel;

            // Runs in the constructor, so resetButton exists before OnUsernameTextChanged sets its
            // IsEnabled.
            this.GenerateAppBar();
        }

        #endregion

        #region event handlers

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            AnalyticsEngine.Current.GetTracker(App.AppTrackingId).SendView("Reset password page");

            base.OnNavigatedTo(e);
        }

        private void ClearUserNameAction(object sender, EventArgs e)
        {
            // Reads the DataContext again and checks the command for null and CanExecute itself,
            // rather than going through ExecuteCommand.
            ResetPageViewModel viewModel = this.DataContext as ResetPageViewModel;
            if (viewModel != null && viewModel.CleanUserNameCommand != null &&
                viewModel.CleanUserNameCommand.CanExecute(null))
            {
                viewModel.CleanUserNameCommand.Execute(null);
            }
        }

        private void GenerateAppBar()
        {
            this.resetButton = new ApplicationBarIconButton
                                        {
                                            IconUri = new Uri("/Assets/AppBar/check.png", UriKind.Relative),
                                            Text = AppResources.ResetPasswordText,
                                            IsEnabled = false
                                        };
            this.resetButton.Click += this.OnResetButtonClick;

            this.ApplicationBar.Buttons.Add(this.resetButton);
        }

        private void OnResetButtonClick(object sender, EventArgs e)
        {
            // Takes focus off the username box before the reset command runs, which on the phone
            // also closes the on-screen keyboard.
            this.Focus();
            
            this.ExecuteCommand(this.viewModel.ResetCommand, null);
        }

        private void OnUsernameKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                this.Focus();

                // Mirrors the button's enabled rule. Enter on a blank name does nothing, but the
                // key is still marked handled.
                if (!String.IsNullOrWhiteSpace(this.viewModel.UserName)) 
                {
                    this.ExecuteCommand(this.viewModel.ResetCommand, null);
                }

                e.Handled = true;
            }
        }

        private void OnUsernameTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            TextBox tbox = sender as TextBox;
            // TextBox bindings update their source only on lost focus by default. Pushing the
            // source on every change keeps viewModel.UserName current for the Enter check above.
            var bindingExpression = tbox.GetBindingExpression(TextBox.TextProperty);
            bindingExpression.UpdateSource();

            // if textbox has no text, disable reset button
            this.resetButton.IsEnabled = !String.IsNullOrWhiteSpace(this.usernameTextBox.Text);
        }

        #endregion
    }
}
