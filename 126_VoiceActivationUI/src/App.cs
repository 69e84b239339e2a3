using System.Windows;
using Microsoft.Phone.Controls;

namespace VoiceActivationUI
{
    /// <summary>
    /// The voice activation app: its frame, which the training page watches for being obscured.
    /// </summary>
    public class App : Application
    {
        public static PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            RootFrame = new PhoneApplicationFrame();
            RootVisual = RootFrame;
        }
    }
}
