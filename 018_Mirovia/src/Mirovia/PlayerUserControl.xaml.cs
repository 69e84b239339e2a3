/*
 * Shows the current track's album art, artist, album, title and play progress from the player
 * controller PC, and reacts to PC's PropertyChanged notifications once registerPlayerController
 * has been called with PC already set. Property changes start flip storyboards, and their
 * Completed handlers copy the Next element's content into the visible element and reset both
 * rotations. Lyrics are fetched on demand through a LyricsControllerEx. When they arrive, a
 * LyricsUserControl is added to the page's PlayerLayoutRoot grid and opened after a 500 ms timer.
 * Tapping the album cover toggles a panel of similar-artist and similar-song buttons, whose click
 * handlers the host supplies; a 3 s timer dismisses the panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using BaseRadioControllers.Controller;
using Logger;
using Mirovia;
using Mirovia.Radio.Pages;
using PersonalRadio;
using Platform;
using Reporting;
using Mirovia.Radio;
using System.ComponentModel;
using Microsoft.Phone.Controls;
using System.Windows.Controls.Primitives;

namespace Mirovia {
	public partial class PlayerUserControl : UserControl {

		/// <summary>
		/// AlbumCover keeps this one BitmapImage for its whole life; the art changes by swapping
		/// the image's UriSource, not by replacing the image.
		/// </summary>
		private BitmapImage mCurrentBitmapImage;
		/// <summary>
		/// Must be set before registerPlayerController and before any member that reads it; most
		/// members dereference it without a null check.
		/// </summary>
		public BasePlayerController PC { get; set; }
		/// <summary>
		/// A new controller is created for each fetch, and lyrics_PropertyChanged reads this field
		/// rather than its sender.
		/// </summary>
		private LyricsControllerEx lyricsController;
		private LyricsUserControl mLyricsUserControl;

		/// <summary>
		/// Cleared by UpdateLyricsAvailability. A non-empty value tells LyricsButton_Click that
		/// mLyricsUserControl already holds these lyrics, so it can be reopened without fetching.
		/// </summary>
		private string lyricsString;
		private string writerString;
		private string copyrightString;

		/// <summary>
		/// One-shot delay between adding the lyrics control to the page and opening it; its Tick
		/// handler stops it.
		/// </summary>
		private DispatcherTimer lyricsDelayTimer;
		/// <summary>
		/// Auto-dismiss for the similar panel; it is started each time the panel is shown and
		/// stopped when the panel is hidden.
		/// </summary>
		private DispatcherTimer dismissSimilarPanelTimer;

		private Uri DefaultAlbumArtUri = new Uri("/Images/DefaultAlbumArt.png",UriKind.RelativeOrAbsolute);

		private Grid parentPageRoot;

		/// <summary>
		/// Starts with default art, empty texts, the dimmed reset state, the lyrics button hidden
		/// and the similar panel collapsed; both timers are created but not started.
		/// </summary>
		public PlayerUserControl() {

			InitializeComponent();

			mCurrentBitmapImage = new BitmapImage(DefaultAlbumArtUri);
			AlbumCover.Source = mCurrentBitmapImage;

			ArtistName.Text = "";
			AlbumName.Text = "";
			TitleName.Text = "";
			ResetMetaDisplay();
			LyricsButton.Visibility = Visibility.Collapsed;

			this.Loaded += new RoutedEventHandler(PlayerUserControl_Loaded);
			this.Unloaded += new RoutedEventHandler(PlayerUserControl_Unloaded);

			lyricsDelayTimer = new DispatcherTimer();
			lyricsDelayTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
			lyricsDelayTimer.Tick += new EventHandler(lyricsDelayTimer_Tick);

			dismissSimilarPanelTimer = new DispatcherTimer();
			dismissSimilarPanelTimer.Interval = new TimeSpan(0, 0, 0, 3);
			dismissSimilarPanelTimer.Tick += new EventHandler(dismissSimilarPanelTimer_Tick);

			SimilarSelectionPanel.Visibility = System.Windows.Visibility.Collapsed;

		}

		private void PlayerUserControl_Loaded(object sender, RoutedEventArgs e) {

		}

		/// <summary>
		/// Dims the metadata to 0.4 and hides the background. It puts every visible element at
		/// rotation 0 and its Next counterpart at -90, so no flip is left half-done. Runs at
		/// construction and at end of playlist, and also hides the busy indicator.
		/// </summary>
		public void ResetMetaDisplay() {

			AlbumBackgroundGrid.Opacity = 0.0;

			AlbumCover.Opacity = 0.4;
			ArtistName.Opacity = 0.4;
			AlbumName.Opacity = 0.4;
			TitleName.Opacity = 0.4;

			BaseRadioApplication.SetPlaneProjectionRotationX(ArtistName, 0.0);
			BaseRadioApplication.SetPlaneProjectionRotationX(NextArtistName, -90.0);

			BaseRadioApplication.SetPlaneProjectionRotationX(AlbumName, 0.0);
			BaseRadioApplication.SetPlaneProjectionRotationX(NextAlbumName, -90.0);

			BaseRadioApplication.SetPlaneProjectionRotationX(TitleName, 0.0);
			BaseRadioApplication.SetPlaneProjectionRotationX(NextTitleName, -90.0);

			BaseRadioApplication.SetPlaneProjectionRotationX(AlbumCover, 0.0);
			BaseRadioApplication.SetPlaneProjectionRotationX(NextAlbumCover, -90.0);

			HideBusy();

		}

		/// <summary>
		/// Copies PC's values in directly, with no flip animation. The Uri constructor throws if
		/// CurrentAlbumArtURL is null.
		/// </summary>
		public void RefreshMetaDisplay() {

			SetCurrentBitmapImageSource(new Uri(PC.CurrentAlbumArtURL, UriKind.RelativeOrAbsolute));
			ArtistName.Text = PC.CurrentArtist;
			AlbumName.Text = PC.CurrentAlbum;
			TitleName.Text = PC.CurrentTitle;

			AlbumCover.Opacity = 1.0;
			ArtistName.Opacity = 1.0;
			AlbumName.Opacity = 1.0;
			TitleName.Opacity = 1.0;

			AlbumBackgroundGrid.Opacity = 1.0;

		}

		/// <summary>
		/// Once the next cover has loaded, the flip starts; FlipAlbumCover_Completed then moves the
		/// URL onto the visible cover.
		/// </summary>
		private void NextAlbumCover_ImageOpened(object sender, RoutedEventArgs e) {
			AlbumBackgroundGrid.Opacity = 0.0;
			FlipAlbumCover.Begin();
		}

		/// <summary>
		/// Falls back to the bundled default art on the visible image.
		/// </summary>
		private void NextAlbumCover_ImageFailed(object sender, ExceptionRoutedEventArgs e) {
			SetCurrentBitmapImageSource(DefaultAlbumArtUri);
		}

		/// <summary>
		/// Setting null first means that assigning a Uri equal to the current one still counts as a
		/// change of source.
		/// </summary>
		private void SetCurrentBitmapImageSource(Uri sourceUri) {
			mCurrentBitmapImage.UriSource = null;
			mCurrentBitmapImage.UriSource = sourceUri;
		}

		/// <summary>
		/// Does nothing when PC is null. Otherwise it resets the rotations to 0 and -90 so the next
		/// flip starts from the same position.
		/// </summary>
		private void FlipAlbumCover_Completed(object sender, EventArgs e) {
			if (PC != null) {
				SetCurrentBitmapImageSource(new Uri(PC.CurrentAlbumArtURL, UriKind.RelativeOrAbsolute));
				BaseRadioApplication.SetPlaneProjectionRotationX(AlbumCover, 0.0);
				BaseRadioApplication.SetPlaneProjectionRotationX(NextAlbumCover, -90.0);
				AlbumCover.Opacity = 1.0;
				AlbumBackgroundGrid.Opacity = 1.0;
			}
		}

		/// <summary>
		/// The same pattern serves all three text flips: take the Next text, reset the rotations,
		/// restore full opacity.
		/// </summary>
		private void FlipArtistName_Completed(object sender, EventArgs e) {
			ArtistName.Text = NextArtistName.Text;
			BaseRadioApplication.SetPlaneProjectionRotationX(ArtistName, 0.0);
			BaseRadioApplication.SetPlaneProjectionRotationX(NextArtistName, -90.0);
			ArtistName.Opacity = 1.0;
		}

		private void FlipAlbumName_Completed(object sender, EventArgs e) {
			AlbumName.Text = NextAlbumName.Text;
			BaseRadioApplication.SetPlaneProjectionRotationX(AlbumName, 0.0);
			BaseRadioApplication.SetPlaneProjectionRotationX(NextAlbumName, -90.0);
			AlbumName.Opacity = 1.0;
		}

		private void FlipTitleName_Completed(object sender, EventArgs e) {
			TitleName.Text = NextTitleName.Text;
			BaseRadioApplication.SetPlaneProjectionRotationX(TitleName, 0.0);
			BaseRadioApplication.SetPlaneProjectionRotationX(NextTitleName, -90.0);
			TitleName.Opacity = 1.0;
		}

		/// <summary>
		/// Replaces the progress grid with an indeterminate bar; HideBusy reverses this and turns
		/// indeterminate mode off.
		/// </summary>
		public void DisplayBusy() {
			ProgressBusy.IsIndeterminate = true;
			ProgressBusy.Visibility = Visibility.Visible;
			ProgressGrid.Visibility = Visibility.Collapsed;

		}

		public void HideBusy() {
			ProgressBusy.IsIndeterminate = false;
			ProgressBusy.Visibility = Visibility.Collapsed;
			ProgressGrid.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Progress shows only while PC is active, and the grid only when both texts are non-empty;
		/// for example, Progress "1:02" with Duration "" leaves the grid at opacity 0.
		/// </summary>
		public void UpdateProgressDisplay() {

			if (PC.IsActive) {
				Progress.Opacity = 1.0;
				Duration.Opacity = 1.0;
				if (string.IsNullOrEmpty(Progress.Text) || string.IsNullOrEmpty(Duration.Text)) {
					ProgressGrid.Opacity = 0.0;
				} else {
					ProgressGrid.Opacity = 1.0;
				}
			} else {
				Progress.Opacity = 0.0;
				Duration.Opacity = 0.0;
				ProgressGrid.Opacity = 0.0;
			}

		}

		/// <summary>
		/// Bindings read from PC through DataContext. Calling this twice subscribes twice, so each
		/// change would then be handled twice.
		/// </summary>
		public void registerPlayerController() {
			this.DataContext = PC;
			this.PC.PropertyChanged += new PropertyChangedEventHandler(pc_PropertyChanged);
		}

		/// <summary>
		/// Removing with a new delegate instance works because delegates compare equal by target
		/// and method.
		/// </summary>
		public void unregisterPlayerController() {
			this.DataContext = null;
			if (this.PC != null) {
				this.PC.PropertyChanged -= new PropertyChangedEventHandler(pc_PropertyChanged);
			}
		}

		/// <summary>
		/// The bar width scales with the cover width: ProgressPercent 25 with a cover 400 wide
		/// gives a width of 100.
		/// </summary>
		private void UpdatePlayProgress() {
			if (string.IsNullOrEmpty(Progress.Text) || string.IsNullOrEmpty(Duration.Text)) {
				ProgressGrid.Opacity = 0.0;
				return;
			} else {
				ProgressGrid.Opacity = 1.0;

				ProgressRectangle.Width = PC.ProgressPercent * this.AlbumCover.Width / 100;
			}
		}

		/// <summary>
		/// Dispatches on exact property-name strings; any unlisted name is ignored.
		/// </summary>
		private void pc_PropertyChanged(object sender, PropertyChangedEventArgs e) {

			switch (e.PropertyName) {

				case "PlayerState":
					this.handlePlayerState();
					break;

				case "CurrentArtist":
					this.FlipArtistName.Begin();
					break;

				case "CurrentAlbum":
					this.FlipAlbumName.Begin();
					break;

				case "CurrentTitle":
					// Closes lyrics that are still open from the previous title.
					if (mLyricsUserControl != null && mLyricsUserControl.IsOpen) {
						mLyricsUserControl.IsOpen = false;
					}
					this.FlipTitleName.Begin();
					break;

				case "CurrentAlbumArtURL":
					// hide AlbumCover, FlipAlbumCover storyboard will display it
					AlbumCover.Opacity = 0.25;
					AlbumBackgroundGrid.Opacity = 0.0;
					break;

				case "Progress":

					// update progress bar
					UpdatePlayProgress();

					break;

				case "CurrentStation":
					// The button stays hidden until UpdateLyricsAvailability runs again.
					LyricsButton.Visibility = Visibility.Collapsed;
					break;

				case "CurrentDiscCutUpdated":
				case "HasLyricsPropertyName":
					UpdateLyricsAvailability();
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// Only BUFFERING shows the busy bar. End of playlist resets the whole display, which also
		/// hides busy, and every other state hides busy.
		/// </summary>
		public void handlePlayerState() {
			switch (PC.PlayerState) {
				case BasePlayerController.PlayerStates.BUFFERING:
					this.DisplayBusy();
					break;
				case BasePlayerController.PlayerStates.ENDOFPLAYLIST:
					this.ResetMetaDisplay();
					break;
				default:
					this.HideBusy();
					break;
			}

		}

		/// <summary>
		/// Clears the cached lyrics so the next click fetches again. When the next station's format
		/// type is set, it takes precedence over the current one.
		/// </summary>
		public void UpdateLyricsAvailability() {
			LyricsButton.Visibility = Visibility.Collapsed;

			lyricsString = "";
			writerString = "";
			copyrightString = "";

			// don't show lyrics button if the next song is a promo
			bool promoAhead;
			if (PC.NextStationFormatType != null) {
				promoAhead = (PC.NextStationFormatType == "http/clip");
			} else {
				promoAhead = (PC.CurrentStationFormatType == "http/clip");
			}

			if (!promoAhead && (PC.HasLyrics)) {
				LyricsButton.Visibility = Visibility.Visible;
				if (BaseRadioApplication.AutoLyricsDisplay) {
					// Simulates a click; LyricsButton_Click ignores both arguments.
					LyricsButton_Click(null, null);
				}
			} else {
				LyricsButton.Visibility = Visibility.Collapsed;
			}
		}

		private void LyricsButton_Click(object sender, RoutedEventArgs e) {

			// Reopens the cached control when lyrics are already held; otherwise it shows busy and
			// starts a fetch, and lyrics_PropertyChanged hides busy again.
			if ((mLyricsUserControl != null) && (lyricsString.Length > 0)) {
				mLyricsUserControl.IsOpen = true;
			} else {

				// Start fetching lyrics
				BaseRadioApplication.DisplayBusy();
				lyricsController = new LyricsControllerEx(Platform.Platform.MiroViaID);
				lyricsController.PropertyChanged += new PropertyChangedEventHandler(lyrics_PropertyChanged);
				lyricsController.GetLyrics(PC.CurrentArtist, PC.CurrentAlbum, PC.CurrentTitle);

			}

		}

		/// <summary>
		/// Only the "Lyrics" change matters. On success it caches the strings, finds the host
		/// page's PlayerLayoutRoot grid, replaces any earlier lyrics control and starts the open
		/// delay. With no lyrics, it hides the button.
		/// </summary>
		private void lyrics_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			if (e.PropertyName == "Lyrics") {
				if (lyricsController.HasLyrics) {

					BaseRadioApplication.DisplayBusy();

					lyricsString = lyricsController.Lyrics;
					writerString = lyricsController.Writer;
					copyrightString = lyricsController.Copyright;

					// first remove one if exists
					PhoneApplicationPage page = (BaseRadioApplication.getInstance().RootVisual as PhoneApplicationFrame).Content as PhoneApplicationPage;
					this.parentPageRoot = (page != null) ? page.FindName("PlayerLayoutRoot") as Grid : null;
					// Clearing lyricsString makes the next click fetch again rather than reopen.
					if (this.parentPageRoot == null) {
						lyricsString = "";
						BaseRadioApplication.HideBusy();
						return;
					}

					// Keeps at most one lyrics control in the grid.
					if (mLyricsUserControl != null) {
						this.parentPageRoot.Children.Remove(mLyricsUserControl);
					}

					mLyricsUserControl = new LyricsUserControl(lyricsString, writerString, copyrightString);
					this.parentPageRoot.Children.Add(mLyricsUserControl);

					lyricsDelayTimer.Start();

					BaseRadioApplication.HideBusy();

				} else {

					LyricsButton.Visibility = Visibility.Collapsed;
					BaseRadioApplication.HideBusy();

				}

			}
		}

		private void lyricsDelayTimer_Tick(object sender, EventArgs e) {
			lyricsDelayTimer.Stop();
			// The timer is only started after mLyricsUserControl has been assigned.
			mLyricsUserControl.IsOpen = true;
		}

		/// <summary>
		/// Returns true only when it actually closed an open lyrics control.
		/// </summary>
		public bool CloseLyrics() {
			if ((mLyricsUserControl != null) && (mLyricsUserControl.IsOpen)) {
				mLyricsUserControl.IsOpen = false;
				return (true);
			}
			return (false);
		}

		private void PlayerUserControl_Unloaded(object sender, RoutedEventArgs e) {
		}

		/// <summary>
		/// Showing the panel sets the search availability, starts the dismiss timer and fades in
		/// from opacity 0. Hiding it stops the timer and fades out; the collapse happens in
		/// FadeOutSimilarSelection_Completed, so the getter still reports visible during the fade.
		/// </summary>
		private bool SimilarSelectionPanelIsVisible {
			set {

				if (value) {

					string currentStationType;
					currentStationType = PC.CurrentStationFormatType;

					// update info as to whether or not similar links are available
					if (!string.IsNullOrEmpty(PC.CurrentArtist) && !string.IsNullOrEmpty(PC.CurrentTitle)) {
						// Search is offered when artist and title are known and the station has a
						// metadata URL or one of three format types.
						if (!string.IsNullOrEmpty(PC.CurrentStationMetaDataURL)
							|| currentStationType == "http/live"
							|| currentStationType == "http/personal"
							|| currentStationType == "http/plsicecastcbs") {
							SearchAvailable.Visibility = System.Windows.Visibility.Visible;
							NoSearchAvailable.Visibility = System.Windows.Visibility.Collapsed;
						} else {
							SearchAvailable.Visibility = System.Windows.Visibility.Collapsed;
							NoSearchAvailable.Visibility = System.Windows.Visibility.Visible;
						}
					} else {
						SearchAvailable.Visibility = System.Windows.Visibility.Collapsed;
						NoSearchAvailable.Visibility = System.Windows.Visibility.Visible;
					}


					dismissSimilarPanelTimer.Start();
					SimilarSelectionPanel.Opacity = 0.0;
					FadeInSimilarSelection.Begin();
					SimilarSelectionPanel.Visibility = System.Windows.Visibility.Visible;
				} else {
					dismissSimilarPanelTimer.Stop();
					FadeOutSimilarSelection.Begin();
				}
			}
			
			get {
				return (SimilarSelectionPanel.Visibility == System.Windows.Visibility.Visible);
			
			}
		}
		/// <summary>
		/// Positions are relative to AlbumCover: with a 400x400 cover, a tap at (410, 20) lies
		/// outside and hides the panel, while (10, 20) toggles it.
		/// </summary>
		private void GestureListener_Tap(object sender, Microsoft.Phone.Controls.GestureEventArgs e) {
			Point relativeTapPoint = e.GetPosition(AlbumCover);

			if (PC.IsActive) {
				if (relativeTapPoint.X >= 0.0 && relativeTapPoint.Y >= 0.0 &&
					relativeTapPoint.X < AlbumCover.Width && 
					relativeTapPoint.Y < AlbumCover.Height) {

					SimilarSelectionPanelIsVisible = !SimilarSelectionPanelIsVisible;
					
				} else {
					SimilarSelectionPanelIsVisible = false;	
				}

			} else {
				SimilarSelectionPanelIsVisible = false;	
			}
		}

		private void LayoutRoot_Loaded(object sender, RoutedEventArgs e) {
			SimilarSelectionPanelIsVisible = false;	
		}

		/// <summary>
		/// Each assignment adds another Click handler rather than replacing the earlier one, and
		/// the getter always returns null.
		/// </summary>
		public RoutedEventHandler SimilarArtistsHandler {
			private get { return null; }
			set { SimilarArtistsButton.Click += value; }
		}

		public RoutedEventHandler SimilarSongsHandler {
			private get { return null; }
			set { SimilarSongsButton.Click += value; }
		}

		private void dismissSimilarPanelTimer_Tick(object sender, EventArgs e) {
			dismissSimilarPanelTimer.Stop();
			SimilarSelectionPanelIsVisible = false;
		}

		/// <summary>
		/// Collapsing only after the fade keeps the getter reporting visible until the fade has
		/// finished.
		/// </summary>
		private void FadeOutSimilarSelection_Completed(object sender, EventArgs e) {
			SimilarSelectionPanel.Visibility = System.Windows.Visibility.Collapsed;
		}
	}
}
