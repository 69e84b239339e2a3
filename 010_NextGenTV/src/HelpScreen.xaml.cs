/*
 * Code-behind for a phone page that only builds its XAML layout; the two public auto-properties
 * hold a busy flag and a progress label and run no code when set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Runtime.Serialization.Json;
using System.IO.IsolatedStorage;
using Coding4Fun.Phone.Controls;
using dorledex.CustomControls;


namespace NextGenTV
{
    public partial class HelpScreen : PhoneApplicationPage
    {

        public bool IsIndeterminate { get; set; }
        public string Progress_Indicator_Text { get; set; }
        public HelpScreen()
        {
            InitializeComponent();
        }

    }
}
