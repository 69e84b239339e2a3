/*
 * Code-behind for a video filter item; its constructor only loads the content defined in XAML.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace Telnezo.Controls
{
    /// <summary>
    /// Interaction logic for VideoFilterItem.xaml
    /// </summary>
    public partial class VideoFilterItem
    {
        #region Constructor

        public VideoFilterItem()
        {
            InitializeComponent();
        }
        #endregion
    }
}
