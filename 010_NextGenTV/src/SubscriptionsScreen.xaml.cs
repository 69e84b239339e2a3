/*
 * Subscriptions page code-behind that only loads its XAML; nothing here sets its two
 * auto-properties.
 */
using System.Windows;
using Microsoft.Phone.Controls;

namespace NextGenTV
{
    public partial class SubscriptionsScreen : PhoneApplicationPage
    {
        public bool IsIndeterminate { get; set; }
        public string Progress_Indicator_Text { get; set; }

        public SubscriptionsScreen()
        {
            InitializeComponent();
        }
    }
}
