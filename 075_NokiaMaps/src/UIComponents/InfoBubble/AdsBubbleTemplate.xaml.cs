/*
 * Declares a partial control deriving from InfoBubbleBase whose constructor just loads its XAML
 * layout.
 */
using System.Windows;
using System.Windows.Controls;

using Nokia.Maps.OneWorld;
using Microsoft.Phone.Controls;
using System.Windows.Media.Animation;

namespace Nokia.Maps.UIComponents.InfoBubble
{
    public partial class AdsBubbleTemplate : InfoBubbleBase
    {
        public AdsBubbleTemplate()
        {
            // Builds the element tree from the paired XAML; named elements stay null until this
            // runs.
            InitializeComponent();
        }
    }
}
