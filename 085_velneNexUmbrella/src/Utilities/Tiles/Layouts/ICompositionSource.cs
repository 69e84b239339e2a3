using System.Reactive;
using System.Windows;

namespace velneNex.Umbrella.Utilities.Tiles.Layouts
{
	/// <summary>
	/// Used to render a framework element
	/// </summary>
	public interface ICompositionSource<TData>
	{
		/// <summary>
		/// Renders the specified data.
		/// </summary>
		/// <param name="data">The data.</param>
		IAsyncValue<Unit> Render( TData data );
	}
}
