using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using BaseRadioControllers.Controller;
using Mirovia.Radio;
using PhoneHost;
using RadioServer;
using Reporting.Report;
using Xunit;

namespace Tests.ZensaVex
{
    /// <summary>
    /// The radio app, started once through PhoneHost against the radio service in process (the app's
    /// controllers and the service's API addresses are made once a process). The launch's prompts are
    /// answered here and their titles kept.
    /// </summary>
    public sealed class RadioApp : IDisposable
    {
        public const string EarlierReports = "CL|1000|/Pages/HomePanorama.xaml|/Pages/RadioPivotPage.xaml";

        public readonly RadioService Server;
        public readonly XElement Data;
        public readonly Host Host = new Host();
        public readonly List<string> LaunchAlerts = new List<string>();

        public RadioApp()
        {
            string data = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(data, "stubs/RadioServer/radio.xml")))
                data = Path.GetDirectoryName(data);
            Data = XElement.Load(Path.Combine(data, "stubs/RadioServer/radio.xml"));
            Server = new RadioService(Data.ToString());
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            settings.Clear();
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                foreach (string list in new[] { "favorites.xml", "recentlyplayed.xml" })
                    if (store.FileExists(list)) store.DeleteFile(list);
            }
            // Saved settings win over the app's own properties: these point it at the service.
            settings["radio_server_url"] = Server.Address + "radio/";
            settings["content_server_url"] = Server.Address + "content";
            settings["PersonalRadioUrl"] = Server.Address + "personal";
            // Reports an earlier run kept: restored at launch, they fill a batch that is sent.
            settings[BaseReporter.NAME_NAV] = EarlierReports + "|" + new string('x', 4000);
            settings[BaseReporter.NAME_OTHER] = "EX|http://earlier.example";

            Host.Start("015_ZensaVex");
            foreach (string[] prompt in new[] { new[] { "End User License Agreement", "LCmd" }, new[] { "Warning", "LCmd" }, new[] { "Trial", "RCmd" } })
            {
                Until(() => Text(Alert("Title")) == prompt[0]);
                LaunchAlerts.Add(prompt[0]);
                Tap(Alert(prompt[1]));
            }
            Until(() => Launch.LaunchState == BaseRadioLaunchDataController.LaunchStates.COMPLETE);
            // The app has read them; kept, they would point later tests' clients at this service.
            foreach (string key in new[] { "radio_server_url", "content_server_url", "PersonalRadioUrl" })
                settings.Remove(key);
            settings.Save();
        }

        public BaseRadioLaunchDataController Launch
        {
            get { return BaseRadioApplication.GetLaunchDataController(); }
        }

        public FrameworkElement Named(string name)
        {
            return ((FrameworkElement)Host.Page).FindName(name) as FrameworkElement;
        }

        /// <summary>The named element of the alert shown last, or null.</summary>
        public FrameworkElement Alert(string name)
        {
            return Popup.OpenPopups.Reverse().Select(p => Find(p.Child, name)).FirstOrDefault(e => e != null);
        }

        public static FrameworkElement Find(DependencyObject root, string name)
        {
            FrameworkElement element = root as FrameworkElement;
            if (element != null && element.Name == name)
                return element;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
            {
                FrameworkElement found = Find(VisualTreeHelper.GetChild(root, i), name);
                if (found != null)
                    return found;
            }
            return null;
        }

        public static string Text(FrameworkElement element)
        {
            TextBlock block = element as TextBlock;
            return block != null ? block.Text : null;
        }

        public void Tap(FrameworkElement element)
        {
            Assert.NotNull(element);
            element.RaiseTap();
            Host.Execute("pump");
        }

        /// <summary>Runs the app's loop until the condition holds (failing after the given seconds).</summary>
        public void Until(Func<bool> done, int seconds = 20)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (!done())
            {
                Assert.True(DateTime.UtcNow < end, "timed out");
                Host.Execute("pump");
                Thread.Sleep(20);
            }
        }

        /// <summary>Back on the home page, no alert or busy shown.</summary>
        public void Home()
        {
            BaseRadioApplication.HideAlert();
            BaseRadioApplication.HideBusy();
            Host.Execute("go /BaseRadioControllers;component/Pages/HomePanorama.xaml");
            Until(() => Host.Page is global::Mirovia.Radio.Pages.HomePanorama);
        }

        /// <summary>
        /// Playing stops and the app's loop is left alone; its queued reports are sent, and the reporter's 20 s pause
        /// after a batch is over, so no later test meets them.
        /// </summary>
        public void Dispose()
        {
            try
            {
                BaseRadioApplication.PC.Stop();
                DateTime end = DateTime.UtcNow.AddSeconds(60);
                while ((IsolatedStorageSettings.ApplicationSettings.Contains("ReportingSubmissionQueue") || DateTime.UtcNow < Server.LastReport.AddSeconds(21)) && DateTime.UtcNow < end)
                    Thread.Sleep(100);
            }
            finally
            {
                BaseReporter.deleteReports(BaseReporter.getReportNames());
                Server.Dispose();
            }
        }
    }
}
