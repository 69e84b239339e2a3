// The app of the example: its root frame, with the UI test recorder attached as an app attaches it at its start, and
// its two pages (MainPage's link opens SecondPage).
using System.Windows;
using Microsoft.Phone.Controls;
using Nokia.RecordAndPlay.UITestRecorder;

namespace UITestRecorder.Example
{
    public class App : Application
    {
        public App()
        {
            PhoneApplicationFrame frame = new PhoneApplicationFrame();
            RootVisual = frame;
            new Recorder(frame);
        }
    }

    public partial class MainPage : PhoneApplicationPage
    {
        public MainPage() { InitializeComponent(); }
    }

    public partial class SecondPage : PhoneApplicationPage
    {
        public SecondPage() { InitializeComponent(); }
    }
}
