/*
 * Registers dynamic properties on a builder in several shapes: a plain value, an observable, an
 * async value, a one-way binding or a two-way binding, and async commands. Each IDynamicProperty
 * overload passes its Name to the matching string overload. The two-way overloads share one
 * subject per property and wrap outgoing values in PropertyChangedMessage stamped with the builder
 * as source, so the write side can drop values it published itself. The Command overloads attach
 * the command as a value fetched from the owner's command provider under the property name.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using velneNex.Umbrella.Client.Commands;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Presentation.Light.Extensions.DynamicProperties;

namespace velneNex.Umbrella.Presentation.Light
{
	/// <summary>
	/// Defines advanced dynamic properties builder extensions
	/// </summary>
	public static class DynamicPropertiesBuilderExtensions
	{
		public static IDynamicPropertiesViewModelBuilder Attach<T>(this IDynamicPropertiesViewModelBuilder builder, IDynamicProperty property, Func<T> propertyBuilder)
		{
			return builder.Attach(property.Name, propertyBuilder);
		}

		/// <summary>
		/// The action gets the raw property builder and must set the name and value itself.
		/// </summary>
		public static IDynamicPropertiesViewModelBuilder Attach<T>(this IDynamicPropertiesViewModelBuilder builder, Action<IDynamicPropertyBuilder> propertyBuilder)
		{
			builder.AddProperty(propertyBuilder);

			return builder;
		}

		public static IDynamicPropertiesViewModelBuilder Attach<T>(this IDynamicPropertiesViewModelBuilder builder, string name, Func<T> propertyBuilder)
		{
			// Only this plain-value overload chains KeepSubscriptionAlive; the observable overload
			// below does not.
			builder.AddProperty(b => b.Name(name).KeepSubscriptionAlive().Value(propertyBuilder));

			return builder;
		}

		public static IDynamicPropertiesViewModelBuilder Attach<T>(this IDynamicPropertiesViewModelBuilder builder, IDynamicProperty property, Func<IObservable<T>> propertyBuilder)
		{
			return builder.Attach(property.Name, propertyBuilder);
		}

		public static IDynamicPropertiesViewModelBuilder Attach<T>(this IDynamicPropertiesViewModelBuilder builder, string name, Func<IObservable<T>> propertyBuilder)
		{
			builder.AddProperty(b => b.Name(name).Observe(propertyBuilder));

			return builder;
		}

		public static IDynamicPropertiesViewModelBuilder Attach<T>(this IDynamicPropertiesViewModelBuilder builder, IDynamicProperty property, Func<IAsyncValue<T>> propertyBuilder)
		{
			return builder.Attach(property.Name, propertyBuilder);
		}

		public static IDynamicPropertiesViewModelBuilder Attach<T>(this IDynamicPropertiesViewModelBuilder builder, string name, Func<IAsyncValue<T>> propertyBuilder)
		{
			// Concatenating with Never keeps the sequence from completing after the async value
			// yields, so the property behaves like a live observable; the call then goes through
			// the string IObservable overload.
			return builder.Attach<T>(name, () => Observable.Concat(propertyBuilder(), Observable.Never<T>()));
		}
		
		public static IDynamicPropertiesViewModelBuilder Attach<T>(this IDynamicPropertiesViewModelBuilder builder, IDynamicProperty property, Func<IObservable<T>> observableBuilder, Func<IObserver<T>> observerBuilder)
		{
			return builder.Attach(property.Name, observableBuilder, observerBuilder);
		}

		public static IDynamicPropertiesViewModelBuilder Attach<T>(this IDynamicPropertiesViewModelBuilder builder, string name, Func<IObservable<T>> observableBuilder, Func<IObserver<T>> observerBuilder)
		{
			// The subject s carries messages in both directions for this property, and the
			// returned disposable owns both subscriptions made on it.
			builder.AddProperty(b => b
				.Name(name)
				.Subject(s => {
					var disposables = new CompositeDisposable();

					// Source values are tagged with this builder as their Source before they enter
					// the shared subject.
					observableBuilder()
						.Select(v => new PropertyChangedMessage(builder, v))
						.Subscribe(s)
						.DisposeWith(disposables);

					// Messages whose Source is this builder are dropped, so the observer receives
					// only values pushed by others; without the filter every source value would
					// echo straight back into the observer.
					s
						.Where(m => m.Source != builder)
						.Select(m => (T)m.Value)
						.Subscribe(observerBuilder())
						.DisposeWith(disposables);

					return disposables;
				})
				);

			return builder;
		}

		public static IDynamicPropertiesViewModelBuilder Attach<T>(this IDynamicPropertiesViewModelBuilder builder, IDynamicProperty property, Func<IObservable<T>> observableBuilder, Func<T, IAsyncValue<Unit>> observerBuilder)
		{
			return builder.Attach(property.Name, observableBuilder, observerBuilder);
		}

		public static IDynamicPropertiesViewModelBuilder Attach<T>(this IDynamicPropertiesViewModelBuilder builder, string name, Func<IObservable<T>> observableBuilder, Func<T, IAsyncValue<Unit>> observerBuilder)
		{
			builder.AddProperty(b => b
				.Name(name)
				.Subject(s =>
				{
					var disposables = new CompositeDisposable();

					observableBuilder()
						.Select(v => new PropertyChangedMessage(builder, v))
						.Subscribe(s)
						.DisposeWith(disposables);

					// Same filter as the observer overload, but each accepted value starts its own
					// async write.
					s
						.Where(m => m.Source != builder)
						.Select(m => (T)m.Value)
						.SelectMany(value => Observable.Catch<Unit, Exception>(observerBuilder(value), e => { e.Log().Error("An error occured in the dynamic property", e); return Observable.Empty<Unit>(); }))
						.Subscribe(Actions<Unit>.Null, e => e.Log().Error("An error occured in the dynamic property", e))
						.DisposeWith(disposables);

					return disposables;
				})
				);

			return builder;
		}

		public static IDynamicPropertiesViewModelBuilder Command<TResult, TParam>(this IDynamicPropertiesViewModelBuilder builder, IDynamicProperty property, Func<IAsyncCommandBuilder2<TResult, TParam>, IAsyncCommandBuilder2<TResult, TParam>> commandBuilder)
		{
			return builder.Command(property.Name, commandBuilder);
		}

		public static IDynamicPropertiesViewModelBuilder Command<TResult, TParam>(this IDynamicPropertiesViewModelBuilder builder, string name, Func<IAsyncCommandBuilder2<TResult, TParam>, IAsyncCommandBuilder2<TResult, TParam>> commandBuilder)
		{
			// The provider lookup sits inside the lambda, so the command is fetched only when the
			// property value is built, and it is keyed by the same name as the property.
			builder.Attach<IAsyncCommand2>(name, () => builder.ParentBuilder.Owner.CommandProvider().GetAsync(name, commandBuilder));

			return builder;
		}

		public static IDynamicPropertiesViewModelBuilder Command(this IDynamicPropertiesViewModelBuilder builder, IDynamicProperty property, Func<IAsyncCommandBuilder2<object, Unit>, IAsyncCommandBuilder2<object, Unit>> commandBuilder)
		{
			return builder.Command(property.Name, commandBuilder);
		}

		public static IDynamicPropertiesViewModelBuilder Command(this IDynamicPropertiesViewModelBuilder builder, string name, Func<IAsyncCommandBuilder2<object, Unit>, IAsyncCommandBuilder2<object, Unit>> commandBuilder)
		{
			builder.Attach<IAsyncCommand2>(name, () => builder.ParentBuilder.Owner.CommandProvider().GetAsync(name, commandBuilder));

			return builder;
		}

		internal static IDynamicPropertiesViewModelBuilder ConfigureViewLoadedProvider(this IDynamicPropertiesViewModelBuilder builder, Func<string, IObservable<Unit>> viewLoadedProvider)
		{
			builder.ViewLoadedProvider = viewLoadedProvider;

			return builder;
		}
	}
}
