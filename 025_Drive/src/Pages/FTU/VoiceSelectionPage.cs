/*
 * Shows the list of voices that are not yet installed inside a scrollable container. Callers add
 * NotInstalledVoiceItem controls, look up their position in the list, and scroll to them;
 * PageLoaded tells subscribers when the page has loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces.FTU;

namespace Drive.Pages.FTU
{
    public partial class VoiceSelectionPage : ApplicationPage, IVoiceSelectionPage
    {
        #region Events

        public event EventHandler<EventArgs> PageLoaded;

        #endregion

        public ScrollableContainer PageScrollableContainer
        {
            get { return ScrollableContainer; }
        }

        public VoiceSelectionPage()
        {
            InitializeComponent();
        }

        public void AddItemToVoiceList(NotInstalledVoiceItem voiceItem)
        {
            NotInstalledVoicesList.Children.Add(voiceItem);
        }

        /// <summary>
        /// Returns the child position, or -1 when the item was never added to this list.
        /// </summary>
        public int GetItemInxed(NotInstalledVoiceItem selectedVoiceItem)
        {
            return NotInstalledVoicesList.Children.IndexOf(selectedVoiceItem);
        }

        /// <summary>
        /// The index is looked up inside the deferred action, so it reflects the list as it is when
        /// the action runs, not at the time of the call.
        /// </summary>
        public void ScrollToVoiceItem(NotInstalledVoiceItem voiceItem)
        {
            Deferred.Execute(() =>
            {
                var index = NotInstalledVoicesList.Children.IndexOf(voiceItem);
                ScrollableContainer.ScrollToIndex(index, false);
            });
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (PageLoaded != null)
            {
                PageLoaded(this, new EventArgs());
            }
        }
    }
}
