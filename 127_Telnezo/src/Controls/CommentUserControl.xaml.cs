/*
 * Code-behind for a comment control whose button click asks the bound view model to navigate to a
 * profile.
 */
using System.Windows;
using System.Windows.Controls;
using Telnezo.Common.ViewModels.UserControlsViewModels;

namespace Telnezo.Controls
{
    public partial class CommentUserControl : UserControl
    {
        public CommentUserControl()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // DataContext must be a CommentViewModel; otherwise the as-cast gives null.
            CommentViewModel ymsg = this.DataContext as CommentViewModel;
            ymsg.NavigateToProfile();
        }
    }
}
