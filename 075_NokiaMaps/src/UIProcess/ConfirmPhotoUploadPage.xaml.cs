/*
 * Lets a signed-in user pick or shoot a photo, preview and rotate it, and upload it to a create
 * link passed in through NavigationMessage. On a new navigation the page stores the link, signs in
 * if needed and opens PhotoChooserTask. The chooser's completion resizes the picture into a JPEG
 * stream and checks it, and the page shows it when it is navigated to again. Confirm copies the
 * image into a memory stream and hands it to PlaceService, matching the asynchronous result by a
 * Guid ticket. chooserOpened and createLink go to tombstone storage so the flow can resume after
 * suspension, and the stored image is deleted on leaving unless an upload was started.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Nokia.Maps.Navigation;
using Nokia.Maps.OneWorld;
using Nokia.Maps.Services;
using Nokia.Maps.UIComponents;
using Nokia.Maps.UIComponents.Helper;
using Nokia.Maps.i18n;
using System.Windows.Media.Imaging;
using VisualStateManager = System.Windows.VisualStateManager;


namespace Nokia.Maps.UIProcess
{
    public partial class ConfirmPhotoUploadPage : PhoneApplicationPage
    {

		#region Members

		public const string PageUrl = "/Nokia.Maps;component/UIProcess/ConfirmPhotoUploadPage.xaml";

		public const string ConfirmPhotoKey = "ConfirmPhotoFileName";

		const string StorageUploadChooserTaskOpen = "StorageUploadChooserTaskOpen";
		const string StorageUploadCreateLink = "StorageUploadCreateLink";
		/// <summary>
		/// Bounds the larger of width and height, not only width; see ResizeBitmapToStream.
		/// </summary>
		const int MaximumWidth = 1280;
		const int PhotoQuality = 70;

		readonly PhotoChooserTask photoChooserTask;

		/// <summary>
		/// Resized JPEG of the current photo; OnNavigatedFrom closes it, after which readers fall
		/// back to Storage via chosenFileName.
		/// </summary>
		Stream photoStream;
		string createLink;
        string chosenFileName;
		/// <summary>
		/// Set false once an upload starts so leaving the page keeps the stored image;
		/// OnUploadPhotoCompleted decides it again.
		/// </summary>
		bool removePhotoFromStorage;
		bool chooserOpened;
		/// <summary>
		/// Guid.Empty means no upload in flight; otherwise it is the ticket used to match results
		/// and to cancel.
		/// </summary>
		private Guid uploadPhotoHandle;
	    
	    /// <summary>
	    /// Degrees of display rotation, always one of 0, 90, 180 or 270.
	    /// </summary>
	    private int rotationAngle = 0; 

		#endregion Members


		#region Constructor

		public ConfirmPhotoUploadPage()
		{
			InitializeComponent();
			AppBar.IsVisible = false;
			photoChooserTask = new PhotoChooserTask { ShowCamera = true };
			photoChooserTask.Completed += OnPhotoChooserTaskCompleted;
			removePhotoFromStorage = true;

			LayoutRoot.FlowDirection = ScreenHelper.FlowDirection;

            Loaded += OnLoaded;
		}

		#endregion Constructor


		#region Lifecycle methods

		/// <summary>
		/// NavigationMode.New is a fresh start; any other mode is a return, from the chooser or
		/// after resuming.
		/// </summary>
		protected async override void OnNavigatedTo(NavigationEventArgs e)
		{
			base.OnNavigatedTo(e);

            // Removing before adding keeps repeated navigations from attaching the handler twice.
            this.OrientationChanged -= this.OnOrientationChanged;
            this.OrientationChanged += this.OnOrientationChanged;

			if (e.NavigationMode == NavigationMode.New)
			{
				if (NavigationMessage.Current != null && NavigationMessage.Current.MessageType == NavigationMessageType.UploadPhoto)
				{
					createLink = NavigationMessage.Current.MessageData as string;
					// The message is cleared so it is not consumed again.
					NavigationMessage.Current = null;
				}

				// Persists createLink before sign-in or the chooser can take the app away.
				SaveTombstone();

				bool signedIn = await AccountService.Current.GetSignInStatusAsync();
				if (signedIn && AccountService.Current.IsTokenValid)
				{
                    ShowPhotoChooser();
				}
				else
				{
					if (await AccountService.Current.SignInAsync())
					{
                        ShowPhotoChooser();
					}
				}
			}
			else
			{
				RestoreTombstone();
				UploadImageTransform.Rotation = 0;

				// Returning from the chooser: an empty chosenFileName means the pick was cancelled
				// or failed, so the page leaves.
				if (chooserOpened)
				{
					if (!string.IsNullOrEmpty(chosenFileName))
					{
						AppBar.IsVisible = true;
						var signInStatus = await AccountService.Current.GetSignInStatusAsync();
						if (signInStatus && AccountService.Current.IsTokenValid)
						{
                            LoadChosenImage();
                            VisualStateManager.GoToState(this, "Normal", false);
						}
						else
						{
							if (!await AccountService.Current.SignInAsync())
							{
								GoBack();
							}
						}
					}
					else
					{
						GoBack();
					}
				}
				else
				{
					// The chooser was never opened, for example because sign-in navigated away;
					// reopen it only with a valid session.
					if (AccountService.Current != null && AccountService.Current.IsSignedIn && AccountService.Current.IsTokenValid)
					{
                        ShowPhotoChooser();
					}
					else
					{
						GoBack();
					}
				}
			}
		}

		protected override void OnNavigatedFrom(NavigationEventArgs e)
		{
			base.OnNavigatedFrom(e);
		    rotationAngle = 0;
		    UploadImageTransform.Rotation = 0;

            this.OrientationChanged -= this.OnOrientationChanged;

			// Going back discards the picked image unless an upload kept it; the name is cleared
			// before removal so it is not removed twice.
			if (e.NavigationMode == NavigationMode.Back && !string.IsNullOrEmpty(chosenFileName) && removePhotoFromStorage)
			{
				var fileNameToRemove = chosenFileName;
				chosenFileName = string.Empty;
				Storage.RemoveImage(fileNameToRemove);
			}

			// Moving forward saves the image so it can be reread after photoStream is closed
			// below.
			if (e.NavigationMode == NavigationMode.New && !string.IsNullOrEmpty(chosenFileName))
			{
				Storage.SaveImage(chosenFileName, photoStream);
			}

			// Cancels any pending upload so no result arrives for a page that has left.
			CancelUploadRequest();

			AppBar.IsVisible = false;
			VisualStateManager.GoToState(this, "MovingOut", false);

			if (photoStream != null)
			{
				photoStream.Close();
			}
		}

		protected override void OnBackKeyPress(CancelEventArgs e)
		{
			// Without a valid session the back key keeps its default behaviour.
			if (AccountService.Current == null || !AccountService.Current.IsSignedIn || !AccountService.Current.IsTokenValid)
			{
				return;
			}

			if (!string.IsNullOrEmpty(chosenFileName) && removePhotoFromStorage)
			{
				var fileNameToRemove = chosenFileName;
				chosenFileName = string.Empty;
				Storage.RemoveImage(fileNameToRemove);
			}

			CancelUploadRequest();

			// With a session, back reopens the chooser for another pick; if the chooser was not
			// open, the key does nothing, because the press is always cancelled.
			if (chooserOpened)
			{
				chooserOpened = false;
				ShowPhotoChooser();
			}

			e.Cancel = true;
		}

		#endregion Lifecycle methods


		#region Util Methods

		/// <summary>
		/// Returns null for a missing or empty bitmap. Example: 3264x2448 gives factor 1280/3264 ≈
		/// 0.39, about 1280x960; 800x600 keeps factor 1.
		/// </summary>
		static Stream ResizeBitmapToStream(WriteableBitmap source)
		{
			if (source == null || source.PixelWidth == 0 || source.PixelHeight == 0)
			{
				return null;
			}

			var largestDimension = Math.Max(source.PixelWidth, source.PixelHeight);
			var scaleFactor = largestDimension > MaximumWidth ? (float)MaximumWidth / largestDimension : 1;

			return ImageManipulationHelper.ResizeBitmapToJpegStream(source, scaleFactor, PhotoQuality);
		}

		void ShowPhotoChooser()
		{
			// Guards against showing the chooser a second time while it is open.
			if (chooserOpened)
			{
				return;
			}

            Dispatcher.BeginInvoke(() =>
			{
				LoadingGrid.Opacity = 0;
				LoadingText.Opacity = 0;
				SendingText.Opacity = 1;
			});

			// The flag is saved before Show so OnNavigatedTo knows, even after tombstoning, that
			// the page is returning from the chooser.
			chooserOpened = true;
			SaveTombstone();
			photoChooserTask.Show();
		}

		void LoadChosenImage()
		{
			if (photoStream == null)
			{
				return;
			}

			// A stream closed by OnNavigatedFrom is replaced by the copy saved under
			// chosenFileName.
			if (!photoStream.CanRead)
			{
				photoStream = Storage.ReadImage(chosenFileName);
			}

			if ((photoStream == null) || !photoStream.CanRead)
			{
				return;
			}

			var img = new BitmapImage();
			img.SetSource(photoStream);
			UploadImage.Source = img;
		}

		void GoBack()
		{
			if (!NavigationService.CanGoBack)
			{
				return;
			}

			// Clears and saves the flag so a later restore does not treat the page as returning
			// from the chooser.
			chooserOpened = false;
			SaveTombstone();
			NavigationService.GoBack();
		}

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Both limits use the smaller side, so the image fits whether or not it is rotated by
            // 90 degrees.
            UploadImage.MaxHeight = Math.Min(ImageGridContainer.ActualHeight, ImageGridContainer.ActualWidth);
            UploadImage.MaxWidth = Math.Min(ImageGridContainer.ActualHeight, ImageGridContainer.ActualWidth);
        }

		#endregion Util methods


		#region Event handlers

		void OnPhotoChooserTaskCompleted(object sender, PhotoResult e)
		{
			// Cleared first so a cancelled pick leaves it empty, which OnNavigatedTo treats as a
			// reason to go back.
			chosenFileName = string.Empty;

			if (e.TaskResult != TaskResult.OK)
			{
				return;
			}

			// Backslashes are stripped from the path to form the storage name.
			chosenFileName = e.OriginalFileName.Replace("\\", string.Empty);

			try
			{
				var bitmap = MediaManipulationHelper.StreamToBitmap(e.ChosenPhoto);

				photoStream = ResizeBitmapToStream(bitmap);
				var newBitmap = MediaManipulationHelper.StreamToBitmap(photoStream);
				// Integer division yields whole megabytes: 10.9 MB gives 10 and passes, and only
				// 11 MB or more is rejected.
				var fileSize = photoStream.Length/1024/1024;
				if (fileSize > 10)
				{
					HandleFileErrors(LocalizedResourceStrings.UPLOAD_PHOTO_FILE_SIZE_TOO_BIG_CAPTION_MESSAGE);
					return;
				}

				// Rejects images whose smaller side is under 50 pixels after resizing.
				if (Math.Min(newBitmap.PixelHeight, newBitmap.PixelWidth) < 50)
				{
					HandleFileErrors(LocalizedResourceStrings.UPLOAD_PHOTO_DIMENSIONS_TOO_SMALL_MESSAGE);
				}
			}
			catch (Exception)
			{
				HandleFileErrors(LocalizedResourceStrings.UPLOAD_PHOTO_WRONG_FILE_TYPE_MESSAGE);
			}
		}

		private void CancelUploadRequest()
		{
			if (uploadPhotoHandle == Guid.Empty)
			{
				return;
			}

			PlaceService.Current.CancelRequest(uploadPhotoHandle);
			uploadPhotoHandle = Guid.Empty;
		}

		private void HandleFileErrors(string message)
		{
			CancelUploadRequest();

			// The message box and the navigation are queued on the UI thread.
			Dispatcher.BeginInvoke(() =>
			{
				MessageBox.Show(message, LocalizedResourceStrings.UPLOAD_PHOTO_WRONG_FILE_CAPTION, MessageBoxButton.OK);
				GoBack();
			});
		}

		void OnUploadPhotoCompleted(object sender, CommunicationResultArgs e)
		{
			uploadPhotoHandle = Guid.Empty;
			Storage.SetTombstoneKey("StorageIncompletePhotoUploadTombstoneKey", false);
			PlaceService.Current.ResultReceived -= OnPlacesResultReceived;
			// Created or Accepted counts as success; anything else leaves the page usable so the
			// user can retry.
			var uploaded = e.StatusCode == System.Net.HttpStatusCode.Created || e.StatusCode == System.Net.HttpStatusCode.Accepted;
			removePhotoFromStorage = !uploaded;
			Deployment.Current.Dispatcher.BeginInvoke(() => 
			{
				if (uploaded)
				{
					// On success the flag is narrowed: Accepted sets it true, Created leaves it
					// false.
					removePhotoFromStorage = e.StatusCode == System.Net.HttpStatusCode.Accepted;
					if (NavigationService.CanGoBack)
					{
						NavigationService.GoBack();
					}
				}
				else
				{
					VisualStateManager.GoToState(this, "Normal", false);
					ApplicationBar.IsVisible = true;
                    PlacesHelper.ShowUploadContentFailedMessage(e);
				}
			});
		}

		void OnPlacesResultReceived(object sender, CommunicationResultArgs e)
		{
			Debug.WriteLine("Switching on image response. Ticket:" + e.RequestTicket);

			// Filters by request type and ticket so results of other requests are ignored.
			if (e.RequestType == CommunicationRequestType.UploadPhoto && uploadPhotoHandle == e.RequestTicket)
			{
				Debug.WriteLine("Switching on image response. Ticket:" + uploadPhotoHandle);
				OnUploadPhotoCompleted(sender, e);
			}
		}

		void OnConfirmClicked(object sender, EventArgs e)
		{
			if (photoStream == null || string.IsNullOrEmpty(createLink))
			{
				return;
			}

			// The upload gets its own copy, so closing photoStream later does not affect it.
			Stream uploadStream = new MemoryStream();
			if (photoStream.CanRead)
			{
				Storage.SaveImage(chosenFileName, photoStream);
				// Rewinds so the copy starts at the beginning whatever earlier reads left the
				// position at.
				photoStream.Position = 0;
				photoStream.CopyTo(uploadStream);
			}
			else
			{
				var stream = Storage.ReadImage(chosenFileName);
				if ((stream != null) && stream.CanRead)
				{
					stream.CopyTo(uploadStream);
				}
			}

			// Nothing was copied, so no upload is started.
			if (!uploadStream.CanRead || uploadStream.Length <= 0)
			{
				return;
			}

			removePhotoFromStorage = false;
			var token = AccountService.Current.OAuthToken;
			uploadPhotoHandle = Guid.NewGuid();
			VisualStateManager.GoToState(this, "Loading", false);
			ApplicationBar.IsVisible = false;
            

			// Subscribes before the request is sent, so its result cannot arrive unobserved.
			PlaceService.Current.ResultReceived += OnPlacesResultReceived;
			PlaceService.Current.UploadPhoto(uploadPhotoHandle, createLink, token, uploadStream, new PlaceUploadMetaData("photo", chosenFileName));
		}

		void OnCancelClicked(object sender, EventArgs e)
		{
			GoBack();
		}

		void OnRotateClicked(object sender, EventArgs e)
		{
			if (UploadImage == null || UploadImage.Source == null)
			{
				return;
			}

			// Rotates the pixel data itself and re-encodes it, so the upload matches what is
			// shown.
			var drawableBitmap = ImageManipulationHelper.RotateImage(
				MediaManipulationHelper.StreamToBitmap(photoStream));

			if (drawableBitmap == null)
			{
				return;
			}

		    // Example: 270 gives (90 + 270) % 360 = 0.
		    rotationAngle = (90 + rotationAngle)%360;

			photoStream = ResizeBitmapToStream(drawableBitmap);

			RotateDisplayImage(rotationAngle);
		}

	    private void RotateDisplayImage(int targetAngle)
	    {
	        // Animating from target - 90 keeps the turn continuous; for 0 it runs from -90 to 0.
	        RotateAnimation.From = targetAngle - 90;
	        RotateAnimation.To = targetAngle;

	        EventHandler del = null;
	        // The handler removes itself so it runs once per rotation, re-enabling the button that
	        // is disabled below while the animation plays.
	        del = (s, args) =>
	            {
	                ImageRotate.Completed -= del;
	                RotateAppBarButton.IsEnabled = true;
	            };

	        ImageRotate.Completed += del;
	        ImageRotate.Begin();

	        RotateAppBarButton.IsEnabled = false;
	    }

		void OnOrientationChanged(object sender, OrientationChangedEventArgs e)
		{
			var isLandscapeOrientation = (e.Orientation == PageOrientation.Landscape || e.Orientation == PageOrientation.LandscapeLeft || e.Orientation == PageOrientation.LandscapeRight);
			// EvvoLor is hidden in landscape and shown otherwise.
			EvvoLor.Visibility = isLandscapeOrientation ? Visibility.Collapsed : Visibility.Visible;
		}
		#endregion Event handlers


		#region Tombstoning

		void RestoreTombstone()
		{
			// Falls back to false and an empty link when nothing was saved.
			chooserOpened = Storage.GetTombstoneValue<bool>(StorageUploadChooserTaskOpen, false);
			createLink = Storage.GetTombstoneValue<string>(StorageUploadCreateLink, string.Empty);
		}

		void SaveTombstone()
		{
			Storage.SetTombstoneKey(StorageUploadChooserTaskOpen, chooserOpened);
			Storage.SetTombstoneKey(StorageUploadCreateLink, createLink);
		}

		#endregion Tombstoning
    }
}
