/*
 * Code-behind for the user profile settings control, passing two avatar button clicks to commands
 * on the view model in its DataContext.
 */
namespace Telnezo.Pages.SettingsPages
{
    using System.Windows;
    using System.Windows.Controls;

    using Telnezo.ViewModels;

    public partial class UserProfileUserControl : UserControl
    {
        public UserProfileUserControl()
        {
            InitializeComponent();
        }

        private void ChangeAvatarClick(object sender, RoutedEventArgs e)
        {
            UserProfileViewModel viewModel = DataContext as UserProfileViewModel;
            // Does nothing if the DataContext is not a UserProfileViewModel, the command is unset,
            // or CanExecute refuses; null is the command parameter.
            if (viewModel != null && viewModel.ChangePictureCommand != null && viewModel.ChangePictureCommand.CanExecute(null))
            {
                viewModel.ChangePictureCommand.Execute(null);
            }
        }

        private void ResetAvatarClick(object sender, RoutedEventArgs e)
        {
            UserProfileViewModel viewModel = DataContext as UserProfileViewModel;
            // Same guard as the change handler, applied to the reset command.
            if (viewModel != null && viewModel.ResetAvatarCommand != null && viewModel.ResetAvatarCommand.CanExecute(null))
            {
                viewModel.ResetAvatarCommand.Execute(null);
            }
        }
    }
}
