/*
 * Minimal WPF user control that takes everything it shows from its markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Valraria.View.Main.Controls
{
    public partial class MyFeedControl : UserControl
    {
        public MyFeedControl()
        {
            // Builds the elements from that markup.
            InitializeComponent();
        }
    }
}
