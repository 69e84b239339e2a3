/*
 * Code-behind for a user card control; tapping the card opens that user's profile summary.
 */
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.ViewModels;
using Telnezo.ViewModels.Base;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Telnezo
{
    public partial class UserFollowControl : UserControl
    {
        public UserFollowControl()
        {
            InitializeComponent();
        }


        private void OnItemTapped(object sender, GestureEventArgs e)
        {
            // The navigation service is resolved from VMLocator, and DataContext must be a
            // UserCardViewModel whose Id selects the profile to open.
            var navService = VMLocator.Instance.Resolve<INavigationService>();
            navService.NavigateToProfileSummary((this.DataContext as UserCardViewModel).Id);
        }

        private void OnButtonTapped(object sender, GestureEventArgs e)
        {
            // Marking the tap as handled stops it from bubbling up to the item's tap handler.
            e.Handled = true;
        }

      
    }
}
