/*
 * Registers child view models on a children builder and exposes each child as a named dynamic
 * property of the parent view model. The overloads without an instance create the child with new
 * T(), and the IDynamicProperty overloads pass on its Name. All of them end in the
 * string-and-instance overload, which pushes the built child into a one-item replay subject and
 * attaches that subject as the property's observable.
 */
using System;
using System.Reactive.Subjects;
using velneNex.Umbrella.Presentation.Light.Extensions.DynamicProperties;
using velneNex.Umbrella.Presentation.Light.Extensions.LoadingOrchestration;

namespace velneNex.Umbrella.Presentation.Light
{
	/// <summary>
	/// Extensions for the <see cref="IChildrenViewModelBuilder"/> interface
	/// </summary>
	public static class ChildrenViewModelBuilderExtensions
	{
		public static IChildrenViewModelBuilder Add<T>(this IChildrenViewModelBuilder builder, string propertyName, Action<T> onCreated = null, string viewName = null)
			where T : ViewModelBase, new()
		{
			return builder.Add(propertyName, new T(), onCreated, viewName);
		}

		public static IChildrenViewModelBuilder Add<T>(this IChildrenViewModelBuilder builder, string propertyName, T instance, Action<T> onCreated = null, string viewName = null)
			where T : ViewModelBase
		{
			// A buffer of one keeps the most recent built child, so a property subscriber that
			// arrives after the build still receives it, delivered on the owner's thread pool
			// scheduler.
			var subject = new ReplaySubject<object>(1, builder.Parent.Owner.ThreadPoolScheduler);

			builder.Add(instance, vm =>
			{
				// The child is published to the property before onCreated runs.
				subject.OnNext(vm);

				if (onCreated != null)
				{
					onCreated(vm);
				}
			}, viewName);

			// The property takes its value from the subject; its value appears only once the child
			// is actually built.
			builder.Parent.Properties(property => property.Attach(propertyName, () => (IObservable<object>)subject));

			return builder;
		}

		public static IChildrenViewModelBuilder Add<T>(this IChildrenViewModelBuilder builder, IDynamicProperty property, Action<T> onCreated = null, string viewName = null)
			where T : ViewModelBase, new()
		{
			return builder.Add(property.Name, new T(), onCreated, viewName);
		}

		public static IChildrenViewModelBuilder Add<T>(this IChildrenViewModelBuilder builder, IDynamicProperty property, T instance, Action<T> onCreated = null, string viewName = null)
			where T : ViewModelBase
		{
			return builder.Add(property.Name, instance, onCreated, viewName);
		}
	}
}
