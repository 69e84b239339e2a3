/*
 * Wraps a tile type builder as the cycle stage and records the cycle layout on it at construction,
 * so that property is set before any cycle properties are added.
 */
using velneNex.Umbrella.Utilities.Tiles;
using velneNex.Umbrella.Utilities.Tiles.Managers;

namespace velneNex.Umbrella.Phone.Utilities.Core.Tiles.Layouts.Cycle
{
	internal class CycleTileBuilder : ICycleTileBuilder
	{
		private ITileTypeBuilder parentBuilder;

		public CycleTileBuilder( ITileTypeBuilder parentBuilder )
		{
			this.parentBuilder = parentBuilder;
			this.parentBuilder.AddProperty( TileProperties.LayoutName, "CycleLayout" );
		}

		#region Implementation of ICycleTileBuilder

		public ITileTypeBuilder Parent
		{
			get { return parentBuilder; }
		}

		#endregion
	}
}
