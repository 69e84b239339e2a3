/*
 * Extension methods that bind each flip tile property to data. A value getter, plain or async, is
 * turned into an object-typed async stream built from the builder's shared data source, then
 * registered on the tile type builder under a fixed property key. Registration passes a factory
 * lambda, so SourceValue is read only when that factory runs, not when the extension method is
 * called. The FromView variants instead render a framework element to an image through
 * CompositionBuilder and register the resulting Uri. Every method returns the same builder so
 * calls can be chained.
 */
using System;
using velneNex.Umbrella.Services;
using System.Windows;
using System.Net.NetworkInformation;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using System.Reactive;
using System.Reactive.Subjects;
using velneNex.Umbrella.Utilities.Tiles.Layouts;

namespace velneNex.Umbrella.Utilities.Tiles
{
    public static class FlipDataTileBuilderExtensions
    {
        /// <summary>
        /// Async overload: for each source item it uses SelectValue to take the inner async value
        /// the getter returns. It then boxes the result to object, so properties of any type can be
        /// registered as IAsyncValue&lt;object&gt;. It depends on builder.SourceValue, which stays
        /// null until Source has been called on the builder.
        /// </summary>
        private static IAsyncValue<object> WrapSource<TData, TSource>(IFlipDataTileBuilder<TData> builder, Func<TData, IAsyncValue<TSource>> valueGetter)
                where TData : class
        {
            IAsyncValue<object> imageUri = builder.SourceValue.SelectValue(d => valueGetter.Invoke(d)).Select(o => (object)o).AsAsyncValue();
            return imageUri;
        }

        /// <summary>
        /// Plain overload: maps each source item through the getter with Select, since there is no
        /// inner stream to take, and boxes it the same way. The extension overloads whose getter
        /// returns a plain value end up here.
        /// </summary>
        private static IAsyncValue<object> WrapSource<TData, TSource>(IFlipDataTileBuilder<TData> builder, Func<TData, TSource> valueGetter)
            where TData : class
        {
            IAsyncValue<object> imageUri = builder.SourceValue.Select(d => valueGetter.Invoke(d)).Select(o => (object)o).AsAsyncValue();
            return imageUri;
        }

        /// <summary>
        /// Registers a property whose value is a rendered image. For each source item a new
        /// CompositionBuilder is created with the tile service builder's dispatcher and background
        /// schedulers. Its Build result, a Uri stream, is boxed and then taken through the async
        /// WrapSource overload. Width and height set the pixel size of the rendered bitmap.
        /// </summary>
        private static void ComposeImage<TData, TTileData, TFrameworkElement>(IFlipDataTileBuilder<TData> builder, string propertyName,
            int width, int height, Func<TFrameworkElement> elementBuilder, Func<TData, TTileData> dataSelector)
            where TData : class
            where TFrameworkElement : FrameworkElement, ICompositionSource<TTileData>
        {
            // Three Parent steps climb from the data builder to the flip tile builder, then the
            // tile type builder, then the service builder, which supplies the schedulers used for
            // rendering.
            ITileServiceBuilder tileServiceBuilder = builder.Parent.Parent.Parent;
            // The tile name is TileType, TileId and propertyName joined with no separator, and it
            // becomes the file name of the saved image. For example, type "News", id "1" and
            // "Tile.BackgroundImage" give News1Tile.BackgroundImage.jpg. Because the property name
            // is part of it, the front, back and wide images of one tile are written to separate
            // files.
            builder.TypeBuilder.AddProperty(propertyName, () => WrapSource(builder, d => new CompositionBuilder<TData, TTileData, TFrameworkElement>(elementBuilder, tileServiceBuilder.Dispatcher, tileServiceBuilder.BackgroundScheduler, dataSelector).Build(d, builder.Parent.Parent.TileType + builder.Parent.Parent.TileId + propertyName, width, height).Select(o => (object) o).AsAsyncValue()));            
        }

        /// <summary>
        /// Registers "Tile.Title" from an async getter; the next overload registers the same key
        /// from a plain getter.
        /// </summary>
        public static IFlipDataTileBuilder<TData> Title<TData>(this IFlipDataTileBuilder<TData> builder, Func<TData, IAsyncValue<string>> titleGetter) where TData : class
        {
            builder.TypeBuilder.AddProperty("Tile.Title", () => WrapSource(builder, d => titleGetter(d)));
            return builder;
        }

        public static IFlipDataTileBuilder<TData> Title<TData>(this IFlipDataTileBuilder<TData> builder, Func<TData, string> titleGetter) where TData : class
        {
            builder.TypeBuilder.AddProperty("Tile.Title", () => WrapSource(builder, d => titleGetter(d)));
            return builder;
        }

        /// <summary>
        /// The count is int?, so a null from the getter reaches the property as a null object
        /// rather than 0.
        /// </summary>
        public static IFlipDataTileBuilder<TData> Count<TData>(this IFlipDataTileBuilder<TData> builder, Func<TData, IAsyncValue<int?>> count) where TData : class
        {
            builder.TypeBuilder.AddProperty("Tile.Count", () => WrapSource(builder, d => count(d)));
            return builder;
        }

        public static IFlipDataTileBuilder<TData> Count<TData>(this IFlipDataTileBuilder<TData> builder, Func<TData, int?> count) where TData : class
        {
            builder.TypeBuilder.AddProperty("Tile.Count", () => WrapSource(builder, d => count(d)));
            return builder;
        }

        /// <summary>
        /// Image properties go through AddImageProperty, which takes a Uri stream, so the boxed
        /// object from WrapSource is cast back to Uri.
        /// </summary>
        public static IFlipDataTileBuilder<TData> FrontImage<TData>(this IFlipDataTileBuilder<TData> builder, Func<TData, IAsyncValue<Uri>> imageUri) where TData : class
        {
            builder.TypeBuilder.AddImageProperty("Tile.BackgroundImage", () => WrapSource(builder, d => imageUri(d)).Select(o => (Uri)o));
            return builder;
        }

        public static IFlipDataTileBuilder<TData> FrontImage<TData>(this IFlipDataTileBuilder<TData> builder, Func<TData, Uri> imageUri) where TData : class
        {
            builder.TypeBuilder.AddImageProperty("Tile.BackgroundImage", () => WrapSource(builder, d => imageUri(d)).Select(o => (Uri)o));
            return builder;
        }

        /// <summary>
        /// Passes the identity selector d =&gt; d so the view receives the data item itself, which
        /// is why TFrameworkElement must implement ICompositionSource&lt;TData&gt; here.
        /// </summary>
        public static IFlipDataTileBuilder<TData> FrontImageFromView<TData, TFrameworkElement>(this IFlipDataTileBuilder<TData> builder, Func<TFrameworkElement> elementBuilder) 
            where TData : class
            where TFrameworkElement : FrameworkElement, ICompositionSource<TData>
        {
            return builder.FrontImageFromView<TData, TData, TFrameworkElement>(elementBuilder, d => d);
        }

        /// <summary>
        /// Renders the front image from a view at 336 by 336 pixels; dataSelector picks the part of
        /// each data item that matches the view's ICompositionSource type.
        /// </summary>
        public static IFlipDataTileBuilder<TData> FrontImageFromView<TData, TTileData, TFrameworkElement>(this IFlipDataTileBuilder<TData> builder, Func<TFrameworkElement> elementBuilder, Func<TData, TTileData> dataSelector)
            where TData : class
            where TFrameworkElement : FrameworkElement, ICompositionSource<TTileData>
        {
            ComposeImage(builder, "Tile.BackgroundImage", 336, 336, elementBuilder, dataSelector);

            return builder;
        }

        /// <summary>
        /// Same as FrontImage but under the key "Tile.BackBackgroundImage".
        /// </summary>
        public static IFlipDataTileBuilder<TData> BackImage<TData>(this IFlipDataTileBuilder<TData> builder, Func<TData, IAsyncValue<Uri>> imageUri) where TData : class
        {
            builder.TypeBuilder.AddImageProperty("Tile.BackBackgroundImage", () => WrapSource(builder, d => imageUri(d)).Select(o => (Uri)o));
            return builder;
        }

        public static IFlipDataTileBuilder<TData> BackImage<TData>(this IFlipDataTileBuilder<TData> builder, Func<TData, Uri> imageUri) where TData : class
        {
            builder.TypeBuilder.AddImageProperty("Tile.BackBackgroundImage", () => WrapSource(builder, d => imageUri(d)).Select(o => (Uri)o));
            return builder;
        }

        /// <summary>
        /// Identity-selector shortcut for the back image, as with FrontImageFromView.
        /// </summary>
        public static IFlipDataTileBuilder<TData> BackImageFromView<TData, TFrameworkElement>(this IFlipDataTileBuilder<TData> builder, Func<TFrameworkElement> elementBuilder)
            where TData : class
            where TFrameworkElement : FrameworkElement, ICompositionSource<TData>
        {
            return builder.BackImageFromView<TData, TData, TFrameworkElement>(elementBuilder, d => d);
        }

        /// <summary>
        /// The back image is rendered at the same 336 by 336 size as the front one, but under its
        /// own key and therefore its own file.
        /// </summary>
        public static IFlipDataTileBuilder<TData> BackImageFromView<TData, TTileData, TFrameworkElement>(this IFlipDataTileBuilder<TData> builder, Func<TFrameworkElement> elementBuilder, Func<TData, TTileData> dataSelector)
            where TData : class
            where TFrameworkElement : FrameworkElement, ICompositionSource<TTileData>
        {
            ComposeImage(builder, "Tile.BackBackgroundImage", 336, 336, elementBuilder, dataSelector);

            return builder;
        }

        /// <summary>
        /// Registers "Tile.BackTitle" from an async getter; the next overload takes a plain getter.
        /// </summary>
        public static IFlipDataTileBuilder<TData> BackTitle<TData>(this IFlipDataTileBuilder<TData> builder, Func<TData, IAsyncValue<string>> title) where TData : class
        {
            builder.TypeBuilder.AddProperty("Tile.BackTitle", () => WrapSource(builder, d => title(d)));
            return builder;
        }

        public static IFlipDataTileBuilder<TData> BackTitle<TData>(this IFlipDataTileBuilder<TData> builder, Func<TData, string> title) where TData : class
        {
            builder.TypeBuilder.AddProperty("Tile.BackTitle", () => WrapSource(builder, d => title(d)));
            return builder;
        }

        /// <summary>
        /// Registers "Tile.BackContent" from an async getter; the next overload takes a plain
        /// getter.
        /// </summary>
        public static IFlipDataTileBuilder<TData> BackContent<TData>(this IFlipDataTileBuilder<TData> builder, Func<TData, IAsyncValue<string>> content) where TData : class
        {
            builder.TypeBuilder.AddProperty("Tile.BackContent", () => WrapSource(builder, d => content(d)));
            return builder;
        }

        public static IFlipDataTileBuilder<TData> BackContent<TData>(this IFlipDataTileBuilder<TData> builder, Func<TData, string> content) where TData : class
        {
            builder.TypeBuilder.AddProperty("Tile.BackContent", () => WrapSource(builder, d => content(d)));
            return builder;
        }

        /// <summary>
        /// The wide front image is registered through AddProperty rather than AddImageProperty, so
        /// the Uri stays boxed as object in the registered stream.
        /// </summary>
        public static IFlipDataTileBuilder<TData> FrontWideImage<TData>(this IFlipDataTileBuilder<TData> builder, Func<TData, IAsyncValue<Uri>> imageUri) where TData : class
        {
            builder.TypeBuilder.AddProperty("Tile.WideBackgroundImage", () => WrapSource(builder, d => imageUri(d)));
            return builder;
        }

        public static IFlipDataTileBuilder<TData> FrontWideImageFromView<TData, TFrameworkElement>(this IFlipDataTileBuilder<TData> builder, Func<TFrameworkElement> elementBuilder)
            where TData : class
            where TFrameworkElement : FrameworkElement, ICompositionSource<TData>
        {
            return builder.FrontWideImageFromView<TData, TData, TFrameworkElement>(elementBuilder, d => d);
        }

        /// <summary>
        /// Wide views render at 691 by 336 pixels, wider than the 336 by 336 square used by the
        /// front and back image views.
        /// </summary>
        public static IFlipDataTileBuilder<TData> FrontWideImageFromView<TData, TTileData, TFrameworkElement>(this IFlipDataTileBuilder<TData> builder, Func<TFrameworkElement> elementBuilder, Func<TData, TTileData> dataSelector)
            where TData : class
            where TFrameworkElement : FrameworkElement, ICompositionSource<TTileData>
        {
            ComposeImage(builder, "Tile.WideBackgroundImage", 691, 336, elementBuilder, dataSelector);

            return builder;
        }

        public static IFlipDataTileBuilder<TData> FrontWideImage<TData>(this IFlipDataTileBuilder<TData> builder, Func<TData, Uri> imageUri) where TData : class
        {
            builder.TypeBuilder.AddProperty("Tile.WideBackgroundImage", () => WrapSource(builder, d => imageUri(d)));
            return builder;
        }

        /// <summary>
        /// Wide back image, registered through AddProperty like the wide front image.
        /// </summary>
        public static IFlipDataTileBuilder<TData> BackWideImage<TData>(this IFlipDataTileBuilder<TData> builder, Func<TData, IAsyncValue<Uri>> imageUri) where TData : class
        {
            builder.TypeBuilder.AddProperty("Tile.WideBackBackgroundImage", () => WrapSource(builder, d => imageUri(d)));
            return builder;
        }

        public static IFlipDataTileBuilder<TData> BackWideImageFromView<TData, TFrameworkElement>(this IFlipDataTileBuilder<TData> builder, Func<TFrameworkElement> elementBuilder)
            where TData : class
            where TFrameworkElement : FrameworkElement, ICompositionSource<TData>
        {
            return builder.BackWideImageFromView<TData, TData, TFrameworkElement>(elementBuilder, d => d);
        }

        /// <summary>
        /// Renders the wide back image at 691 by 336 pixels under "Tile.WideBackBackgroundImage".
        /// </summary>
        public static IFlipDataTileBuilder<TData> BackWideImageFromView<TData, TTileData, TFrameworkElement>(this IFlipDataTileBuilder<TData> builder, Func<TFrameworkElement> elementBuilder, Func<TData, TTileData> dataSelector)
            where TData : class
            where TFrameworkElement : FrameworkElement, ICompositionSource<TTileData>
        {
            ComposeImage(builder, "Tile.WideBackBackgroundImage", 691, 336, elementBuilder, dataSelector);

            return builder;
        }

        public static IFlipDataTileBuilder<TData> BackWideImage<TData>(this IFlipDataTileBuilder<TData> builder, Func<TData, Uri> imageUri) where TData : class
        {
            builder.TypeBuilder.AddProperty("Tile.WideBackBackgroundImage", () => WrapSource(builder, d => imageUri(d)));
            return builder;
        }

        /// <summary>
        /// Registers "Tile.WideBackContent" from an async getter; the next overload takes a plain
        /// getter.
        /// </summary>
        public static IFlipDataTileBuilder<TData> WideBackContent<TData>(this IFlipDataTileBuilder<TData> builder, Func<TData, IAsyncValue<string>> content) where TData : class
        {
            builder.TypeBuilder.AddProperty("Tile.WideBackContent", () => WrapSource(builder, d => content(d)));
            return builder;
        }

        public static IFlipDataTileBuilder<TData> WideBackContent<TData>(this IFlipDataTileBuilder<TData> builder, Func<TData, string> content) where TData : class
        {
            builder.TypeBuilder.AddProperty("Tile.WideBackContent", () => WrapSource(builder, d => content(d)));
            return builder;
        }

        /// <summary>
        /// Small image, registered through AddProperty under "Tile.SmallBackgroundImage" with the
        /// Uri boxed as object.
        /// </summary>
        public static IFlipDataTileBuilder<TData> SmallImage<TData>(this IFlipDataTileBuilder<TData> builder, Func<TData, IAsyncValue<Uri>> imageUri) where TData : class
        {
            builder.TypeBuilder.AddProperty("Tile.SmallBackgroundImage", () => WrapSource(builder, d => imageUri(d)));
            return builder;
        }

        public static IFlipDataTileBuilder<TData> SmallImage<TData>(this IFlipDataTileBuilder<TData> builder, Func<TData, Uri> imageUri) where TData : class
        {
            builder.TypeBuilder.AddProperty("Tile.SmallBackgroundImage", () => WrapSource(builder, d => imageUri(d)));
            return builder;
        }

        /// <summary>
        /// Lets each data item decide whether the wide size is offered; the bool is boxed and
        /// stored under "Tile.SupportsWideTile".
        /// </summary>
        public static IFlipDataTileBuilder<TData> SupportsWide<TData>(this IFlipDataTileBuilder<TData> builder, Func<TData, IAsyncValue<bool>> supportsWideTiles) where TData : class
        {
            builder.TypeBuilder.AddProperty("Tile.SupportsWideTile", () => WrapSource(builder, d => supportsWideTiles(d)));
            return builder;
        }

        public static IFlipDataTileBuilder<TData> SupportsWide<TData>(this IFlipDataTileBuilder<TData> builder, Func<TData, bool> supportsWideTiles) where TData : class
        {
            builder.TypeBuilder.AddProperty("Tile.SupportsWideTile", () => WrapSource(builder, d => supportsWideTiles(d)));
            return builder;
        }
    }
}
