/*
 * Code-behind for the marketing guide page; its constructor only loads the XAML layout and the
 * page keeps no state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace NextGenTV
{
    public partial class MarketingGuide : PhoneApplicationPage
    {
        public MarketingGuide()
        {
            InitializeComponent();
        }
    }
}
