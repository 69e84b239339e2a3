/*
 * Page that uploads a video as soon as one is picked: each selection change sends the list's
 * selected item to the view model's UploadVideoCommand.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Telnezo.ViewModels;

namespace Telnezo.Pages
{
    public partial class CameraRollSelection : PageBasedView
    {
        private CameraRollSelectionViewModel viewModel;

        public CameraRollSelection()
        {
            this.InitializeComponent();
            this.viewModel = DataContext as CameraRollSelectionViewModel;
        }

        #region Private Methods

        #region EventHandlers

        private void VideoList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This also fires when the selection is cleared, which passes a null item.
            this.ExecuteCommand(viewModel.UploadVideoCommand, this.videoList.SelectedItem);
        }

        #endregion
        
        #endregion
    }
}
