/*
 * Code-behind for the group page, whose only handler removes a video from the group through a
 * context menu on the GroupLB list.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Valraria.Model.DataContracts.Group;
using Valraria.ViewModel;
using Valraria.ViewModel.Browse;

namespace Valraria.View.Group
{
    public partial class GroupView : PhoneApplicationPage
    {
        public GroupView()
        {
            InitializeComponent();
        }
        
        //Remove videos from group
        private void RemoveClicked(object sender, RoutedEventArgs e)
        {
            // Finds the ListBoxItem for the menu's data item; null means it isn't in GroupLB, so
            // nothing happens.
            var x = GroupLB.ItemContainerGenerator.ContainerFromItem((sender as MenuItem).DataContext) as ListBoxItem;
            
            if (x == null) return;

            // A new locator is created per click to reach GroupDetails.
            var vml = new ViewModelLocator();
            vml.GroupDetails.RemoveVideoFromGroup.Execute( (GroupVideoItem)x.DataContext);
        }  
    }
}
