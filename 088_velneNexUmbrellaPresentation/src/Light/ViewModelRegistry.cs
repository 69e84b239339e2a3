/*
 * Maps registered view type names to view-model types and pages, then builds, wires and disposes
 * view models for those views. Register stores each view under its full type name and registers
 * its page with the navigation controller. GetViewModel creates the view model through the type
 * factory, attaches extensions, applies the composed builder selector, injects a service locator
 * and the view, and disposes the model once its page is left. A NavigatedTo handler does the same
 * for navigated content that has no DataContext: it builds the model on the background scheduler
 * and assigns it on the dispatcher scheduler. Schedulers the constructor got as null are resolved
 * in OnInjected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Windows;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;
using velneNex.Umbrella.Presentation.Navigation;
using velneNex.Umbrella.Services.Diagnostics;
using Microsoft.Practices.ServiceLocation;

namespace velneNex.Umbrella.Presentation.Light
{
	/// <summary>
	/// Builder/registry factory for given view models.
	/// </summary>
	public class ViewModelRegistry<T> : Injectable, IViewModelRegistry<T>
	{
		private static readonly ILog _log = LogManager.GetLogger("ViewModelRegistry");
		private readonly INavigationController<T> _navigationController;
		/// <summary>
		/// Turns a view-model type name into a factory. The constructor wraps it with
		/// AsLockedMemoized before any lookup can run.
		/// </summary>
		private Func<string, Func<ViewModelBase>> _getInstanceBuilder;
		private readonly string _viewAssembly;
		/// <summary>
		/// Keyed by the view's full type name. Each key can be registered once, because Add throws
		/// ArgumentException on a duplicate.
		/// </summary>
		private Dictionary<string, Registration> _registrations = new Dictionary<string, Registration>();
		private List<Func<ViewModelBase, IViewModelExtension>> _extensionBuilders = new List<Func<ViewModelBase, IViewModelExtension>>();

		/// <summary>
		/// Pages reached through NavigatedTo. It is filled only while debug logging is enabled, and
		/// its list values stay empty.
		/// </summary>
		private readonly Dictionary<T, List<string>> _history = new Dictionary<T, List<string>>();
		/// <summary>
		/// Starts as the identity. AppendViewModelBuilder wraps it so that later selectors run on
		/// the result of earlier ones.
		/// </summary>
		private Func<IViewModelBuilder, IViewModelBuilder> _builderSelector = b => b;

		private IScheduler _backgroundScheduler;
		private IScheduler _dispatcherScheduler;

		private readonly Func<FrameworkElement, IView> _viewBuilder;

		[Obsolete("This ctor is used for legacy creation of view models on the Dispatcher. Use the ctor with schedulers instead.")]
		public ViewModelRegistry(INavigationController<T> navigationController, string viewAssembly)
			: this(navigationController, viewAssembly, null, null, null)
		{
		}

		/// <summary>
		/// backgroundScheduler, dispatcherScheduler and viewBuilder may be null. Null schedulers
		/// are resolved in OnInjected. Without viewBuilder, navigated content gets no view model
		/// automatically.
		/// </summary>
		public ViewModelRegistry(INavigationController<T> navigationController, string viewAssembly, IScheduler backgroundScheduler, IScheduler dispatcherScheduler, Func<FrameworkElement, IView> viewBuilder)
		{
			this._navigationController = navigationController;
			this._viewAssembly = viewAssembly;

			_getInstanceBuilder = GetInstanceBuilder;

			this._backgroundScheduler = backgroundScheduler;
			this._dispatcherScheduler = dispatcherScheduler;

			this._viewBuilder = viewBuilder;

			_getInstanceBuilder = _getInstanceBuilder.AsLockedMemoized();
			this.RegisterNavigationEvents();
		}

		/// <summary>
		/// Fills in each scheduler the constructor did not receive from the ISchedulers service,
		/// and logs a warning for each one.
		/// </summary>
		protected override void OnInjected()
		{
			base.OnInjected();

			if (this._backgroundScheduler == null)
			{
				this.Log().Warn("****** VIEWMODELREGISTRY IS USING LEGACY BACKGROUND SCHEDULER. ******");
				this._backgroundScheduler = ServiceLocator.GetInstance<ISchedulers>().ThreadPool;
			}

			if (this._dispatcherScheduler == null)
			{
				this.Log().Warn("****** VIEWMODELREGISTRY IS USING LEGACY DISPATCHER SCHEDULER. ******");
				this._dispatcherScheduler = ServiceLocator.GetInstance<ISchedulers>().Dispatcher;
			}
		}

		public void AppendViewModelBuilder(Func<IViewModelBuilder, IViewModelBuilder> builderSelector)
		{
			var existingSelector = _builderSelector;
			// Example: appending A and then B gives b => B(A(b)), so B sees what A returned.
			_builderSelector = b => builderSelector(existingSelector(b));
		}

		public void Register(string viewModel, string view, T page, string uri)
		{
			//Build navigation register - Register to NavigationController
			_navigationController.Register(page, uri);

			//FOR DEBUG : Check if Type inside string are Ok
			if (Debugger.IsAttached)
			{
				// Only with a debugger attached, both names are resolved with throwOnError set, so
				// a misspelled name fails at registration rather than at first use. The view is
				// resolved in the configured view assembly.
				Type.GetType(viewModel, true);
				Type.GetType(view + ", " + this._viewAssembly, true);
			}

			//Fill local register list
			_registrations.Add(
				view,
				new Registration
				{
					ViewModel = viewModel,
					Page = page
				});
		}

		public void RegisterExtension(Func<ViewModelBase, IViewModelExtension> extensionBuilder)
		{
			_extensionBuilders.Add((extensionBuilder));
		}

		/// <summary>
		/// For an unregistered view this returns null only when no view is passed; with a view it
		/// throws KeyNotFoundException.
		/// </summary>
		public object GetViewModel(string viewTypeFullName, IView view, IServiceLocator serviceLocator = null)
		{
			string performanceKey = string.Format(CultureInfo.InvariantCulture, "ViewModelRegistry<T>.GetViewModel<{0}>", viewTypeFullName);

			using (Performance.Measure(performanceKey))
			{
				//Retrieve registration
				Registration registration = _registrations.GetValueOrDefault(viewTypeFullName);
				if (registration != null)
				{
					Func<IView> viewFactory = null;

					//Create vmmodel => get type from string and instantiate it
					ViewModelBase viewModel = null;
					// Extensions and builders need an existing instance, so creation comes first.
					// The service locator is set after Build and falls back to the registry's own
					// locator.
					Performance.Measure(performanceKey + ".GetInstance", () => viewModel = _getInstanceBuilder(registration.ViewModel)());
					Performance.Measure(performanceKey + ".RegisterExtBuilder", () => viewModel.RegisterExtensionBuilder(RegisterExtensions));

					//Select then start builder
					Performance.Measure(performanceKey + ".AppendBuilder", () => viewModel.Build(_builderSelector));

					//Injection service - Locator
					Performance.Measure(performanceKey + ".Inject", () => viewModel.ServiceLocator = serviceLocator ?? ServiceLocator);

					//Datas asso (if datacontext)
					if (view != null)
					{
						Performance.Measure(performanceKey + ".SetView", viewFactory ?? (viewFactory = () => viewModel.View = view));
					}

					//Release on page left
					Performance.Measure(performanceKey + ".AsPageLeft", () =>
						_navigationController
							.AsPageLeftHistory(registration.Page)
							.Take(1)
							.ObserveOn(_backgroundScheduler)
							.Subscribe(_ => viewModel.Dispose()));

					//Give ref to the fresh viewmodel
					return viewModel;
				}

				if (view != null)
				{
					throw new KeyNotFoundException(string.Format(CultureInfo.InvariantCulture, "The view [{0}] has not been registered", viewTypeFullName));
				}
				else
				{
					if (this.Log().IsDebugEnabled)
					{
						this.Log().DebugFormat("The view {0} is not known, skipping DataContext initialization.", viewTypeFullName);
					}
				}
			}

			return null;
		}

		public string GenerateNavigationReport()
		{
			var result = new StringBuilder();

			// Returns an empty string unless a page has been visited and debug logging is on.
			// Missing pages are registered pages never reached through NavigatedTo.
			if (this._history.Count > 0 && _log.IsDebugEnabled)
			{
				result.AppendLineInvariant("Navigation report :");
				result.AppendLineInvariant("Visited pages : {0}", string.Join(", ", this._history.Keys));
				var missingPages = _navigationController.Registrations.Select(r => r.Page).Except(this._history.Keys).Select(a => a.ToString());
				result.AppendLineInvariant("Missing pages : {0}", string.Join(", ", missingPages));
			}

			return result.ToString();
		}

		#region Private functions

		private void RegisterExtensions(ViewModelBase viewModel)
		{
			_extensionBuilders.ForEach(builder => builder(viewModel));
		}

		private void RegisterNavigationEvents()
		{
			_navigationController.NavigatedTo += (s, e) =>
			{
				if (_viewBuilder != null)
				{
					var element = e.NavigationEventArgs.Content as FrameworkElement;
					var type = (e.NavigationEventArgs.Content as object).SelectOrDefault(c => c.GetType().FullName);
					// Content that already has a DataContext, or null content, is left alone.
					if (type != null && element.DataContext == null)
					{
						// GetViewModel is then called with a null view, so unregistered content
						// yields null, which Where drops, instead of throwing. Leaving the page
						// first ends the sequence through TakeUntil, so no DataContext is
						// assigned.
						var view = _viewBuilder(element);

						//need to be async
						AsyncValue.DeferredStart(() => GetViewModel(type, null) as ViewModelBase, _backgroundScheduler)
								.Where(model => model != null)
								.Do(model => Performance.Measure<IView>(".SetView", () => model.View = view))
								.TakeUntil(_navigationController.AsPageLeftHistory(e.Page))
								.ObserveOn(_dispatcherScheduler)
								.Subscribe(
									model => element.DataContext = model,
									ex => LogExtensionPoint.Log(this).Error(ex, null)
								);
					}
				}

				if (_log.IsDebugEnabled)
				{
					_log.DebugFormat("Navigated from:{0} to:{1} Mode:{2} ({3})", e.Source, e.Page, e.NavigationMode, _navigationController.CurrentRequest.SelectOrDefault(r => r.AsUri()));
					// History is recorded only inside this debug check, so
					// GenerateNavigationReport sees nothing while debug logging is off.
					_history.FindOrCreate(e.Page, () => new List<string>());
				}
			};
		}

		/// <summary>
		/// Throws InvalidOperationException for an unknown type name. The returned factory needs a
		/// public parameterless constructor and yields null if the type is not a ViewModelBase.
		/// </summary>
		private static Func<ViewModelBase> GetInstanceBuilder(string type)
		{
			var typeInstance = Type.GetType(type);
			if (typeInstance == null)
			{
				throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "The type [{0}] cannot be found.", type));
			}

			return () => Activator.CreateInstance(typeInstance) as ViewModelBase;
		}

		/// <summary>
		/// What Register stored for one view: the view-model type name and the page whose leaving
		/// disposes that view model.
		/// </summary>
		private class Registration
		{
			public string ViewModel { get; set; }

			public T Page { get; set; }
		}

		#endregion
	}

	public static class ViewModelRegistryExtensions
	{
		/// <summary>
		/// Retrieves the view-model for a view instance.
		/// </summary>
		public static object GetViewModel<TPage, TView>(this IViewModelRegistry<TPage> registry, TView instance, IView view, IServiceLocator serviceLocator = null)
		{
			// The key is the full name of the compile-time TView, so a derived instance typed as
			// its base looks up the base view.
			return registry.GetViewModel(typeof(TView).FullName, view, serviceLocator);
		}
	}
}
