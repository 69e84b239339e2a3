/*
 * Code-behind for a large video info view that forwards taps to the movie detail command of the
 * bound VideoInfoViewModel.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Telnezo.ViewModels;

namespace Telnezo.Controls
{
    public partial class VideoInfoBigUserControl : UserControl
    {
        public VideoInfoBigUserControl()
        {
            InitializeComponent();
        }

        private void OnTapped(object sender, GestureEventArgs e)
        {
            // Expects DataContext to be a VideoInfoViewModel. The control passes itself as the
            // command parameter and runs the command only if it exists and CanExecute allows it.
            ICommand movieDetailCommand = (this.DataContext as VideoInfoViewModel).MovieDetailCommand;

            if (movieDetailCommand != null)
            {
                if (movieDetailCommand.CanExecute(this))
                {
                    movieDetailCommand.Execute(this);
                }
            }
        }
    }
}
