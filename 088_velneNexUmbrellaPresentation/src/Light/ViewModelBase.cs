/*
 * Base view model that keeps property values in a lockable dictionary and raises change
 * notifications on the dispatcher. It also ties load and unload hooks to the view attached to it.
 * Construction creates a builder. After injection, OnInjected takes the schedulers, sets up
 * dynamic properties, runs the registered extension callback and then applies the queued builder
 * selectors, which may replace the property store and set the name. Name must be set before the
 * view, and the view can be set only once; assigning it subscribes to load and unload events owned
 * by Subscriptions, which Dispose tears down.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using velneNex.Umbrella.Collections;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;
using velneNex.Umbrella.Services.Diagnostics;
using velneNex.Umbrella.Threading;

namespace velneNex.Umbrella.Presentation.Light
{
	public class ViewModelBase : Injectable, IDisposable, INotifyPropertyChanged, IViewModelExtensionProvider, IViewModelExtensionSource, IViewModelExtension
	{
		private IView _view;
		private readonly ViewModelBuilder _builder;
		private Action<ViewModelBase> _registerExtensions;
		private DynamicProperties _dynamicProperties;


		public ViewModelBase()
		{
			_builder = new ViewModelBuilder(this);
		}

		[Obsolete("Use the builder to specify the name")]
		public ViewModelBase(String name)
			: this()
		{
			Name = name;
			NumberofCreatedViewModels++;
		}

		~ViewModelBase()
		{
			NumberofDestroyedViewModels++;
		}

		public IView View
		{
			get { return _view; }
			set
			{
				if (_view != null)
				{
					throw new InvalidOperationException( "Cannot set the view twice" );
				}

				_view = value;
				OnPropertyChanged( "View" );
				// Runs after the notification, so the subscriptions are made once per view, as the
				// guard above allows only one assignment.
				RegisterViewEvents( _view );
			}
		}


		IObservable<IView> IViewModelExtensionSource.ObserveView()
		{
			// Starts from the current View value on the dispatcher, maps it to the field and lets
			// Take(1) complete the sequence after the first value that passes Trim.
			return this.ObservePropertyWithInitialValue( "View", DispatcherScheduler ).Select( _ => _view ).Trim().Take( 1 );
		}

		public CompositeDisposable Subscriptions
		{
			get { return _subscriptions; }
		}

		private void RegisterViewEvents( IView view )
		{
			// With no Name the whole view's Loaded and Unloaded drive the hooks; with a Name only
			// the element of that name does. This is why Name is frozen once the view exists.
			if ( !Name.HasValue() )
			{
				// _firstLoad is read when each event fires, not when subscribing, so the first
				// load passes true and later loads pass false once OnLoaded has cleared it.
				view.Loaded.Do( _ => this.Log().DebugFormat( "Page " + GetType().FullName + " Loaded" ) ).Subscribe( _ => OnLoadedPerf( _firstLoad ) ).DisposeWith( _subscriptions );
				view.Unloaded.Do( _ => this.Log().DebugFormat( "Page " + GetType().FullName + " Unloaded" ) ).Subscribe( _ => OnUnloaded() ).DisposeWith( _subscriptions );
			}
			else
			{
				view.GetLoadedForElementName( Name ).Do( _ => this.Log().DebugFormat( "Loaded [" + Name + "] on " + GetType().FullName ) ).Subscribe( _ => OnLoadedPerf( _firstLoad ) ).DisposeWith( _subscriptions );
				view.GetUnLoadedForElementName( Name ).Do( _ => this.Log().DebugFormat( "Unloaded [" + Name + "] on " + GetType().FullName ) ).Subscribe( _ => OnUnloaded() ).DisposeWith( _subscriptions );
			}
		}

		protected virtual void OnUnloaded()
		{
		}

		private void OnLoadedPerf( bool firstLoad )
		{
			const String marker = "ViewModelBase.Loaded";
			using ( Performance.Measure( marker ) )
			{
				OnLoaded( firstLoad );
			}
		}

		/// <summary>
		/// Overrides must call this base method, or _firstLoad stays true and every load is
		/// reported as the first.
		/// </summary>
		protected virtual void OnLoaded( bool firstLoad )
		{
			if ( firstLoad )
			{
				_firstLoad = false;
			}
		}


		/// <summary>
		/// Selectors compose in call order: Build(a) then Build(b) yields b(a(builder)). In this
		/// class they run only from ApplyBuilder during OnInjected, so they must be added before
		/// injection.
		/// </summary>
		public void Build( Func<IViewModelBuilder, IViewModelBuilder> builderSelector )
		{
			var existingSelector = _builderSelector;
			_builderSelector = b => builderSelector( existingSelector( b ) );
		}

		private Func<IViewModelBuilder, IViewModelBuilder> _builderSelector = ( IViewModelBuilder b ) => b;

		public override Microsoft.Practices.ServiceLocation.IServiceLocator ServiceLocator
		{
			get
			{
				// In a design tool, injection may not have run, so the global locator is used
				// instead.
				if ( IsInDesignMode )
				{
					return Microsoft.Practices.ServiceLocation.ServiceLocator.Current;
				}

				return base.ServiceLocator;
			}

			set { base.ServiceLocator = value; }
		}

		/// <summary>
		/// Order matters here: schedulers must exist before DynamicProperties and OnPropertyChanged
		/// use the dispatcher, and extensions register before the builder may swap the property
		/// store.
		/// </summary>
		protected override void OnInjected()
		{
			base.OnInjected();

			var schedulers = ServiceLocator.GetInstance<ISchedulers>();
			DispatcherScheduler = schedulers.Dispatcher;
			ThreadPoolScheduler = schedulers.ThreadPool;

			_dynamicProperties = new DynamicProperties( DispatcherScheduler, this );
			_dynamicProperties.DisposeWith( Subscriptions );
			// Dynamic property changes are raised as "Item[name]", the indexer notification form,
			// so bindings to this[name] refresh.
			_dynamicProperties.PropertyChanged.Subscribe( prop => OnPropertyChanged( "Item[" + prop + "]" ) ).DisposeWith( Subscriptions );

			if ( _registerExtensions != null )
			{
				_registerExtensions(this);
			}

			ApplyBuilder();
		}

		private void ApplyBuilder()
		{
			// The selector's return value is ignored; only changes made to _builder are read
			// below.
			_builderSelector( _builder );

			if ( _builder.PropertyStore != null )
			{
				_items = _builder.PropertyStore;
			}

			if ( _builder.Name != null )
			{
				Name = _builder.Name;
			}

			_builder.BuildDependencies();
		}

		protected virtual void OnPropertyChanged( string propertyName )
		{
			// Before injection there is no dispatcher, and on the dispatcher thread there is no
			// need to marshal, so both cases raise synchronously.
			if ( DispatcherScheduler == null || DesignTimeHelper.HasDispatcherAccess )
			{
				RaisePropertyChanged( propertyName );
			}
			else
			{
				DispatcherScheduler.Schedule( () => RaisePropertyChanged( propertyName ) );
			}
		}
		public event PropertyChangedEventHandler PropertyChanged;

		private void RaisePropertyChanged( string propertyName )
		{
			if ( PropertyChanged != null )
			{
				PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
			}
		}

		protected virtual void SetValue<T>( string selector, T value )
		{
			SetValue( selector, value, false, null );
		}

		protected virtual void SetValue<T>( string propertyName, T value, bool asDependency, Action onChanged )
		{
			if ( _items == null )
			{
				throw new InvalidOperationException( "Cannot set a propery value before the persistence store has been initialized." );
			}

			// changed is true only when value differs from the stored one, or from default(T) when
			// the key is missing. For example, a stored 5 set again to 5 gives Equals true,
			// changed false, and no notification.
			var changed = !_items.Lock.Write( lockedItems =>
			{
				var currentValue = (T)lockedItems.GetValueOrDefault( propertyName, (object)default( T ) );
				return Equals( value, currentValue );
			}, lockedItems => lockedItems[propertyName] = value );

			if ( changed )
			{
				OnPropertyChanged( propertyName );
			}
		}

		protected virtual T GetValue<T>( string propertyName )
		{
			// A missing key yields default(T), such as 0 for int or null for a reference type.
			return _items.Lock.Read( i => (T)i.GetValueOrDefault( propertyName, default( T ) ) );
		}

		protected virtual T GetValue<T>( string propertyName, Func<T> factory )
		{
			return _items.Lock.Read( i => (T)i.FindOrCreate( propertyName, () => factory() ) );
		}

		public IScheduler DispatcherScheduler { get; private set; }
		public IScheduler ThreadPoolScheduler { get; private set; }

		/// <summary>
		/// Disposes.
		/// </summary>
		public virtual void Dispose()
		{
			NumberofDisposedViewModels++;
			// Exceptions from disposing subscriptions are caught and only logged at debug level,
			// so Dispose does not throw them.
			try
			{
				_subscriptions.Dispose();
			}
			catch ( Exception e )
			{
				if ( this.Log().IsDebugEnabled )
				{
					this.Log().DebugFormat( e );
				}
			}
		}

		private CompositeDisposable _subscriptions = new CompositeDisposable();
		private SynchronizedDictionary<Type, IViewModelExtension> _extensions = new SynchronizedDictionary<Type, IViewModelExtension>();
		private bool _firstLoad = true;


		/// <summary>
		/// Returns the name of the view model
		/// </summary>
		public String Name
		{
			get { return _name; }
			set
			{
				// Frozen once a view exists, because RegisterViewEvents chose its subscriptions
				// from this value.
				if ( _view != null )
				{
					throw new InvalidOperationException( "Cannot set name after view has been assigned." );
				}

				_name = value;
			}
		}

		/// <summary>
		/// Calls are dropped from builds without the DEBUG symbol. It checks only while a debugger
		/// is attached and skips indexer names, which have no matching property.
		/// </summary>
		[Conditional( "DEBUG" )]
		private void IsValidProperty( string propertyName )
		{
			if ( Debugger.IsAttached && !propertyName.StartsWith( "Item[" ) )
			{
				var propInfo = GetType().GetProperties( System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.FlattenHierarchy ).Where( p => p.Name == propertyName ).FirstOrDefault();
				if ( propInfo == null )
				{
					throw new InvalidOperationException( propertyName + " does not exist" );
				}
			}
		}


		TExtension IViewModelExtensionProvider.FindOrCreateExtension<TExtension>( Func<TExtension> builder )
		{
			// Extensions are keyed by their type, so each extension type maps to one stored
			// instance.
			return (TExtension)_extensions.FindOrCreate( typeof( TExtension ), () => builder() );
		}

		void IViewModelExtensionProvider.ApplyExtensions( ViewModelBase viewModel )
		{
			if ( _registerExtensions != null )
			{
				_registerExtensions( viewModel );
			}
		}

		internal void RegisterExtensionBuilder( Action<ViewModelBase> registerExtensions )
		{
			_registerExtensions = registerExtensions;
		}

		/// <summary>
		/// Separate from the property store: neither the builder nor the PropertyStore setter
		/// replaces it.
		/// </summary>
		public ISynchronizable<System.Collections.Generic.IDictionary<string,object>> VolatileStore { get { return _volatileStore; } }

		private ISynchronizable<System.Collections.Generic.IDictionary<string,object>> _items = new SynchronizedDictionary<string, object>();
		private ISynchronizable<System.Collections.Generic.IDictionary<string,object>> _volatileStore = new SynchronizedDictionary<string, object>();
        
		ISynchronizable<System.Collections.Generic.IDictionary<string,object>> IViewModelExtensionSource.PropertyStore
		{
			get { return _items; }
			set
			{
				_items = value;

				// Every key of the new store is announced on the dispatcher so bindings re-read
				// their values. This needs DispatcherScheduler, which is only assigned in
				// OnInjected.
				DispatcherScheduler.Schedule( () =>
				{
					_items.Lock.Read( d => d.ForEach( p => OnPropertyChanged( p.Key ) ) );
				} );
			}
		}

		IDynamicProperties IViewModelExtensionSource.DynamicProperties { get { return _dynamicProperties; } }

		/// <summary>
		/// Forwards to the DynamicProperties created in OnInjected; before injection
		/// _dynamicProperties is null.
		/// </summary>
		public object this[ string property ]
		{
			get { return _dynamicProperties[ property ]; }
			set { _dynamicProperties[ property ] = value; }
		}


		private static bool? _isInDesignMode;
		private string _name;

		private static bool IsInDesignMode
		{
			get
			{
                // The static nullable is passed by ref as a shared cache; GetValueOrDefault turns
                // a null into false.
                return Lazy.Get( ref _isInDesignMode, () => DesignTimeHelper.IsInDesignTool ).GetValueOrDefault();
			}
		}

		/// <summary>
		/// Counters shared by all instances: they are incremented in the name-taking constructor,
		/// the finalizer and Dispose respectively.
		/// </summary>
		protected static long NumberofCreatedViewModels = 0x0;
		protected static long NumberofDestroyedViewModels = 0x0;
		protected static long NumberofDisposedViewModels = 0x0;
	}
}
