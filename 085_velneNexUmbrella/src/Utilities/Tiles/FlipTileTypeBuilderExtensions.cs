/*
 * Static counterparts of the data-driven setters. Each writes a fixed value straight onto the
 * parent tile type builder under the same property keys, such as "Tile.Title" or
 * "Tile.BackgroundImage", and returns the flip builder so calls chain. Image values go through
 * AddImageProperty and all other values through AddProperty.
 */
using System;

namespace velneNex.Umbrella.Utilities.Tiles
{
    public static class FlipTileTypeBuilderExtensions
    {
        public static IFlipTileBuilder Title(this IFlipTileBuilder builder, string name)
        {
            builder.Parent.AddProperty("Tile.Title", name);
            return builder;
        }

        /// <summary>
        /// A null count is stored as null, not turned into 0.
        /// </summary>
        public static IFlipTileBuilder Count(this IFlipTileBuilder builder, int? count)
        {
            builder.Parent.AddProperty("Tile.Count", count);
            return builder;
        }

        public static IFlipTileBuilder FrontImage(this IFlipTileBuilder builder, Uri imageUri)
        {
            builder.Parent.AddImageProperty("Tile.BackgroundImage", imageUri);
            return builder;
        }

        public static IFlipTileBuilder BackImage(this IFlipTileBuilder builder, Uri imageUri)
        {
            builder.Parent.AddImageProperty("Tile.BackBackgroundImage", imageUri);
            return builder;
        }

        public static IFlipTileBuilder BackTitle(this IFlipTileBuilder builder, string title)
        {
            builder.Parent.AddProperty("Tile.BackTitle", title);
            return builder;
        }

        public static IFlipTileBuilder BackContent(this IFlipTileBuilder builder, string content)
        {
            builder.Parent.AddProperty("Tile.BackContent", content);
            return builder;
        }

        public static IFlipTileBuilder FrontWideImage(this IFlipTileBuilder builder, Uri imageUri)
        {
            builder.Parent.AddImageProperty("Tile.WideBackgroundImage", imageUri);
            return builder;
        }

        public static IFlipTileBuilder BackWideImage(this IFlipTileBuilder builder, Uri imageUri)
        {
            builder.Parent.AddImageProperty("Tile.WideBackBackgroundImage", imageUri);
            return builder;
        }

        public static IFlipTileBuilder WideBackContent(this IFlipTileBuilder builder, string content)
        {
            builder.Parent.AddProperty("Tile.WideBackContent", content);
            return builder;
        }

        public static IFlipTileBuilder SmallImage(this IFlipTileBuilder builder, Uri imageUri)
        {
            builder.Parent.AddImageProperty("Tile.SmallBackgroundImage", imageUri);
            return builder;
        }
        
        /// <summary>
        /// Called with no argument, this sets "Tile.SupportsWideTile" to true.
        /// </summary>
        public static IFlipTileBuilder SupportsWide(this IFlipTileBuilder builder, bool supportsWideTiles = true)
        {
            builder.Parent.AddProperty("Tile.SupportsWideTile", supportsWideTiles);
            return builder;
        }

        /// <summary>
        /// Unlike SupportsWide, the flag has no default and must be given; it is stored under
        /// "Tile.SupportsBackTile".
        /// </summary>
        public static IFlipTileBuilder SupportsBack(this IFlipTileBuilder builder, bool supportsBackTile)
        {
            builder.Parent.AddProperty("Tile.SupportsBackTile", supportsBackTile);
            return builder;
        }
    }
}
