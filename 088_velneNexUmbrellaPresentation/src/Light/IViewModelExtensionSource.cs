using System;
using System.Collections.Generic;
using velneNex.Umbrella.Threading;

namespace velneNex.Umbrella.Presentation.Light
{
	/// <summary>
	/// The stores and properties of a view model that its extensions work on.
	/// </summary>
	public interface IViewModelExtensionSource
	{
		ISynchronizable<IDictionary<string, object>> VolatileStore { get; }
		ISynchronizable<IDictionary<string, object>> PropertyStore { get; set; }
		IDynamicProperties DynamicProperties { get; }
		IObservable<IView> ObserveView();
	}
}
