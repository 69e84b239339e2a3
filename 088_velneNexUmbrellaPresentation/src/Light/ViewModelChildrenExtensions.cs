using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using velneNex.Umbrella.Client.Commands;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;
using velneNex.Umbrella.Presentation.Light.Extensions.DynamicProperties;
using velneNex.Umbrella.Presentation.Light.Extensions.LoadingOrchestration;
using velneNex.Umbrella.Services;

namespace velneNex.Umbrella.Presentation.Light
{
	/// <summary>
	/// Extensions in order to create a <see cref="ViewModelBase"/> with a dape <see cref="T:ViewModelBuild`1"/>
	/// </summary>
	public static class ViewModelChildrenExtensions
	{
		/// <summary>
		/// Keys into the owner's volatile store; the children list, the children builder and the
		/// composed child builder function each live under one of these keys per view model.
		/// </summary>
		private const string ChildrenStore = "ViewModel.Children";
		private const string ChildrenBuilder = "ViewModel.Children.Builder";
		private const string ChildrenBuilderViewModelBuilder = "ViewModel.Children.Builder.ViewModelBuilder";

		/// <summary>
		/// Configures the children creation on the current view model
		/// </summary>
		/// <param name="builder">The current builder</param>
		/// <param name="selector">A selector going from the children builder to a children builder</param>
		/// <returns>The current builder</returns>
		public static IViewModelBuilder Children(this IViewModelBuilder builder, Func<IChildrenViewModelBuilder, IChildrenViewModelBuilder> selector)
		{
			// The children builder is created once per owner and reused, so several Children calls
			// add to the same ordered list.
			var childrenBuilder = GetChildrenBuilder(builder);

			// The selector's return value is ignored; it is expected to mutate and return the same
			// builder.
			selector(childrenBuilder);

			return builder;
		}

		/// <summary>
		/// Defines the scheduler used on which to create view models for the children builder
		/// </summary>
		/// <param name="builder">The childer builder</param>
		/// <param name="scheduler">The scheduler to use</param>
		/// <returns>The childer builder</returns>
		public static IChildrenViewModelBuilder CreationScheduler(this IChildrenViewModelBuilder builder, IScheduler scheduler)
		{
			builder.CreationScheduler = scheduler;

			return builder;
		}

		/// <summary>
		/// Appends a builder for every view model created by <see cref="IChildrenViewModelBuilder.Add&lt;T>(System.Action&lt;T>, string)"/>
		/// </summary>
		/// <param name="builder">The current children builder</param>
		/// <param name="selector">An action which will receive an <see cref="IViewModelBuilder"/> for every children view model creation</param>
		/// <returns>The current builder</returns>
		/// <remarks>
		/// The builders are created from the parent view model's child builders
		/// This allows the system to append a build logic for every child view model created
		/// </remarks>
		public static IChildrenViewModelBuilder AppendViewModelBuilder(this IChildrenViewModelBuilder builder, Func<IViewModelBuilder, IViewModelBuilder> selector)
		{
			var previousBuilder = FindChildViewModelBuilder(builder.Parent);

			// Composition order: an earlier appended builder runs first and its result is passed
			// to the new selector, so appended setups apply in the order they were added.
			var build = previousBuilder == null
				? selector
				: (Func<IViewModelBuilder, IViewModelBuilder>)(vmb => selector(previousBuilder(vmb)));

			// Stored on the parent's owner so BuildChild can find it when the children are
			// actually created.
			SetChildViewModelBuilder(builder.Parent, build);

			return builder;
		}

		/// <summary>
		/// DEPRECATED - Registers children to the current view model (so that the current view models is aware of those children)
		/// </summary>
		/// <param name="model">The current view model on which to register a children</param>
		/// <param name="children">A list of children to register</param>
		/// <remarks>The state of a childre's <see cref="ViewModelBase.Status"/> will be used for the state of the parent's <see cref="ViewModelBase.Status"/></remarks>
		[Obsolete("Use the Children directive on the ViewModel builder instead")]
		public static void RegisterChildViewModels(this ViewModelBase model, params ViewModelBase[] children)
		{
			model.Log().DebugFormat("Registering [{0}] models for [{1}]", children.Length, model.GetType());

			// Each child is added in array order; Aggregate threads the same builder through every
			// Add.
			model.Build(b => b.Children(cb => children.Aggregate(cb, (acc, child) => acc.Add(child))));
		}


		private static ChildrenViewModelBuilder GetChildrenBuilder(IViewModelBuilder parentBuilder)
		{
			var owner = parentBuilder.Owner;
			// FindOrCreate makes the factory run only on first access, so the build dependency is
			// registered once per owner.
			return (ChildrenViewModelBuilder)owner.VolatileStore.FindOrCreate(ChildrenBuilder, () =>
				{
					var newBuilder = new ChildrenViewModelBuilder(parentBuilder);

					// Children are built when the parent builder runs its dependencies, not when
					// Add is called.
					parentBuilder.RegisterBuildDependency(newBuilder.Build);

					return newBuilder;
				});
		}

		private static Func<IViewModelBuilder, IViewModelBuilder> FindChildViewModelBuilder(IViewModelBuilder builder)
		{
			// Returns null when no builder was appended, which callers treat as "no extra setup".
			return (Func<IViewModelBuilder, IViewModelBuilder>)builder.Owner.VolatileStore.Lock.Read(s => s.GetValueOrDefault(ChildrenBuilderViewModelBuilder));
		}

		private static void SetChildViewModelBuilder(IViewModelBuilder builder, Func<IViewModelBuilder, IViewModelBuilder> buildingAction)
		{
			// Overwrites any previous function; AppendViewModelBuilder composes the old one into
			// the new one before writing.
			builder.Owner.VolatileStore.Lock.Write(d => (object)(d[ChildrenBuilderViewModelBuilder] = buildingAction));
		}

		/// <summary>
		/// Default implementation of <see cref="IChildrenViewModelBuilder"/>
		/// </summary>
		private class ChildrenViewModelBuilder : IChildrenViewModelBuilder
		{
			private readonly IViewModelBuilder _parentBuilder;

			public ChildrenViewModelBuilder(IViewModelBuilder parentBuilder)
			{
				_parentBuilder = parentBuilder;
				// Immediate by default, so children are created synchronously during Build unless
				// another scheduler is set.
				CreationScheduler = Scheduler.Immediate;
			}

			public IScheduler CreationScheduler { get; set; }

			/// <summary>
			/// Gets the parent builder
			/// </summary>
			public IViewModelBuilder Parent
			{
				get { return _parentBuilder; }
			}

			public IChildrenViewModelBuilder Add<T>(Action<T> onCreated = null, string viewName = null) where T : ViewModelBase, new()
			{
				// A new instance is created only when the deferred child entry runs, not at Add
				// time.
				return Add(() => new T(), onCreated, viewName);
			}

			public IChildrenViewModelBuilder Add<T>(T instance, Action<T> onCreated = null, string viewName = null) where T : ViewModelBase
			{
				// The same instance is reused each time this entry is evaluated.
				return Add(() => instance, onCreated, viewName);
			}

			private IChildrenViewModelBuilder Add<T>(Func<T> instance, Action<T> onCreated, string viewName) where T : ViewModelBase
			{
				// An already completed value, so without a view name the child is built as soon as
				// its turn comes.
				var loaded = AsyncValue.Return(Unit.Default, Scheduler.Immediate);
				if (viewName.HasValue())
				{
					// If a view name is provided, a load dependency is registered for it on the loading orchestration
					var loadDepedency = new ReplaySubject<Unit>(1, Schedulers.Default).DisposeWith(this._parentBuilder.Owner.Subscriptions);
					this._parentBuilder.LoadingOrchestration(o => o.Internal().AddBuildViewModelObserver(viewName, loadDepedency));
					loaded = loadDepedency.AsAsyncValue();
				}

				return Add(instance, loaded, onCreated);
			}

			private IChildrenViewModelBuilder Add<T>(Func<T> instance, IAsyncValue<Unit> loaded, Action<T> onCreated) where T : ViewModelBase
			{
				// The key is the current count as a string, so entries are "0", "1", "2", … in
				// insertion order; Build relies on enumerating them in that order.
				Children[Children.Count.ToString(System.Globalization.CultureInfo.InvariantCulture)] =
					() => loaded.Do(_ => BuildChild(instance, onCreated)).SelectValueUnit();

				return this;
			}

			/// <summary>
			/// Concat subscribes to each child only after the previous one completes, so children
			/// are created one at a time in the order added, each on CreationScheduler; a failure
			/// stops the remaining children and is only logged.
			/// </summary>
			internal void Build()
			{
				(from childBuilder in Children
				 select AsyncValue.Defer(childBuilder.Value).SubscribeOn(CreationScheduler)
				).Concat()
				 .Subscribe(
					 _ => { },
					 e => this.Log().Error("Failed to build children view models for {0}".InvariantCultureFormat(_parentBuilder.Owner.GetType()), e),
					 () =>
					 {
						 if (this.Log().IsDebugEnabled)
						 {
							 this.Log().DebugFormat("Done building children view models for {0}", _parentBuilder.Owner.GetType());
						 }
					 }
					 )
				 .DisposeWith(_parentBuilder.Owner.Subscriptions);
			}

			private IDictionary<string, Func<IAsyncValue<Unit>>> Children
			{
				get
				{
					var owner = (IViewModelExtensionSource)this._parentBuilder.Owner;
					// Read first, then create under a write lock on a miss; the dictionary is
					// shared by all accesses for this owner.
					return (IDictionary<string, Func<IAsyncValue<Unit>>>)(owner.VolatileStore.Lock.Read(s => s.GetValueOrDefault(ChildrenStore))
								  ?? owner.VolatileStore.Lock.Write(s => s[ChildrenStore] = new Dictionary<string, Func<IAsyncValue<Unit>>>()));
				}
			}

			private void BuildChild<T>(Func<T> instance, Action<T> onCreated) where T : ViewModelBase
			{
				var newInstance = instance();

				Func<IViewModelBuilder, IViewModelBuilder> build = _ => _;

				// if a view model builder exists, we use this view model builder to build child view models
				var childBuilder = FindChildViewModelBuilder(_parentBuilder);
				if (childBuilder != null)
				{
					// The child gets the same composed builder stored on itself, so grandchildren
					// created from this child also receive the appended setup.
					build = vmb =>
					{
						SetChildViewModelBuilder(vmb, childBuilder);
						childBuilder(vmb);
						return vmb;
					};
				}

				// Building runs before onCreated, so callbacks see a fully configured child.
				newInstance.Build(build);

				((IViewModelExtension)newInstance).Ext().ViewChanged(_ => { }).DisposeWith(((IViewModelExtension)newInstance).Ext().Subscriptions);

				if (onCreated != null)
				{
					onCreated(newInstance);
				}

				// The view is assigned last, after the child is built and the callback has run.
				newInstance.View = _parentBuilder.Owner.View;
			}

			private void LogError<T>(Exception e) where T : ViewModelBase
			{
				this.Log().Error("Failed to set the view".InvariantCultureFormat(), e);
			}
		}
	}
}
