using System.Collections.Generic;

namespace velneNex.Umbrella.Utilities.Tiles
{
	/// <summary>
	///   Definition of a Tile
	/// </summary>
	public interface ITileDefinition
	{
		/// <summary>
		/// Property values keyed by name.
		/// </summary>
		IDictionary<string, object> Properties { get; }
		ITileInstance Instance { get; }
	}
}
