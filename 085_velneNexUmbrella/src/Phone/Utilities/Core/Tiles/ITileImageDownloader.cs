/*
 * Resolves the URI a tile image should use, asynchronously.
 */
using System;

namespace velneNex.Umbrella.Phone.Utilities.Core.Tiles
{
	public interface ITileImageDownloader
	{
		IAsyncValue<Uri> DownloadTileImage( string tileType, string tileId, string tilePropertyName, Uri imageUri );
	}
}
