namespace velneNex.Umbrella.Presentation.Light.Extensions
{
	/// <summary>
	/// An async value view model whose values are of the given type.
	/// </summary>
	public interface IAsyncValueViewModel<T> : IAsyncValueViewModel
	{
	}
}
