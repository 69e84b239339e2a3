/*
 * Code-behind for a phone page whose constructor only loads its XAML layout, with no state or
 * event handling of its own.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Microsoft.Phone.Controls;
using Windows.Phone.UI.Input;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Microsoft.Phone.Shell;

namespace VoiceActivationUI.Pages
{
    public partial class RebootPage : PhoneApplicationPage
    {

        public RebootPage()
        {
            // Must run before any named element from the markup is touched.
            InitializeComponent();
        }

    }
}
