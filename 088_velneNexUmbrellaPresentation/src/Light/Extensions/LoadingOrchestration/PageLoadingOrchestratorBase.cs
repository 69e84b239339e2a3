using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Windows;
using velneNex.Umbrella.Collections;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
// ReSharper disable once CheckNamespace
namespace velneNex.Umbrella.Presentation.Light.Extensions.LoadingOrchestration
{
	/// <summary>
	/// Base implementation for orchestrating the loading of data within a view at startup.
	/// Read the Windows Phone documentation regarding LoadState and in particular the
	/// <see cref="IPage.LayoutHeight"/>/<see cref="IPage.LayoutWidth"/> properties
	/// before using.
	/// This instance should be <see cref="IDisposable"/>d.
	/// </summary>
	public class PageLoadingOrchestratorBase : ILoadingOrchestrator, IDisposable
	{
		/// <summary>
		/// Reserved name that addresses the global state instead of a single part.
		/// </summary>
		private const string anyViewName = "*";

		private CanLoadState _anyViewNameLoadSubject;
		private SynchronizedDictionary<string, PageLoadingOrchestratorBase.CanLoadState> _canLoadSubjects;
		private CompositeDisposable _subscriptions = new CompositeDisposable();
		private CompositeDisposable _disposeOnViewUnload = new CompositeDisposable();

        private class CanLoadState
        {
            public bool CanLoad { get; set; }
            public ISubject<bool> CanLoadSubject { get; set; }
            public int Version { get; set; }
        }

		/// <summary>
		/// Instantiates the orchestrator on a view, such that the view can not load, by default,
		/// until after the application is instantiated and the view has been laid out.
		/// </summary>
		/// <param name="view">The view instance (IView).</param>
		protected PageLoadingOrchestratorBase(IView view)
		{
			_canLoadSubjects = new SynchronizedDictionary<string, CanLoadState>();
			_anyViewNameLoadSubject = new CanLoadState
            {
			    CanLoad = false,
                CanLoadSubject = new ReplaySubject<bool>(1, Schedulers.Default),
            };
			// The global subject is created outside GetCanLoadState, so it is registered for
			// disposal here.
			_subscriptions.Add((IDisposable)_anyViewNameLoadSubject.CanLoadSubject);

			view.Unloaded.Subscribe(
                _ =>
				{
					// Pending deferred changes are cancelled, and a fresh container takes their
					// place. Adding to a disposed CompositeDisposable would dispose each later
					// timer at once.
					_disposeOnViewUnload.Dispose();
					_disposeOnViewUnload = new CompositeDisposable();
				},
				exc => this.Log().Error("Listening to view unloaded", exc))
				.DisposeWith(_subscriptions);
		}

		/// <summary>
		/// The subscriptions tied to this instance, which are immediately disposed when this instance
		/// is disposed. Normally, you don't need to use this.
		/// </summary>
		protected CompositeDisposable Subscriptions
		{
			get { return _subscriptions; }
		}

		/// <summary>
		/// Listen for a load state for a specific name.
		/// </summary>
		/// <param name="name">The name. Getting the CanLoad state for "*" ties into all calls to GetCanLoad.</param>
		/// <returns>An observable for whether the items were loaded.</returns>
		/// <remarks>Under the hood, this is a replay subject</remarks>
		public IObservable<bool> ObserveCanLoad(string name)
		{
			return GetCanLoadState(name).CanLoadSubject;
		}

		private CanLoadState GetCanLoadState(string name)
		{
			if (name == anyViewName)
			{
				return _anyViewNameLoadSubject;
			}

            CanLoadState state;
            if (!_canLoadSubjects.TryGetValue(name, out state))
            {
                // A new name starts with the current global value. It raises that value only when it
                // is true; otherwise observers receive no value until a change is raised for it or for "*".
                var canLoad = _anyViewNameLoadSubject.CanLoad;

				state = new CanLoadState
				{
					CanLoad = canLoad,
					CanLoadSubject =
					new ReplaySubject<bool>(1, Schedulers.Default)
					.DisposeWith(_subscriptions)
				};

                _canLoadSubjects[name] = state;
                if (canLoad)
                {
                    state.CanLoadSubject.OnNext(true);
                }
            }

			return state;
		}
		/// <summary>
		/// Set whether an item named <paramref name="name"/> can load.
		/// </summary>
		/// <param name="name">The name of the CanLoad state.</param>
		/// <param name="canLoad">Whether it can load.</param>
		/// <param name="defer">Optionally defer the setting by a certain amount, 
		/// which might be useful in the event of bouncing behavior in the app.</param>
		/// <remarks>This simply says you <i>can</i> load. To have your code actually
		/// run, you should call <see cref="GetCanLoad"/> or <see cref="ObserveCanLoad"/>.</remarks>
		protected void SetCanLoad(string name, bool canLoad, TimeSpan? defer = null)
		{
			var namesToNotify = new List<CanLoadState>();
			if (name == anyViewName)
			{
				// "*" changes every name created so far as well as the global state.
				namesToNotify.AddRange(_canLoadSubjects.Values);
				namesToNotify.Add(_anyViewNameLoadSubject);
			}
			else
			{
				namesToNotify.Add(GetCanLoadState(name));
			}

			foreach (var state in namesToNotify)
			{
				state.Version++;
			}

			// The states to change are chosen now, not when a deferred change fires. A name first
			// used after this call is not included, and states already at the target value raise
			// nothing.
			namesToNotify = namesToNotify.Where(x => x.CanLoad != canLoad)
				.ToList();

			if (namesToNotify.Any())
			{
				if (defer == null)
				{
					RaiseCanLoad(namesToNotify, canLoad);
				}
				else
				{
					// A deferred change is tied to the current view load, so unloading the view
					// cancels it before it fires. Until it fires, GetCanLoad keeps returning the
					// old value.
					var versions = namesToNotify.ToDictionary(x => x, x => x.Version);
					Observable.Timer(defer.Value, Schedulers.Default)
						.Do(_ => RaiseCanLoad(namesToNotify.Where(x => x.Version == versions[x]).ToList(), canLoad))
						.Subscribe(
							_ => { },
							exc => this.Log().Error("Listening to timer for orchestration canload", exc))
						.DisposeWith(_disposeOnViewUnload);
				}
			}
		}

		private void RaiseCanLoad(List<CanLoadState> statesToNotify, bool canLoad)
		{
			foreach (var state in statesToNotify)
			{
				// The flag is set before OnNext, so a subscriber that calls GetCanLoad from its
				// callback sees the new value.
				state.CanLoad = canLoad;
				state.CanLoadSubject.OnNext(canLoad);
			}
		}

		/// <summary>
		/// Determine whether a view name can load. Be aware that if "*" is used to as a global
		/// override to the load state.
		/// </summary>
		/// <param name="name">The name to get the load state for.</param>
		/// <returns>True if the page can load, false otherwise</returns>
		public bool GetCanLoad(string name)
		{
            return GetCanLoadState(name).CanLoad;
		}

		/// <summary>
		/// Dispose resources.
		/// </summary>
		public void Dispose()
		{
			if (!_disposed)
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// Finalizer.
		/// </summary>
		~PageLoadingOrchestratorBase()
		{
			Dispose(false);
		}

		private bool _disposed;
		/// <summary>
		/// Dispose or finalize.
		/// </summary>
		/// <param name="disposing">False if in the finalizer.</param>
		protected virtual void Dispose(bool disposing)
		{
			// Pending deferred changes are cancelled before the subjects they would raise on are
			// disposed.
			_disposeOnViewUnload.Dispose();
			_subscriptions.Dispose();
			_disposed = true;
		}
	}
}
