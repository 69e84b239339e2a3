using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace StandbySettings
{
    public partial class RebootPage : PhoneApplicationPage
    {
        public RebootPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The back key is always cancelled, so the user cannot leave this page by it.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Just blocking the back button since we don't need to go back anywhere
            e.Cancel = true;
        }
    }
}
