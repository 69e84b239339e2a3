using System;
using System.Collections.Generic;
using velneNex.Umbrella.Threading;

namespace velneNex.Umbrella.Presentation.Light
{
	/// <summary>
	/// What a view model's Build selectors set; the registered dependencies run once it is
	/// injected.
	/// </summary>
	public interface IViewModelBuilder
	{
		ViewModelBase Owner { get; }
		string Name { get; set; }
		ISynchronizable<IDictionary<string, object>> PropertyStore { get; set; }
		void RegisterBuildDependency(Action action);
	}
}
