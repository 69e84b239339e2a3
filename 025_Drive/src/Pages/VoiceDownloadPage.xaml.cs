using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Controls;
using Microsoft.Phone.Shell;
using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.Controls.Toolkit;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Drive.Utils;
using Microsoft.Phone.Controls;

namespace Drive.Pages {
    /// <summary>
    /// Voices manager page
    /// </summary>
    public partial class VoiceDownloadPage : ApplicationPage, IVoiceDownloadPage
    {
        #region Properties

        /// <summary>
        /// Navigation context of the page
        /// </summary>
        public NavigationContext PageNavigationContext
        {
            // Exposes the protected NavigationContext through the page interface.
            get
            {
                return this.NavigationContext;
            }
        }

        /// <summary>
        /// ScrollableContainer of the page
        /// </summary>
        public ScrollableContainer PageScrollableContainer
        {
            // Exposes the named container through the page interface.
            get
            {
                return this.ScrollableContainer;
            }
        }

        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        public VoiceDownloadPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Checks whether the not installed voice list container has items
        /// </summary>
        /// <returns>True if the list has items</returns>
        public bool IsNotInstalledVoicesListEmpty()
        {
            // True when the list holds at least one child.
            return NotInstalledVoicesList.Children.Count > 0;
        }

        /// <summary>
        /// Shows a Dialog
        /// </summary>
        /// <param name="dialog">Dialog to be shown</param>
        public void ShowDialog(Dialog dialog)
        {
            dialog.Show(this);
        }

        /// <summary>
        /// Shows go online dialog
        /// </summary>
        /// <param name="message">Message of the dialog</param>
        /// <param name="action">Action to be executed after user confirmation</param>
        public void ShowGoOnlineDialog(String message, Action action)
        {
            // The page is passed along as the dialog's host.
            CommonDialogHelper.ShowGoOnlineDialog(message, action, this);
        }

        /// <summary>
        /// Installation of a voice was started
        /// </summary>
        /// <param name="voiceId">Id of the voice</param>
        public void InstallationStarted(int voiceId)
        {
            // Every item in the list is visited. Only the item being installed stays enabled,
            // which keeps a second install from being started while one is running.
            foreach (NotInstalledVoiceItem voiceUI
                in NotInstalledVoicesList.Children)
            {
                if (voiceUI.Id != voiceId)
                {
                    VisualStateManager.GoToState(voiceUI, "Disabled", false);
                    voiceUI.IsEnabled = false;
                }
                else
                {
                    VisualStateManager.GoToState(voiceUI, "PreparingDownload", false);
                    voiceUI.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// A voice installation was cancelled
        /// </summary>
        /// <param name="voiceId">Id of the voice</param>
        public void InstallationCancelled(int voiceId)
        {
            // Progress is cleared before the reset so a later install of the same voice starts
            // from zero; ResetUI itself leaves Progress alone.
            this.GetVoiceItemById(voiceId).Progress = 0;
            ResetUI();
        }

        /// <summary>
        /// Updates the progress for a voice item
        /// </summary>
        /// <param name="voiceId">Id of the voice</param>
        /// <param name="progress">Progress of the installation</param>
        public void UpdateItemProgress(int voiceId, int progress)
        {
            NotInstalledVoiceItem voice = this.GetVoiceItemById(voiceId);
            voice.Progress = progress;
            // The subtitle is formatted from the value just stored, so text and progress always
            // match.
            voice.SubTitle = String.Format(StringResources.wp7_drive_downloading_persentage_voice_not, voice.Progress);
            // Progress below 1 keeps the item in the preparing look, so the downloading look only
            // appears once real progress has been reported.
            String state = progress < 1 ? "PreparingDownload" : "Downloading";
            VisualStateManager.GoToState(voice, state, false);
        }

        /// <summary>
        /// Updates the subtitle of a voice item
        /// </summary>
        /// <param name="voiceId">Id of the voice</param>
        /// <param name="subtitle">Subtitle of the voice item</param>
        public void UpdateItemSubtitle(int voiceId, String subtitle)
        {
            // This text is replaced on the next progress update or reset.
            this.GetVoiceItemById(voiceId).SubTitle = subtitle;
        }

        /// <summary>
        /// Shows the loading screen
        /// </summary>
        public void ShowLoadingScreen()
        {
            // Visibility is set only when it is not already visible.
            if (BeforeLoadedUIBlock.Visibility != Visibility.Visible)
            {
                BeforeLoadedUIBlock.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Hides the loading screen
        /// </summary>
        public void HideLoadingScreen()
        {
            BeforeLoadedUIBlock.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Updates scroll buttons per the list height changes
        /// </summary>
        public void UpdateScrolButtons()
        {
            // Layout is forced first so the container measures the list's new height before
            // recomputing its buttons.
            NotInstalledVoicesList.UpdateLayout();
            PageScrollableContainer.UpdateScrollButtons();
        }

        /// <summary>
        /// Clears the list of voices not installed
        /// </summary>
        public void ClearVoiceList()
        {
            // All children are removed, including any item that is mid-install.
            NotInstalledVoicesList.Children.Clear();
        }

        /// <summary>
        /// Adds a NotInstalledVoiceItem to the list of not installed voices
        /// </summary>
        /// <param name="uiElement">NotInstalledVoiceItem to add</param>
        public void AddVoiceItem(NotInstalledVoiceItem uiElement)
        {
            // Items are appended, so the list keeps the order in which they are added.
            NotInstalledVoicesList.Children.Add(uiElement);
        }

        /// <summary>
        /// Removes a NotInstalledVoiceItem from the list of not installed voices
        /// </summary>
        /// <param name="uiElement">NotInstalledVoiceItem to remove</param>
        public void RemoveVoiceItem(NotInstalledVoiceItem uiElement)
        {
            NotInstalledVoicesList.Children.Remove(uiElement);
        }

        /// <summary>
        /// Scrolls list of voices not installed to a particular voice item
        /// </summary>
        /// <param name="voiceId">Id of a voice that shall be scrolled to</param>
        public void ScrollToVoiceItem(int voiceId)
        {
            // The lookup and scroll run deferred, so an item added just before this call has taken
            // part in layout before its index is used as a scroll target.
            Deferred.Execute(() =>
            {
                var uiElement = this.GetVoiceItemById(voiceId);
                // IndexOf gives the position among all children, which is the index ScrollToIndex
                // is given; a null item yields -1.
                this.ScrollableContainer.ScrollToIndex(this.NotInstalledVoicesList.Children.IndexOf(uiElement));
            });
        }

        /// <summary>
        /// Gets a voice item in UI by it's id
        /// </summary>
        /// <param name="voiceId">Id of the voice</param>
        /// <returns>The voice item</returns>
        public NotInstalledVoiceItem GetVoiceItemById(int voiceId)
        {
            // Returns null when no child carries this id; children that are not
            // NotInstalledVoiceItem are skipped rather than cast.
            return NotInstalledVoicesList.Children.FirstOrDefault(v => v is NotInstalledVoiceItem && (v as NotInstalledVoiceItem).Id == voiceId) as NotInstalledVoiceItem;
        }

        /// <summary>
        /// Resets UI in the list of voices not installed to it's original
        /// state
        /// </summary>
        public void ResetUI()
        {
            var updateState = "HasUpdate";
            var normalState = "NormalVoice";
            foreach (NotInstalledVoiceItem voiceItem
                            in NotInstalledVoicesList.Children)
            {
                voiceItem.IsEnabled = true;
                // InitialSubtitle restores the text that progress updates replaced.
                voiceItem.SubTitle = voiceItem.InitialSubtitle;
                // Items with an update go back to the update look instead of the plain one, so the
                // reset keeps that marker.
                VisualStateManager.GoToState(voiceItem, voiceItem.HasUpdate?updateState:normalState, false);
            }
        }
    }
} // End namespace
