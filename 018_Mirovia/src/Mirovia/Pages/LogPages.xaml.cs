/*
 * Shows application logs. On arrival the text box gets the in-memory log, and the list is filled
 * with every file name in the application's isolated storage. Selecting a file replaces the text
 * with that file's contents. One button restores the in-memory log, and the other opens an email
 * draft containing whatever text is shown.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Tasks;

namespace Mirovia.Pages
{
    public partial class LogPage : PhoneApplicationPage
    {
        IsolatedStorageFile fs = IsolatedStorageFile.GetUserStoreForApplication();

        // Constructor
        public LogPage()
        {
            InitializeComponent();
        }

        private void PageLogger_msgNotifier(string s)
        {
          
        }
     
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            this.TxtBxLogs.Text = Logger.Log.PageLogger.Logs;
            // The list is cleared first so repeated visits do not duplicate the file names.
            listBox1.Items.Clear();
            string[] fileNames = fs.GetFileNames();
            foreach (var item in fileNames)
            {
                listBox1.Items.Add(item);
            }

            base.OnNavigatedTo(e);
        }

        private void listBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Flushing the log writer first pushes buffered entries to storage, so a log file read
            // below is current.
            Logger.Log.PageLogger.TW.Flush();
            // Only the first newly selected item is read; clearing the list fires this handler
            // with no added items, and then nothing is read.
            if (e.AddedItems.Count > 0 && fs.FileExists(e.AddedItems[0].ToString()))
            {
                // FileShare.ReadWrite lets the file be opened while another handle may still have
                // it open for writing.
                using (TextReader tr = new StreamReader(fs.OpenFile(e.AddedItems[0].ToString(), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    string newLogs = tr.ReadToEnd();
                    this.TxtBxLogs.Text = newLogs;
                }
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            this.TxtBxLogs.Text = Logger.Log.PageLogger.Logs;
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            EmailComposeTask email = new EmailComposeTask();
            email.Body = TxtBxLogs.Text;
            email.Subject = "Radio Logs";
            email.To = "logs@company.example";
            email.Show();
        }
    }
}
