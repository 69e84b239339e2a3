/*
 * Code-behind for a compact video info view; its constructor only loads the XAML content.
 */
using System.Windows.Controls;

namespace Telnezo.Controls
{
    public partial class VideoInfoCompactUserControl : UserControl
    {
        #region Constructor

        public VideoInfoCompactUserControl()
        {
            InitializeComponent();
        }
        #endregion
    }
}
