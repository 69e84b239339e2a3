/*
 * Adds tile properties to a builder, each stored as a factory that yields an asynchronous value.
 * Plain values and functions are wrapped in completed async values. Image properties go through
 * the parent's image downloader when one is set, keyed by tile type, tile id and property name;
 * otherwise the download is skipped.
 */
using System;
using velneNex.Umbrella.Concurrency;

namespace velneNex.Umbrella.Utilities.Tiles
{
	public static class TileTypeBuilderExtensions
	{
		public static ITileTypeBuilder Property(this ITileTypeBuilder builder, string name, Func<IAsyncValue<object>> value)
		{
			builder.AddProperty(name, value);
			return builder;
		}

		public static void AddProperty(this ITileTypeBuilder builder, string name, object value)
		{
			// The value is captured once, and the same value is returned every time the factory
			// runs.
			builder.AddProperty(name, () => AsyncValue.Return(value, Schedulers.Default));
		}

		public static void AddProperty<T>(this ITileTypeBuilder builder, string name, Func<T> value)
		{
			// Unlike the object overload, the function runs on each call of the factory, so its
			// result can change between reads.
			builder.AddProperty(name, () => AsyncValue.Return((object) value(), Schedulers.Default));
		}

		public static void AddImageProperty(this ITileTypeBuilder builder, string name, Uri value)
		{
			builder.Property(name, () =>
			{
				// The downloader is checked when the factory runs, not when the property is added.
				if (builder.Parent.ImageDownloader != null)
				{
					return builder.Parent.ImageDownloader.DownloadTileImage(builder.TileType, builder.TileId, name, value)
						.Select(uri => (object)uri);
				}
				
				return AsyncValue.Return((object) value, Schedulers.Default);
			});
		}

		public static void AddImageProperty(this ITileTypeBuilder builder, string name, Func<Uri> value)
		{
			builder.Property(name, () =>
			{
				if (builder.Parent.ImageDownloader != null)
				{
					return builder.Parent.ImageDownloader.DownloadTileImage(builder.TileType, builder.TileId, name, value())
						.Select(uri => (object)uri);
				}
				return AsyncValue.Return((object)value(), Schedulers.Default);
			});
		}

		public static void AddImageProperty(this ITileTypeBuilder builder, string name, Func<IAsyncValue<Uri>> value)
		{
			// The URI is awaited first, and the downloader check is made for each URI produced.
			builder.Property(name, () => value()
				.SelectValue(uri =>
				{
					if (builder.Parent.ImageDownloader != null)
					{
						return builder.Parent.ImageDownloader.DownloadTileImage(builder.TileType, builder.TileId, name, uri)
							.Select(downloadedUri => (object)downloadedUri);
				}
				
				return value()
						.Select(u => (object)u);
				}));
		}
	}
}
