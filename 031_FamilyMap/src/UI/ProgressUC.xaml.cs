/*
 * Busy indicator that is shown or collapsed as a whole by one call.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace FamilyMap.UI
{
    public partial class ProgressUC : UserControl
    {
        public ProgressUC()
        {
            InitializeComponent();
        }

        public void ShowProgress(bool show)
        {
            this.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            // The indeterminate animation runs only while the control is shown, so hiding it also
            // stops the animation.
            progress_bar.IsIndeterminate = show;
        }
    }
}
