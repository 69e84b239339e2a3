/*
 * Shows a help page in an embedded web browser. On construction, a background worker writes the
 * help HTML text resource into isolated storage, then the UI thread navigates the browser to that
 * stored file. A progress panel is visible while this runs. The first completed load starts a 500
 * ms timer whose single tick hides the black cover and the progress panel and shows the done
 * control. Navigation to any address other than the help file is cancelled and handed to the
 * phone's browser, and the button handler returns to the main menu.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.ComponentModel;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Resources;
using Microsoft.Phone.Tasks;

using com.tortatra.service;
using com.tortatra.service.phonebackupClient;
using com.tortatra.service.sync;
using com.tortatra.basis;

using PhoneBackupPrefDatabase;
using Logging;

namespace TALLERIA.Sources.Pages
{
    public partial class Help : PhoneApplicationPage
    {
        private const String TAG = "Help - ";

        private BackgroundWorker worker;
        private System.Windows.Threading.DispatcherTimer timer;
        /// <summary>
        /// True until the first LoadCompleted, so the reveal timer starts only once even if the
        /// browser loads again later.
        /// </summary>
        private bool LoadingHelpHtml = true;

        public Help()
        {
            InitializeComponent();

            // The worker starts at once, so the file write begins as soon as the page is built.
            // The completed handler does nothing; the reveal is driven by browser events instead.
            worker = new BackgroundWorker();
            worker.WorkerSupportsCancellation = true;
            worker.WorkerReportsProgress = true;

            ProgresBarPanel.Visibility = Visibility.Visible;

            worker.RunWorkerCompleted += worker_RunWorkerCompleted;
            worker.DoWork += worker_DoWork;
            worker.RunWorkerAsync();
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) { }

        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The file is written before navigating because the relative help.html address is read
            // by the browser from isolated storage.
            SaveFilesToIsoStore();

            // DoWork runs off the UI thread, so the browser call is marshalled through the
            // dispatcher. It runs even when the save failed and was only logged.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                // load the help
                Webbrowser1.Navigate(new Uri("help.html", UriKind.Relative));
            });
        }

        private void Webbrowser1_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {

        }

        private void Webbrowser1_NavigationFailed(object sender, System.Windows.Navigation.NavigationFailedEventArgs e)
        {
            // On failure the browser is shown and the progress panel hidden so the page does not
            // stay on the progress panel. No reveal timer is started on this path.
            Webbrowser1.Visibility = Visibility.Visible;
            ProgresBarPanel.Visibility = Visibility.Collapsed;
        }

        private void Webbrowser1_Navigating(object sender, NavigatingEventArgs e)
        {
            // Addresses starting with help.html, such as help.html#top, stay in the page. Any
            // other address is cancelled here and opened in the phone's browser.
            if (!e.Uri.ToString().StartsWith("help.html"))
            {
                e.Cancel = true;
                WebBrowserTask webbrowserTask = new WebBrowserTask();
                webbrowserTask.Uri = e.Uri;
                webbrowserTask.Show();
            }
        }

        private void FirstReUseButtonYes_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                NavigationService.Navigate(new Uri("/Sources/Pages/MainMenu.xaml", UriKind.Relative));
            });
        }

        /*
         * Put the help content file in isostore, replacing any previous copy
         */
        private void SaveFilesToIsoStore()
        {
            // Each name is both the packaged resource path and the isolated-storage file name
            // written.
            string[] messageFiles = {
                                        "help.html"
                                   };

            try
            {
                // Any exception while reading or writing is caught below and only logged, so
                // navigation still follows.
                IsolatedStorageFile storageFile = IsolatedStorageFile.GetUserStoreForApplication();

                // delete the message files
                if (storageFile.FileExists(messageFiles[0]))
                {
                    storageFile.DeleteFile(messageFiles[0]);
                }

                // save the message files
                foreach (string filePath in messageFiles)
                {
                    StreamResourceInfo rs = Application.GetResourceStream(new Uri(filePath, UriKind.Relative));
                    using (BinaryReader br = new BinaryReader(rs.Stream))
                    {
                        // The stored content is the localized text resource encoded as UTF-16, not
                        // the bytes of the packaged resource stream.
                        SaveToIsoStore(filePath, System.Text.Encoding.Unicode.GetBytes(IXNOTIAAppResources.TextResources.Help_page_html));
                    }
                }

            }
            catch (Exception e)
            {
                Log.e(TAG + "SaveFilesToIsoStore : " + e.Message);
            }
        }

        private void SaveToIsoStore(String fileName, Byte[] data)
        {
            string isoPath = string.Empty;

            // Every segment but the last is a directory. For a/b/page.html the loop creates a,
            // then a combined with b. For help.html it creates nothing.
            var arr = fileName.Split('/');

            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();

            // create the directories in IsoStore
            for (int cpt = 0; cpt < arr.Length - 1; cpt++)
            {
                isoPath = System.IO.Path.Combine(isoPath, arr[cpt]);
                store.CreateDirectory(isoPath);
            }

            // Deleting first makes the new content replace the old file completely.
            if (store.FileExists(fileName))
            {
                store.DeleteFile(fileName);
            }

            using (BinaryWriter writer = new BinaryWriter(store.CreateFile(fileName)))
            {
                writer.Write(data);
                writer.Close();
            }
        }

        private void Webbrowser1_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // The browser becomes opaque on every load, but only the first load schedules the
            // reveal.
            Webbrowser1.Opacity = 1;

            if (this.LoadingHelpHtml)
            {
                this.timer = new System.Windows.Threading.DispatcherTimer();
                // The cover stays up for 500 ms after the first load completes.
                this.timer.Interval = TimeSpan.FromMilliseconds(500);
                this.timer.Tick += new EventHandler(this.timer_Tick);

                this.timer.Start();
                this.LoadingHelpHtml = false;

            }

        }

        void timer_Tick(object sender, EventArgs e)
        {
            BlackScreen.Visibility = Visibility.Collapsed;
            ProgresBarPanel.Visibility = Visibility.Collapsed;
            HelpDone.Visibility = Visibility.Visible;


            // Stopping here makes the tick run exactly once.
            this.timer.Stop();
        }
    }
}
