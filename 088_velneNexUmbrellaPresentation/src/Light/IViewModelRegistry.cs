using System;
using Microsoft.Practices.ServiceLocation;

namespace velneNex.Umbrella.Presentation.Light
{
	/// <summary>
	/// Knows the view model of each registered view and the page it is navigated by.
	/// </summary>
	public interface IViewModelRegistry<T>
	{
		void AppendViewModelBuilder(Func<IViewModelBuilder, IViewModelBuilder> builderSelector);
		void Register(string viewModel, string view, T page, string uri);
		void RegisterExtension(Func<ViewModelBase, IViewModelExtension> extensionBuilder);
		object GetViewModel(string viewTypeFullName, IView view, IServiceLocator serviceLocator = null);
		string GenerateNavigationReport();
	}
}
