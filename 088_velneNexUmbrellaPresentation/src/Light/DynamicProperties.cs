using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Presentation.Light
{
	/// <summary>
	/// A view model's dynamic properties: registering a name gives its property, made on first
	/// use; each new value of a property is announced by name.
	/// </summary>
	internal class DynamicProperties : IDynamicProperties
	{
		private readonly IScheduler _scheduler;
		private readonly object _owner;
		private readonly Dictionary<string, DynamicProperty> _properties = new Dictionary<string, DynamicProperty>();
		private readonly Subject<string> _propertyChanged = new Subject<string>();
		private readonly CompositeDisposable _subscriptions = new CompositeDisposable();

		public DynamicProperties(IScheduler scheduler, object owner)
		{
			_scheduler = scheduler;
			_owner = owner;
		}

		public IDynamicProperty Register(string name)
		{
			lock (_properties)
			{
				return _properties.FindOrCreate(name, () =>
				{
					var property = new DynamicProperty(name, Actions.Null, _scheduler);
					property.Value.Subscribe(_ => _propertyChanged.OnNext(name)).DisposeWith(_subscriptions);
					return property;
				});
			}
		}

		public IEnumerable<IDynamicProperty> Properties
		{
			get
			{
				lock (_properties)
				{
					return _properties.Values.ToArray();
				}
			}
		}

		public object this[string name]
		{
			get { return ((_IDynamicProperty)Register(name)).GetLastValue(); }
			set { Register(name).Value.OnNext(new PropertyChangedMessage(_owner, value)); }
		}

		public IObservable<string> PropertyChanged
		{
			get { return _propertyChanged; }
		}

		public void Dispose()
		{
			_subscriptions.Dispose();
			_propertyChanged.OnCompleted();
		}
	}
}
