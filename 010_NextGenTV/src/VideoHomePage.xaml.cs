/*
 * Code-behind for a user control whose constructor only loads the layout declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace NextGenTV
{
    public partial class VideoHomePage : UserControl
    {
        public VideoHomePage()
        {
            // Named XAML elements stay null until this call builds and assigns them.
            InitializeComponent();
        }
    }
}
