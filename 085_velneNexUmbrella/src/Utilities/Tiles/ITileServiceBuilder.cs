using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using velneNex.Umbrella.Phone.Utilities.Core.Tiles;

namespace velneNex.Umbrella.Utilities.Tiles
{
	/// <summary>
	///   Builds the supported Tiles that are the limits for this app.
	/// </summary>
	public interface ITileServiceBuilder
	{
		/// <summary>
		///   Gets the background scheduler used by the tile service builder to manage resources
		///   such as images or compositions.
		/// </summary>
		IScheduler BackgroundScheduler { get; }

		/// <summary>
		///   Gets the main dispatcher used by the tile service bulder to manage resources such
		///   as waiting for tile creations or commit operations to generate a tile.
		/// </summary>
		IScheduler Dispatcher { get; }

		/// <summary>
		///   Gets the registrations.
		/// </summary>
		IEnumerable<KeyValuePair<string, Action<ITileTypeBuilder>>> Registrations { get; }

		/// <summary>
		///   Registers the tile type.
		/// </summary>
		/// <param name="tileType"> Type of the tile. </param>
		/// <param name="typeBuilder"> The type builder. </param>
		void RegisterTileType( string tileType, Action<ITileTypeBuilder> typeBuilder );

		/// <summary>
		/// Gets or sets the image downloader. This is required to perform any operation across
		/// Tiles and Lock screen
		/// </summary>
		/// <value>The image downloader.</value>
		ITileImageDownloader ImageDownloader { get; set; }

        /// <summary>
        /// Gets or sets the upgrade URI mapper.
        /// </summary>
        /// <value>The upgrade URI mapper.</value>
		Func<Uri, ITileInstance> UpgradeUriMapper { get; set; }
	}
}
