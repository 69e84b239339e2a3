/*
 * Adds fixed-value cycle tile properties. Each method registers its argument on the underlying
 * tile type builder under the same property name the data-driven extensions use, then returns the
 * cycle builder for chaining.
 */
using System;
using velneNex.Umbrella.Utilities.Tiles;

namespace velneNex.Umbrella.Utilities.Tiles
{
	public static class CycleTileTypeBuilderExtensions
	{
		public static ICycleTileBuilder Title( this ICycleTileBuilder builder, string name )
		{
			builder.Parent.AddProperty( "Tile.Title", name );
			return builder;
		}

		public static ICycleTileBuilder Count( this ICycleTileBuilder builder, int? count )
		{
			builder.Parent.AddProperty( "Tile.Count", count );
			return builder;
		}

		public static ICycleTileBuilder CycleImages( this ICycleTileBuilder builder, Uri[] imageUris )
		{
			builder.Parent.AddProperty( "Tile.CycleImages", imageUris );
			return builder;
		}

		public static ICycleTileBuilder SmallBackgroundImage( this ICycleTileBuilder builder, Uri imageUri )
		{
			builder.Parent.AddProperty( "Tile.SmallBackgroundImage", imageUri );
			return builder;
		}
	}
}
