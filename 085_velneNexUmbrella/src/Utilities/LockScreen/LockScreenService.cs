/*
 * Lets the app become the phone's lock screen provider and set its image. Setting the image first
 * makes sure the app is the provider, asking the user if needed. It then gets a URI from the
 * caller's provider, runs it through the tile image downloader, and gives the resulting URI to the
 * system. Updating and reading do nothing when the app is not the provider.
 */
using System;
using System.Reactive.Linq;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Phone.Utilities.Core.Tiles;
using velneNex.Umbrella.Services.Contract.BackgroundTransfer;
using Windows.Phone.System.UserProfile;

namespace velneNex.Umbrella.Utilities.LockScreen
{
    public class LockScreenService : ILockScreenService
    {
        public LockScreenService(IBackgroundTransferService simpleBackgroundTransferService)
        {
            // Every image URI goes through this downloader, built with AlwaysDownloadRemoteImages
            // on, before it reaches the lock screen.
            _imageDownloader = new DefaultTileImageDownloader(simpleBackgroundTransferService, new DefaultTileImageDownloaderOptions
            {
                AlwaysDownloadRemoteImages = true,
            });
        }

        public IAsyncValue<bool> GetApplicationIsLockScreenProvider()
        {
            return AsyncValue.Return(LockScreenManager.IsProvidedByCurrentApplication, Schedulers.Default);
        }

        public IAsyncValue<bool> SetApplicationAsLockScreenProvider()
        {
            // Already the provider, so report success without prompting the user.
            if (LockScreenManager.IsProvidedByCurrentApplication)
            {
                return AsyncValue.Return(true, Schedulers.Default);
            }

            // Otherwise the system request decides: only Granted maps to true, and any other
            // result maps to false.
            return LockScreenManager.RequestAccessAsync()
                .AsAsyncValue()
                .Select(result => result == LockScreenRequestResult.Granted);
        }

        public IAsyncValue<bool> SetLockScreenImage(Func<IAsyncValue<Uri>> imageUriProvider)
        {
	        return SetApplicationAsLockScreenProvider()
		        .SelectValue(result =>
		        {
			        // If access is declined, stop here with false; the image provider is never
			        // called.
			        if (!result)
			        {
						return AsyncValue.Return(false, Schedulers.Default);
			        }

			        return SetLockScreenImageNoCheck(imageUriProvider)
				        .Select(_ => true);
		        });
        }

        private IAsyncValue<System.Reactive.Unit> SetLockScreenImageNoCheck(Func<IAsyncValue<Uri>> imageUriProvider)
        {
	        // The image is stored under tile type "LockScreen", an empty id and the name "Front".
	        // SetImageUri receives the URI the downloader returns, not the original one.
	        return imageUriProvider()
		        .SelectValue(imageUri => _imageDownloader.DownloadTileImage("LockScreen", String.Empty, "Front", imageUri))
		        .Do(imageUri => global::Windows.Phone.System.UserProfile.LockScreen.SetImageUri(imageUri))
		        .SelectValueUnit();
        }

        public IAsyncValue<System.Reactive.Unit> UpdateLockScreenImage(Func<IAsyncValue<Uri>> imageUriProvider)
        {
	        // Not the provider, so finish at once without prompting, unlike SetLockScreenImage.
	        if (!LockScreenManager.IsProvidedByCurrentApplication)
	        {
		        return AsyncValue.Return<System.Reactive.Unit>(System.Reactive.Unit.Default, Schedulers.Default);
	        }

	        return SetLockScreenImageNoCheck(imageUriProvider);
        }

        public IAsyncValue<Uri> GetCurrentLockscreenImageUri()
        {
	        if (!LockScreenManager.IsProvidedByCurrentApplication)
	        {
		        return AsyncValue.Return((Uri)null, Schedulers.Default);
	        }

	        Uri uri = global::Windows.Phone.System.UserProfile.LockScreen.GetImageUri();
	        return AsyncValue.Return(uri, Schedulers.Default);
        }

        public void Configure(LockScreenServiceConfiguration configuration)
        {
            // A second call throws, so each instance applies its extensions at most once.
            if (_configuration != null)
            {
                throw new InvalidOperationException("Service is already configured");
            }

            _configuration = configuration;

            foreach (var extension in configuration.Extensions)
            {
	            extension.ApplyTo(this);
            }
        }

	    private readonly Phone.Utilities.Core.Tiles.ITileImageDownloader _imageDownloader;
		private LockScreenServiceConfiguration _configuration;
    }
}
