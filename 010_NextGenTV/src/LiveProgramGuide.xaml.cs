/*
 * Code-behind for the program guide page. It only loads its XAML layout and exposes a busy flag
 * and progress text as plain auto-properties that run no code when set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using dorledex.CustomControls;

namespace NextGenTV
{
    public partial class LiveProgramGuide : PhoneApplicationPage
    {
        public bool IsIndeterminate { get; set; }
        public string Progress_Indicator_Text { get; set; }
        public LiveProgramGuide()
        {
            InitializeComponent();


        }   


    }
}
