/*
 * Code-behind for a detailed video info view; its constructor only loads the layout defined in
 * XAML.
 */
using System.Windows.Controls;

namespace Telnezo.Controls
{
    public partial class VideoInfoDetailUserControl : UserControl
    {
        #region Constructor

        public VideoInfoDetailUserControl()
        {
            InitializeComponent();
        }
        #endregion
    }
}
