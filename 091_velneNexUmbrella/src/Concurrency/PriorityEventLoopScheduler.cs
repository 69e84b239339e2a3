using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
#if ( ! NETFX_CORE )
#endif
using System.Threading;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using velneNex.Umbrella;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Concurrency
{
	public abstract class PriorityEventLoopScheduler : IPriorityEventLoopScheduler
	{
		private class PriorityScheduler : INamedScheduler
		{
			private readonly PriorityEventLoopScheduler _parent;
			private readonly int _priority;
			private readonly string _name;

			public PriorityScheduler( PriorityEventLoopScheduler parent, int priority, string name )
			{
				_parent = parent;
				_priority = priority;
				_name = name;
			}

			public DateTimeOffset Now
			{
				get { return _parent.Now; }
			}

			IDisposable IScheduler.Schedule<TState>( TState state, Func<IScheduler, TState, IDisposable> action )
			{
				return _parent.Schedule<TState>( state, action, _priority );
			}

			IDisposable IScheduler.Schedule<TState>( TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action )
			{
				return _parent.Schedule<TState>( state, dueTime, action, _priority );
			}

			IDisposable IScheduler.Schedule<TState>( TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action )
			{
				return _parent.Schedule<TState>( state, dueTime, action, _priority );
			}

			public INamedScheduler Parent
			{
				get { return _parent; }
			}

			public string Name
			{
				get { return _name; }
			}

			public IDisposable InternalSchedule<TState>( INamedScheduler topMostScheduler, TState state, Func<IScheduler, TState, IDisposable> action )
			{
				return _parent.Schedule<TState>( state, action, _priority );
			}

			public IDisposable InternalSchedule<TState>( INamedScheduler topMostScheduler, TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action )
			{
				return _parent.Schedule<TState>( state, dueTime, action, _priority );
			}

			public IDisposable InternalSchedule<TState>( INamedScheduler topMostScheduler, TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action )
			{
				return _parent.Schedule<TState>( state, dueTime, action, _priority );
			}

			public override string ToString()
			{
				return this.GetFullName();
			}
		}

		internal bool ExitIfEmpty
		{
			get;
			set;
		}

		protected abstract void CleanupThread();
		protected abstract void EnsureThread();
		protected abstract IDisposable BuildTimer( TimeSpan dueTime, Action action );

		internal abstract class ScheduledItem<TAbsolute> : IScheduledItem<TAbsolute>, IComparable<ScheduledItem<TAbsolute>>
		{
			private readonly IComparer<TAbsolute> _comparer;
			public TAbsolute DueTime { get; private set; }
			private readonly SingleAssignmentDisposable _disposable = new SingleAssignmentDisposable();
			public IDisposable Disposable { get { return _disposable; } }
			protected ScheduledItem( TAbsolute priority, IComparer<TAbsolute> comparer )
			{
				DueTime = priority;
				_comparer = comparer;
			}

			protected abstract IDisposable InvokeCore();

			public void Invoke()
			{
				_disposable.Disposable = InvokeCore();
			}

			public bool IsCancelled { get { return _disposable.IsDisposed; } }

			public int CompareTo( ScheduledItem<TAbsolute> other )
			{
				return _comparer.Compare( DueTime, other.DueTime );
			}
		}

		[ DebuggerDisplay( "Due={DueTime}, Priority={_priority}, Cancelled={IsCancelled}, Scheduler={_scheduler}" ) ]
		internal class ScheduledItem<TAbsolute, TValue> : ScheduledItem<TAbsolute>
		{
			private readonly IScheduler _scheduler;
			private readonly TValue _state;
			private readonly Func<IScheduler, TValue, IDisposable> _action;

			public ScheduledItem( IScheduler scheduler, TValue state, Func<IScheduler, TValue, IDisposable> action, TAbsolute priority, IComparer<TAbsolute> comparer )
				: base( priority, comparer )
			{
				_scheduler = scheduler;
				_state = state;
				_action = action;
			}

			public ScheduledItem( IScheduler scheduler, TValue state, Func<IScheduler, TValue, IDisposable> action, TAbsolute priority )
				: this( scheduler, state, action, priority, Comparer<TAbsolute>.Default )
			{
			}

			protected override IDisposable InvokeCore()
			{
				return _action( _scheduler, _state );
			}
		}

		private readonly string _name;
		private readonly PriorityQueue<ScheduledItem<int>> _queue;
		private readonly ManualResetEvent _evt;
		private bool _disposed;

		public PriorityEventLoopScheduler()
		{
			_evt = new ManualResetEvent( false );
			_queue = new PriorityQueue<ScheduledItem<int>>( 1024 );
			ExitIfEmpty = false;
		}

		public DateTimeOffset Now
		{
			get { return DateTimeOffset.UtcNow; }
		}

		public INamedScheduler CreatePriorityScheduler( int priority, string name )
		{
			return new PriorityScheduler( this, priority, name );
		}

		protected void Run()
		{
			while ( true )
			{
				_evt.WaitOne();
				lock ( _gate )
				{
					if ( _disposed )
					{
						// The loop's thread is the one that waits on the event: it releases it.
						_evt.Dispose();
						break;
					}

					if ( _queue.Count == 0 )
					{
						_evt.Reset();
						if ( ExitIfEmpty )
						{
							// Ensure no reentrancy can happen even when the thread is teared down (to get a new one).
							CleanupThread();
							break;
						}

						continue;
					}
				}

				ScheduledItem<int> next = null;
				lock ( _gate )
				{
					next = _queue.Dequeue();
				}

				if ( !next.IsCancelled )
				{
					try
					{
						next.Invoke();
					}
					catch ( Exception )
					{
					}
				}
			}
		}

		private readonly object _gate = new object();

		public IDisposable Schedule<TState>( TState state, Func<IScheduler, TState, IDisposable> action, int priority )
		{
			if ( action == null )
				throw new ArgumentNullException( "action" );

			var item = new ScheduledItem<int, TState>( this, state, action, priority );

			lock ( _gate )
			{
				if ( _disposed )
					return Disposable.Empty;

				_queue.Enqueue( item );

				_evt.Set();

				EnsureThread();
			}

			return item.Disposable;
		}

		public IDisposable Schedule<TState>( TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action, int priority )
		{
			if ( action == null )
				throw new ArgumentNullException( "action" );

			dueTime = Scheduler.Normalize( dueTime );
			if ( dueTime == TimeSpan.Zero )
				return Schedule( state, action, priority );

			var timeAction = ( Func<IScheduler, TState, IDisposable> )( ( scheduler2, state2 ) =>
				BuildTimer( dueTime, () =>
				{
					try
					{
						// Reinject into queue and don't run it in the timer.
						Schedule( state, action, priority );
					}
					catch ( Exception )
					{
					}
				} )
			);

			return Schedule( default( TState ), timeAction, priority );
		}

		public IDisposable Schedule<TState>( TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action, int priority )
		{
			if ( action == null )
				throw new ArgumentNullException( "action" );

			return Schedule( state, ( dueTime - Now ), action, priority );
		}

		internal class PriorityQueue<T> where T : IComparable<T>
		{
			struct IndexedItem : IComparable<IndexedItem>
			{
				public T Value;
				public int Id;

				// NB: This is a min queue
				public int CompareTo(IndexedItem other)
				{
					int cmp = Value.CompareTo(other.Value);
					if (cmp == 0)
						cmp = Id.CompareTo(other.Id);
					return cmp;
				}
			}

			private IndexedItem[] _items;
			private int _initialCapacity;
			private int _size;
			private static int count = int.MinValue;

			public PriorityQueue( int capacity )
			{
				_initialCapacity = capacity;
				_items = new IndexedItem[capacity];
				_size = 0;
			}

			public int Count
			{
				get { return _size; }
			}

			// NB: The comparer is a min queue
			private bool IsHigherPriority( int left, int right )
			{
				return _items[left].CompareTo( _items[right] ) < 0;
			}

			private void Percolate( int index )
			{
				if ( index >= _size || index < 0 )
					return;

				var parent = ( index - 1 ) / 2;
				if ( parent < 0 || parent == index )
					return;

				if ( IsHigherPriority( index, parent ) )
				{
					var temp = _items[ index ];
					_items[ index ] = _items[ parent ];
					_items[ parent ] = temp;
					Percolate( parent );
				}
			}

			private void Heapify()
			{
				Heapify( 0 );
			}

			private void Heapify( int index )
			{
				if ( index >= _size || index < 0 )
					return;

				int left = 2 * index + 1;
				int right = 2 * index + 2;
				int first = index;

				if ( left < _size && IsHigherPriority( left, first ) )
					first = left;

				if ( right < _size && IsHigherPriority( right, first ) )
					first = right;

				if ( first != index )
				{
					var tmp = _items[ index ];
					_items[ index ] = _items[ first ];
					_items[ first ] = tmp;
					Heapify( first );
				}
			}

			public T Peek()
			{
				if ( _size == 0 )
					throw new InvalidOperationException( "Heap is empty." );

				return _items[ 0 ].Value;
			}

			private void RemoveAt( int index )
			{
				_items[ index ] = _items[ _size = _size - 1 ];
				_items[ _size ] = default( IndexedItem );
				Heapify();
	
				if ( _size > _initialCapacity && _size < _items.Length / 4 )
				{
					var tmp = _items;
					_items = new IndexedItem[ _items.Length / 2 ];
					Array.Copy( tmp, 0, _items, 0, _size );
				}
			}

			public T Dequeue()
			{
				var result = Peek();
				RemoveAt( 0 );
				return result;
			}

			public void Enqueue( T item )
			{
				if ( _size >= _items.Length )
				{
					var tmp = _items;
					_items = new IndexedItem[ _items.Length * 2 ];
					Array.Copy( tmp, _items, tmp.Length );
				}

				var i = _size++;
				_items[ i ] = new IndexedItem { Value = item, Id = Interlocked.Increment( ref count ) };

				Percolate( i );
			}

			public bool Remove( T item )
			{
				for ( int i = 0; i < _size; i++ )
				{
					if ( EqualityComparer<T>.Default.Equals( _items[ i ].Value, item ) )
					{
						RemoveAt( i );
						return true;
					}
				}
				return false;
			}
		}



		public void Dispose()
		{
			lock ( _gate )
			{
				_disposed = true;
				_evt.Set();
			}
		}

		IDisposable IScheduler.Schedule<TState>( TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action )
		{
			return Schedule( state, dueTime, action, DefaultPriority );
		}

		IDisposable IScheduler.Schedule<TState>( TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action )
		{
			return Schedule( state, dueTime, action, DefaultPriority );
		}

		IDisposable IScheduler.Schedule<TState>( TState state, Func<IScheduler, TState, IDisposable> action )
		{
			return Schedule( state, action, DefaultPriority );
		}

		private const int DefaultPriority = int.MaxValue;

		private static int _counter = 0;

		public INamedScheduler Parent
		{
			get { return null; }
		}
		public string Name
		{
			get { return _name; }
		}

		public IDisposable InternalSchedule<TState>( INamedScheduler topMostScheduler, TState state, Func<IScheduler, TState, IDisposable> action )
		{
			return this.Schedule<TState>( state, action, DefaultPriority );
		}

		public IDisposable InternalSchedule<TState>( INamedScheduler topMostScheduler, TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action )
		{
			return this.Schedule<TState>( state, dueTime, action, DefaultPriority );
		}

		public IDisposable InternalSchedule<TState>( INamedScheduler topMostScheduler, TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action )
		{
			return this.Schedule<TState>( state, dueTime, action, DefaultPriority );
		}

		public override string ToString()
		{
			return this.GetFullName();
		}
	}
}
