using System;
using System.Reactive.Concurrency;

namespace velneNex.Umbrella.Presentation.Light
{
	/// <summary>
	/// Declares the child view models that a view model builds, on the creation scheduler.
	/// </summary>
	public interface IChildrenViewModelBuilder
	{
		IViewModelBuilder Parent { get; }
		IScheduler CreationScheduler { get; set; }
		IChildrenViewModelBuilder Add<T>(Action<T> onCreated = null, string viewName = null) where T : ViewModelBase, new();
		IChildrenViewModelBuilder Add<T>(T instance, Action<T> onCreated = null, string viewName = null) where T : ViewModelBase;
	}
}
