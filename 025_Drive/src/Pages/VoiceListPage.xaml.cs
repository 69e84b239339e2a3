/*
 * Page that lists installed voices above one fixed trailing child, records the checked voice,
 * shows or hides an updating message and raises an event for downloading new voices.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Drive.Controls;
using Drive.FrameworkExtensions;
namespace Drive.Pages
{
    public partial class VoiceListPage : ApplicationPage, Interfaces.IVoiceListPage
    {
        public InstalledVoiceItem SelectedVoiceListItem { get; set; }
                public ScrollableContainer PageScrollableContainer { get { return ScrollableContainer; } }

        public event EventHandler<EventArgs> DownloadNewButtonClick;

        public VoiceListPage()
        {
            InitializeComponent();
        }

        public void ClearVoiceList()
        {
            // Removes children from the front while more than one remains, so the trailing child
            // that AddVoiceItem inserts before is left in place.
            while (InstalledVoicesList.Children.Count > 1)
            {
                if (InstalledVoicesList.Children[0] is InstalledVoiceItem)
                {
                    InstalledVoicesList.Children.RemoveAt(0);
                }

            }
        }

        public void AddVoiceItem(InstalledVoiceItem voiceListItem)
        {
            // IsChecked must not be null because Value is read; a later checked item replaces an
            // earlier one as the selection, and every item is placed just before the trailing
            // child.
            if (voiceListItem.IsChecked.Value)
            {
                SelectedVoiceListItem = voiceListItem;
            }

            InstalledVoicesList.Children.Insert(InstalledVoicesList.Children.Count - 1, voiceListItem);
        }

        public void ShowDialog(Dialog dialog)
        {
            dialog.Show(this);
        }

        public void ShowUpdatingListMessage()
        {
            UpdatingListMessage.Visibility = System.Windows.Visibility.Visible;
        }

        public void HideUpdatingListMessage()
        {
            UpdatingListMessage.Visibility = System.Windows.Visibility.Collapsed;
        }

        public void ScrollToVoiceItem(InstalledVoiceItem voiceItem)
        {
            // The index is looked up inside the deferred action, so it reflects the list when the
            // action runs, not when this method is called.
            Deferred.Execute(() => {
                var index = InstalledVoicesList.Children.IndexOf(voiceItem);
                ScrollableContainer.ScrollToIndex(index, true);
            });
        }

        private void OnDownloadNewButtonClicked(object sender, RoutedEventArgs e)
        {
            if (DownloadNewButtonClick != null)
            {
                DownloadNewButtonClick(this, new EventArgs());
            }
        }
    }
}
