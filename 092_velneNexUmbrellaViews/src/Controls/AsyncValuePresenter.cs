/*
 * Displays the value of an asynchronous view model by switching between five content presenters
 * (waiting, refreshing, value, error and empty) according to the state the view model reports.
 * Once a template is applied and a non-null DataSource is set, the control subscribes to the view
 * model's Value, State and Error streams, moves their notifications onto the dispatcher, records
 * the latest value and error, and calls GoToState. GoToState drops redundant or premature
 * transitions, fills the chosen presenter through SetTemplateAndData, and then shows it either by
 * toggling presenter visibility or through the VisualStateManager. Content the control loads into
 * presenters is given one shared DataContextValue, whose Data and Error are replaced as results
 * arrive. Subscriptions are built on initialization or Loaded and are disposed on Unloaded.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Presentation.Light.Extensions;
using velneNex.Umbrella.Web.Query.Cache;
using System.Reactive.Disposables;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using velneNex.Umbrella.Logging;

namespace velneNex.Umbrella.Views.Controls
{
	[TemplatePart(Name = refreshingPresenterPartName, Type = typeof(ContentPresenter))]
	[TemplatePart(Name = valuePresenterPartName, Type = typeof(ContentPresenter))]
	[TemplatePart(Name = errorPresenterPartName, Type = typeof(ContentPresenter))]
	[TemplatePart(Name = emptyPresenterPartName, Type = typeof(ContentPresenter))]
	[TemplatePart(Name = waitingPresenterPartName, Type = typeof(ContentPresenter))]
	
	[TemplateVisualState(Name = refresingStateName, GroupName = stateGroupName)]
	[TemplateVisualState(Name = valueStateName, GroupName = stateGroupName)]
	[TemplateVisualState(Name = errorStateName, GroupName = stateGroupName)]
	[TemplateVisualState(Name = emptyStateName, GroupName = stateGroupName)]
	[TemplateVisualState(Name = waitingStateName, GroupName = stateGroupName)]
	[TemplateVisualState(Name = initializedStateName, GroupName = stateGroupName)]
	
	[TemplateVisualState(Name = animationLessRefresingStateName, GroupName = animationLessStateGroupName)]
	[TemplateVisualState(Name = animationLessValueStateName, GroupName = animationLessStateGroupName)]
	[TemplateVisualState(Name = animationLessErrorStateName, GroupName = animationLessStateGroupName)]
	[TemplateVisualState(Name = animationLessEmptyStateName, GroupName = animationLessStateGroupName)]
	[TemplateVisualState(Name = animationLessWaitingStateName, GroupName = animationLessStateGroupName)]
	[TemplateVisualState(Name = animationLessInitializedStateName, GroupName = animationLessStateGroupName)]
	
	[DebuggerDisplay("AVP-{Name}")]
	[ContentProperty("ValueTemplate")]
	 
	public class AsyncValuePresenter : Control
	{
		#region Constructors

		// Sets up the style key, a dispatcher-bound scheduler factory and the load and unload
		// handlers; the data subscriptions themselves are made later.
		public AsyncValuePresenter()
		{
			// Defaults to the visibility-toggling path in GoToState; callers must set this to
			// false before the template is applied for the opacity setup in OnApplyTemplate to
			// happen.
			IsAnimationDisabled = true;

			DefaultStyleKey = typeof(AsyncValuePresenter);
			// The scheduler is built lazily from this control's Dispatcher and wrapped with
			// AsMemoized; every later use goes through _scheduler().
			_scheduler = () => new DispatcherScheduler(Dispatcher);
			_scheduler = _scheduler.AsMemoized();
			Loaded += AsyncValuePresenter_Loaded;
			Unloaded += AsyncValuePresenter_Unloaded;
		}

		// Releases the data subscriptions whenever the control leaves the tree, and also drops the
		// presented data if the view model has already been disposed.
		private void AsyncValuePresenter_Unloaded(object sender, RoutedEventArgs e)
		{
			if (_contextData != null)
			{
				var viewModel = DataSource as IAsyncValueViewModel;
				if (viewModel != null && viewModel.IsDisposed)
				{
					if (this.Log().IsDebugEnabled)
					{
						this.Log().DebugFormat("AsyncValuePresenter_Unloaded: [{0}] is disposed, releasing the presenter.", viewModel.Name);
					}

					// Clearing _valuePresenter here also makes SubscribeToData return early on a
					// later Loaded until OnApplyTemplate assigns the presenter again.
					_contextData.Data = null;
					_valuePresenter.Content = null;
					_valuePresenter = null;
					_contextData = null;
					LastValue = null;
					LastError = null;
				}
			}

			// Nulling the field matters: SubscribeToData refuses to subscribe while _subscriptions
			// is non-null, so this is what allows a later Loaded to resubscribe.
			_subscriptions.Maybe(s => s.Dispose());
			_subscriptions = null;
		}

		// Re-establishes subscriptions after an unload. On the first load they may already exist
		// from InitializeData, in which case SubscribeToData does nothing.
		private void AsyncValuePresenter_Loaded(object sender, RoutedEventArgs e)
		{
			SubscribeToData();
		}

		~AsyncValuePresenter()
		{
		}
		#endregion Constructors

		#region DependencyProperties

		#region WaitingTemplate

		public static readonly DependencyProperty WaitingTemplateProperty =
			DependencyProperty.Register(
				"WaitingTemplate",
				typeof (DataTemplate),
				typeof(AsyncValuePresenter),
				new PropertyMetadata(null));

		public DataTemplate WaitingTemplate
		{
			get { return GetValue(WaitingTemplateProperty) as DataTemplate; }
			set { SetValue(WaitingTemplateProperty, value); }
		}

		#endregion //WaitingTemplate

		#region WaitingMessage

		public static readonly DependencyProperty WaitingMessageProperty =
			DependencyProperty.Register(
				"WaitingMessage",
				typeof(string),
				typeof(AsyncValuePresenter), 
				new PropertyMetadata(default(string)));

		public string WaitingMessage
		{
			get { return GetValue(WaitingMessageProperty) as string; }
			set { SetValue(WaitingMessageProperty, value); }
		}

		#endregion

		#region RefreshingTemplate

		public static readonly DependencyProperty RefreshingTemplateProperty =
			DependencyProperty.Register(
				"RefreshingTemplate",
				typeof (DataTemplate),
				typeof (AsyncValuePresenter),
				new PropertyMetadata(null));

		public DataTemplate RefreshingTemplate
		{
			get { return GetValue(RefreshingTemplateProperty) as DataTemplate; }
			set { SetValue(RefreshingTemplateProperty, value); }
		}

		#endregion // RefreshingTemplate

		#region RefreshingMessage

		public static readonly DependencyProperty RefreshingMessageProperty =
			DependencyProperty.Register(
				"RefreshingMessage",
				typeof(string),
				typeof (AsyncValuePresenter),
				new PropertyMetadata(default(string)));

		public string RefreshingMessage
		{
			get { return GetValue(RefreshingMessageProperty) as string; }
			set { SetValue(RefreshingMessageProperty, value); }
		}

		#endregion

		#region ErrorTemplate

		public static readonly DependencyProperty ErrorTemplateProperty =
			DependencyProperty.Register(
				"ErrorTemplate",
				typeof (DataTemplate),
				typeof (AsyncValuePresenter),
				new PropertyMetadata((null)));

		public DataTemplate ErrorTemplate
		{
			get { return GetValue(ErrorTemplateProperty) as DataTemplate; }
			set { SetValue(ErrorTemplateProperty, value); }
		}

		#endregion // ErrorTemplate

		#region ErrorMessage

		public static readonly DependencyProperty ErrorMessageProperty =
			DependencyProperty.Register(
				"ErrorMessage",
				typeof (string),
				typeof (AsyncValuePresenter),
				new PropertyMetadata(default(string)));

		public string ErrorMessage
		{
			get { return GetValue(ErrorMessageProperty) as string; }
			set { SetValue(ErrorMessageProperty, value); }
		}

		#endregion // ErrorMessage

		#region ValueTemplate

		public static readonly DependencyProperty ValueTemplateProperty =
			DependencyProperty.Register(
				"ValueTemplate",
				typeof (DataTemplate),
				typeof (AsyncValuePresenter),
				new PropertyMetadata((null)));

		public DataTemplate ValueTemplate
		{
			get { return GetValue(ValueTemplateProperty) as DataTemplate; }
			set { SetValue(ValueTemplateProperty, value); }
		}

		#endregion // ValueTemplate

		#region EmptyTemplate

		public static readonly DependencyProperty EmptyTemplateProperty =
			DependencyProperty.Register(
				"EmptyTemplate",
				typeof (DataTemplate),
				typeof (AsyncValuePresenter),
				new PropertyMetadata(default(DataTemplate)));

		public DataTemplate EmptyTemplate
		{
			get { return GetValue(EmptyTemplateProperty) as DataTemplate; }
			set { SetValue(EmptyTemplateProperty, value); }
		}

		#endregion // EmptyTemplate

		#region EmptyMessage

		public static readonly DependencyProperty EmptyMessageProperty =
			DependencyProperty.Register(
				"EmptyMessage",
				typeof (string),
				typeof (AsyncValuePresenter),
				new PropertyMetadata(default(string)));

		public string EmptyMessage
		{
			get { return GetValue(EmptyMessageProperty) as string; }
			set { SetValue(EmptyMessageProperty, value); }
		}

		#endregion //EmptyMessage

		#region DataSource

		// Only the first non-null DataSource seen after the template is applied triggers
		// initialization; later changes to this property are passed to InternalDataSourceChanged
		// but do not subscribe again.
		public static readonly DependencyProperty DataSourceProperty =
			DependencyProperty.Register(
				"DataSource",
				typeof (object),
				typeof (AsyncValuePresenter),
				new PropertyMetadata(OnDataSourceChanged));

		public static void OnDataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as AsyncValuePresenter).InternalDataSourceChanged(e.NewValue);
		}

		public object DataSource
		{
			get { return GetValue(DataSourceProperty); }
			set { SetValue(DataSourceProperty, value); }
		}
		#endregion //DataSource

		#region Value

		// Holds the value from the most recent ValueContext; it is compared by reference in the
		// subscription and handed to the value and refreshing templates.
		public static readonly DependencyProperty LastValueProperty =
			DependencyProperty.Register(
				"LastValue",
				typeof(object),
				typeof(AsyncValuePresenter),
				new PropertyMetadata(default(object)));

		public object LastValue
		{
			get { return GetValue(LastValueProperty); }
			set { SetValue(LastValueProperty, value); }
		}

		#endregion //Value

		#region Error

		public static readonly DependencyProperty LastErrorProperty =
			DependencyProperty.Register(
				"LastError",
				typeof (object),
				typeof (AsyncValuePresenter),
				new PropertyMetadata(null));

		// Set from the view model's Error stream on the dispatcher and passed as the error when
		// the Error state is shown.
		public object LastError
		{
			get { return GetValue(LastErrorProperty) as Exception; }
			set { SetValue(LastErrorProperty, value); }
		}

		#endregion // Error

		#region UseRefreshingState

		/// <summary>
		/// Gets or sets a value indicating whether to use the refreshing state if the view model provides the state from the model. Default is false.
		/// Enable that option when your UI display cached entity.
		/// </summary>		
		public static readonly DependencyProperty UseRefreshingStateProperty =
			DependencyProperty.Register(
				"UseRefreshingState",
				typeof(bool),
				typeof(AsyncValuePresenter),
				new PropertyMetadata(false));

		public bool UseRefreshingState
		{
			get { return (bool)GetValue(UseRefreshingStateProperty); }
			set { SetValue(UseRefreshingStateProperty, value); }
		}
		#endregion //UseRefreshingState

		#region ValueControlDecorator

		// Applied to the value template's root element both in OnApplyTemplate and whenever
		// SetTemplateAndData reloads the value presenter.
		public static readonly DependencyProperty ValueControlDecoratorProperty =
			DependencyProperty.Register(
				"ValueControlDecorator",
				typeof(IControlDecorator),
				typeof(AsyncValuePresenter),
				null);

		public IControlDecorator ValueControlDecorator
		{
			get { return (IControlDecorator) GetValue(ValueControlDecoratorProperty); }
			set { SetValue(ValueControlDecoratorProperty, value); }
		}

		#endregion //ValueControlDecorator

		#region CanReuseValueTemplateOnDataChanged

		/// <summary>
		/// Value that indicates if the value template, when reactivated, should reuse the same control arrangement in order to keep its state, or recreate one anew.
		/// Default is true and is usually the best value, for performance and state (e.g. list scrolling) is important.
		/// If is false if must be because of particular bugs among the view's controls.
		/// </summary>
		public static readonly DependencyProperty CanReuseValueTemplateOnDataChangedProperty = DependencyProperty.Register("CanReuseValueTemplateOnDataChanged", typeof(bool), typeof(AsyncValuePresenter), new PropertyMetadata(true));

		// Read in SetTemplateAndData: when false, a presenter that is currently collapsed gets a
		// freshly loaded template instead of keeping its existing content.
		public bool CanReuseValueTemplateOnDataChanged
		{
			get { return (bool) GetValue(CanReuseValueTemplateOnDataChangedProperty); }
			set { SetValue(CanReuseValueTemplateOnDataChangedProperty, value); }
		}
		#endregion //CanReuseValueTemplateOnDataChanged

		#endregion //DependencyProperties

		#region Properties

		// Chooses between direct visibility switching (true) and VisualStateManager states (false)
		// in GoToState and OnApplyTemplate.
		public bool IsAnimationDisabled { get; set; }

		#endregion

		// Group and state names used by the TemplateVisualState attributes; GoToState builds the
		// name it requests from the enum value, mapping only Value to ValuePresent.
		private const string stateGroupName = "DataState";
		private const string animationLessStateGroupName = "AL_DataState";

		private const string refresingStateName = "Refreshing";
		private const string valueStateName = "ValuePresent";
		private const string errorStateName = "Error";
		private const string emptyStateName = "Empty";
		private const string waitingStateName = "Waiting";
		private const string initializedStateName = "Initialized";

		private const string animationLessRefresingStateName = "AL_Refreshing";
		private const string animationLessValueStateName = "AL_ValuePresent";
		private const string animationLessErrorStateName = "AL_Error";
		private const string animationLessEmptyStateName = "AL_Empty";
		private const string animationLessWaitingStateName = "AL_Waiting";
		private const string animationLessInitializedStateName = "AL_Initialized";

		// Names of the presenters looked up in OnApplyTemplate; any that the template lacks are
		// replaced by detached presenters.
		private const string refreshingPresenterPartName = "PART_RefreshingPresenter";
		private const string valuePresenterPartName = "PART_ValuePresenter";
		private const string errorPresenterPartName = "PART_ErrorPresenter";
		private const string emptyPresenterPartName = "PART_EmptyPresenter";
		private const string waitingPresenterPartName = "PART_WaitingPresenter";

		private ContentPresenter _refreshingPresenter;
		private ContentPresenter _valuePresenter;
		private ContentPresenter _errorPresenter;
		private ContentPresenter _emptyPresenter;
		private ContentPresenter _waitingPresenter;

		// Factory for the dispatcher scheduler used by ObserveOn and for re-posting GoToState from
		// other threads.
		private Func<IScheduler> _scheduler;
		// The state last applied by GoToState, compared against each incoming state to skip
		// repeats.
		private AsyncValueDataState _state;
		// Cache policy of the last value, recorded even when a transition is skipped, so the
		// Refreshing-over-Value rule sees the newest policy.
		private CachePolicy _cachePolicy;

		// Together with _dataSourceInitialized, ensures initialization happens once, and only
		// after both the template and a DataSource exist, whichever comes first.
		private bool _templateApplied;
		private bool _dataSourceInitialized;
		// The single data context shared by all loaded presenter content; created lazily by
		// SetDataContext and dropped on unload when the view model is disposed.
		private DataContextValue _contextData;
		// Non-null exactly while subscriptions are active; SubscribeToData uses it as the guard
		// against subscribing twice.
		private CompositeDisposable _subscriptions;

		// Resolves the presenters, preloads the value template so it exists before any data
		// arrives, prepares animation, and then tries initialization in case DataSource was set
		// before the template.
		public override void OnApplyTemplate()
		{				
			base.OnApplyTemplate();

			// Falling back to new, unparented presenters lets the rest of the class use these
			// fields without null checks even if the template omits a part.
			_refreshingPresenter = GetTemplateChild(refreshingPresenterPartName) as ContentPresenter ?? new ContentPresenter();
			_valuePresenter      = GetTemplateChild(valuePresenterPartName)      as ContentPresenter ?? new ContentPresenter();
			_errorPresenter      = GetTemplateChild(errorPresenterPartName)      as ContentPresenter ?? new ContentPresenter();
			_emptyPresenter      = GetTemplateChild(emptyPresenterPartName)      as ContentPresenter ?? new ContentPresenter();
			_waitingPresenter    = GetTemplateChild(waitingPresenterPartName)    as ContentPresenter ?? new ContentPresenter();

			// The decorator is applied only when the loaded content is a FrameworkElement;
			// otherwise the presenter gets null content here.
			var decoratedControl = ValueTemplate.LoadContent() as FrameworkElement;
			if (decoratedControl != null && ValueControlDecorator != null)
			{
				decoratedControl = ValueControlDecorator.Decorate(decoratedControl);
			}

			_valuePresenter.Content = decoratedControl;

			// With animation, all presenters stay Visible at zero opacity so the visual states can
			// fade them in and out rather than collapse them.
			if (!IsAnimationDisabled)
			{
				_refreshingPresenter.Opacity = 0;
				_valuePresenter.Opacity      = 0;
				_errorPresenter.Opacity      = 0;
				_emptyPresenter.Opacity      = 0;
				_waitingPresenter.Opacity    = 0;

				_refreshingPresenter.Visibility = Visibility.Visible;
				_valuePresenter.Visibility      = Visibility.Visible;
				_errorPresenter.Visibility      = Visibility.Visible;
				_emptyPresenter.Visibility      = Visibility.Visible;
				_waitingPresenter.Visibility    = Visibility.Visible;

			}

			// This flag must be set before the call below, or InternalDataSourceChanged would
			// ignore the already-set DataSource.
			_templateApplied = true;
			InternalDataSourceChanged(DataSource);
		}

		private void InternalDataSourceChanged(object dataSource)
		{
			// Example: DataSource set first sees _templateApplied false and does nothing;
			// OnApplyTemplate later calls back with the same source and initialization runs. A
			// null source never initializes.
			if (_templateApplied && !_dataSourceInitialized && dataSource != null)
			{
				_dataSourceInitialized = true;
				InitializeData();
			}
		}

		// Clears stale value and error, subscribes, and then notifies the view model that its view
		// is ready. The direct cast means a DataSource that is not an IAsyncValueViewModel throws
		// here.
		private void InitializeData()
		{
			LastValue = null;
			LastError = null;

			var viewModel = (IAsyncValueViewModel) DataSource;
			if (viewModel == null)
				return;
			
			// The subscriptions are in place before ViewInitialized is called on the view model.
			SubscribeToData();

			viewModel.ViewInitialized();
					
		}

		// Builds two dispatcher-observed pipelines: one that records errors and one that combines
		// value and state and drives GoToState.
		private void SubscribeToData()
		{
			var viewModel = (IAsyncValueViewModel) DataSource;
			if (viewModel == null || viewModel.IsDisposed)
				return;

			// Skips when already subscribed or when the value presenter is missing, that is,
			// before OnApplyTemplate or after an unload that released a disposed view model.
			if (_subscriptions != null || _valuePresenter == null || DataSource == null)
			{
				return;
			}

			_subscriptions = new CompositeDisposable();
			// Errors only update LastError; the Error presenter is filled when the State stream
			// reports the Error state.
			viewModel.Error.ObserveOn(_scheduler())
              .Subscribe(ex => LastError = ex)
              .DisposeWith(_subscriptions);
			
			// Seeding Value with null lets CombineLatest emit as soon as State emits, so states
			// such as Waiting are shown before any value has arrived.
			viewModel.Value.StartWith(new ValueContext[]{null})
				.CombineLatest(viewModel.State, (v,s)=>new {ValueContext=v,State=s})
				.ObserveOn(_scheduler())
				.Subscribe(message =>
				           	{
				           		object value = message.ValueContext != null ? message.ValueContext.Value : null;
				           		// A missing ValueContext counts as NetworkOnly, which in GoToState
				           		// lets a following Refreshing be ignored while a value is shown.
				           		CachePolicy cachePolicy = message.ValueContext != null ? message.ValueContext.CachePolicy : CachePolicy.NetworkOnly;

				           		bool forceGoTo=false;
				           		// Reference comparison: a new instance with equal content still
				           		// updates LastValue, and CanUpdate then decides whether the shared
				           		// context changes.
				           		if (!ReferenceEquals(LastValue, value))
								{
								    LastValue = value;								    
									// When the context already exists and the content really
									// differs, the context is updated here and the transition is
									// forced, so a repeated state such as Value to Value still
									// refreshes the presenter.
									if (message.State.IsInitialized() &&
									    _contextData != null && 
									    CanUpdate(_contextData.Data, value))
									{								    									
										forceGoTo = true;
										_contextData.Data = value;
									}
								}
				           		else
				           		{
				           			if (this.Log().IsDebugEnabled)
				           			{
				           				this.Log().DebugFormat("The new entity [{0}] did not change, AVP.ContextData has not been updated.", LastValue);
				           			}
				           		}

				           		// Example: State Waiting with the null seed gives value null,
				           		// NetworkOnly and no force, so the call is GoToState(Waiting,
				           		// NetworkOnly, false).
				           		GoToState(message.State, cachePolicy, forceGoTo);
				           	})
				.DisposeWith(_subscriptions);
		}

		// Applies a data state, ignoring repeats and some premature or redundant refreshes, fills
		// the target presenter and makes it the visible one.
		private void GoToState(AsyncValueDataState state, CachePolicy cachePolicy, bool force = false)
		{
			// Calls from other threads are re-posted to the dispatcher scheduler; the re-posted
			// call uses the default force of false.
			if (!Dispatcher.CheckAccess())
			{
				_scheduler().Schedule(()=>GoToState(state, cachePolicy));
				return;
			}

			// A repeated state without force only records the cache policy; the presenters are
			// left as they are.
			if (_state == state && !force)
			{
				_cachePolicy = cachePolicy;
				return;
			}

			// Example: showing Value from a NetworkOnly result, an unforced Refreshing is ignored
			// and the value stays displayed, but its policy is still stored for the next
			// comparison.
			if (state == AsyncValueDataState.Refreshing && _state == AsyncValueDataState.Value && _cachePolicy == CachePolicy.NetworkOnly && !force)
			{
				_cachePolicy = cachePolicy;
				return;
			}

			// Until SetDataContext has created the shared context there is no value to keep on
			// screen, so Refreshing is shown as Waiting.
			if (state == AsyncValueDataState.Refreshing && _contextData == null)
			{
				//etner this state before LastValue has been pushed so treat like a wait.
				state = AsyncValueDataState.Waiting;
			}

			_state = state;
			_cachePolicy = cachePolicy;
			string stateName;

			// Fills the presenter for the state; there is no case for Initialized, so that state
			// only records _state and _cachePolicy and requests a visual state.
			switch (state)
			{
				case AsyncValueDataState.Refreshing:
					// The refreshing presenter falls back to WaitingTemplate; without
					// UseRefreshingState the last value stays in the value presenter during a
					// refresh.
					if (UseRefreshingState)
					{
						SetTemplateAndData(_refreshingPresenter, RefreshingTemplate ?? WaitingTemplate, LastValue);
					}
					else
					{
						SetTemplateAndData(_valuePresenter, ValueTemplate, LastValue);
					}
					break;
				case AsyncValueDataState.Value:
					SetTemplateAndData(_valuePresenter, ValueTemplate, LastValue);
					break;
				case AsyncValueDataState.Error:
					// Data is null here, so the shared context keeps its Data while the error is
					// written, because a non-null error always forces the update.
					SetTemplateAndData(_errorPresenter, ErrorTemplate, null, LastError as Exception);
					break;
				case AsyncValueDataState.Empty:
					// With no EmptyTemplate, the value template is used with null data.
					SetTemplateAndData(_emptyPresenter, EmptyTemplate ?? ValueTemplate);
					break;
				case AsyncValueDataState.Waiting:
					SetTemplateAndData(_waitingPresenter, WaitingTemplate);
					break;
			}

			// In the visibility path exactly one presenter is visible per handled state, except
			// Refreshing with UseRefreshingState false, where the value presenter stays visible.
			if (IsAnimationDisabled)
			{
				switch (state)
				{
					case AsyncValueDataState.Refreshing:
						SetVisibility(_refreshingPresenter, UseRefreshingState ? Visibility.Visible : Visibility.Collapsed);
						SetVisibility(_valuePresenter, UseRefreshingState ? Visibility.Collapsed : Visibility.Visible);
						SetVisibility(_errorPresenter, Visibility.Collapsed);
						SetVisibility(_emptyPresenter, Visibility.Collapsed);
						SetVisibility(_waitingPresenter, Visibility.Collapsed);
						break;
					case AsyncValueDataState.Value:
						SetVisibility(_valuePresenter, Visibility.Visible);
						SetVisibility(_refreshingPresenter, Visibility.Collapsed);
						SetVisibility(_errorPresenter, Visibility.Collapsed);
						SetVisibility(_emptyPresenter, Visibility.Collapsed);
						SetVisibility(_waitingPresenter, Visibility.Collapsed);
						break;
					case AsyncValueDataState.Error:
						SetVisibility(_errorPresenter, Visibility.Visible);
						SetVisibility(_refreshingPresenter, Visibility.Collapsed);
						SetVisibility(_valuePresenter, Visibility.Collapsed);
						SetVisibility(_emptyPresenter, Visibility.Collapsed);
						SetVisibility(_waitingPresenter, Visibility.Collapsed);
						break;
					case AsyncValueDataState.Empty:
						SetVisibility(_emptyPresenter, Visibility.Visible);
						SetVisibility(_errorPresenter, Visibility.Collapsed);
						SetVisibility(_refreshingPresenter, Visibility.Collapsed);
						SetVisibility(_valuePresenter, Visibility.Collapsed);
						SetVisibility(_waitingPresenter, Visibility.Collapsed);
						break;
					case AsyncValueDataState.Waiting:
						SetVisibility(_waitingPresenter, Visibility.Visible);
						SetVisibility(_emptyPresenter, Visibility.Collapsed);
						SetVisibility(_errorPresenter, Visibility.Collapsed);
						SetVisibility(_refreshingPresenter, Visibility.Collapsed);
						SetVisibility(_valuePresenter, Visibility.Collapsed);
						break;
				}
			}
			else
			{
				// The visual state name is the enum member's name as text, except Value, which maps
				// to the ValuePresent state. IsAnimationDisabled is
				// always false in this branch, so transitions animate.
				stateName = state == AsyncValueDataState.Value ? valueStateName : state.ToString();
				VisualStateManager.GoToState(this, stateName, IsAnimationDisabled);
			}
		}

		// Writes Visibility only when it differs, avoiding needless property change notifications
		// and layout work.
		private void SetVisibility(ContentPresenter presenter, Visibility visibility)
		{
			if (presenter.Visibility != visibility)
			{
				presenter.Visibility = visibility;
			}
		}

		// Ensures the shared context holds the data and error, then either keeps the presenter's
		// existing content or loads the template into it.
		private void SetTemplateAndData(ContentPresenter presenter, DataTemplate template, object data = null, Exception error = null)
		{
			// A null template empties the presenter and leaves the shared context unchanged.
			if (template == null)
			{
				presenter.Content = null;
				return;
			}

			// The context is updated before the content check, so even reused content sees the new
			// data through the shared object.
			SetDataContext(data, error);

			var child = presenter.Content as FrameworkElement;
			if (child != null)
			{
				// Content preloaded in OnApplyTemplate has no DataContext yet; it is attached to
				// the shared context on first use.
				if (child.DataContext == null)
				{
					child.DataContext = _contextData;
				}

				// Existing content is kept if the presenter is visible or reuse is allowed; only a
				// collapsed presenter with reuse disabled reloads its template.
				var isVisible = presenter.Visibility == Visibility.Visible;
				if(isVisible || CanReuseValueTemplateOnDataChanged)
					return;
			}
			// Loading a new instance discards any state held by the previous content; content that
			// is not a FrameworkElement leaves the presenter unchanged.
			child = template.LoadContent() as FrameworkElement;
			if (child != null)
			{
				// Only the value presenter's content goes through the decorator, matching the
				// preload in OnApplyTemplate.
				if (ReferenceEquals(presenter, _valuePresenter) && ValueControlDecorator != null)
				{
					child = ValueControlDecorator.Decorate(child);
				}
				child.DataContext = _contextData;
				presenter.Content = child;
			}
		}

		// Creates the shared context on first use and overwrites Parent, Data and Error only when
		// the data differs or an error is supplied.
		private void SetDataContext(object data, Exception error)
		{
			if (_contextData == null)
			{
				// The presenter reference is set once; later calls only change Parent, Data and
				// Error.
				_contextData = new DataContextValue { Presenter = this };
			}
			// Example: current Data "a" and new data "a" with no error leaves the context
			// untouched; a non-null error writes all three even if Data is unchanged.
			if (CanUpdate(_contextData.Data, data) || error != null)
			{									
				_contextData.Parent = DataContext; 
				_contextData.Data = data; 
				_contextData.Error = error;
			}
		}

		// Decides whether new data differs from what the shared context holds; a null existing
		// value always allows an update.
		private bool CanUpdate(object existing, object newData)
		{
			if (existing == null)
				return true;

			var existingEnumerable = existing as IEnumerable;
			var newEnumerable = newData as IEnumerable;

			// When both values are enumerable, the result is the negation of an element-wise
			// comparison done by the Equality and SelectOrDefault extension helpers.
			if (existingEnumerable != null && newEnumerable != null)
			{
				return !existingEnumerable.Equality().Equal(newEnumerable, (l,r)=>l.SelectOrDefault(a=>a.Equals(r)));
			}
			
			// Other values use the existing object's Equals, so whether two instances count as
			// equal depends on that type's override.
			return !existing.Equals(newData);
		}
	}
}
