/*
 * Runs as the phone's scheduled background task agent, refreshing tiles each time it is invoked.
 * The first constructed instance builds the container through AgentModule, resolves the tile
 * services into static fields, registers the tiles and hooks an unhandled-exception logger. Later
 * instances reuse those static fields. OnInvoke then updates the tiles and calls NotifyComplete
 * through Complete, either on a value or on an error.
 */
using System;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Threading;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Patterns.IoC;
using velneNex.Umbrella.Utilities.Tiles;
using Valraria.Tiles;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;

namespace Valraria.Agent
{
  public class ScheduledAgent : ScheduledTaskAgent
  {
    private readonly CompositeDisposable _subscriptions = new CompositeDisposable();
    private static Container _container;
    private static ITileService _tileService;
    private static ITilesRegistrationService _tiles;
    /// <summary>
    /// Only the first instance initializes. Later instances reuse the services it created.
    /// </summary>
    private static volatile bool _classInitialized;

    public ScheduledAgent ()
    {
      if (!_classInitialized) {
        _classInitialized = true;
        _container = new AgentModule().Initialize();
        _tileService = _container.Resolve<ITileService>();
        _tiles = _container.Resolve<ITilesRegistrationService>();
        _tiles.RegisterTiles();
        // The handler is attached through the UI dispatcher, so it may be added only after the
        // constructor has returned.
        Deployment.Current.Dispatcher.BeginInvoke(() =>
                                                  Application.Current.UnhandledException +=
                                                    (sender, e) => {
                                                      this.Log().Error(
                                                        "Unhandled error in agent",
                                                        e.ExceptionObject);
                                                      // Breaks into the debugger only when one is
                                                      // attached; otherwise the error is just logged.
                                                      if (Debugger.IsAttached) {
                                                        Debugger.Break();
                                                      }
                                                    });
      }
    }

    protected override void OnInvoke (ScheduledTask task)
    {
      // Complete runs on each emitted value and on an error, so the task reports completion even
      // when the update fails.
      _tileService.UpdateTiles().Subscribe(_ => Complete(),
                                           ex => {
                                             this.Log().Error("Error updating tiles", ex);
                                             Complete();
                                           });
    }

    /// <summary>
    /// Calls to this method are left out of builds that do not define the DEBUG symbol.
    /// </summary>
    [Conditional("DEBUG")]
    static void Toast (string title, string content)
    {
      // Tapping the toast navigates to the relative root URI.
      var toast = new ShellToast { Content = content, Title = title, NavigationUri = new Uri("/", UriKind.Relative) };
      toast.Show();
    }

    private void Complete ()
    {
      // Subscriptions are released before NotifyComplete, which tells the system that this run has
      // finished.
      _subscriptions.SafeDispose();
      NotifyComplete();
    }
  }
}
