using System;
using System.Collections.Generic;
using System.Reactive;

namespace velneNex.Umbrella.Presentation.Light
{
	/// <summary>
	/// The screen a view model is shown on: its resources and when it, or a named element of it,
	/// loads and unloads.
	/// </summary>
	public interface IView
	{
		IDictionary<object, object> Resources { get; }
		IObservable<Unit> Loaded { get; }
		IObservable<Unit> Unloaded { get; }
		IObservable<Unit> GetLoadedForElementName(string name);
		IObservable<Unit> GetUnLoadedForElementName(string name);
	}
}
