/*
 * Drives the login and signup form. Text changes, taps and the terms check box all run
 * CheckButtonState, which enables the app bar check button only when the email and password pass
 * their checks and, in signup mode, when a user name is entered and the terms are accepted. Which
 * mode is active comes from the shared view model's LoginPageShown flag. The Login and Signup taps
 * pass a mode string to LoginViewCommand and rebuild the Enter-key focus order. Pressing the check
 * button copies the fields into the view model and runs its LoginCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Phone.Shell;
using System.Windows.Input;
using Valraria.ViewModel;
using System.Text.RegularExpressions;
using Valraria.Resources.Localization;

namespace Valraria.View.Login
{
    public partial class LoginView
    {
        /// <summary>
        /// Minimum lengths used by CheckButtonState; a field shorter than its minimum keeps the
        /// check button disabled, so a single-character password already passes.
        /// </summary>
        private const int PwMinLength = 1;
        private const int EmailMinLength = 6;
        private const int UserNameMinLength = 3;
        private ApplicationBarIconButton _loginOrSignupButton;
        /// <summary>
        /// Focus order for the Enter key in TextBoxKeyDown; it holds email and password for login,
        /// with the user name box placed between them for signup.
        /// </summary>
        private List<Control> _textBoxes;
        /// <summary>
        /// Accepts a local part of letters, digits, underscore, hyphen and dot, then an @, then
        /// either dot-separated host labels or a bracketed dotted-number prefix, ending in two to
        /// four letters or one to three digits and an optional closing bracket.
        /// </summary>
        private const string EmailRegex = @"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$";

        /// <summary>
        /// Black marks a password box holding user input and gray marks the placeholder text; the
        /// focus handlers compare against _blackBrush to tell the two apart.
        /// </summary>
        private readonly SolidColorBrush _blackBrush = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
        private readonly SolidColorBrush _grayBrush = new SolidColorBrush(Color.FromArgb(255, 102, 102, 102));

        public LoginView()
        {
            InitializeComponent();

            BuildApplicationBar();
            InitializeTextBoxes();
        }

        #region Methods

        private void BuildApplicationBar()
        {
            ApplicationBar = new ApplicationBar
            {
                IsMenuEnabled = true,
                IsVisible = true,
                Mode = ApplicationBarMode.Default,
                BackgroundColor = new Color { A = 255, R = 23, G = 35, B = 34 },
                ForegroundColor = new Color { A = 254, R = 255, G = 255, B = 254 }
            };

            // Starts disabled so nothing can be sent before CheckButtonState has judged the
            // fields.
            _loginOrSignupButton = new ApplicationBarIconButton(new Uri("/Resources/Images/appbar.check.rest.png", UriKind.Relative)) { Text = AppResources.APPBAR_CHECK_STRING, IsEnabled = false };
            _loginOrSignupButton.Click += LoginOrSignupButtonClick;
            ApplicationBar.Buttons.Add(_loginOrSignupButton);
        }

        private void LoginOrSignupButtonClick(object sender, EventArgs e)
        {
            // The terms check applies only when LoginPageShown is false; when it is true the box
            // is ignored.
            if (ViewModelLocator.MainStatic.LoginPageShown == false)
            {
                if (termsCB.IsChecked == false)
                {
                    MessageBox.Show(AppResources.ERROR_MUST_ACCEPT_TERMS);
                    return;
                }
            }

            // Takes focus off the current text box before the values are read and the command
            // runs.
            this.Focus();

            ViewModelLocator.MainStatic.Password = PasswordBox.Password;
            ViewModelLocator.MainStatic.UserName = UserNameTextBox.Text;
            ViewModelLocator.MainStatic.Email = EmailTextBox.Text;
            ViewModelLocator.MainStatic.LoginCommand.Execute(null);
        }

        private void InitializeTextBoxes()
        {
            _textBoxes = new List<Control>
            {
                EmailTextBox,
                PasswordBox
            };


            // Clears values left in the shared static view model so an earlier entry is not sent
            // again.
            ViewModelLocator.MainStatic.Password = string.Empty;
            ViewModelLocator.MainStatic.UserName = string.Empty;
            ViewModelLocator.MainStatic.Email = string.Empty;
        }
        #endregion

        #region Handlers
        private void PasswordBoxGotFocus(object sender, RoutedEventArgs e)
        {
            //if password box is default, clear it and change font color to black
            if (PasswordBox.Password.Equals(AppResources.LOGIN_PASSWORDDEFAULT_STRING) && !PasswordBox.Foreground.Equals(_blackBrush))
            {
                PasswordBox.Password = string.Empty;
            }
            PasswordBox.Foreground = _blackBrush;
        }

        private void PasswordBoxLostFocus(object sender, RoutedEventArgs e)
        {
            //if password box has no info, reset default text, change font color to gray
            if (string.IsNullOrEmpty(PasswordBox.Password))
            {
                PasswordBox.Password = AppResources.LOGIN_PASSWORDDEFAULT_STRING;
                PasswordBox.Foreground = _grayBrush;
            }
        }

        private void EmailTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            //check if all fields have required amount of text
            CheckButtonState();
        }

        private void UserNameTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            //check if all fields have required amount of text
            CheckButtonState();
        }

        private void PasswordBoxPasswordChanged(object sender, RoutedEventArgs e)
        {

            //check if all fields have required amount of text
            CheckButtonState();
        }

        private void TermsOfServiceTap(object sender, GestureEventArgs e)
        {
            //check if all fields have required amount of text
            CheckButtonState();
        }

        private void CheckBoxChanged(object sender, RoutedEventArgs e)
        {
            //check if all fields have required minimum amount of text
            CheckButtonState();
        }

        private void LoginButtonTap(object sender, GestureEventArgs e)
        {
            // Login needs only email and password, so Enter in the password box drops focus
            // instead of moving to the user name.
            _textBoxes = new List<Control>
            {
                EmailTextBox,
                PasswordBox
            };

            CheckButtonState();
            // Passes "login" to the view model's LoginViewCommand; how it changes LoginPageShown
            // is decided there.
            ViewModelLocator.MainStatic.LoginViewCommand.Execute("login");
        }

        private void SignupButtonTap(object sender, GestureEventArgs e)
        {
            // Signup adds the user name box, so Enter moves from email to user name to password.
            _textBoxes = new List<Control>
            {
                EmailTextBox,
                UserNameTextBox,
                PasswordBox
            };

            CheckButtonState();
            ViewModelLocator.MainStatic.LoginViewCommand.Execute("signup");
        }

        private void CheckButtonState()
        {
            //check if all fields have required amount of text
            if (EmailTextBox.Text.Equals(AppResources.LOGIN_EMAILDEFAULT_STRING) || EmailTextBox.Text.Length < EmailMinLength
                || PasswordBox.Password.Equals(AppResources.LOGIN_PASSWORDDEFAULT_STRING) || PasswordBox.Password.Length < PwMinLength || !CheckEmail())
            {
                if (_loginOrSignupButton.IsEnabled)
                {
                    _loginOrSignupButton.IsEnabled = false;
                }
                return;
            }

            if (ViewModelLocator.MainStatic.LoginPageShown)
            {
                _loginOrSignupButton.IsEnabled = true;
            }
            else if (!UserNameTextBox.Text.Equals(AppResources.LOGIN_USERNAMEDEFAULT_STRING) && UserNameTextBox.Text.Length >= UserNameMinLength && termsCB.IsChecked == true)
            {
                _loginOrSignupButton.IsEnabled = true;
            }

            else
            {
                if (_loginOrSignupButton.IsEnabled)
                {
                    _loginOrSignupButton.IsEnabled = false;
                }
            }
        }

        private bool CheckEmail()
        {
            // A new Regex is built on each call; because the pattern is anchored at both ends,
            // IsMatch is true only when the whole text fits.
            string strIn = EmailTextBox.Text;

            // Create the Regex object.
            Regex emailRegex = new Regex(EmailRegex);

            // Return true if strIn is in valid email format.
            if (emailRegex.IsMatch(strIn))
            {
                return true;
            }

            return false;
        }

        private void TextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && sender != null)
            {
                var tb = (Control)sender;

                // A sender that is not in the list gives -1, so nextIndex is 0 and focus jumps to
                // the first box.
                var index = _textBoxes.IndexOf(tb);

                var nextIndex = index + 1;

                // After the last box in the order, Enter drops focus instead of wrapping back to
                // the start.
                if (nextIndex < _textBoxes.Count)
                {
                    var nextTb = _textBoxes[nextIndex];
                    nextTb.Focus();
                }
                else
                {
                    Focus(); //Removing the focus from the textbox.                  
                }
            }
        }
        #endregion
    }
}
