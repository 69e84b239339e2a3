using System;
using System.Collections.Generic;

namespace velneNex.Umbrella.Presentation.Light
{
	/// <summary>
	/// Says what of a view model is saved when the app is put away, and what runs around it.
	/// </summary>
	public interface ITombstoneAwareViewModelBuilder
	{
		IViewModelBuilder ParentBuilder { get; }
		IEnumerable<string> IgnoredProperties { get; }
		IEnumerable<string> IncludedDynamicProperties { get; }
		Action RestoredAction { get; set; }
		Action PersistingAction { get; set; }
		void AddIgnoredProperties(string name);
		void AddDynamicProperty(string property);
	}
}
