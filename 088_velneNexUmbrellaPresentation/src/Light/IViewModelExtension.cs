namespace velneNex.Umbrella.Presentation.Light
{
	/// <summary>
	/// Marks an object that extends a view model.
	/// </summary>
	public interface IViewModelExtension
	{
	}
}
