/*
 * Sets up the app's service container and background work at startup, then releases that work on
 * Dispose. Init must run in a fixed order: RegisterSchedulers creates the scheduler provider and
 * GenericSchedulers, RegisterLoggers builds loggers on that provider and sets the static log, and
 * InitializeServices registers services, starts the background agent and wires NFC using the
 * dispatcher scheduler. Tile refreshing then starts last. The tile and NFC subscriptions and the
 * settings provider are added to one CompositeDisposable, so a single Dispose call ends them
 * together.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Tasks;
using Microsoft.Practices.ServiceLocation;
using Newtonsoft.Json;
using velneNex.Umbrella;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Logging;
using velneNex.Umbrella.Logging.Default;
using velneNex.Umbrella.Patterns.IoC;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Services.Contract.Persistence;
using velneNex.Umbrella.Services.Contract.Settings;
using velneNex.Umbrella.Services.Settings;
using velneNex.Umbrella.Utilities.Tiles;
using velneNex.Umbrella.Phone.Utilities;
using velneNex.Umbrella.Phone.Utilities.Tasks.BackgroundAgent;
using velneNex.Umbrella.Views.Controls;
using Valraria.Business.Contracts;
using Valraria.Client.Concurrency;
using Valraria.Tiles;
using Valraria.ViewModel;
using Microsoft.Phone.Controls;

namespace Valraria
{
	public class Module : IDisposable
	{
		private readonly Container _container = new Container();
		/// <summary>
		/// Collects everything added through DisposeWith, so that Dispose releases it in one call.
		/// </summary>
		private readonly CompositeDisposable _subscriptions = new CompositeDisposable();
		private BackgroundSchedulerProvider<SchedulerScope> _schedulerProvider;
		/// <summary>
		/// Passed to every scheduler the provider creates, through AsSafe, and to
		/// GenericSchedulers; it logs errors only when the error level is enabled.
		/// </summary>
		readonly Action<Exception> showError = e =>
		{
			if (_log.IsErrorEnabled)
			{
				_log.Error(e);
			}
		};
		private GenericSchedulers _schedulers;
		/// <summary>
		/// Static and assigned in RegisterLoggers, which Init calls after RegisterSchedulers.
		/// </summary>
		private static ILog _log;

		#region Initialization methods

		/// <summary>
		/// Initializes the module.
		/// </summary>
		public void Init()
		{
			// Service location initial setup.
			ServiceLocator.SetLocatorProvider(() => _container);
			// Registering the container as IServiceLocator lets factories and modules resolve the
			// locator itself.
			_container.Register<IServiceLocator>(_container);

			// Order matters: RegisterLoggers reads _schedulerProvider, and InitializeServices
			// reads _schedulers and resolves the scheduler provider.
			RegisterSchedulers();
			RegisterLoggers();
			InitializeServices();
			StartRefreshTiles();
		}

		#region Application Utilities

		void StartRefreshTiles()
		{
			// The tile update runs on Schedulers.Default, which RegisterSchedulers points at the
			// generic background-processing scheduler; failures are logged, not rethrown.
			_container.Resolve<ITileService>()
				.UpdateTiles()
				.SubscribeOn(Schedulers.Default)
				.Subscribe(_ => this.Log().Info("Tiles updated successfully."), ex => this.Log().Error("Error updating tiles", ex))
				.DisposeWith(_subscriptions);
		}

		#endregion Application Utilities

		private void InitializeServices()
		{
			// Settings Service
			_container.Register<ISettingProvider>(c =>
				new IsolatedStorageSettingProvider(
					c.Resolve<IBackgroundSchedulerProvider<SchedulerScope>>()
						.GenericBackgroundProcessing(),
					c.Resolve<IBackgroundSchedulerProvider<SchedulerScope>>()
						.FileAndDatabase()).DisposeWith(_subscriptions));

			_container.Register<ISettingsService<string>>(c =>
				new SettingsService<string>(
					c.Resolve<ISettingProvider>(),
					c.Resolve<IBackgroundSchedulerProvider<SchedulerScope>>()
						.ServiceRequests()));

			Support.Module.Initialize(_container);
			Client.Module.Initialize(_container);
			Business.Module.Initialize(_container);
			Tiles.Module.Initialize(_container);

			// Background agent
			_container.Register<IBackgroundAgent>(c => new PeriodicBackgroundAgent("Valraria.Agent", "Valraria Tile Update"));

			// Scheduled only after the agent factory above has been registered.
			StartBackgroundAgent();

			_container.Resolve<ITilesRegistrationService>().RegisterTiles();

			TiltEffect.TiltableItems.Add(typeof(TapButton));

			var nfcService = _container.GetInstance<INfcService>();
			var dispatcher = _schedulers.Dispatcher;

			InitNfc(nfcService, dispatcher);
		}

		void InitNfc(INfcService nfcService, IScheduler dispatcher)
		{
			// Throttle gate shared by the pipeline below: URIs that arrive before this time are
			// dropped.
			var nextMessage = DateTimeOffset.MinValue;

			nfcService.InboundUris
				.Where(uri => dispatcher.Now > nextMessage)
				.Where(uri =>
					uri.Scheme == "valraria" &&
					uri.Host == "v" &&
					uri.PathAndQuery.StartsWith("/", StringComparison.Ordinal))
				.ObserveOn(dispatcher)
				.Select(uri =>
				{
					// Example: a URI accepted at t=0 s moves the gate to t=3 s, so one arriving at
					// t=2 s is dropped and one at t=4 s passes.
					nextMessage = dispatcher.Now
						.AddSeconds(3);

					var id = uri.PathAndQuery.Substring(1);

					return id;
				})
				.Trim()
				.Select(id =>
				{
					// Runs on the dispatcher because of the earlier ObserveOn, so the confirmation
					// prompt is shown from the UI scheduler.
					var result = MessageBox.Show(
						"Received video from another another device.  Do you want to view it?",
						"Tap+Share",
						MessageBoxButton.OKCancel);

					// A cancelled prompt yields null in place of the id.
					return result == MessageBoxResult.OK ? id : null;
				})
				.Trim()
				.Subscribe(id => ViewModelLocator.MainStatic.VideoCommand.Execute(id), ex => this.Log().Error(ex))
				.DisposeWith(_subscriptions);
		}

		void StartBackgroundAgent()
		{
			// Schedule periodic background agent
			_container.Resolve<IBackgroundAgent>().Schedule(null, null);
		}

		/// <summary>
		/// Registers schedulers with the IoC container.
		/// </summary>
		public void RegisterSchedulers()
		{
			// Registered as a factory, then resolved right away to build the background scheduler
			// provider.
			_container.Register<IPriorityEventLoopScheduler>(
				c => new ThreadPriorityEventLoopScheduler());

			// Set up and register the background scheduler provider
			_schedulerProvider = new BackgroundSchedulerProvider<SchedulerScope>(
				_container.Resolve<IPriorityEventLoopScheduler>(),
				scope => (byte) scope,
				scheduler => scheduler.AsSafe(showError));

			// Register it in the container
			_container.Register<IBackgroundSchedulerProvider<SchedulerScope>>(_schedulerProvider);

			// Connect to Rx extensions
			Schedulers.Provider = new DefaultSchedulersProvider(_schedulerProvider.GenericBackgroundProcessing().Named("Schedulers.Default"));

			// Setup and register default
			_schedulers = new GenericSchedulers(
				showError,
				_ => _schedulerProvider.GenericBackgroundProcessing(),
				defaultIsOnRuntimeThread: false);

			// Register it in the container
			_container.Register<ISchedulers>(_schedulers);
		}

		/// <summary>
		/// Registers loggers with the IoC container.
		/// </summary>
		public void RegisterLoggers()
		{
			var loggerRepository = new DefaultLoggerRepository();
			_container.Register<ILoggerRepository>(loggerRepository);
			_container.Register<IIsolatedStorageService>(c => new IsolatedStorageService());

			// Both loggers use the provider's Idle scheduler, so _schedulerProvider must already
			// exist.
			loggerRepository.Register(
				new UdpLogger(
					_schedulerProvider.Idle(), 
					_schedulerProvider.Logging(), 
					_container.Resolve<IIsolatedStorageService>(), 
					null));

			loggerRepository.Register(
				new FileLogger(
					_schedulerProvider.Idle(),
					_container.Resolve<IIsolatedStorageService>(),
					null));

			// Assigned after both loggers are registered with the repository.
			_log = this.Log();
		}

		#endregion

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "_container", Justification = "Already registered in _subscriptions for disposal.")]
		public void Dispose()
		{
			// Ends the tile and NFC subscriptions and disposes the settings provider, all of which
			// were added through DisposeWith.
			_subscriptions.Dispose();
		}
	}
}
