/*
 * Fluent setters for a view model builder: each assigns its value to the builder, replacing any
 * earlier one, and returns the same builder so several calls can be chained.
 */
using System.Collections.Generic;
using velneNex.Umbrella.Collections;
using velneNex.Umbrella.Validation;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Threading;
namespace velneNex.Umbrella.Presentation.Light
{
	public static class ViewModelBuilderExtensions
	{
		public static IViewModelBuilder Name(this IViewModelBuilder builder, string name)
		{
			builder.Name = name;
			return builder;
		}
		public static IViewModelBuilder PropertyStore(this IViewModelBuilder builder, ISynchronizable<IDictionary<string, object>> store)
		{
			builder.PropertyStore = store;
			return builder;
		}
	}
}
