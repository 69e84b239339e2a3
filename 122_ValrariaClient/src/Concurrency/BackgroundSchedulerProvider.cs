using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using velneNex.Umbrella.Concurrency;

namespace Valraria.Client.Concurrency
{
    /// <summary>
    /// One priority scheduler of the event loop per scope (its priority given by the selector),
    /// passed through the decorator once and then reused.
    /// </summary>
    public class BackgroundSchedulerProvider<TScope> : IBackgroundSchedulerProvider<TScope>
    {
        private readonly IPriorityEventLoopScheduler _eventLoop;
        private readonly Func<TScope, byte> _priority;
        private readonly Func<IScheduler, IScheduler> _decorator;
        private readonly Dictionary<TScope, IScheduler> _schedulers = new Dictionary<TScope, IScheduler>();

        public BackgroundSchedulerProvider(IPriorityEventLoopScheduler eventLoop, Func<TScope, byte> priority, Func<IScheduler, IScheduler> decorator)
        {
            _eventLoop = eventLoop;
            _priority = priority;
            _decorator = decorator;
        }

        public IScheduler GetScheduler(TScope scope)
        {
            lock (_schedulers)
            {
                IScheduler scheduler;
                if (!_schedulers.TryGetValue(scope, out scheduler))
                {
                    scheduler = _decorator(_eventLoop.CreatePriorityScheduler(_priority(scope), scope.ToString()));
                    _schedulers.Add(scope, scheduler);
                }
                return scheduler;
            }
        }
    }

    public static class BackgroundSchedulerProviderExtensions
    {
        public static IScheduler ServiceRequests(this IBackgroundSchedulerProvider<SchedulerScope> provider)
        {
            return provider.GetScheduler(SchedulerScope.ServiceRequests);
        }

        public static IScheduler GenericBackgroundProcessing(this IBackgroundSchedulerProvider<SchedulerScope> provider)
        {
            return provider.GetScheduler(SchedulerScope.GenericBackgroundProcessing);
        }

        public static IScheduler FileAndDatabase(this IBackgroundSchedulerProvider<SchedulerScope> provider)
        {
            return provider.GetScheduler(SchedulerScope.FileAndDatabase);
        }

        public static IScheduler Logging(this IBackgroundSchedulerProvider<SchedulerScope> provider)
        {
            return provider.GetScheduler(SchedulerScope.Logging);
        }

        public static IScheduler Idle(this IBackgroundSchedulerProvider<SchedulerScope> provider)
        {
            return provider.GetScheduler(SchedulerScope.Idle);
        }

        /// <summary>
        /// The scheduler under a name of its own, as its work shows in logs and profiles.
        /// </summary>
        public static IScheduler Named(this IScheduler scheduler, string name)
        {
            return new NamedScheduler(scheduler, name);
        }

        private sealed class NamedScheduler : INamedScheduler
        {
            private readonly IScheduler _inner;

            public NamedScheduler(IScheduler inner, string name)
            {
                _inner = inner;
                Name = name;
            }

            public INamedScheduler Parent { get { return _inner as INamedScheduler; } }

            public string Name { get; private set; }

            public DateTimeOffset Now { get { return _inner.Now; } }

            public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
            {
                return _inner.Schedule(state, action);
            }

            public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
            {
                return _inner.Schedule(state, dueTime, action);
            }

            public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
            {
                return _inner.Schedule(state, dueTime, action);
            }

            public IDisposable InternalSchedule<TState>(INamedScheduler topMostScheduler, TState state, Func<IScheduler, TState, IDisposable> action)
            {
                return _inner.Schedule(state, action);
            }

            public IDisposable InternalSchedule<TState>(INamedScheduler topMostScheduler, TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
            {
                return _inner.Schedule(state, dueTime, action);
            }

            public IDisposable InternalSchedule<TState>(INamedScheduler topMostScheduler, TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
            {
                return _inner.Schedule(state, dueTime, action);
            }
        }
    }
}
