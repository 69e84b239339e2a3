using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace VoiceActivationUI
{
    /// <summary>
    /// The voice activation app: its frame, which the training page watches for being obscured, and the phone's
    /// application service, whose idle detection the training sets.
    /// </summary>
    public class App : Application
    {
        public static PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            RootFrame = new PhoneApplicationFrame();
            RootVisual = RootFrame;
            ApplicationLifetimeObjects.Add(new PhoneApplicationService());
        }
    }
}
