/*
 * Code-behind for a registration form that passes the entered email and passwords to its view
 * model and runs the create-user command from an app bar button or from Enter in the last field.
 * When a text field gains focus, the scroll viewer shrinks by a fixed shift plus the root frame's
 * vertical translate offset, and it returns to its loaded height when focus is lost. That offset
 * is bound into TranslateY, so each change to it re-runs the height calculation. OnLoaded must run
 * first, because it records the height every later calculation starts from.
 */
using GalaSoft.MvvmLight;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Telnezo.Common.ViewModels;
using Telnezo.Resources;

namespace Telnezo.Pages
{
    public partial class RegisterPage : PageBasedView
    {
        /// <summary>
        /// Backing field for IsKeyboardVisible. UpdateTopMargin reads it directly, so an offset
        /// change only resizes the viewer while a field has focus.
        /// </summary>
        bool isKeyboardVisible = false;
        VMRegisterPage viewModel;

        ApplicationBarIconButton enterButton;
        /// <summary>
        /// Value used for initializing the scrollViewer.Height
        /// </summary>
        double initScrollHeight;

        private const double LandscapeShift = -259;
        private const double LandscapeShiftWithBar = 350;
        private const double Epsilon = 1e-8;
        /// <summary>
        /// Amount taken off the initial scroll height while a field has focus, in the same layout
        /// units as the height.
        /// </summary>
        private const double PortraitShift = 339;
        private const double PortraitShiftWithBar = 408;

        /// <summary>
        /// Last frame offset received through TranslateY, kept so that ShowKeyboard can include an
        /// offset that arrived before a field took focus.
        /// </summary>
        private double prevOffset;

        /// <summary>
        /// Defaults to 0.0, and the callback passes each new value to UpdateTopMargin; setting the
        /// same value again does not call it.
        /// </summary>
        public static readonly DependencyProperty TranslateYProperty = DependencyProperty.Register("TranslateY", typeof(double), typeof(RegisterPage), new PropertyMetadata(0.0, OnRenderXPropertyChanged));

        public double TranslateY
        {
            get { return (double)GetValue(TranslateYProperty); }
            set { SetValue(TranslateYProperty, value); }
        }

        static void OnRenderXPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RegisterPage)d).UpdateTopMargin((double)e.NewValue);
        }

        /// <summary>
        /// Initializes a new instance of the RegisterPage class.
        /// </summary>
        public RegisterPage()
        {
            InitializeComponent();

            Loaded += OnLoaded;
            // The XAML must already have set DataContext to a VMRegisterPage, or the subscription
            // below fails on a null reference.
            viewModel = DataContext as VMRegisterPage;
            viewModel.PropertyChanged += OnPropertyChanged;
            GenerateAppBar();
        }

        private void GenerateAppBar()
        {
            // Starts disabled; OnPropertyChanged enables it only when the view model reports
            // IsConsistent.
            enterButton = new ApplicationBarIconButton()
            {
                IconUri = new Uri("/Assets/AppBar/check.png", UriKind.Relative),
                Text = AppResources.RegisterEnterButtonText,
                IsEnabled = false
            };

            enterButton.Click += enterButton_Click;

            ApplicationBar.Buttons.Add(enterButton);
        }

        #region Keyboard


        bool IsKeyboardVisible
        {
            get { return isKeyboardVisible; }
            set
            {
                isKeyboardVisible = value;
                if (value)
                {
                    ShowKeyboard();
                }
                else
                {
                    HideKeyboard();
                }
            }
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // ActualHeight is only valid once layout has run, which is why it is read in Loaded.
            // Fixing Height and pinning the viewer to the top makes later, smaller heights trim
            // from the bottom.
            initScrollHeight = scrollViewer.ActualHeight;
            scrollViewer.Height = initScrollHeight;
            scrollViewer.VerticalAlignment = VerticalAlignment.Top;

            BindToKeyboardFocus();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            var tracker = GoogleAnalytics.AnalyticsEngine.Current.GetTracker(App.AppTrackingId);
            tracker.SendView("Register page");

            base.OnNavigatedTo(e);
        }

        private void BindToKeyboardFocus()
        {
            // The binding is made only when the root visual is a PhoneApplicationFrame whose
            // RenderTransform is a TransformGroup with a TranslateTransform first. Otherwise
            // TranslateY stays 0 and only PortraitShift applies.
            var frame = System.Windows.Application.Current.RootVisual as PhoneApplicationFrame;
            if (frame != null)
            {
                var group = frame.RenderTransform as TransformGroup;
                if (group != null)
                {
                    var xform = group.Children[0] as TranslateTransform;

                    var binding = new Binding("Y") { Source = xform };

                    SetBinding(TranslateYProperty, binding);
                }
            }
        }

        void ShowKeyboard()
        {
            // With an initial height of 600 and no recorded offset, the viewer becomes 600 - 339 =
            // 261 while the keyboard is up; any recorded offset is taken into account.
            scrollViewer.Height = initScrollHeight - PortraitShift - prevOffset;
        }
        /// <summary>
        /// Restores the recorded height and ignores any offset.
        /// </summary>
        void HideKeyboard()
        {
            scrollViewer.Height = initScrollHeight;
        }

        void UpdateTopMargin(double translateY)
        {
            // The offset is stored even while no field has focus, so the next ShowKeyboard uses
            // it. Example: an initial height of 600 and translateY of -100 gives 600 - 339 + 100 =
            // 361.
            prevOffset = translateY;
            if (isKeyboardVisible)
                scrollViewer.Height = initScrollHeight - PortraitShift - translateY;
        }

        #endregion


        void enterButton_Click(object sender, EventArgs e)
        {
            // Pulls focus to the page, which takes it from the active field and so triggers
            // OnTextLostFocus to restore the height.
            Focus();

            if (viewModel != null)
            {
                // Values are copied straight from the controls, so the command sees the current
                // text whatever state the bindings are in.
                viewModel.Email = emailField.Text;
                viewModel.Password = passwordField.Password;
                viewModel.RetypedPassword = repeatPasswordField.Password;

                ExecuteCommand(viewModel.CreateUserCommand, null);
            }

        }

        /// <summary>
        /// Listens to enter key down in username field
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUsernameKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                emailField.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Listens to enter key down in email field
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnEmailKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                passwordField.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Listens to enter key down in password field
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPasswordKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                repeatPasswordField.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Listens to enter key down in repeat password field
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRepeatPasswordKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Focus();

                // Submits only when the view model reports consistent input, and copies only the
                // retyped password. The other values come through the bindings that OnTextChanged
                // and OnPasswordChanged push. Enter is marked handled either way.
                if (viewModel.IsConsistent)
                {
                    viewModel.RetypedPassword = repeatPasswordField.Password;
                    ExecuteCommand(viewModel.CreateUserCommand, null);
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Event listener for text focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTextFocus(object sender, RoutedEventArgs e)
        {
            IsKeyboardVisible = true;
        }
        /// <summary>
        /// Event listener for text lost focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTextLostFocus(object sender, RoutedEventArgs e)
        {
            IsKeyboardVisible = false;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            // Any other property name is ignored.
            if (e.PropertyName == "IsConsistent")
            {
                enterButton.IsEnabled = viewModel.IsConsistent;
            }
        }

        /// <summary>
        /// Occurs when the text of a TextBox changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Pushes every keystroke to the bound source instead of waiting for lost focus, so
            // IsConsistent and the enter button update while the user types.
            var textBox = sender as TextBox;
            var bindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);
            bindingExpression.UpdateSource();
        }

        /// <summary>
        /// Occurs when the password on a PasswordBox changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;
            // The same immediate push for password boxes, so the password fields count toward
            // IsConsistent while they are being typed.
            var bindingExpression = passwordBox.GetBindingExpression(PasswordBox.PasswordProperty);
            bindingExpression.UpdateSource();
        }

    }
}
