using System.Windows.Controls;

namespace Telnezo.Controls
{
    /// <summary>The list of the tweets (TweetsViewModel), as the Twitter page shows it.</summary>
    public partial class TweetsUserControl : UserControl
    {
        public TweetsUserControl()
        {
            InitializeComponent();
        }
    }
}
