/*
 * Picks the URI a tile image should use: a configured local image when the source is remote and no
 * network is available, a copy downloaded into isolated storage when remote downloads are forced,
 * or the original URI otherwise. Downloads go through the background transfer service. Once the
 * transfer reports Completed, the file is moved into the shared shell content folder, and the
 * result becomes that file's isolated-storage URI.
 */
using System;
using velneNex.Umbrella;
using velneNex.Umbrella.Concurrency;
using System.Reactive.Linq;
using velneNex.Umbrella.Extensions;
using System.Net.NetworkInformation;
using System.Linq;
using velneNex.Umbrella.Services.Contract.BackgroundTransfer;
using IsolatedStorageFile = System.IO.IsolatedStorage.IsolatedStorageFile;
using System.IO.IsolatedStorage;

namespace velneNex.Umbrella.Phone.Utilities.Core.Tiles
{
	public class DefaultTileImageDownloaderOptions
	{
		/// <summary>
		/// Null turns off the offline fallback. When set, the fallback is checked before
		/// AlwaysDownloadRemoteImages, so with no network it wins.
		/// </summary>
		public Uri NoNetworkLocalImageUri { get; set; }
		public bool AlwaysDownloadRemoteImages { get; set; }

		public static DefaultTileImageDownloaderOptions Default
		{
			// Builds a new instance on each call with both options off, so the downloader returns
			// every URI unchanged.
			get { return new DefaultTileImageDownloaderOptions(); }
		}
	}

	public class DefaultTileImageDownloader : ITileImageDownloader
	{
		private const string TileImageFolder = "/Shared/ShellContent";
		private IBackgroundTransferService _simpleBackgroundTransferService;
		private DefaultTileImageDownloaderOptions _options;

		public DefaultTileImageDownloader(IBackgroundTransferService simpleBackgroundTransferService, DefaultTileImageDownloaderOptions options)
		{
			_simpleBackgroundTransferService = simpleBackgroundTransferService;
			_options = options;
		}

		/// <summary>
		/// Monitors network and LocalImage usage.
		/// Forwards DownloadToIsolatedStorage depending on options.
		/// </summary>
		public IAsyncValue<Uri> DownloadTileImage(string tileType, string tileId, string tilePropertyName, Uri imageUri)
		{
			// Local URIs skip both branches and come back as given.
			if (_options.NoNetworkLocalImageUri != null && !imageUri.IsLocal() && !NetworkInterface.GetIsNetworkAvailable())
			{
				return AsyncValue.Return(_options.NoNetworkLocalImageUri, Schedulers.Default);
			}

			if (_options.AlwaysDownloadRemoteImages && !imageUri.IsLocal())
			{
				return DownloadToIsolatedStorage(tileType, tileId, tilePropertyName, imageUri);
			}

			return AsyncValue.Return(imageUri, Schedulers.Default);
		}

		/// <summary>
		/// Downloads and returns URI to image in IsolatedStorage.
		/// </summary>
		private IAsyncValue<Uri> DownloadToIsolatedStorage(string tileType, string tileId, string tileProperty, Uri imageUri)
		{
			// For tileType "Flip", tileId "7" and property "BackImage", this gives
			// "Flip_7_BackImage"; with no id it gives "Flip_BackImage".
			string fileName = Runtime.GetSafeFilename(tileId.HasValue()?tileType+"_"+tileId+"_"+tileProperty:tileType+"_"+tileProperty);
			// Keeps the last 100 characters. The "%" replacement only happens on this truncated
			// path.
			if (fileName.Length > 100)
				fileName = fileName.Substring(fileName.Length - 100, 100).Replace("%", "_");
			string destinationPath = TileImageFolder + "/" + fileName;
			var destinationUri = Runtime.GetIsolatedStorageUri(destinationPath);

			IBackgroundTransferItem transfer = _simpleBackgroundTransferService.Create("TileImage", imageUri.ToString());

			// Flattens the transfer updates and waits for a Completed state. It then moves the
			// downloaded file to destinationPath and yields destinationUri.
			return transfer.Enqueue(Schedulers.Default)
						.SelectMany(d => d)
						.Where(x => x.State == TransferState.Completed)
						.AsAsyncValue()
						.Do(_ => transfer.MoveDownloadedFile(destinationPath))
						.AsAsyncValue()
                        .Select(_ => destinationUri);
		}
	}
}
