/*
 * Page exposing two plain auto-properties for progress indicator state; they raise no change
 * notification, so later assignments notify no binding.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using dorledex.CustomControls;

namespace NextGenTV
{
    public partial class Details : PhoneApplicationPage
    {

        public bool IsIndeterminate
        {
            get;
            set;
        }
        public string Progress_Indicator_Text
        {
            get;
            set;
        }
        
        public Details()
        {
            InitializeComponent();
        }
    }
}
