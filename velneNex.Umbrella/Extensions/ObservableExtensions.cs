using System.Linq;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.ComponentModel;
using System.Reactive;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace velneNex.Umbrella.Extensions
{
	public static class ObservableExtensions
	{
		/// <summary>
		/// The source's values; when it completes with none, the fallback's.
		/// </summary>
		public static IObservable<T> WhenEmpty<T>(this IObservable<T> source, IObservable<T> fallback)
		{
			return Observable.Create<T>(observer =>
			{
				var any = false;
				return source
					.Do(_ => any = true)
					.Concat(Observable.Defer(() => any ? Observable.Empty<T>() : fallback))
					.Subscribe(observer);
			});
		}

		/// <summary>
		/// Shares one subscription to the source among all subscribers; when the last one leaves,
		/// the source is dropped and the action runs.
		/// </summary>
		public static IObservable<T> PublishAndMonitorUnsubscribe<T>(this IObservable<T> source, Action onUnsubscribed)
		{
			var published = source.Publish();
			var gate = new object();
			var count = 0;
			IDisposable connection = null;
			return Observable.Create<T>(observer =>
			{
				var subscription = published.Subscribe(observer);
				lock (gate)
				{
					if (++count == 1)
					{
						connection = published.Connect();
					}
				}
				return Disposable.Create(() =>
				{
					subscription.Dispose();
					lock (gate)
					{
						if (--count == 0)
						{
							connection.Dispose();
							onUnsubscribed();
						}
					}
				});
			});
		}

		public static IObservable<bool> WhereTrue(this IObservable<bool> source)
		{
			return source.Where(value => value);
		}

		public static IObservable<bool> WhereFalse(this IObservable<bool> source)
		{
			return source.Where(value => !value);
		}

		public static IObservable<Unit> SelectUnit<T>(this IObservable<T> source)
		{
			return source.Select(_ => Unit.Default);
		}

		/// <summary>
		/// The source, with each exception that a subscriber throws while receiving a notification
		/// caught and handed to the handler instead of reaching the source.
		/// </summary>
		public static IObservable<T> Safe<T>(this IObservable<T> source, Action<NotificationKind, IObserver<T>, Exception> onSubscriberError)
		{
			return Observable.Create<T>(observer => source.Subscribe(
				value => Guard(NotificationKind.OnNext, observer, () => observer.OnNext(value), onSubscriberError),
				error => Guard(NotificationKind.OnError, observer, () => observer.OnError(error), onSubscriberError),
				() => Guard(NotificationKind.OnCompleted, observer, observer.OnCompleted, onSubscriberError)));
		}

		private static void Guard<T>(NotificationKind kind, IObserver<T> observer, Action notify, Action<NotificationKind, IObserver<T>, Exception> onSubscriberError)
		{
			try
			{
				notify();
			}
			catch (Exception e)
			{
				onSubscriberError(kind, observer, e);
			}
		}

		/// <summary>
		/// The values that are not null.
		/// </summary>
		public static IObservable<T> Trim<T>(this IObservable<T> source) where T : class
		{
			return source.Where(value => value != null);
		}

		/// <summary>
		/// The items one by one on the scheduler: the first after the due time, each next one an
		/// interval later.
		/// </summary>
		public static IObservable<T> ToObservableWithDelay<T>(this IEnumerable<T> source, TimeSpan dueTime, TimeSpan interval, IScheduler scheduler)
		{
			return Observable.Generate(source.GetEnumerator(), e => e.MoveNext(), e => e, e => e.Current, e => e == null ? dueTime : interval, scheduler);
		}

		/// <summary>
		/// The name of each property of the source that changes.
		/// </summary>
		public static IObservable<string> ObserveProperty(this INotifyPropertyChanged source, string propertyName)
		{
			return Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(h => source.PropertyChanged += h, h => source.PropertyChanged -= h)
				.Select(e => e.EventArgs.PropertyName)
				.Where(name => name == propertyName);
		}

		/// <summary>
		/// The name now, on the scheduler, then on each change of the property.
		/// </summary>
		public static IObservable<string> ObservePropertyWithInitialValue(this INotifyPropertyChanged source, string propertyName, IScheduler scheduler)
		{
			return source.ObserveProperty(propertyName).StartWith(scheduler, propertyName);
		}

		public static IObservable<string> ObservePropertyWithInitialValue(this INotifyPropertyChanged source, string propertyName)
		{
			return source.ObserveProperty(propertyName).StartWith(propertyName);
		}

		/// <summary>
		/// Each new inner sequence replaces the previous one, whose subscription is disposed.
		/// </summary>
		public static IObservable<TResult> SelectManyDisposePrevious<TSource, TResult>(this IObservable<TSource> source, Func<TSource, IObservable<TResult>> selector)
		{
			return source.Select(selector).Switch();
		}

		/// <summary>
		/// Runs the action right after subscribing to the source.
		/// </summary>
		public static IObservable<T> DoOnSubscribe<T>(this IObservable<T> source, Action action)
		{
			return Observable.Create<T>(observer =>
			{
				var subscription = source.Subscribe(observer);
				action();
				return subscription;
			});
		}

		/// <summary>
		/// The source, ending with the first error of the other sequence; the other's values are
		/// dropped.
		/// </summary>
		public static IObservable<T> MergeException<T, TOther>(this IObservable<T> source, IObservable<TOther> other)
		{
			return Observable.Merge(
				source.Materialize(),
				other.Materialize().Where(n => n.Kind == NotificationKind.OnError).Select(n => Notification.CreateOnError<T>(n.Exception)))
				.Dematerialize();
		}

		public static IObservable<object> MergeAsObject<T, TOther>(this IObservable<T> source, IObservable<TOther> other)
		{
			return source.Select(value => (object)value).Merge(other.Select(value => (object)value));
		}

		public static void OnNext(this IObserver<Unit> observer)
		{
			observer.OnNext(Unit.Default);
		}

		/// <summary>
		/// Each collection, then again each time it changes.
		/// </summary>
		public static IObservable<T> ObserveEnumerable<T>(this IObservable<T> source) where T : System.Collections.Specialized.INotifyCollectionChanged
		{
			return source.Select(collection => Observable.FromEventPattern<System.Collections.Specialized.NotifyCollectionChangedEventHandler, System.Collections.Specialized.NotifyCollectionChangedEventArgs>(
					h => collection.CollectionChanged += h, h => collection.CollectionChanged -= h)
				.Select(_ => collection)
				.StartWith(collection))
				.Switch();
		}

		/// <summary>
		/// The value as a sequence of T, when it is a sequence of some type that T takes; else null.
		/// </summary>
		public static IObservable<T> Coerse<T>(this object value)
		{
			var observable = value as IObservable<T>;
			if (observable != null || value == null)
			{
				return observable;
			}
			var type = value.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IObservable<>));
			if (type == null)
			{
				return null;
			}
			var cast = typeof(ObservableExtensions).GetMethod("CastValues", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
				.MakeGenericMethod(type.GetGenericArguments()[0], typeof(T));
			return (IObservable<T>)cast.Invoke(null, new[] { value });
		}

		private static IObservable<TResult> CastValues<TSource, TResult>(IObservable<TSource> source)
		{
			return source.Select(value => (TResult)(object)value);
		}

		/// <summary>
		/// The first sequence's values, then the source's.
		/// </summary>
		public static IObservable<T> StartWith<T>(this IObservable<T> source, IObservable<T> first)
		{
			return first.Concat(source);
		}

		/// <summary>
		/// The source, whose error is handed to the handler instead of being passed on; the final
		/// action runs when it ends either way.
		/// </summary>
		public static IObservable<T> FinallyWithNoError<T>(this IObservable<T> source, Action<Exception> onError, Action finallyAction)
		{
			return source.Catch<T, Exception>(e =>
			{
				onError(e);
				return Observable.Empty<T>();
			}).Finally(finallyAction);
		}

		public static IObservable<T> FinallyWithNoError<T>(this IObservable<T> source, Action finallyAction)
		{
			return source.FinallyWithNoError(_ => { }, finallyAction);
		}

		/// <summary>
		/// A value made by the factory on the scheduler when subscribed, then the source's values.
		/// </summary>
		public static IObservable<T> StartWith<T>(this IObservable<T> source, Func<T> valueFactory, IScheduler scheduler)
		{
			return AsyncValue.DeferredStart(valueFactory, scheduler).Concat(source);
		}
	}
}
