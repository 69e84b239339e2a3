/*
 * Comment entry page: the application bar is built in code with one check button that is enabled
 * only while commentField holds text. Pressing it pushes the text into its binding and runs the
 * view model's OkCommand. On load, in "add" mode, the field gets focus so typing can start at
 * once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Valraria.Resources.Localization;
using Valraria.ViewModel;
using System.Windows.Data;

namespace Valraria.View.Comments
{
    public partial class Comments : PhoneApplicationPage
    {
        /// <summary>
        /// Kept as a field so the text-changed handler can toggle it.
        /// </summary>
        ApplicationBarIconButton okButton;

        public Comments()
        {
            InitializeComponent();
            BuildApplicationBar();
        }

        private void BuildApplicationBar()
        {
            // Built in code with fixed colours and the menu turned off, so only the check button
            // appears.
            ApplicationBar = new ApplicationBar()
            {
                IsMenuEnabled = false,
                IsVisible = true,
                Mode = ApplicationBarMode.Default,
                BackgroundColor = new System.Windows.Media.Color
                {
                    A = 0xFF,
                    R = 0x17,
                    G = 0x23,
                    B = 0x22
                },
                ForegroundColor = new System.Windows.Media.Color
                {
                    A = 0xFE,
                    R = 0xFF,
                    G = 0xFF,
                    B = 0xFE
                }
            };

            okButton = new ApplicationBarIconButton(new Uri("/Resources/Images/appbar.check.rest.png", UriKind.Relative))
            {
                Text = AppResources.APPBAR_CHECK_STRING,
            };

            ApplicationBar.Buttons.Add(okButton);
            // Starts disabled; commentField_TextChanged enables it once at least one character is
            // typed.
            okButton.IsEnabled = false;
            okButton.Click += ok_Click;
        }

        private void ok_Click(object sender, EventArgs e)
        {
            // A TextBox binding pushes its value on focus loss by default, and tapping an app bar
            // button doesn't move focus, so this forces the latest text into the view model before
            // the command runs.
            BindingExpression expression = commentField.GetBindingExpression(TextBox.TextProperty);
            expression.UpdateSource();

            // Empty text never reaches the command, even if the button were enabled.
            if (!string.IsNullOrEmpty(commentField.Text))
                (DataContext as CommentsViewModel).OkCommand.Execute(null);
        }

        private void commentField_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The checks avoid setting IsEnabled when it already has the wanted value.
            if (commentField.Text.Length > 0)
            {
                if (!okButton.IsEnabled) okButton.IsEnabled = true;
            }
            else
            {
                if (okButton.IsEnabled) okButton.IsEnabled = false;
            }
        }

        private void commentField_GotFocus(object sender, RoutedEventArgs e)
        {
            // Nothing to do here
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Assumes the DataContext is a CommentsViewModel; any other mode leaves focus alone.
            if ((DataContext as CommentsViewModel).Mode == "add")
            {
                commentField.Focus();
            }
        }
    }
}
