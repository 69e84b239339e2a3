/*
 * Registers data-driven cycle tile properties on the tile type builder. Each public method adds a
 * property factory that calls WrapSource when it runs, derives the value from the data builder's
 * shared SourceValue, and boxes it as object. Title, Count and SmallBackgroundImage come in async
 * and plain getter forms. The cycle image methods either map data to image URIs or render
 * framework elements to images through ComposeImage. Every method returns the same data builder
 * for chaining.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using velneNex.Umbrella.Utilities.Tiles;
using velneNex.Umbrella.Utilities.Tiles.Layouts;

namespace velneNex.Umbrella.Utilities.Tiles
{
	public static class CycleDataTileBuilderExtensions
	{
		/// <summary>
		/// Async form: passes each data value to the getter and chains the getter's async result
		/// through SelectValue, unlike the plain form below, which uses Select.
		/// </summary>
		private static IAsyncValue<object> WrapSource<TData, TSource>( ICycleDataTileBuilder<TData> builder, Func<TData, IAsyncValue<TSource>> valueGetter )
			where TData : class
		{
			return builder.SourceValue
				.SelectValue( d => valueGetter( d ) )
				.Select( o => ( object )o )
				.AsAsyncValue();
		}

		/// <summary>
		/// Plain form: maps each data value through the getter and boxes the result. SourceValue is
		/// read when this runs, so Source must have been called by then.
		/// </summary>
		private static IAsyncValue<object> WrapSource<TData, TSource>( ICycleDataTileBuilder<TData> builder, Func<TData, TSource> valueGetter )
			where TData : class
		{
			return builder.SourceValue
				.Select( d => valueGetter( d ) )
				.Select( o => ( object )o )
				.AsAsyncValue();
		}

		/// <summary>
		/// The async and plain overloads both register "Tile.Title". Count and SmallBackgroundImage
		/// are paired the same way.
		/// </summary>
		public static ICycleDataTileBuilder<TData> Title<TData>( this ICycleDataTileBuilder<TData> builder, Func<TData, IAsyncValue<string>> titleGetter )
			where TData : class
		{
			builder.TypeBuilder.AddProperty(
				"Tile.Title",
				() => WrapSource( builder, d => titleGetter( d ) ) );
			return builder;
		}

		public static ICycleDataTileBuilder<TData> Title<TData>( this ICycleDataTileBuilder<TData> builder, Func<TData, string> titleGetter )
			where TData : class
		{
			builder.TypeBuilder.AddProperty(
				"Tile.Title",
				() => WrapSource( builder, d => titleGetter( d ) ) );
			return builder;
		}

		public static ICycleDataTileBuilder<TData> Count<TData>( this ICycleDataTileBuilder<TData> builder, Func<TData, IAsyncValue<int?>> count )
			where TData : class
		{
			builder.TypeBuilder.AddProperty(
				"Tile.Count",
				() => WrapSource( builder, d => count( d ) ) );
			return builder;
		}

		public static ICycleDataTileBuilder<TData> Count<TData>( this ICycleDataTileBuilder<TData> builder, Func<TData, int?> count )
			where TData : class
		{
			builder.TypeBuilder.AddProperty(
				"Tile.Count",
				() => WrapSource( builder, d => count( d ) ) );
			return builder;
		}

		public static ICycleDataTileBuilder<TData> SmallBackgroundImage<TData>( this ICycleDataTileBuilder<TData> builder, Func<TData, IAsyncValue<Uri>> imageUri )
			where TData : class
		{
			builder.TypeBuilder.AddProperty(
				"Tile.SmallBackgroundImage",
				() => WrapSource( builder, d => imageUri( d ) ) );
			return builder;
		}

		public static ICycleDataTileBuilder<TData> SmallBackgroundImage<TData>( this ICycleDataTileBuilder<TData> builder, Func<TData, Uri> imageUri )
			where TData : class
		{
			builder.TypeBuilder.AddProperty(
				"Tile.SmallBackgroundImage",
				() => WrapSource( builder, d => imageUri( d ) ) );
			return builder;
		}

		/// <summary>
		/// Uses the identity selector, so each view renders the whole data object into
		/// "Tile.CycleImages".
		/// </summary>
		public static ICycleDataTileBuilder<TData> CycleImagesFromViews<TData, TFrameworkElement>( this ICycleDataTileBuilder<TData> builder, Func<IEnumerable<TFrameworkElement>> elementBuilder, int width = 691, int height = 336 )
			where TData : class
			where TFrameworkElement : FrameworkElement, ICompositionSource<TData>
		{
			ComposeImage<TData, TData, TFrameworkElement>(
				builder,
				"Tile.CycleImages",
				width, height,
				elementBuilder,
				d => d );
			return builder;
		}

		public static ICycleDataTileBuilder<TData> CycleImagesFromViews<TData, TTileData, TFrameworkElement>( this ICycleDataTileBuilder<TData> builder, Func<IEnumerable<TFrameworkElement>> elementBuilder, Func<TData, TTileData> dataSelector, int width = 691, int height = 336 )
			where TData : class
			where TFrameworkElement : FrameworkElement, ICompositionSource<TTileData>
		{
			ComposeImage( builder, "Tile.CycleImages", width, height, elementBuilder, dataSelector );
			return builder;
		}

		/// <summary>
		/// Registers a property whose value is an array of composed images, one for each framework
		/// element from elementsBuilder, kept in element order.
		/// </summary>
		private static void ComposeImage<TData, TTileData, TFrameworkElement>( ICycleDataTileBuilder<TData> builder, string propertyName, int width, int height, Func<IEnumerable<TFrameworkElement>> elementsBuilder, Func<TData, TTileData> dataSelector )
			where TData : class
			where TFrameworkElement : FrameworkElement, ICompositionSource<TTileData>
		{
			// Walks from the data builder to the cycle builder, then the type builder, then the
			// service builder, to reach the dispatcher and background scheduler that composition
			// uses.
			var tileServiceBuilder = builder.Parent.Parent.Parent;
			// elementsBuilder runs again for every data value. Each element gets its own
			// CompositionBuilder, and Build is given tile type, tile id and property name joined
			// together, so type "news" and id "main" give "newsmainTile.CycleImages". Concat runs
			// the builds one after another, and ToArray gathers the results. Because the lambda
			// returns an async value, WrapSource takes its async overload.
			builder.TypeBuilder.AddProperty(
				propertyName,
				() => WrapSource<TData, object>( builder, d =>
					elementsBuilder().Select( elementBuilder =>
						new CompositionBuilder<TData, TTileData, TFrameworkElement>(
								() => elementBuilder,
								tileServiceBuilder.Dispatcher,
								tileServiceBuilder.BackgroundScheduler,
								dataSelector )
							.Build( d, builder.Parent.Parent.TileType + builder.Parent.Parent.TileId + propertyName, width, height ) )
						.Concat()
						.ToArray()
						.Select( o => ( object )o )
						.AsAsyncValue() ) );
		}

		/// <summary>
		/// Shares the "Tile.CycleImages" name with CycleImagesFromViews. The sequence from
		/// uriBuilder is boxed as it is, not copied into an array.
		/// </summary>
		public static ICycleDataTileBuilder<TData> CycleImagesUrls<TData>( this ICycleDataTileBuilder<TData> builder, Func<TData, IEnumerable<Uri>> uriBuilder )
			where TData : class
		{
			builder.TypeBuilder.AddProperty(
				"Tile.CycleImages",
				() => WrapSource( builder, uriBuilder ) );
			return builder;
		}
	}
}
