/*
 * Code-behind for a video info view; its constructor loads the XAML-defined content through
 * InitializeComponent and adds no further logic.
 */
using Microsoft.Phone.BackgroundTransfer;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Telnezo.Controls
{
    public partial class VideoInfoUserControl : UserControl
    {
        #region Constructor

        public VideoInfoUserControl()
        {
            InitializeComponent();
        }
        #endregion
    }
}
