/*
 * Builds the agent's dependency container. It points the global service locator at the container,
 * registers background schedulers, then loggers, then settings services, and finally lets each
 * module add its own registrations. Schedulers must exist before loggers, because both loggers
 * take their schedulers from the scheduler provider. Disposables created by registered factories
 * are gathered in _subscriptions and released together by Dispose.
 */
using System;
using System.Reflection;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Phone.Reactive;
using velneNex.Umbrella;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;
using velneNex.Umbrella.Logging.Default;
using velneNex.Umbrella.Patterns.IoC;
using velneNex.Umbrella.Phone.Utilities;
using velneNex.Umbrella.Services.Contract.Persistence;
using velneNex.Umbrella.Services.Contract.Settings;
using velneNex.Umbrella.Services.Settings;
using Valraria.Client.Concurrency;
using Valraria.Tiles;

namespace Valraria.Agent
{
  public class AgentModule
  {
    /// <summary>
    /// The one container that Initialize returns and that the global service locator also serves.
    /// </summary>
    private readonly Container _container = new Container();
    /// <summary>
    /// Holds the setting provider only after its factory has run, so Dispose releases it; a
    /// provider that was never resolved is never added.
    /// </summary>
    private readonly CompositeDisposable _subscriptions = new CompositeDisposable();
    /// <summary>
    /// Error sink passed to the AsSafe scheduler wrappers and to GenericSchedulers. It writes
    /// through the static _log, which RegisterLoggers assigns.
    /// </summary>
    private readonly Action<Exception> showError = e => {
      if (_log.IsErrorEnabled) {
        _log.Error(e);
      }
    };
    private static ILog _log;
    private ISchedulers _schedulers;
    private IBackgroundSchedulerProvider<SchedulerScope> _schedulerProvider;

    public Container Initialize ()
    {
      // Order matters: RegisterLoggers reads _schedulerProvider, which RegisterSchedulers sets, so
      // swapping these calls would fail on a null provider.
      RegisterContainer();
      RegisterSchedulers();
      RegisterLoggers();

      // Both settings registrations are factories, so nothing is built here; the provider is
      // created when resolved and is then tied to _subscriptions.
      _container.Register<ISettingProvider>(c =>
        new IsolatedStorageSettingProvider(
          c.Resolve<IBackgroundSchedulerProvider<SchedulerScope>>().GenericBackgroundProcessing(),
          c.Resolve<IBackgroundSchedulerProvider<SchedulerScope>>().FileAndDatabase())
            .DisposeWith(_subscriptions));
      _container.Register<ISettingsService<string>>(c => 
        new SettingsService<string>(
          c.Resolve<ISettingProvider>(),
          c.Resolve<IBackgroundSchedulerProvider<SchedulerScope>>().ServiceRequests()));

      // Each module receives the container after the shared schedulers, loggers and settings
      // services are registered.
      Support.Module.Initialize(_container);
      Client.Module.Initialize(_container);
      Tiles.Module.Initialize(_container);
      Agent.Module.Initialize(_container);

      return _container;
    }

    private void RegisterContainer ()
    {
      // Static service-locator lookups anywhere in the process now resolve from this container.
      ServiceLocator.SetLocatorProvider(() => _container);

      _container.Register<IServiceLocator>(_container);
    }

    public void RegisterSchedulers ()
    {
      _container.Register<IPriorityEventLoopScheduler>(c => new ThreadPriorityEventLoopScheduler());

      // The provider receives the priority event-loop scheduler, a conversion of each
      // SchedulerScope to a byte, and a wrapper that applies AsSafe with showError to each
      // scheduler.
      _schedulerProvider = new BackgroundSchedulerProvider<SchedulerScope>(
        _container.Resolve<IPriorityEventLoopScheduler>(),
        scope => (byte) scope,
        scheduler => scheduler.AsSafe(showError));

      _container.Register(_schedulerProvider);

      // Code using the library's static Schedulers gets the generic background scheduler, under
      // the name Schedulers.Default.
      velneNex.Umbrella.Concurrency.Schedulers.Provider = new DefaultSchedulersProvider(_schedulerProvider.GenericBackgroundProcessing().Named("Schedulers.Default"));
      // The factory ignores its argument, so every request yields the generic background
      // scheduler.
      _schedulers = new GenericSchedulers(showError, _ => _schedulerProvider.GenericBackgroundProcessing());
      _container.Register(_schedulers);
    }

    public void RegisterLoggers ()
    {
      var loggers = new DefaultLoggerRepository();
      _container.Register<ILoggerRepository>(loggers);
      _container.Register<IIsolatedStorageService>(c => new IsolatedStorageService());

      // Both loggers share the idle scheduler, and the UDP logger also takes the logging
      // scheduler.
      loggers.Register(new UdpLogger(
        _schedulerProvider.Idle(), _schedulerProvider.Logging(),
        _container.Resolve<IIsolatedStorageService>()));
      loggers.Register(new FileLogger(
        _schedulerProvider.Idle(),
        _container.Resolve<IIsolatedStorageService>()));

      // _log is set last, once both loggers are in the repository, and it is keyed by
      // AgentModule's type.
      _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }

    public void Dispose ()
    {
      _subscriptions.Dispose();
    }
  }
}
