using System;

namespace velneNex.Umbrella.Presentation.Light
{
	/// <summary>
	/// Keeps one extension of each type for a view model.
	/// </summary>
	public interface IViewModelExtensionProvider
	{
		TExtension FindOrCreateExtension<TExtension>(Func<TExtension> builder) where TExtension : IViewModelExtension;
		void ApplyExtensions(ViewModelBase viewModel);
	}
}
