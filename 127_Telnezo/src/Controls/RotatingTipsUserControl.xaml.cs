using System.Windows.Controls;

namespace Telnezo.Controls
{
    /// <summary>The list of the tips (TipsViewModel), as the tips page shows it.</summary>
    public partial class RotatingTipsUserControl : UserControl
    {
        public RotatingTipsUserControl()
        {
            InitializeComponent();
        }
    }
}
